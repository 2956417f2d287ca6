/*
 * Paints the Text vertically centred from a TextStart pixel offset, then draws a horizontal rule
 * at mid-height on each side of it. Each rule is a dark line in a colour made by halving each
 * BackColor channel, with a white line one pixel below it. Changing TextStart repaints the
 * control.
 */
using System;
using System.ServiceProcess;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Configuration.Install;
using System.Drawing;
using System.Windows.Forms;

namespace App.CertificateSelection
{
	internal class LineLabel : System.Windows.Forms.Control
	{
		/// <summary>
		/// Left pixel offset of the text; the left rule ends here.
		/// </summary>
		private int textStart;

		// Methods
		public LineLabel()
		{
			this.textStart = 10;
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			Color backColor = this.BackColor;
			// Halving each channel darkens the back colour, e.g. (240,240,240) becomes
			// (120,120,120).
			UInt32 red = (UInt32)(backColor.R >> 1);
			Color backColor1 = this.BackColor;
			UInt32 green = (UInt32)(backColor1.G >> 1);
			Color backColor2 = this.BackColor;
			Color color = System.Drawing.Color.FromArgb((int)red, (int)green, backColor2.B >> 1);
			Size size = TextRenderer.MeasureText(this.Text, this.Font);
			var font = this.Font;
			// The box is exactly as wide as the measured text, so its Left and Right are where the
			// rules stop and resume.
			Rectangle clientSize = new Rectangle(this.textStart, 0, size.Width, base.ClientSize.Height);
			TextRenderer.DrawText(e.Graphics, 
				this.Text, font, clientSize, this.ForeColor, TextFormatFlags.VerticalCenter);
			
			Pen pen = new Pen(color, 1);
			try
			{
				e.Graphics.DrawLine(pen, this.Padding.Left, this.Size.Height / 2, 
					clientSize.Left, this.Size.Height / 2);
				e.Graphics.DrawLine(pen, clientSize.Right, this.Size.Height / 2, 
					base.ClientSize.Width - this.Padding.Right, this.Size.Height / 2);
			}
			finally
			{
				if (pen != null)
				{
                    pen.Dispose();
				}
			}

			// The white line sits one row below the dark one.
			pen = new Pen(Color.White);

			try
			{
				e.Graphics.DrawLine(pen, this.Padding.Left, this.Size.Height / 2 + 1, 
					clientSize.Left, this.Size.Height / 2 + 1);
				e.Graphics.DrawLine(pen, clientSize.Right, this.Size.Height / 2 + 1, 
					base.ClientSize.Width - this.Padding.Right, this.Size.Height / 2 + 1);
			}
			finally
			{
				if (pen != null)
				{
                    pen.Dispose();
				}
			}
		}

		// Properties
		[Browsable(true)]
		[DisplayName("Text Start")]
		[DefaultValue(10)]
		public int TextStart
		{
			get
			{
				return this.textStart;
			}
			set
			{
				this.textStart = value;
				// Repaints so the new offset shows at once.
				this.Invalidate();
			}
		}
	}
}
