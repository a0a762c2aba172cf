/// <summary>
/// Fixed build constants: the Android API level as a name and as a number, and the version string.
/// </summary>
public static class CurrentBundleVersion
{
    public static readonly string android_api_level = "AndroidApiLevel9";
    public static readonly int android_api_num_level = 9;
    public static readonly string version = "1.8.2";
}
