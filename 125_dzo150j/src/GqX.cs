using System;
using MelmeTro;

namespace dzo150j
{
	// Adapter side class for the OAuth operations.
	class GqX : BW, ES
	{
		protected internal Gpa L;
		protected internal string a;

		public string qq()
		{
			GjX info = new GjX();
			info.dH("<rsb:info                     desc='Performs the desired stored procedure, after first setting up the connection.'>");
			info.dH("<input name='*'               desc='Inputs may vary for various operations.' />");
			info.dH("<output name='id'             desc='Id of the returned entity.' />");
			info.dH("<output name='*'              desc='Entities may be returned with many values.' />");
			info.dH("</rsb:info>");

			return info.ToString();
		}

		public void ii(Gpa rsf)
		{
			a = "";

			L = rsf;

			GKX connObj = rsf.KH();
			connObj.dC(rsf.KK());
			a = rsf.Kx("Operation");

			BW oauthAd;

			// Operation names are compared with string.Equals, so they must match exactly,
			// including case. Any other name throws.
			if (a.Equals("googleauthGetOAuthAccessToken"))
			{
				oauthAd = new Gqq();
			}
			else if (a.Equals("googleauthGetOAuthAuthorizationURL"))
			{
				oauthAd = new GqC();
			}
			else
			{
				throw Gqt.B("Google Analytics OAuth", "Unknown operation {0}", a);
			}

			GqK.E(rsf, connObj);
			I(connObj);

			rsf.ae(oauthAd, connObj, this);
		}

		public void iO(GKX outgoingRow)
		{
			c(outgoingRow);
			L.KM();
		}

		//Sets the row values.
		protected internal virtual void c(GKX fl)
		{
			// Each non-empty output value is copied to its PascalCase name, for example authtoken
			// to OAuthAccessToken. da is then called with the matching ggl:-prefixed name.
			if (GXS.ue(fl.Ov("authtoken")) == false)
			{
				fl.qO("OAuthAccessToken", fl.Ov("authtoken"));
				fl.da("ggl:authtoken");
			}

			if (GXS.ue(fl.Ov("refresh_token")) == false)
			{
				fl.qO("OAuthRefreshToken", fl.Ov("refresh_token"));
				fl.da("ggl:refresh_token");
			}

			if (GXS.ue(fl.Ov("expires_in")) == false)
			{
				fl.qO("ExpiresIn", fl.Ov("expires_in"));
				fl.da("ggl:expires_in");
			}

			if (GXS.ue(fl.Ov("url")) == false)
			{
				fl.qO("URL", fl.Ov("url"));
				fl.da("ggl:url");
			}
		}

		protected internal virtual void I(GKX inputRow)
		{
			// AuthMode, ApprovalPrompt, ResponseType and AccessType are upper-cased when copied.
			// Scope and CallbackURL are copied unchanged, to scope and redirect_uri.
			if (GXS.ue(inputRow.Ov("AuthMode")) == false)
			{
				inputRow.qO("authmode", inputRow.Ov("AuthMode").ToUpper());
			}

			if (GXS.ue(inputRow.Ov("Scope")) == false)
			{
				inputRow.qO("scope", inputRow.Ov("Scope"));
			}

			if (GXS.ue(inputRow.Ov("CallbackURL")) == false)
			{
				inputRow.qO("redirect_uri", inputRow.Ov("CallbackURL"));
			}

			if (GXS.ue(inputRow.Ov("ApprovalPrompt")) == false)
			{
				inputRow.qO("approval_prompt", inputRow.Ov("ApprovalPrompt").ToUpper());
			}

			if (GXS.ue(inputRow.Ov("ResponseType")) == false)
			{
				inputRow.qO("response_type", inputRow.Ov("ResponseType").ToUpper());
			}

			if (GXS.ue(inputRow.Ov("AccessType")) == false)
			{
				inputRow.qO("access_type", inputRow.Ov("AccessType").ToUpper());
			}

			// Runs after AccessType has been copied. When Gja.r matches authmode against APP,
			// access_type is set to OFFLINE whatever AccessType said.
			if (GXS.ue(inputRow.Ov("authmode")) == false)
			{
				string authMode = inputRow.Ov("authmode");
				if (Gja.r(authMode, "APP"))
				{
					inputRow.qO("access_type", "OFFLINE");
				}
			}

			if (GXS.ue(inputRow.Ov("OAuthRefreshToken")) == false)
			{
				inputRow.qO("refreshToken", inputRow.Ov("OAuthRefreshToken"));
			}

			if (GXS.ue(inputRow.Ov("Verifier")) == false)
			{
				inputRow.qO("code", inputRow.Ov("Verifier"));
			}
		}
	}
}
