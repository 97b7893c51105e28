/*
 * Builds and runs the layout of the modal update notice: a brand-coloured header with the
 * executable's icon, the installed and latest version rows, a note, a skip check box and two flat
 * buttons. The constructor places controls top to bottom with a running y coordinate, sizing each
 * label by measuring its wrapped text at a fixed width, and takes the dialog's final height from
 * the last button. Every pixel value goes through S, which scales 96-DPI numbers to the screen's
 * DPI. The caller reads SkipThisVersion once the dialog has closed.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;

namespace SGPDF_UpdateCheck;

internal sealed class NoticeForm : Form
{
    private static readonly Color Brand       = Color.FromArgb(30, 136, 229);
    private static readonly Color BrandDark   = Color.FromArgb(21, 101, 192);
    private static readonly Color HeadSub     = Color.FromArgb(227, 242, 253);
    private static readonly Color Ink         = Color.FromArgb(43, 52, 68);
    private static readonly Color Muted       = Color.FromArgb(122, 134, 148);

    private readonly CheckBox _skip = new CheckBox();

    public bool SkipThisVersion => _skip.Checked;

    public NoticeForm(Texts t, string installed, string latest)
    {
        Text = Texts.Title;
        FormBorderStyle = FormBorderStyle.FixedDialog;
        MaximizeBox = MinimizeBox = false;
        ShowInTaskbar = true;
        StartPosition = FormStartPosition.CenterScreen;
        TopMost = true;
        BackColor = Color.White;
        // Automatic scaling is off because every size below is already scaled by S, and both
        // together would enlarge the layout twice.
        AutoScaleMode = AutoScaleMode.None;

        // There is no bundled .ico, so lift the icon out of this executable.
        var exe = Application.ExecutablePath ?? "";
        try
        {
            // ExtractAssociatedIcon can return null, and the ?? keeps the form's current icon in
            // that case.
            Icon = Icon.ExtractAssociatedIcon(exe) ?? Icon;
        }
        catch
        {
            // Keep the generic icon.
        }

        var body = MakeFont(t.FontFamily, 9.5f, FontStyle.Regular);
        // The bold and heading fonts are derived from the body font's family, so a fallback family
        // chosen by MakeFont carries over to them.
        var bodyBold = new Font(body, FontStyle.Bold);
        var heading = new Font(body.FontFamily, 13f, FontStyle.Bold);
        Font = body;

        // At 144 DPI, W = S(440) = 660, pad = 33 and inner = 594, so all three columns scale
        // together.
        int W = S(440);
        int pad = S(22);
        int inner = W - pad * 2;

        // --- Header band: the icon on the brand, heading + subtitle beside it ---
        var band = new Panel { BackColor = Brand, Location = new Point(0, 0), Width = W };
        Controls.Add(band);

        int badgeSize = S(40);
        var badge = new PictureBox
        {
            Size = new Size(badgeSize, badgeSize),
            SizeMode = PictureBoxSizeMode.Zoom,
            BackColor = Brand,
        };
        try
        {
            badge.Image = Icon.ExtractAssociatedIcon(exe)?.ToBitmap();
        }
        catch
        {
            // A missing picture just leaves a flat square of brand colour.
        }
        band.Controls.Add(badge);

        int textX = pad + badgeSize + S(14);
        int textW = W - textX - pad;
        int titleY = S(18);
        var title = AddLabel(band, t.Heading, heading, Color.White, Brand, textX, titleY, textW);
        int subY = title.Bottom + S(4);
        var sub = AddLabel(band, t.Sub, body, HeadSub, Brand, textX, subY, textW);
        // The band height is whichever ends lower, the subtitle or the badge with its top margin,
        // plus a bottom margin. For example, at 96 DPI a subtitle ending at 70 gives max(70, 58) +
        // 18 = 88.
        band.Height = Math.Max(sub.Bottom, S(18) + badgeSize) + S(18);
        // The badge can only be centred vertically after the band height is known, so it is placed
        // last.
        badge.Location = new Point(pad, (band.Height - badgeSize) / 2);

        int y = band.Bottom + S(20);

        // --- Current → Latest, two label/value rows so a long version never collides ---
        int labelW = Math.Max(Measure(t.Current, body, inner).Width,
                              Measure(t.Latest, bodyBold, inner).Width) + S(18);
        // labelW is the width of the wider of the two captions, so both version values start in
        // one column after an 18-pixel gap.
        var current = AddLabel(this, t.Current, body, Muted, Color.White, pad, y, labelW);
        AddLabel(this, installed, body, Ink, Color.White, pad + labelW, y, inner - labelW);
        y = current.Bottom + S(6);

        var latestLabel = AddLabel(this, t.Latest, bodyBold, Ink, Color.White, pad, y, labelW);
        AddLabel(this, latest, bodyBold, BrandDark, Color.White, pad + labelW, y, inner - labelW);
        y = latestLabel.Bottom + S(16);

        // --- Desktop note ---
        y = AddLabel(this, t.Note, body, Muted, Color.White, pad, y, inner).Bottom + S(14);

        // --- "Don't notify me about this version" ---
        _skip.Text = t.Skip;
        _skip.Font = body;
        _skip.ForeColor = Ink;
        _skip.AutoSize = false;
        _skip.Location = new Point(pad, y);
        // The height is measured at a width S(24) narrower than the control, leaving room for the
        // check mark beside the text, so wrapped text gets enough lines.
        _skip.Size = new Size(inner, Measure(t.Skip, body, inner - S(24)).Height + S(6));
        Controls.Add(_skip);
        y = _skip.Bottom + S(18);

        // --- Actions: flat buttons ---
        var later = MakeButton(t.Later, body, Color.FromArgb(240, 244, 248),
                               Color.FromArgb(68, 81, 94), Color.FromArgb(201, 218, 236));
        later.Click += (_, _) => Close();

        var open = MakeButton(t.Open, bodyBold, Brand, Color.White, BrandDark);
        open.Click += (_, _) =>
        {
            // UseShellExecute lets a URL open in the default browser instead of being run as a
            // file. The form closes whether or not the browser started.
            try { Process.Start(new ProcessStartInfo(Program.DownloadPage) { UseShellExecute = true }); }
            catch { /* No browser to open */ }
            Close();
        };

        // Later sits flush with the right margin, and Open is placed to its left with an 8-pixel
        // gap.
        later.Location = new Point(W - pad - later.Width, y);
        open.Location  = new Point(later.Left - S(8) - open.Width, y);
        Controls.Add(open);
        Controls.Add(later);
        // Enter triggers Open and Escape triggers Later.
        AcceptButton = open;
        CancelButton = later;

        // The width stays W, and the height ends one padding below the buttons.
        ClientSize = new Size(W, later.Bottom + pad);
    }

    protected override void OnShown(EventArgs e)
    {
        base.OnShown(e);

        // A fresh form is not guaranteed foreground focus.
        try { Activate(); } catch { /* Best effort */ }
    }

    /// <summary>Scales a 96-DPI pixel value for the current monitor.</summary>
    private int S(int v)
    {
        // A fresh Graphics is created per call to read the DPI. At 120 DPI, S(22) = round(27.5) =
        // 28.
        using var g = CreateGraphics();
        return (int)Math.Round(v * g.DpiX / 96.0);
    }

    /// <summary>The requested UI font; falls back to the message box font when it is substituted.</summary>
    private static Font MakeFont(string family, float size, FontStyle style)
    {
        var font = new Font(family, size, style);
        // When a requested family is missing, GDI+ substitutes another one and Name no longer
        // matches. That font is disposed before the fallback is built.
        if (string.Equals(font.Name, family, StringComparison.OrdinalIgnoreCase)) return font;

        font.Dispose();
        return new Font(SystemFonts.MessageBoxFont?.FontFamily ?? FontFamily.GenericSansSerif,
                        size, style);
    }

    /// <summary>
    /// The width is fixed and the height is unbounded, so the result is the wrapped text's height
    /// without the renderer's extra padding.
    /// </summary>
    private static Size Measure(string text, Font font, int width)
        => TextRenderer.MeasureText(text, font, new Size(width, int.MaxValue),
                                    TextFormatFlags.WordBreak | TextFormatFlags.NoPadding);

    private static Label AddLabel(Control parent, string text, Font font, Color fore,
                                  Color back, int x, int y, int width)
    {
        // The label keeps the given width and takes the measured height plus 2. UseMnemonic is
        // false so an & in a version or text shows literally.
        var size = Measure(text, font, width);
        var label = new Label
        {
            Text = text,
            Font = font,
            ForeColor = fore,
            BackColor = back,
            AutoSize = false,
            UseMnemonic = false,
            Location = new Point(x, y),
            Size = new Size(width, size.Height + 2),
        };
        parent.Controls.Add(label);

        return label;
    }

    private Button MakeButton(string text, Font font, Color back, Color fore, Color border)
    {
        // Buttons are at least 96×34 at 96 DPI, or otherwise the text size plus 28 and 14 of
        // padding. Text 120 pixels wide gives a width of 148.
        var textSize = TextRenderer.MeasureText(text, font);
        var button = new Button
        {
            Text = text,
            Font = font,
            BackColor = back,
            ForeColor = fore,
            FlatStyle = FlatStyle.Flat,
            UseMnemonic = false,
            Cursor = Cursors.Hand,
            Size = new Size(Math.Max(S(96), textSize.Width + S(28)),
                            Math.Max(S(34), textSize.Height + S(14))),
        };
        button.FlatAppearance.BorderColor = border;

        return button;
    }
}
