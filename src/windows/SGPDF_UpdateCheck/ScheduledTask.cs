using System.Diagnostics;

namespace SGPDF_UpdateCheck;

/// <summary>The Windows scheduled task that runs this checker, kept through the schtasks tool.</summary>
internal static class ScheduledTask
{
    /// <summary>
    /// Create and Delete use this same name, so Unregister finds the task that Register made.
    /// </summary>
    private const string TaskName = "SG PDF Pro Update Check";

    /// <summary>Creates or replaces the daily task; true only when schtasks succeeds.</summary>
    public static bool Register(string exePath)
        => Schtasks($"/Create /TN \"{TaskName}\" /TR \"\\\"{exePath}\\\" --scheduled\" /SC DAILY /F") == 0;

    /// <summary>
    /// The exit code is ignored, so deleting a task that does not exist still returns quietly.
    /// </summary>
    public static void Unregister() => Schtasks($"/Delete /TN \"{TaskName}\" /F");

    private static int Schtasks(string arguments)
    {
        using var process = Process.Start(new ProcessStartInfo("schtasks", arguments)
        {
            UseShellExecute = false,
            CreateNoWindow = true,
        })!;
        // Wait for schtasks to finish so Register can read its exit code.
        process.WaitForExit();

        return process.ExitCode;
    }
}
