using System;

namespace alteRex
{
	/// <summary>
	/// The purpose of this class is to perform a FacebookPost operation.
	/// </summary>
	internal class XNN : XNg, IU, ay
	{
		/// <summary>
		/// Perform the FacebookPost operation.
		/// </summary>
		/// <param name="query">QType input sent from the client and platform.</param>
		/// <exception cref="OperationException"/>
		/// <exception cref="CoreException"/>
		public void GH(XfQ query)
		{
			j(query);
			L();
			i();

			if (XNf.A(cco))
			{
				XNf.i(m, cco, H);
			}

			try
			{
				X(new XWJ(), H, this);
			}
			catch (XOQ ex)
			{
				if (ex.Message.Contains("Error validating access token"))
				{
					XNf.n(cco);
				}
				throw new XOQ(ex);
			}
			this.W();
		}

		/// <summary>
		/// Gets the structure information in XML format of the FacebookPost call to Facebook.
		/// </summary>
		/// <returns>Metadata information about the FacebookPost call in XML format.</returns>
		public string mb()
		{
			XeM info = new XeM();
			info.dq("<rsb:info                     desc='Performs a FacebookOps operation.'>");
			info.dq("<input name='*'               desc='There may be many inputs specified for many different column names.' />");
			info.dq("<output name='id'             desc='Id of the returned entity.' />");
			info.dq("<output name='*'              desc='Entities may be returned with many values.' />");
			info.dq("</rsb:info>");

			return info.ToString() + "";
		}

		/// <summary>
		/// Adds a row returned by the operation to the results.
		///</summary>
		public void Gm(XUa row)
		{
			Xgc result = ((XUN)row).y();
			Y.Add(result);
		}
	}
}
