/*
 * Implements captcha(), which draws the attribute value as warped text on a hatched 140 by 50
 * bitmap and saves it as a JPEG. The file is named by the single parameter. The font size is first
 * found by shrinking until the text fits the width. The text path is then warped using randomly
 * displaced corners, and noise is added as small ellipses drawn with the same brush as the text.
 * On success an empty string is returned.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;

namespace CodeMessages
{
    internal class CaptchaFormatter : AttributeFormatterBase, IFormatter
    {
        /// <summary>
        /// These fields fix the image size in pixels. The fit loop, the warp corners and the noise
        /// count all derive from them.
        /// </summary>
        private int width = 140;
        private int height = 50;

        /// <summary>
        /// One Random per instance supplies both the warp offsets and the noise positions.
        /// </summary>
        private Random random = new Random();
        /// <summary>
        /// Returns the definition of the CAPTCHA() formatter.
        /// </summary>

        public string GetDefinition()
        {
            string definition = "<rsb:info title='[rss:attr | captcha([filename])]' desc='Returns a captcha image.  If the file name is not defined the result will be streamed.'><ns prefix='Graphic'    name='http://formatters.example/graphics' /><input name='filename' desc='The optional file name to write the image to.' /><output desc='The captcha.'/></rsb:info>";
            return definition;
        }

        /// <summary>
        /// Calculates the value of CAPTCHA() formatter.
        /// </summary>
        /// <param name="value">attribute value before formatting</param>
        /// <param name="parameters">Parameters for CAPTCHA()</param>
        /// <returns>attribute value after formatting</returns>

        public override string Format(string value, string[] parameters)
        {
            string text = value;
            string fileName = "";
            // A filename is taken only when exactly one parameter is given. With none or several,
            // fileName stays empty and the later check throws.
            if (parameters.Length == 1)
            {
                fileName = parameters[0];
            }
            Bitmap bitmap = new Bitmap(this.width, height, PixelFormat.Format32bppArgb);
            Graphics graphics = Graphics.FromImage(bitmap);
            graphics.SmoothingMode = SmoothingMode.AntiAlias;
            Rectangle rect = new Rectangle(0, 0, this.width, height);
            HatchBrush brush = new HatchBrush(HatchStyle.Weave, Color.LightGray, Color.White);
            graphics.FillRectangle(brush, rect);
            // Starting one above the height means the first pass of the loop measures at the full
            // height of 50.
            float fontSize = rect.Height + 1;
            Font font;
            SizeF size;
            // The font shrinks one point at a time until the measured text is no wider than 140.
            // Text that never fits drives the size to zero, where the Font constructor throws.
            do
            {
                fontSize--;
                font = new Font("Verdana", fontSize, FontStyle.Bold);
                size = graphics.MeasureString(text, font);
            }
            while (size.Width > rect.Width);
            // The text path uses a font 5 points larger than the size that passed the width check,
            // centred in rect by format.
            font = new Font("Verdana", fontSize + 5f, FontStyle.Bold);
            StringFormat format = new StringFormat();
            format.Alignment = StringAlignment.Center;
            format.LineAlignment = StringAlignment.Center;
            GraphicsPath path = new GraphicsPath();
            path.AddString(text, font.FontFamily, (int)font.Style, font.Size, rect, format);
            float warpFactor = 4f;
            PointF[] points = new PointF[4];
            // Each corner is moved inward by a random amount of up to a quarter of the image size.
            // That is at most 139 / 4 = 34.75 pixels horizontally and 49 / 4 = 12.25 pixels
            // vertically.
            points[0] = new PointF(this.random.Next(rect.Width) / warpFactor, this.random.Next(rect.Height) / warpFactor);
            points[1] = new PointF(rect.Width - this.random.Next(rect.Width) / warpFactor, this.random.Next(rect.Height) / warpFactor);
            points[2] = new PointF(this.random.Next(rect.Width) / warpFactor, rect.Height - this.random.Next(rect.Height) / warpFactor);
            points[3] = new PointF(rect.Width - this.random.Next(rect.Width) / warpFactor, rect.Height - this.random.Next(rect.Height) / warpFactor);
            Matrix matrix = new Matrix();
            matrix.Translate(0f, 0f);
            // The perspective warp maps rect onto the four displaced corners, which distorts the
            // text outline.
            path.Warp(points, rect, matrix, WarpMode.Perspective, 0f);
            brush = new HatchBrush(HatchStyle.LargeConfetti, Color.LightSlateGray, Color.DarkGray);
            graphics.FillPath(brush, path);
            int maxDimension = Math.Max(rect.Width, rect.Height);
            // The noise count is 140 * 50 / 30, truncated to 233 ellipses. Each side is
            // random.Next(140 / 50), that is random.Next(2), so every ellipse is 0 or 1 pixel
            // across.
            for (int count = 0; count < (int)(rect.Width * rect.Height / 30f); count++)
            {
                int x = this.random.Next(rect.Width);
                int y = this.random.Next(rect.Height);
                int ellipseWidth = this.random.Next(maxDimension / 50);
                int ellipseHeight = this.random.Next(maxDimension / 50);
                graphics.FillEllipse(brush, x, y, ellipseWidth, ellipseHeight);
            }
            font.Dispose();
            brush.Dispose();
            graphics.Dispose();
            // This check runs only after drawing. With no filename the call ends in an exception
            // and no file is written.
            if (fileName.Equals(""))
            {
                throw new CacheException("Captcha", "To use Captcha outside of web context, please provide a filename");
            }
            // The image is always written in JPEG format, whatever extension the file name
            // carries.
            bitmap.Save(fileName, ImageFormat.Jpeg);
            return "";
        }
    }
}
