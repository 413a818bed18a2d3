/*
 * Scales an image file to an exact width and height and returns the result as PNG-encoded bytes.
 * It draws the source onto a new bitmap with anti-aliasing, bicubic interpolation and high-quality
 * pixel offset.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;

namespace VendorHandler.HP.Util
{
    public class ImageUtil
    {
        /// <summary>
        /// Loads an image from disk and returns it scaled to the given size as PNG bytes
        /// </summary>
        public static byte[] ResizeImage(string path, int newWidth, int newHeight)
        {
            // Image.FromFile keeps the file locked while the image exists, and the using block
            // releases it before returning.
            using (Image source = Image.FromFile(path))
            {
                using (Bitmap target = new Bitmap(newWidth, newHeight))
                {
                    using (Graphics graphics = Graphics.FromImage(target))
                    {
                        graphics.SmoothingMode = SmoothingMode.AntiAlias;
                        graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
                        graphics.PixelOffsetMode = PixelOffsetMode.HighQuality;
                        // Drawing into the full target rectangle stretches the image and ignores
                        // its aspect ratio: a 400x200 source drawn at 100x100 is squashed
                        // horizontally.
                        graphics.DrawImage(source, new Rectangle(0, 0, newWidth, newHeight));

                        using (MemoryStream stream = new MemoryStream())
                        {
                            target.Save(stream, ImageFormat.Png);
                            // ToArray copies the bytes, so they outlive the stream disposed just
                            // after.
                            return stream.ToArray();
                        }
                    }
                }
            }
        }
    }
}
