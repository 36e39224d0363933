using System.Drawing;

namespace NavPopupFinderNET.Properties
{
    /// <summary>
    /// The button images, embedded in the assembly. The PNG files are blank placeholders.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    internal class Resources
    {
        internal static readonly Bitmap form = Load("form.png");
        internal static readonly Bitmap report = Load("report.png");
        internal static readonly Bitmap dataport = Load("dataport.png");
        internal static readonly Bitmap codeunit = Load("codeunit.png");

        private static Bitmap Load(string name)
        {
            return new Bitmap(typeof(Resources).Assembly.GetManifestResourceStream(name));
        }
    }
}
