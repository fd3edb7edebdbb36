/*
 * Locks a bitmap as 32-bit ARGB when constructed and copies every pixel into a flat row-major int
 * array. GetPixel and SetPixel work only on that array. UnWrapper copies the array back and
 * unlocks the bitmap, so edits reach the bitmap only then, and it stays locked until UnWrapper is
 * called.
 */
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

namespace RennoDor
{
    /// <summary>
    /// 锁定位图后按像素读写，UnWrapper 写回位图
    /// </summary>
    public class BitmapWrapper
    {
        private Bitmap bitmap;
        private BitmapData bitmapData;
        private int[] pixels;

        public BitmapWrapper(Bitmap bitmap)
        {
            this.bitmap = bitmap;
            bitmapData = bitmap.LockBits(new Rectangle(0, 0, bitmap.Width, bitmap.Height), ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
            pixels = new int[bitmap.Width * bitmap.Height];
            Marshal.Copy(bitmapData.Scan0, pixels, 0, pixels.Length);
        }

        public Color GetPixel(Point p)
        {
            // Pixel (3, 2) in a bitmap 10 pixels wide is entry 2 * 10 + 3 = 23.
            return Color.FromArgb(pixels[p.Y * bitmap.Width + p.X]);
        }

        public void SetPixel(Point p, Color color)
        {
            pixels[p.Y * bitmap.Width + p.X] = color.ToArgb();
        }

        public void UnWrapper()
        {
            Marshal.Copy(pixels, 0, bitmapData.Scan0, pixels.Length);
            bitmap.UnlockBits(bitmapData);
        }
    }
}
