/*
 * Draws the control's Text at a horizontal offset, centred vertically, with a rule on each side,
 * forming a labelled divider. Each rule is two lines: one at mid-height in a half-intensity
 * version of ForeColor and a white one a pixel below it. The rules run from the left padding to
 * the text and from the text's end to the right padding.
 */
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing.Drawing2D;
using System.Drawing.Design;
using System.Drawing;
using System.Security.Cryptography;
using System.Security;

namespace MelmeTro.core
{
   public class MySplitLine : Control
   {
       private int textStart;

       public MySplitLine()
            : base()
        {
            textStart = 10;
       }

       [DefaultValue(10), DisplayName("Text Start"), Browsable(true)]
       public int TextStart
       {
            get
            {
                return textStart;
            }
            set
            {
                textStart = value;
                // Repaints so the text and the gap in the rules move to the new offset.
                Invalidate();
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Color bcolor = ForeColor;
            // Halves each channel, so a ForeColor of (200,100,50) gives a shadow of (100,50,25),
            // fully opaque.
            Color shadow = Color.FromArgb(bcolor.R / 2, bcolor.G / 2, bcolor.B / 2);
            Size size = TextRenderer.MeasureText(Text, Font);
            // The rectangle is exactly as wide as the measured text, so its Left and Right edges
            // mark where the rules stop. For example, with TextStart 10 and text 60 pixels wide,
            // the gap spans x 10 to 70.
            Rectangle r = new Rectangle(TextStart, 0, size.Width, this.ClientSize.Height);
            TextRenderer.DrawText(e.Graphics, Text, Font, r, ForeColor, TextFormatFlags.VerticalCenter);
            Pen p;
            p = new Pen(shadow, 1f);
            try
            {
                e.Graphics.DrawLine(p, this.Padding.Left, this.Size.Height / 2, r.Left, this.Size.Height / 2);
                e.Graphics.DrawLine(p, r.Right, this.Size.Height / 2, this.ClientSize.Width - this.Padding.Right, this.Size.Height / 2 );
            }
            finally
            {
                if (p != null)
                    p.Dispose();
            }
            // The white pen draws one pixel below the shadow line, giving the etched look.
            p = new Pen(Color.White);
            try
            {
                e.Graphics.DrawLine(p, this.Padding.Left, this.Size.Height / 2 + 1, r.Left, this.Size.Height / 2 + 1);
                e.Graphics.DrawLine(p, r.Right, this.Size.Height / 2 + 1, this.ClientSize.Width - this.Padding.Right, this.Size.Height / 2 + 1);
            }
            finally
            {
                if (p != null)
                    p.Dispose();
            }
        }
    }
}
