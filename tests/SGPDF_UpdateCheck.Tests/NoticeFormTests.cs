/*
 * Builds a NoticeForm with German texts and checks, through every control found recursively, that
 * it shows both versions and the German labels and that ticking the skip checkbox turns
 * SkipThisVersion on.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace SGPDF_UpdateCheck.Tests;

public class NoticeFormTests
{
    [Fact]
    public void ShowsBothVersionsInGermanAndTheCheckboxSkipsTheVersion()
    {
        using var notice = new NoticeForm(Texts.For("de-DE"), "1.2.0", "1.3.0");
        var controls = All(notice).ToList();
        var texts = controls.Select(c => c.Text).ToList();

        Assert.Contains("1.2.0", texts);
        Assert.Contains("1.3.0", texts);
        Assert.Contains("Eine neue Version ist verfügbar", texts);
        Assert.Contains("Aktuelle Version", texts);
        Assert.Contains("Website öffnen", texts);
        Assert.Contains("Später", texts);

        Assert.False(notice.SkipThisVersion);
        controls.OfType<CheckBox>().Single(c => c.Text == "Für diese Version nicht mehr erinnern").Checked = true;
        Assert.True(notice.SkipThisVersion);
    }

    /// <summary>
    /// Depth-first: each child, then its own descendants, so controls nested inside panels are
    /// found too.
    /// </summary>
    private static IEnumerable<Control> All(Control parent)
        => parent.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(All(c)));
}
