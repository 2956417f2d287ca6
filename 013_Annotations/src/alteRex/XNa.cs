using System;

namespace alteRex
{
	/// <summary>
	/// The purpose of this class is to perform a TestConnection operation, which test to see if we can
	///  establish a connection with the Facebook endpoint.
	/// </summary>
	internal class XNa : XNg, IU
	{
		/// <summary>
		/// Test the connection with the endpoint.
		/// </summary>
		/// <param name="query">QType input sent from the client and platform.</param>
		/// <exception cref="OperationException"/>
		/// <exception cref="CoreException"/>
		public void GH(XfQ query)
		{
			j(query);
			if (!XOa.iO(H.dm("AccessToken")))
			{
				try
				{
					H.SZ("Target", "me");
					H.SZ("RelationType", "");
					H.SZ("Limit", "1");
					((Xfp)query).Sd(new XWg(), H);
				}
				catch (Exception ex)
				{
					if (ex.Message.Contains("Error validating access token"))
					{
						XNf.n(cco);
					}
					throw XWX.y("TestConnectionException", "Could not authenticate to Facebook: {0}.", XOa.nu(ex));
				}
			}
			else
			{
				throw XWX.y("TestConnectionException", "Could not authenticate to Facebook. Refer to the help documentation for instructions on authenticating to Facebook.");
			}
		}

		/// <summary>
		/// Gets the structure information in XML format of the TestConnection operation.
		/// </summary>
		/// <returns>Metadata information about the TestConnection operation in XML format.</returns>
		public string mb()
		{
			XeM info = new XeM();
			info.dq("<rsb:info                     desc='Tests the connection to Facebook.'>");
			info.dq("<input name='*'               desc='No input should be necessary.' />");
			info.dq("<output name='*'              desc='No output should be necessary.' />");
			info.dq("</rsb:info>");

            return info.ToString();
		}
	}
}
