/*
 * Pins what Program.CleanVersion accepts: two to four numeric parts, with surrounding whitespace
 * trimmed, become a three-part Version, so 1.2 gains a zero and a fourth part is dropped; signs,
 * letters, five parts, 12345.1 or trailing text give null.
 */
using System;
using Xunit;

namespace SGPDF_UpdateCheck.Tests;

public class CleanVersionTests
{
    [Theory]
    [InlineData("1.2", "1.2.0")]
    [InlineData("1.2.0", "1.2.0")]
    [InlineData(" 1.3.7\n", "1.3.7")]
    [InlineData("2026.12.10.1", "2026.12.10")]
    public void TwoToFourNumericPartsAreAReleaseCountedInThree(string raw, string expected)
        => Assert.Equal(Version.Parse(expected), Program.CleanVersion(raw));

    [Theory]
    [InlineData(null)]
    [InlineData("1")]
    [InlineData("+1.2")]
    [InlineData("1.2b")]
    [InlineData("1.2.3.4.5")]
    [InlineData("12345.1")]
    [InlineData("1.2.3.4 and a long tail")]
    public void AnythingElseIsNoRelease(string? raw) => Assert.Null(Program.CleanVersion(raw));
}
