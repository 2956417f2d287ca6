/*
 * Forwards each of its calls to the object held in j. QMW runs the base class's QMW first, and Qtl
 * first passes any nonzero mhd through mhb, E and j before forwarding.
 */
using System.Transactions;
using System.Data.SqlTypes;
using System.Security.Cryptography;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Drawing.Text;
using System.Web;
using System.Web.Configuration;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls.WebParts;
using System.Security.Permissions;



namespace owo240q
{
	internal sealed class OJv : OJW, OJT
	{
		public void Qtd(bool value)
		{
			j.Qtd(value);
		}

		public void QtF(bool value)
		{
			j.QtF(value);
		}

		public override void QMW()
		{
			base.QMW();
			j.QMW();
		}

		public void Qtl(OJQ handler)
		{
			// When mhd is nonzero, it is passed to mhb.w, E.J and j.Qtt, then j.q runs. The
			// handler reaches j.Qtl in both cases.
			bool noHandle = mhd == 0;
			if (!noHandle)
			{
				mhb.w(mhd);
				E.J(mhd);
				j.Qtt(mhd);
				j.q();
				// Zeroing mhd means a second call to Qtl skips these steps.
				mhd = 0;
			}

			j.Qtl(handler);
		}

		public void dp(byte[] buffer, int offset, int count)
		{
			j.dp(buffer, offset, count);
		}

		public void pW(int value)
		{
			j.pW(value);
		}

		public void QtW(int value)
		{
			j.QtW(value);
		}

		public void QrB()
		{
			j.QrB();
		}

		public void Qrj()
		{
			j.Qrj();
		}

		public void Qtr(string value)
		{
			j.Qtr(value);
		}

		public void Qtt(long value)
		{
			j.Qtt(value);
		}
	}
}
