/*
 * Drives the built checker end to end under Mono, each test with its own settings folder, and
 * judges a run by its exit code and by the LastCheckUtc saved in update_check.json. Installation
 * is built once and shared by the class: it copies the build output, builds SG_PDF_Pro 1.2.0 into
 * the same folder, and starts the site from the stubs folder. Serve sets the version that site
 * reports.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net.Sockets;
using System.Text.Json;
using System.Threading;
using Xunit;

namespace SGPDF_UpdateCheck.Tests;

/// <summary>The checker installed beside the stand-in SG_PDF_Pro 1.2.0, with the stand-in site up.</summary>
public sealed class Installation : IDisposable
{
    public readonly string Dir = Checker.NewFolder();
    public readonly string SiteDir = Checker.NewFolder();
    private readonly Process _site;

    public Installation()
    {
        foreach (var file in Directory.GetFiles(Checker.BuiltDir))
            File.Copy(file, Path.Combine(Dir, Path.GetFileName(file)));
        var app = Path.Combine(Checker.RepoDir, "stubs", "SG_PDF_Pro");
        Assert.Equal(0, Checker.Start("dotnet", $"build \"{app}\" -p:Version=1.2.0 -o \"{Dir}\"", 300));

        _site = Process.Start(new ProcessStartInfo(
            Path.Combine(Checker.RepoDir, "stubs", "update-site", "serve"), $"\"{SiteDir}\"")
            { UseShellExecute = false })!;
        // Polls port 443 every 500 ms; once 60 tries fail or the site process exits, the
        // SocketException escapes and the fixture fails.
        for (var tries = 0; ; tries++)
        {
            try
            {
                using var probe = new TcpClient("127.0.0.1", 443);
                break;
            }
            catch (SocketException) when (tries < 60 && !_site.HasExited)
            {
                Thread.Sleep(500);
            }
        }
    }

    public void Serve(string windows) => File.WriteAllText(Path.Combine(SiteDir, "version"), $"{{\"windows\": \"{windows}\"}}");

    public void Dispose()
    {
        _site.Kill();
        _site.Dispose();
    }
}

public class CheckTests : IClassFixture<Installation>
{
    private readonly Installation _installed;
    /// <summary>
    /// A fresh folder per test, since xUnit builds this class anew for each test while sharing the
    /// Installation.
    /// </summary>
    private readonly string _settings = Checker.NewFolder();

    public CheckTests(Installation installed) => _installed = installed;

    private string StateFile => Path.Combine(_settings, "update_check.json");

    private int Run(string args) => Checker.Run(_installed.Dir, args, ("SGPDF_SETTINGS_DIR", _settings));

    private string? LastCheck()
        => JsonDocument.Parse(File.ReadAllText(StateFile)).RootElement.GetProperty("LastCheckUtc").GetString();

    [Fact]
    public void NowWithNothingNewerRecordsTheCheckQuietly()
    {
        _installed.Serve("1.2.0");

        Assert.Equal(0, Run("--now"));
        Assert.NotNull(LastCheck());
    }

    [Fact]
    public void WithinSeventyTwoHoursOnlyNowChecks()
    {
        _installed.Serve("1.2.0");
        var hourAgo = DateTime.UtcNow.AddHours(-1).ToString("o");
        File.WriteAllText(StateFile, $"{{\"LastCheckUtc\": \"{hourAgo}\"}}");
        var before = File.ReadAllText(StateFile);

        // With the last check an hour old, a plain run leaves the file unchanged byte for byte.
        Assert.Equal(0, Run(""));
        Assert.Equal(before, File.ReadAllText(StateFile));

        Assert.Equal(0, Run("--now"));
        Assert.NotEqual(hourAgo, LastCheck());
    }

    [Fact]
    public void SkippedVersionOpensNoNotice()
    {
        _installed.Serve("1.3.0");
        File.WriteAllText(StateFile, "{\"SkippedVersion\": \"1.3.0\"}");

        // Had a notice opened, the run would outlast Checker's 60 s limit and fail.
        Assert.Equal(0, Run("--scheduled"));
        Assert.NotNull(LastCheck());
    }

    [Fact]
    public void WithoutTheMainApplicationNothingIsWritten()
    {
        // BuiltDir has no SG_PDF_Pro beside the checker, so nothing may appear in the settings
        // folder.
        Assert.Equal(0, Checker.Run(Checker.BuiltDir, "--now", ("SGPDF_SETTINGS_DIR", _settings)));
        Assert.Empty(Directory.GetFileSystemEntries(_settings));
    }
}
