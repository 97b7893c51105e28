using System.Windows.Forms;

namespace SGPDF_UpdateCheck;

/// <summary>The start-up that .NET 6+ generates for Windows Forms, written out for net48.</summary>
internal static class ApplicationConfiguration
{
    public static void Initialize()
    {
        Application.EnableVisualStyles();
        // Must run before the first window is created; false selects GDI text rendering.
        Application.SetCompatibleTextRenderingDefault(false);
    }
}
