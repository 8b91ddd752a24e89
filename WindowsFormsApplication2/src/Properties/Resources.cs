using System.Drawing;

namespace WindowsFormsApplication2.Properties
{
    // The status images of the tree and the group grid: blank placeholders.
    internal class Resources
    {
        internal static Bitmap normal { get { return new Bitmap(16, 16); } }
        internal static Bitmap unreachable { get { return new Bitmap(16, 16); } }
        internal static Bitmap warning { get { return new Bitmap(16, 16); } }
        internal static Bitmap verload { get { return new Bitmap(16, 16); } }
    }
}
