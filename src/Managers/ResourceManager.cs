using System;
using System.Windows.Media.Imaging;

namespace Mellaza.Managers
{
    class ResourceManager
    {
        public static BitmapImage GetBitmapImage(byte[] data) { throw new NotImplementedException(); }
    }
}
