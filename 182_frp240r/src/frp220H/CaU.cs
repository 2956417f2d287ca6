/*
 * Supplies an action that rebuilds a connection's properties from the context, sets
 * UseOriginalCredentials to true and hands them to CEb. AP returns null, so there is no refresh
 * action. GJ defers to CEb.k.
 */
using frp220H;
using System.Net.Security;
using System.Xml.Xsl;
using System.Xml.XPath;
using System.IO.Compression;
using System.Security.Cryptography;
using System.Xml.Serialization;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using System.Media;
using System.Management;

namespace frp220H
{
	internal class CaU : TTf
	{
		public sealed class dG : Ea
		{
			public void wv(GaT context)
			{
				OY connection = (OY)context.Fn("connection");
				GrP props = context.Tn();
				kN.pI(context.YZ(), props, false);
				props.Ab("UseOriginalCredentials", "true");
				CEb.E(props, connection);
				CEb.d(context, connection, props);
			}
			public string bM()
			{
				return null;
			}
		}
		public Ea AD()
		{
			return new CaU.dG();
		}
		public Ea AP()
		{
			return null;
		}
		public bool GJ(PH a)
		{
			// The cast goes through object, so a PH that is not an OY fails at run time with
			// InvalidCastException.
			return CEb.k((OY)(object)a);
		}
	}
}
