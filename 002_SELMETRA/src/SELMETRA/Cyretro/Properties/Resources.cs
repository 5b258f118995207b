using System.Drawing;

namespace SELMETRA.Cyretro.Properties
{
    /// <summary>
    /// Images compiled into the program.
    /// </summary>
    internal static class Resources
    {
        internal static Bitmap liveViewX
        {
            get
            {
                return new Bitmap(typeof(Resources).Assembly.GetManifestResourceStream("SELMETRA.Cyretro.Properties.liveViewX.png"));
            }
        }
    }
}
