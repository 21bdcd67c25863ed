using System;
using System.IO;
using System.Windows.Media.Imaging;

namespace Mellaza.Managers
{
    class ResourceManager
    {
        /// <summary>
        /// Turns image bytes from Properties.Resources into a frozen BitmapImage, so that it can
        /// be shared across threads.
        /// </summary>
        public static BitmapImage GetBitmapImage(byte[] data)
        {
            BitmapImage image = new BitmapImage();
            using (MemoryStream stream = new MemoryStream(data))
            {
                image.BeginInit();
                image.CacheOption = BitmapCacheOption.OnLoad;
                image.StreamSource = stream;
                image.EndInit();
            }
            image.Freeze();
            return image;
        }
    }
}
