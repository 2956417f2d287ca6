namespace rjo150g {
    using System;
    using System.Web;
    using System.Drawing;
    using System.Drawing.Imaging;
    using System.Drawing.Drawing2D;

    /** 
     * Returns a captcha.
     * <rsb:info title='[rss:attr | captcha([filename])]' desc='Returns a captcha image.  If the file name is not defined the result will be streamed.'><ns prefix='Graphic'    name='http://www.melmetro.com/formatters/graphics' /><input name='filename' desc='The optional file name to write the image to.' /><output desc='The captcha.'/></rsb:info>
     **/
    internal class XCk : Xon , jr {

        /* 
         * Returns an XML documentation string, annotating the method implemented by this class.
         */
        public String xM() {
            String doc = "<rsb:info title='[rss:attr | captcha([filename])]' desc='Returns a captcha image.  If the file name is not defined the result will be streamed.'><ns prefix='Graphic'    name='http://www.melmetro.com/formatters/graphics' /><input name='filename' desc='The optional file name to write the image to.' /><output desc='The captcha.'/></rsb:info>";
            return doc;
        }

        private int imageWidth = 140;
        private int imageHeight = 50;

        System.Random random = new System.Random();

        /**
         * Returns the resulting formatted string.
         *
         * @param  input         The original value.  
         * @param  parameters    Additional parameters specified for this format.
         * @return            The formatted string.
         **/
        public override String Lh(String input, System.String[] parameters) {
            String text = input;
            String fileName = "";
            if (parameters.Length == 1) {
                fileName = parameters[0];
            }
            // The bitmap is disposed at the end, saved or not; the font, the final brush and the graphics
            // are released below.
            Bitmap bitmap = new Bitmap(imageWidth, imageHeight, PixelFormat.Format32bppArgb);
            Graphics graphics = Graphics.FromImage(bitmap);
            graphics.SmoothingMode = SmoothingMode.AntiAlias;
            Rectangle rect = new Rectangle(0, 0, imageWidth, imageHeight);
            HatchBrush brush = new HatchBrush(HatchStyle.Weave, Color.LightGray, Color.White);
            graphics.FillRectangle(brush, rect);
            SizeF size;
            // Starts one point above the rectangle height so the first pass measures at exactly
            // the height, then shrinks by one point until the text fits the width.
            float fontSize = rect.Height + 1;
            Font font = null;
            // With empty text the first measurement already fits, so the loop runs once at the
            // full height.
            do {
                fontSize -= 1;
                font = new Font("Verdana", fontSize, FontStyle.Bold);
                size = graphics.MeasureString(text, font);
            } while (size.Width > rect.Width);
            // Drawn five points larger than the size that fitted, so the text may overrun the
            // width before warping; each font made inside the loop is left undisposed.
            font = new Font("Verdana", fontSize + 5, FontStyle.Bold);
            // set up stringformat
            StringFormat format = new StringFormat();
            format.Alignment = StringAlignment.Center;
            format.LineAlignment = StringAlignment.Center;
            // create a GraphicsPath object
            GraphicsPath path = new GraphicsPath();
            path.AddString(text, font.FontFamily, (int)font.Style, font.Size, rect, format);
            float distortion = 4F;
            // Each corner moves inward by a random amount of up to a quarter of the image side,
            // e.g. up to 35 of 140 pixels across and 12.5 of 50 down.
            PointF[] points = {
                                    new PointF(random.Next(rect.Width) / distortion, random.Next(rect.Height) / distortion),
                                    new PointF(rect.Width - random.Next(rect.Width) / distortion, random.Next(rect.Height) / distortion),
                                    new PointF(random.Next(rect.Width) / distortion, rect.Height - random.Next(rect.Height) / distortion),
                                    new PointF(rect.Width - random.Next(rect.Width) / distortion, rect.Height - random.Next(rect.Height) / distortion)};
            Matrix matrix = new Matrix();
            matrix.Translate(0.0F, 0.0F);
            path.Warp(points, rect, matrix, WarpMode.Perspective, 0.0F);
            brush = new HatchBrush(HatchStyle.LargeConfetti, Color.LightSlateGray, Color.DarkGray);
            graphics.FillPath(brush, path);
            int maxDimension = Math.Max(rect.Width, rect.Height);
            // Speckle count is width times height over 30, so 140 by 50 gives 233 ellipses with
            // the same confetti brush as the text.
            for (int ii = 0; ii < (int)(rect.Width * rect.Height / 30F); ii++) {
                int x = random.Next(rect.Width);
                int y = random.Next(rect.Height);
                // With the default size the largest side is 140, so 140 / 50 = 2 and each speckle
                // is 0 or 1 pixel wide.
                int ellipseWidth = random.Next(maxDimension / 50);
                int ellipseHeight = random.Next(maxDimension / 50);
                graphics.FillEllipse(brush, x, y, ellipseWidth, ellipseHeight);
            }
            font.Dispose();
            brush.Dispose();
            graphics.Dispose();

            // Any count of parameters other than exactly one leaves the file name empty, so the
            // image is streamed.
            try {
            if (fileName.Equals("")) {
                if (HttpContext.Current != null) {
                    // Streaming writes into the current response and the formatter itself returns
                    // an empty string.
                    bitmap.Save(HttpContext.Current.Response.OutputStream, ImageFormat.Jpeg);
                } else {
                    throw new XHa("Captcha", "To use Captcha outside of web context, please provide a filename");
                }
                return "";
            } else {
                bitmap.Save(fileName, ImageFormat.Jpeg);
                return "";
            }
            } finally {
                bitmap.Dispose();
            }
        }
    }

}
