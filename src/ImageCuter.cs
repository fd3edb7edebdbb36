/*
 * Makes a 32-bit ARGB copy of an image with one corner rounded off. CreateRoundedCorner draws the
 * source onto a new bitmap and puts a circle centre radius pixels in from the chosen corner.
 * Inside the radius-by-radius square at that corner, it clears each pixel whose centre lies
 * outside the circle, leaving the source unchanged.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;

namespace RennoDor
{
    /// <summary>
    /// 图片圆角裁剪
    /// </summary>
    public class ImageCuter
    {
        public enum Position
        {
            TopLeft,
            TopRight,
            BottomLeft,
            BottomRight
        }

        //返回新图片：该角四分之一圆以外的像素变为透明
        public static Image CreateRoundedCorner(Image image, int radius, Position position)
        {
            Bitmap result = new Bitmap(image.Width, image.Height, PixelFormat.Format32bppArgb);
            using (Graphics graphics = Graphics.FromImage(result))
            {
                graphics.DrawImage(image, 0, 0, image.Width, image.Height);
            }
            bool left = position == Position.TopLeft || position == Position.BottomLeft;
            bool top = position == Position.TopLeft || position == Position.TopRight;
            int centerX = left ? radius : image.Width - radius;
            int centerY = top ? radius : image.Height - radius;
            int startX = left ? 0 : centerX;
            int startY = top ? 0 : centerY;
            // The bounds are clamped to the image, so a radius larger than the image only visits
            // pixels that exist.
            for (int y = Math.Max(startY, 0); y < Math.Min(startY + radius, image.Height); y++)
            {
                for (int x = Math.Max(startX, 0); x < Math.Min(startX + radius, image.Width); x++)
                {
                    // Pixel centres are used. With radius 10 and TopLeft, pixel (0,0) is about
                    // 13.4 from (10,10) and becomes transparent, while (5,5) at about 6.4 stays.
                    double dx = x + 0.5 - centerX;
                    double dy = y + 0.5 - centerY;
                    if (dx * dx + dy * dy > (double)radius * radius)
                    {
                        result.SetPixel(x, y, Color.Transparent);
                    }
                }
            }
            return result;
        }
    }
}
