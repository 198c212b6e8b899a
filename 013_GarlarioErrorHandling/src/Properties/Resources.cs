using System.Drawing;

namespace Garlario.ErrorHandling.Properties
{
    /// <summary>
    /// Images of the error dialog, embedded as Garlario.ErrorHandling.Properties.&lt;name&gt;.png.
    /// </summary>
    internal class Resources
    {
        internal static Bitmap bg_header_1_tile_h
        {
            get { return new Bitmap(typeof(Resources).Assembly.GetManifestResourceStream("Garlario.ErrorHandling.Properties.bg_header_1_tile_h.png")); }
        }
    }
}
