/*
 * Draws the attribute value as a distorted 140 by 50 image and saves it as a JPEG to the file
 * named by its parameter, returning an empty string. sQ fills a hatched background, then searches
 * for the largest font size whose measured text width fits the image. It enlarges that size for
 * the glyph outline, warps the outline with a random perspective, paints it, and scatters small
 * random dots over the whole image. The Random field is shared across calls on the same instance.
 */
using System;

namespace bs160q
{
	internal class CaptchaFormatter : SingleValueFormatter, Ze
	{
		/// <summary>
		/// These dimensions set both the bitmap size and the rectangle that the layout, warp and
		/// noise use.
		/// </summary>
		private int imageWidth = 140;

		private int imageHeight = 50;

		/// <summary>
		/// A single Random per instance means that consecutive calls produce different warps and
		/// noise.
		/// </summary>
		private Random random = new Random();

		public string fx()
		{
			string text = string.Concat(new string[]
			{
				"<rsb:info title='[rss:attr | ",
				"captcha",
				"([filename])]' desc='Returns a captcha image.  If the file name is not defined the result will be streamed.'><ns prefix='Graphic'    name='http://www.melmetro.com/formatters/graphics' /><input name='filename' desc='The optional file name to write the image to.' /><output desc='The captcha.'/></rsb:info>"
			});
			return text;
		}

		public override string sQ(string value, string[] parameters)
		{
			string text = value;
			string text2 = "";
			// Only exactly one parameter is taken as the file name. Zero parameters, or two or
			// more, leave the name empty, and that raises Lva only after all the drawing is done.
			if (parameters.Length == 1)
			{
				text2 = parameters[0];
			}
			System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap(this.imageWidth, this.imageHeight, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
			System.Drawing.Graphics graphics = System.Drawing.Graphics.FromImage(bitmap);
			graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
			System.Drawing.Rectangle rect = new System.Drawing.Rectangle(0, 0, this.imageWidth, this.imageHeight);
			System.Drawing.Drawing2D.HatchBrush brush = new System.Drawing.Drawing2D.HatchBrush(System.Drawing.Drawing2D.HatchStyle.Weave, System.Drawing.Color.LightGray, System.Drawing.Color.White);
			graphics.FillRectangle(brush, rect);
			// The size starts at the height plus 1, so the first font measured is size 50. The
			// size then drops by 1 until the measured width is at most 140.
			float num = (float)rect.Height + 1f;
			System.Drawing.SizeF sizeF;
			do
			{
				num -= 1f;
				System.Drawing.Font font = new System.Drawing.Font("Verdana", num, System.Drawing.FontStyle.Bold);
				sizeF = graphics.MeasureString(text, font);
			}
			while (sizeF.Width > (float)rect.Width);
			// The outline is drawn 5 points larger than the size that fit, so the text can be
			// wider than the measured width.
			System.Drawing.Font font2 = new System.Drawing.Font("Verdana", num + 5f, System.Drawing.FontStyle.Bold);
			System.Drawing.StringFormat stringFormat = new System.Drawing.StringFormat();
			stringFormat.Alignment = System.Drawing.StringAlignment.Center;
			stringFormat.LineAlignment = System.Drawing.StringAlignment.Center;
			System.Drawing.Drawing2D.GraphicsPath graphicsPath = new System.Drawing.Drawing2D.GraphicsPath();
			graphicsPath.AddString(text, font2.FontFamily, (int)font2.Style, font2.Size, rect, stringFormat);
			// Each warped corner is moved inward by a random offset up to a quarter of the
			// rectangle's side. Next(140) / 4 allows up to 34.75 pixels horizontally, and Next(50)
			// / 4 up to 12.25 vertically.
			float num2 = 4f;
			System.Drawing.PointF[] destPoints = new System.Drawing.PointF[]
			{
				new System.Drawing.PointF((float)this.random.Next(rect.Width) / num2, (float)this.random.Next(rect.Height) / num2),
				new System.Drawing.PointF((float)rect.Width - (float)this.random.Next(rect.Width) / num2, (float)this.random.Next(rect.Height) / num2),
				new System.Drawing.PointF((float)this.random.Next(rect.Width) / num2, (float)rect.Height - (float)this.random.Next(rect.Height) / num2),
				new System.Drawing.PointF((float)rect.Width - (float)this.random.Next(rect.Width) / num2, (float)rect.Height - (float)this.random.Next(rect.Height) / num2)
			};
			System.Drawing.Drawing2D.Matrix matrix = new System.Drawing.Drawing2D.Matrix();
			matrix.Translate(0f, 0f);
			graphicsPath.Warp(destPoints, rect, matrix, System.Drawing.Drawing2D.WarpMode.Perspective, 0f);
			brush = new System.Drawing.Drawing2D.HatchBrush(System.Drawing.Drawing2D.HatchStyle.LargeConfetti, System.Drawing.Color.LightSlateGray, System.Drawing.Color.DarkGray);
			graphics.FillPath(brush, graphicsPath);
			int num3 = Math.Max(rect.Width, rect.Height);
			int i = 0;
			// For a 140 by 50 image the loop draws 7000 / 30, truncated to 233 ellipses. Because
			// num3 / 50 is 140 / 50 = 2, each width and height is Next(2), so 0 or 1 pixel.
			while (i < (int)((float)rect.Width * (float)rect.Height / 30f))
			{
				int x = this.random.Next(rect.Width);
				int y = this.random.Next(rect.Height);
				int width = this.random.Next(num3 / 50);
				int height = this.random.Next(num3 / 50);
				graphics.FillEllipse(brush, x, y, width, height);
				i++;
			}
			font2.Dispose();
			brush.Dispose();
			graphics.Dispose();
			// The image is saved only when a file name was supplied. On success the returned value
			// is always empty.
			if (text2.Equals(""))
			{
				throw new Lva("Captcha", "To use Captcha outside of web context, please provide a filename");
			}
			bitmap.Save(text2, System.Drawing.Imaging.ImageFormat.Jpeg);
			string fromAttribute = "";
			return fromAttribute;
		}
	}
}
