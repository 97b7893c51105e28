/*
 * Runs --register and --unregister with the schtasks from the stubs folder placed first on PATH,
 * which keeps one file per task in SCHTASKS_DIR, and checks the command line it recorded.
 */
using System;
using System.IO;
using Xunit;

namespace SGPDF_UpdateCheck.Tests;

public class ScheduledTaskTests
{
    [Fact]
    public void RegisterRecordsTheTaskAndUnregisterRemovesIt()
    {
        var tasks = Checker.NewFolder();
        var env = new[]
        {
            ("PATH", Path.Combine(Checker.RepoDir, "stubs") + ":" + Environment.GetEnvironmentVariable("PATH")),
            ("SCHTASKS_DIR", tasks),
        };

        Assert.Equal(0, Checker.Run(Checker.BuiltDir, "--register", env));
        var task = Assert.Single(Directory.GetFiles(tasks));
        var exe = Path.Combine(Checker.BuiltDir, "SGPDF_UpdateCheck.exe");
        Assert.Equal($"\"{exe}\" --scheduled", File.ReadAllText(task).Trim());

        Assert.Equal(0, Checker.Run(Checker.BuiltDir, "--unregister", env));
        Assert.Empty(Directory.GetFiles(tasks));
    }

    [Fact]
    public void RegisterWithoutSchtasksFails()
        => Assert.Equal(1, Checker.Run(Checker.BuiltDir, "--register", ("PATH", Checker.NewFolder())));
}
