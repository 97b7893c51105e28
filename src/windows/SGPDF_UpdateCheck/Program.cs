using System;
using System.IO;
using System.Diagnostics;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Reflection;
using System.Text.Json;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;

namespace SGPDF_UpdateCheck;

internal static class Program
{
    internal const string SiteUrl    = "https://updates.example";
    internal const string DownloadPage = SiteUrl + "/#download";

    private const string VersionUrl   = SiteUrl + "/version";
    private const string MainExeName  = "SG_PDF_Pro.exe";
    private const string MainDllName  = "SG_PDF_Pro.dll";
    /// <summary>
    /// Scheduled runs stay silent until 72 hours have passed since the last successful fetch.
    /// </summary>
    private static readonly TimeSpan CheckInterval = TimeSpan.FromHours(72);

    /// <summary>
    /// The only network-read version shape this checker uses, so the comparison below never
    /// receives a deceiving format. Normal .NET/Windows parsing accepts whitespace, plus/minus
    /// signs and Unicode digits; this checker must never invent rank from those.
    /// </summary>
    private static readonly Regex VersionShape = new Regex(
        @"^\d{1,4}(\.\d{1,4}){1,3}$",
        RegexOptions.CultureInvariant);

    [STAThread]
    private static int Main(string[] args)
    {
        // Running with no arguments behaves like the scheduled run, which means it is throttled
        // and honours a skipped version.
        var mode = args.Length > 0 ? args[0].Trim().ToLowerInvariant() : "--scheduled";

        try
        {
            return mode switch
            {
                "--register" =>
                    ScheduledTask.Register(Application.ExecutablePath
                        ?? Path.Combine(AppContext.BaseDirectory, "SGPDF_UpdateCheck.exe")) ? 0 : 1,
                "--unregister" => Do(() => ScheduledTask.Unregister()),
                "--now" => Run(force: true),
                _ => Run(force: false),
            };
        }
        catch
        {
            // The checker is a background helper — it must never surface a crash of its own.
            return 1;
        }
    }

    /// <summary>Runs a void method and returns 0, so every switch arm stays an expression.</summary>
    private static int Do(Action action)
    {
        action();

        return 0;
    }

    private static int Run(bool force)
    {
        // Two of these running at once is waste, nothing more: the worst race is a duplicate
        // notice or a double open of the same download page.

        using var mutex = new Mutex(false, @"Local\SGPDF_UpdateCheck");
        bool owned;
        try
        {
            // A zero timeout never blocks: a second copy sees the lock held and exits at once.
            owned = mutex.WaitOne(0);
        }
        catch (AbandonedMutexException)
        {
            // An earlier copy died while holding it; the lock is still ours to take.
            owned = true;
        }
        // When the lock was not taken, this returns before the try, so ReleaseMutex only runs for
        // the owner.
        if (!owned) return 0;

        try
        {
            var installed = InstalledVersion();
            if (installed is null) return 0; // Running loose, so there is no release to compare with.

            var state = CheckState.Load();
            var now = DateTime.UtcNow;

            // The check is skipped only when the last check lies in the past. A timestamp in the
            // future, as after a clock set back, lets the check run rather than suppressing it
            // indefinitely.
            if (!force
                && state.LastCheckUtc is { } last
                && last <= now
                && now - last < CheckInterval) return 0;

            var latest = FetchLatest(installed);
            if (latest is null) return 0;

            // The timestamp is written before the comparison, so checking never grows chattier.
            state.LastCheckUtc = now;
            state.Save();

            // Both versions have exactly three parts here, so a fourth part on the server never
            // ranks a release higher.
            if (latest <= installed) return 0;

            // ToString(3) throws unless Build is defined; Normalize guarantees that it is.
            var latestStr = latest.ToString(3);
            // "--now" ignores a skipped version so that a manual check always reports.
            if (!force && string.Equals(state.SkippedVersion, latestStr, StringComparison.Ordinal))
                return 0;

            return ShowNotice(installed, latest, latestStr, state);
        }
        finally
        {
            mutex.ReleaseMutex();
        }
    }

    private static int ShowNotice(Version installed, Version latest, string latestStr,
        CheckState state)
    {
        // WinForms is set up only on the path that actually shows a window.
        ApplicationConfiguration.Initialize();

        var texts = Texts.For(UiLanguage());
        using var notice = new NoticeForm(texts, installed.ToString(3), latestStr);
        notice.ShowDialog();

        // The skip choice is saved after the dialog closes, whichever button closed it.
        if (notice.SkipThisVersion)
        {
            state.SkippedVersion = latestStr;
            state.Save();
        }

        return 0;
    }

    /// <summary>
    /// A two- to four-part numeric release version is the only thing this checker believes.
    /// Anything else — stray text, inflated digits, an empty body — is not a release.
    /// </summary>
    internal static Version? CleanVersion(string? raw)
    {
        if (raw is null) return null;

        var trimmed = raw.Trim();
        if (trimmed.Length > 20 || !VersionShape.IsMatch(trimmed)
            || !Version.TryParse(trimmed, out var version)) return null;

        // "1.2" and "1.2.0" plainly name the same release.
        return Normalize(version);
    }

    /// <summary>
    /// The revision is dropped and a missing build becomes 0, so "1.2" becomes 1.2.0.
    /// </summary>
    private static Version Normalize(Version v) => new(v.Major, v.Minor, Math.Max(v.Build, 0));

    /// <summary>
    /// The same yardstick the app reports in its menu: the engine's AssemblyVersion. The
    /// launcher's file version is only the fallback.
    /// </summary>
    private static Version? InstalledVersion()
    {
        var dir = AppContext.BaseDirectory;
        // Without the main executable beside this helper, there is nothing installed to compare
        // against.
        if (!File.Exists(Path.Combine(dir, MainExeName))) return null;

        try
        {
            var dll = Path.Combine(dir, MainDllName);
            var name = AssemblyName.GetAssemblyName(dll);
            if (name.Version is not null) return Normalize(name.Version);
        }
        catch
        {
            // Fall through to the launcher's own stamp.
        }

        try
        {
            var info = FileVersionInfo.GetVersionInfo(Path.Combine(dir, MainExeName));
            return new Version(info.FileMajorPart, info.FileMinorPart, info.FileBuildPart);
        }
        catch
        {
            return null;
        }
    }

    /// <summary>Returns the latest Windows version, or null when it cannot be had cleanly.</summary>
    private static Version? FetchLatest(Version installed)
    {
        try
        {
            using var handler = new HttpClientHandler
            {
                AllowAutoRedirect = false, // A 30x body is never a version number on its own.
            };
            using var http = new HttpClient(handler)
            {
                Timeout = TimeSpan.FromSeconds(12),
                MaxResponseContentBufferSize = 4096, // The payload is a small JSON body; no file can pose as a version number.
            };
            http.DefaultRequestHeaders.UserAgent.ParseAdd("SGPDF-UpdateCheck/" + installed.ToString(3));
            http.DefaultRequestHeaders.CacheControl = new CacheControlHeaderValue { NoCache = true };

            // The site publishes one JSON document with a version per platform; this checker
            // reads its own "windows" entry and nothing else.
            // A fixed literal: nothing under this process's control reaches the network request.
            using var doc = JsonDocument.Parse(http.GetStringAsync(VersionUrl).GetAwaiter().GetResult());
            if (doc.RootElement.ValueKind == JsonValueKind.Object
                && doc.RootElement.TryGetProperty("windows", out var windows)
                && windows.ValueKind == JsonValueKind.String)
            {
                // The value must pass CleanVersion; a number or nested object under "windows" is
                // not accepted.
                return CleanVersion(windows.GetString());
            }

            return null;
        }
        catch
        {
            // No connectivity or no such release yet — stay quiet and try again on the next run.
            return null;
        }
    }

    /// <summary>The language the app itself would show, read from its own settings file.</summary>
    private static string UiLanguage()
    {
        try
        {
            var path = Path.Combine(CheckState.DirectoryPath, "settings.json");
            if (File.Exists(path))
            {
                using var doc = JsonDocument.Parse(File.ReadAllText(path));
                if (doc.RootElement.ValueKind == JsonValueKind.Object
                    && doc.RootElement.TryGetProperty("Language", out var lang)
                    && lang.ValueKind == JsonValueKind.String
                    && Texts.IsSupported(lang.GetString()))
                    return lang.GetString()!;
            }
        }
        catch
        {
            // An unreadable settings file just means following Windows like a fresh install does.
        }

        return Texts.ResolveSystemLanguage();
    }
}
