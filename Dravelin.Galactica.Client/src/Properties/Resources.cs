/*
 * Gives bitmaps from the embedded resources with the base name
 * Dravelin.Galactica.Client.Properties.Resources in this assembly. Each property passes its own
 * name to one shared ResourceManager on every read and casts the object it returns to Bitmap.
 */
using System.Drawing;
using System.Resources;

namespace Dravelin.Galactica.Client.Properties
{
    /// <summary>
    /// The images of Properties/Resources.resx.
    /// </summary>
    internal static class Resources
    {
        /// <summary>
        /// The base name must match the name of the embedded .resources data, or lookups throw
        /// MissingManifestResourceException.
        /// </summary>
        private static readonly ResourceManager resourceManager =
            new ResourceManager("Dravelin.Galactica.Client.Properties.Resources", typeof(Resources).Assembly);

        /// <summary>
        /// GetObject returns null for a name the resources lack, and the cast passes that null
        /// through. A stored object of another type makes the cast throw InvalidCastException.
        /// </summary>
        private static Bitmap GetBitmap(string name)
        {
            return (Bitmap)resourceManager.GetObject(name);
        }

        internal static Bitmap AddProfile { get { return GetBitmap("AddProfile"); } }
        internal static Bitmap credentials { get { return GetBitmap("credentials"); } }
        internal static Bitmap delete_2 { get { return GetBitmap("delete_2"); } }
        internal static Bitmap prop_rename { get { return GetBitmap("prop_rename"); } }
        internal static Bitmap prop_service { get { return GetBitmap("prop_service"); } }
        internal static Bitmap splash_logo { get { return GetBitmap("splash_logo"); } }
        internal static Bitmap toolbutton_browse { get { return GetBitmap("toolbutton_browse"); } }
        internal static Bitmap toolbutton_edit_h { get { return GetBitmap("toolbutton_edit_h"); } }
        internal static Bitmap toolbutton_refresh { get { return GetBitmap("toolbutton_refresh"); } }
        internal static Bitmap toolbutton_run { get { return GetBitmap("toolbutton_run"); } }
        internal static Bitmap toolbutton_stop { get { return GetBitmap("toolbutton_stop"); } }
    }
}
