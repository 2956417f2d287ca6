/*
 * Runs the OAuth step for a connection. DD stores the context, takes the connection's URI (or its
 * DataSource when LF.Sk holds for URI) and calls Authorize. Authorize merges the context's values
 * into settings from KR and picks a provider from the URI's leading text. For each provider, the
 * GetOAuthAuthorizationURL operation goes to one call and every other operation to another. Rf
 * uses the stored context, so DD must run first.
 */
using System;
namespace rxo200P {
	internal class WPU : qL, XU {
		public void Rf(iBq settings) {
			WON.h(settings);
			this.context.KP();
		}
		public string Dx() {
			string result = "";
			return result;
		}
		public void DD(iVj context) {
			this.context = context;
			yP connection = (yP)this.context.bf("connection");
			string uri = LF.Sk(connection.yD("URI")) ? connection.yD("DataSource") : connection.yD("URI");
			Authorize(uri, connection, context, this);
		}
		/// <summary>
		/// Prefixes are tested without "://" and in this order, so "gdrive" is checked before "gs",
		/// and both set provider "gdrive". "s3" is chosen only when SSOProperties is set and WOT.e
		/// returns WOV.S3. Otherwise provider stays empty and the generic WLH/WLW handlers run.
		/// </summary>
		private static void Authorize(string uri, yP connection, iVj context, XU handler) {
			iBq settings = context.KR();
			LF.XC(context.Ky(), settings, false);
			string provider = "";
			if(!LF.Sk(uri))
			{
				if(uri.ToLower().StartsWith("box"))
				{
					WPc.I(context, settings);
					provider = "box";
				}
				else if(uri.ToLower().StartsWith("gdrive"))
				{
					WPc.U(context, settings);
					provider = "gdrive";
				}
				else if(uri.ToLower().StartsWith("gs"))
				{
					WPc.wI(context, settings);
					provider = "gdrive";
				}
				else if(uri.ToLower().StartsWith("dropbox"))
				{
					WPc.e(context, settings);
					provider = "dropbox";
				}
				else if(uri.ToLower().StartsWith("sprest"))
				{
					WPc.wt(settings, context);
					provider = "sprest";
				}
				else if(uri.ToLower().StartsWith("onedrive"))
				{
					WPc.wX(context, settings);
					provider = "onedrive";
				}
				else if(uri.ToLower().StartsWith("adl"))
				{
					WPc.Z(context, settings);
					provider = "adl";
				}
				else if(!LF.Sk(connection.yD("SSOProperties")))
				{
					WOT.V(connection, settings);
					WOV ssoProvider = WOT.e(connection, settings);
					if((uri.ToLower().StartsWith("s3") && ssoProvider == WOV.S3))
					{
						provider = "s3";
					}
				}
			}
			string operation = context.Lu("operation");
			// Provider values are set in lowercase, while the names passed to LF.CY are mixed
			// case.
			if(LF.CY(provider, "box"))
			{
				if(LF.CY(operation, "GetOAuthAuthorizationURL"))
				{
					WPc.s(context, settings);
				}
				else if(!LF.Sk(settings.bP("grant_type")) && settings.bP("grant_type").Equals("REFRESH"))
				{
					// A REFRESH grant_type copies oauthrefreshtoken into refresh_token before
					// WPc.n runs.
					settings.PN("refresh_token", settings.bP("oauthrefreshtoken"));
					WPc.n(context, settings);
				}
				else
				{
					WPc.F(context, settings);
				}
			}
			else if(LF.CY(provider, "GDrive") || LF.CY(provider, "GS"))
			{
				// WON.m runs before the defaults, so any values it sets are kept, because the
				// defaults only fill keys for which LF.Sk holds.
				ApplyGoogleSettings(settings);
				ApplyGoogleDefaults(settings);
				if(LF.CY(operation, "GetOAuthAuthorizationURL"))
				{
					WPc.r(context, settings, handler);
				}
				else
				{
					WPc.J(context, settings, handler);
				}
			}
			else if(LF.CY(provider, "Dropbox"))
			{
				if(LF.CY(operation, "GetOAuthAuthorizationURL"))
				{
					WPc.F(context, settings, handler);
				}
				else
				{
					WPc.B(context, settings, handler);
				}
			}
			else if(LF.CY(provider, "SpRest"))
			{
				if(LF.CY(operation, "GetOAuthAuthorizationURL"))
				{
					WPc.l(context, settings, handler);
				}
				else
				{
					WPc.g(context, settings, handler);
				}
			}
			else if(LF.CY(provider, "OneDrive"))
			{
				if(LF.CY(operation, "GetOAuthAuthorizationURL"))
				{
					WPc.p(context, settings, handler);
				}
				else
				{
					WPc.aY(context, settings, handler);
				}
			}
			else if(LF.CY(provider, "ADL"))
			{
				if(LF.CY(operation, "GetOAuthAuthorizationURL"))
				{
					WPc.n(context, settings, handler);
				}
				else
				{
					WPc.t(context, settings, handler);
				}
			}
			else if(LF.CY(provider, "S3"))
			{
				if(LF.CY(operation, "GetOAuthAuthorizationURL"))
				{
					WPc.ar(context, settings, handler);
				}
				else
				{
					WPc.aJ(context, settings, handler);
				}
			}
			else
			{
				if(LF.CY(operation, "GetOAuthAuthorizationURL"))
				{
					context.RT(new WLH(), settings);
				}
				else
				{
					// A REFRESH grant_type is also written as GrantType before WLW runs.
					if(!LF.Sk(settings.bP("grant_type")) && settings.bP("grant_type").Equals("REFRESH"))
					{
						settings.PN("GrantType", "REFRESH");
					}
					context.RT(new WLW(), settings);
				}
			}
		}
		/// <summary>
		/// Fills authmode WEB, the drive-plus-storage scope, approval_prompt FORCE and access_type
		/// OFFLINE, each only where LF.Sk holds for the current value.
		/// </summary>
		private static void ApplyGoogleDefaults(iBq settings) {
			if(LF.Sk(settings.bP("authmode")))
			{
				settings.PN("authmode", "WEB");
			}
			if(LF.Sk(settings.bP("scope")))
			{
				settings.PN("scope", "https://www.googleapis.com/auth/drive https://www.googleapis.com/auth/devstorage.full_control");
			}
			if(LF.Sk(settings.bP("approval_prompt")))
			{
				settings.PN("approval_prompt", "FORCE");
			}
			if(LF.Sk(settings.bP("access_type")))
			{
				settings.PN("access_type", "OFFLINE");
			}
		}
		private static void ApplyGoogleSettings(iBq settings) {
			WON.m(settings);
		}
		private iVj context = null;
	}
}
