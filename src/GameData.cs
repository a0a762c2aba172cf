/// <summary>
/// The client version sent with every login, taken from CurrentBundleVersion: the version string,
/// and as a code its digits ("1.8.2" gives 182).
/// </summary>
static class GameData
{
	public static string BundleVersion
	{
		get { return CurrentBundleVersion.version; }
	}

	public static int BundleVersionCode
	{
		get { return int.Parse(CurrentBundleVersion.version.Replace(".", string.Empty)); }
	}
}
