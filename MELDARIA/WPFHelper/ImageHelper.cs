using System;
using System.IO;
using System.Windows.Media.Imaging;

namespace MELDARIA.WPFHelper
{
    public static class ImageHelper
    {
        /// <summary>
        /// A WPF image of a GDI+ bitmap (a picture of the resources), frozen so that any thread
        /// may use it.
        /// </summary>
        public static BitmapSource ConvertToBitmapSource(System.Drawing.Bitmap bitmap)
        {
            using (MemoryStream stream = new MemoryStream())
            {
                bitmap.Save(stream, System.Drawing.Imaging.ImageFormat.Png);
                stream.Position = 0;
                BitmapFrame frame = BitmapFrame.Create(stream, BitmapCreateOptions.None, BitmapCacheOption.OnLoad);
                frame.Freeze();
                return frame;
            }
        }
    }
}
