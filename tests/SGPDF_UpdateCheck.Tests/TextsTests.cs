/*
 * Checks how Texts maps the UI culture to a supported language, and that only exact tags, compared
 * without regard to case, count as supported.
 */
using System.Globalization;
using Xunit;

namespace SGPDF_UpdateCheck.Tests;

public class TextsTests
{
    [Theory]
    [InlineData("zh-TW", "zh-TW")]
    [InlineData("zh-HK", "zh-TW")]
    [InlineData("zh-SG", "zh-CN")]
    [InlineData("de-AT", "de-DE")]
    [InlineData("es-MX", "es")]
    [InlineData("pt-BR", "en-US")]
    public void SystemLanguageFollowsTheUiCulture(string culture, string expected)
    {
        var saved = CultureInfo.CurrentUICulture;
        CultureInfo.CurrentUICulture = new CultureInfo(culture);
        // The culture is restored in finally so a failed assertion doesn't leak it into later
        // tests on this thread.
        try
        {
            Assert.Equal(expected, Texts.ResolveSystemLanguage());
        }
        finally
        {
            CultureInfo.CurrentUICulture = saved;
        }
    }

    [Fact]
    public void OnlyExactTagsAreSupportedAndOthersFallBackToEnglish()
    {
        Assert.True(Texts.IsSupported("ko-KR"));
        Assert.True(Texts.IsSupported("KO-kr"));
        Assert.False(Texts.IsSupported("ko"));
        Assert.False(Texts.IsSupported(null));

        // An unsupported tag gets the English texts.
        Assert.Equal("Later", Texts.For("xx-YY").Later);
    }
}
