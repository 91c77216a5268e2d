using System.Collections.Generic;
using System.Drawing;

namespace Dravelin.Galactica.Client.Utils
{
    /// <summary>
    /// The images of tree nodes, list items and tool buttons, by name. The product's images are
    /// not at hand: each name gets a blank placeholder of its own.
    /// </summary>
    internal static class GuiResources
    {
        private static readonly Dictionary<string, Image> images = new Dictionary<string, Image>();

        private static Image GetImage(string kind, string name)
        {
            lock (images)
            {
                Image image;
                if (!images.TryGetValue(kind + "/" + name, out image))
                {
                    image = new Bitmap(16, 16);
                    images.Add(kind + "/" + name, image);
                }
                return image;
            }
        }

        public static Image Tree(string name)
        {
            return GetImage("tree", name);
        }

        public static Image GetPropertyImage(string name)
        {
            return GetImage("property", name);
        }

        public static Image GetToolButton(string name)
        {
            return GetImage("toolbutton", name);
        }
    }
}
