/*
 * Round-trips CheckState through update_check.json and checks that a truncated file loads as an
 * empty state.
 */
using System;
using System.IO;
using Xunit;

namespace SGPDF_UpdateCheck.Tests;

public class CheckStateTests
{
    private readonly string _dir = Checker.NewFolder();

    /// <summary>
    /// xUnit builds a new instance per test, so each test points the process-wide variable at its
    /// own empty folder.
    /// </summary>
    public CheckStateTests() => Environment.SetEnvironmentVariable("SGPDF_SETTINGS_DIR", _dir);

    [Fact]
    public void SavedStateLoadsBack()
    {
        var checkedAt = new DateTime(2026, 12, 1, 8, 30, 0, DateTimeKind.Utc);
        new CheckState { LastCheckUtc = checkedAt, SkippedVersion = "1.3.0" }.Save();

        var loaded = CheckState.Load();

        Assert.Equal(checkedAt, loaded.LastCheckUtc);
        Assert.Equal("1.3.0", loaded.SkippedVersion);
    }

    [Fact]
    public void CorruptFileLoadsAsAFreshState()
    {
        // JSON cut off mid-object, so parsing fails.
        File.WriteAllText(Path.Combine(_dir, "update_check.json"), "{\"LastCheckUtc\": 12");

        var loaded = CheckState.Load();

        Assert.Null(loaded.LastCheckUtc);
        Assert.Null(loaded.SkippedVersion);
    }
}
