/*
 * Turns a pair of System.Drawing bitmaps into WPF objects for drawing a graph point: the image
 * becomes a frozen bitmap source and the mask a frozen geometry of one-pixel-high row runs used as
 * a clip.
 */
using System.IO;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace MELDARIA.EQCtrl
{
    /// <summary>
    /// Image of a graph point made from a resource bitmap and its mask: Source is the bitmap and
    /// Clip the area of the dark, opaque pixels of the mask, so only the point's shape shows.
    /// </summary>
    public class EQBitmap
    {
        public ImageSource Source { get; private set; }
        public Geometry Clip { get; private set; }

        public EQBitmap(System.Drawing.Bitmap bmpImage, System.Drawing.Bitmap bmpMask)
        {
            Source = ToBitmapSource(bmpImage);
            Clip = ToGeometry(bmpMask);
        }

        public EQBitmap(ImageSource source, Geometry clip)
        {
            Source = source;
            Clip = clip;
        }

        private static ImageSource ToBitmapSource(System.Drawing.Bitmap bmp)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                // Round trip through PNG in memory. OnLoad caching reads the whole stream during
                // EndInit, so the stream can be disposed on return, and Freeze lets the image be
                // used across threads.
                bmp.Save(ms, System.Drawing.Imaging.ImageFormat.Png);
                ms.Position = 0;
                BitmapImage image = new BitmapImage();
                image.BeginInit();
                image.CacheOption = BitmapCacheOption.OnLoad;
                image.StreamSource = ms;
                image.EndInit();
                image.Freeze();
                return image;
            }
        }

        private static Geometry ToGeometry(System.Drawing.Bitmap bmpMask)
        {
            GeometryGroup group = new GeometryGroup();
            for (int y = 0; y < bmpMask.Height; y++)
            {
                int nStart = -1;
                // x runs one past the last column as an always-outside sentinel, so a run touching
                // the right edge is still closed and added.
                for (int x = 0; x <= bmpMask.Width; x++)
                {
                    bool bInside = false;
                    if (x < bmpMask.Width)
                    {
                        System.Drawing.Color c = bmpMask.GetPixel(x, y);
                        // A pixel counts when it is not fully transparent and its R+G+B is below
                        // 384, about half of white's 765.
                        bInside = c.A > 0 && (c.R + c.G + c.B) < 384;
                    }
                    if (bInside && nStart < 0)
                    {
                        nStart = x;
                    }
                    else if (!bInside && nStart >= 0)
                    {
                        // Example: inside pixels at x = 2, 3, 4 on row 5 close at x = 5 and give
                        // Rect(2, 5, 3, 1).
                        group.Children.Add(new RectangleGeometry(new Rect(nStart, y, x - nStart, 1)));
                        nStart = -1;
                    }
                }
            }
            group.Freeze();
            return group;
        }
    }
}
