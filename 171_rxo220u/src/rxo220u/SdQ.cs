/*
 * Gets a token through a nested SamlTokenRequest and returns it wrapped as a SAML 2.0 Response. JB
 * stores the connection, runs the request through context.Is with this object as the receiver, and
 * returns whatever accessToken holds once Is returns. yJ stores the three response values and
 * builds the envelope with BuildSamlResponse. That reads HTTPTestFile from connection, which only
 * JB sets.
 */
using System;
using System.Security.Cryptography.X509Certificates;
namespace rxo220u
{
	internal class SdQ : Spk, uh
	{
		private string accessToken;
		private string refreshToken;
		private string expiresIn;
		private cOA settings;
		private Xl connection;
		public string JB(cef context)
		{
			this.connection = (Xl)context.kX("connection");
			context.Is(new SdQ.SamlTokenRequest(), this.settings ?? context.JQ(), this);
			string token = this.accessToken;
			return token;
		}
		public void yJ(cOA response)
		{
			this.accessToken = this.BuildSamlResponse(response.MH("oauthaccesstoken"));
			this.refreshToken = response.MH("oauthrefreshtoken");
			this.expiresIn = response.MH("expiresin");
		}
		public string E()
		{
			string token = this.refreshToken;
			return token;
		}
		public string A()
		{
			string value = this.expiresIn;
			return value;
		}
		private string BuildSamlResponse(string token)
		{
			string assertion = pO.Fj(token);
			AIf reader = new AIf();
			reader.A(true);
			reader.Ax(assertion);
			reader.AL("/Assertion/Issuer");
			string issuer = reader.f();
			reader.AL("/Assertion/Subject/SubjectConfirmation/SubjectConfirmationData");
			string recipient = SdQ.GetAttribute(reader, "Recipient");
			reader.AL("/Assertion");
			string issueInstant = SdQ.GetAttribute(reader, "IssueInstant");
			// With HTTPTestFile set, the response ID is the fixed text "guid", so the envelope
			// does not vary between runs. Otherwise pO.w supplies the ID.
			bool isTest = !pO.YF(this.connection.DJ("HTTPTestFile"));
			string id = isTest ? "guid" : pO.w();
			string response = string.Concat(new string[]
			{
				"<samlp:Response ID=\"_",
				id,
				"\" Version=\"2.0\" IssueInstant=\"",
				issueInstant,
				"\" Destination=\"",
				recipient,
				"\" xmlns:samlp=\"urn:oasis:names:tc:SAML:2.0:protocol\"><Issuer xmlns=\"urn:oasis:names:tc:SAML:2.0:assertion\">",
				issuer,
				"</Issuer><samlp:Status><samlp:StatusCode Value=\"urn:oasis:names:tc:SAML:2.0:status:Success\"/></samlp:Status>",
				assertion,
				"</samlp:Response>"
			});
			string encoded = pO.FW(response);
			return encoded;
		}
		/// <summary>
		/// Checks the reader's attributes by index and returns the first whose name matches. With
		/// no match it returns "", which lands in the envelope as an empty attribute value.
		/// </summary>
		private static string GetAttribute(AIf reader, string name)
		{
			int i = 0;
			while (i < reader.w())
			{
				bool flag = pO.QN(name, reader.w(i));
				if (flag)
				{
					return reader.j(i);
				}
				i++;
			}
			return "";
		}
		private sealed class SamlTokenRequest : SdV
		{
			/// <summary>
			/// Runs SdV.E with an Sdh provider, which adds the SAML2 requested_token_type to the
			/// parameters.
			/// </summary>
			public override void HQ(cef context)
			{
				this.E(context, new Sdh());
			}
		}
	}
}
