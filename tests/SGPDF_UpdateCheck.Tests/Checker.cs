using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace SGPDF_UpdateCheck.Tests;

/// <summary>Runs the built checker under Mono, as a user or the scheduled task would.</summary>
internal static class Checker
{
    /// <summary>
    /// The test output folder, which also holds the built SGPDF_UpdateCheck.exe.
    /// </summary>
    public static readonly string BuiltDir = AppContext.BaseDirectory;

    /// <summary>
    /// Walks up from BuiltDir to the first folder that has stubs/; throws once the root is passed.
    /// </summary>
    public static readonly string RepoDir = FindRepo(BuiltDir);

    public static string NewFolder()
    {
        // The GUID in "N" form is 32 hex digits, so parallel tests do not share a folder.
        var dir = Path.Combine(Path.GetTempPath(), "sgpdf-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        return dir;
    }

    /// <summary>Runs the checker in <paramref name="dir"/>; a run past the limit (such as a
    /// notice nobody closes) is killed and fails the test.</summary>
    public static int Run(string dir, string args, params (string Name, string Value)[] env)
        => Start("mono", $"\"{Path.Combine(dir, "SGPDF_UpdateCheck.exe")}\" {args}", 60, env);

    public static int Start(string file, string args, int seconds, params (string Name, string Value)[] env)
    {
        var info = new ProcessStartInfo(file, args) { UseShellExecute = false };
        // Entries are laid over the inherited environment; a name such as PATH replaces the
        // inherited value.
        foreach (var (name, value) in env) info.EnvironmentVariables[name] = value;

        using var process = Process.Start(info)!;
        // On timeout the process is killed before the test fails, so no stray checker or build
        // keeps running.
        if (!process.WaitForExit(seconds * 1000))
        {
            process.Kill();
            Assert.Fail($"{file} {args} was still running after {seconds} s");
        }

        return process.ExitCode;
    }

    private static string FindRepo(string dir)
    {
        while (!Directory.Exists(Path.Combine(dir, "stubs")))
            dir = Path.GetDirectoryName(dir) ?? throw new DirectoryNotFoundException("stubs/");
        return dir;
    }
}
