/*
 * Supplies Cognito token actions for a connection: AD returns an action that fetches tokens, AP
 * one that refreshes them, and GJ accepts a PH whose eo("") matches AwsCognitoBasic or
 * AwsCognitoSrp. The action writes the three tokens onto the connection and into context.Ti(),
 * then calls context.Te().
 */
using frp220H;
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
	internal class CaE : TTf
	{
		private sealed class TokenAction : Ea
		{
			private readonly bool refresh;
			public void wv(GaT context)
			{
				OY cnn = (OY)context.Fn("connection");
				CET tokens = new CET(cnn);
				// With refresh true, tokens.a() is called; with false, the value the parameterless
				// constructor sets, tokens.s() is called.
				bool fetch = !this.refresh;
				if (!fetch)
				{
					tokens.a();
				}
				else
				{
					tokens.s();
				}
				cnn.uM("_accessToken", tokens.Gs());
				cnn.uM("_idToken", tokens.Ga());
				cnn.uM("_refreshToken", tokens.Gy());
				context.Ti().Ab("credentialsexpiresin", tokens.Gt());
				// The combined string holds semicolon-terminated name=value pairs under the same
				// names that are stored on the connection.
				context.Ti().Ab("credentialstoken", kN.Xg("_accessToken={0};_idToken={1};_refreshToken={2};", new string[]
				{
					tokens.Gs(),
					tokens.Ga(),
					tokens.Gy()
				}));
				context.Te();
			}
			public string bM()
			{
				return null;
			}
			public TokenAction()
			{
				this.refresh = false;
			}
			public TokenAction(bool refresh)
			{
				this.refresh = refresh;
			}
		}
		public Ea AD()
		{
			return new CaE.TokenAction();
		}
		public Ea AP()
		{
			return new CaE.TokenAction(true);
		}
		public bool GJ(PH a)
		{
			string[] schemes = new string[2];
			schemes[0] = "AwsCognitoBasic";
			schemes[1] = "AwsCognitoSrp";
			bool supported = kN.ln(schemes, a.eo(""));
			return supported;
		}
	}
}
