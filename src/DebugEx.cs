/// <summary>
/// Writes Unity log messages wrapped in colour tags; Assert logs only on a false condition and
/// never throws.
/// </summary>
public class DebugEx
{
    public static void Log(string message)
    {
        UnityEngine.Debug.Log("<color=yellow> Log: '" + message + "' </color>");
    }
    public static void Assert(bool assert, string message)
    {
        if (!assert)
        {
            UnityEngine.Debug.Log("<color=red> Assert: '" + message + "' </color>");
        }
    }
}
