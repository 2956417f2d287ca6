/*
 * Static helpers that copy connection properties into settings for each storage kind and start
 * OAuth handlers. Copying methods such as t, A and k fill only keys that are unset, preferring a
 * storage-specific property over a generic one. The methods taking a handler pass a new handler
 * object to context.yM, except l and g, which use context.RT. Several names are overloaded, among
 * them t, n, p, F and U, so the parameter list decides whether a call copies settings or runs a
 * handler.
 */
using System;
using System.Security.Cryptography.X509Certificates;
namespace rxo200P {
	internal class WPc {
		/// <summary>
		/// An OAuthVersion setting wins as the version. Otherwise the connection's OAuthVersion is
		/// used only when the current version is unset or "disabled" and the connection's is not
		/// "disabled", compared in lowercase. The token, secret, client and browser keys are then
		/// copied from their OAuth connection properties only when unset.
		/// </summary>
		public static void t(iBq settings, yP connection) {
			if(!LF.Sk(settings.bP("OAuthVersion")))
			{
				settings.PN("version", settings.bP("OAuthVersion"));
			}
			else
			{
				if(LF.Sk(settings.bP("version")) || settings.bP("version").ToLower().Equals("disabled"))
				{
					if(!LF.Sk(connection.yD("OAuthVersion")) && !connection.yD("OAuthVersion").ToLower().Equals("disabled"))
					{
						settings.PN("version", connection.yD("OAuthVersion"));
					}
				}
			}
			if(LF.Sk(settings.bP("token")) && !LF.Sk(connection.yD("OAuthAccessToken")))
			{
				settings.PN("token", connection.yD("OAuthAccessToken"));
			}
			if(LF.Sk(settings.bP("token_secret")) && !LF.Sk(connection.yD("OAuthAccessTokenSecret")))
			{
				settings.PN("token_secret", connection.yD("OAuthAccessTokenSecret"));
			}
			if(LF.Sk(settings.bP("client_id")) && !LF.Sk(connection.yD("OAuthClientId")))
			{
				settings.PN("client_id", connection.yD("OAuthClientId"));
			}
			if(LF.Sk(settings.bP("client_secret")) && !LF.Sk(connection.yD("OAuthClientSecret")))
			{
				settings.PN("client_secret", connection.yD("OAuthClientSecret"));
			}
			if(LF.Sk(settings.bP("launch_browser_cmd")) && !LF.Sk(connection.yD("OAuthLaunchBrowserCmd")))
			{
				settings.PN("launch_browser_cmd", connection.yD("OAuthLaunchBrowserCmd"));
			}
		}
		/// <summary>
		/// When the AmazonS3Region setting is unset, the connection's AmazonS3Region is stored as
		/// Region. WPd.g then runs with the connection cast to Bg, and any Region present
		/// afterwards is passed through Wqk.r and stored back.
		/// </summary>
		public static void Y(iVj context, iBq settings, yP connection) {
			if(LF.Sk(settings.bP("AmazonS3Region")) && !LF.Sk(connection.yD("AmazonS3Region")))
			{
				settings.PN("Region", connection.yD("AmazonS3Region"));
			}
			WPd.g(context, settings, (Bg)(object)connection);
			if(!LF.Sk(settings.bP("Region")))
			{
				settings.PN("Region", Wqk.r(settings.bP("Region")));
			}
		}
		/// <summary>
		/// For STORAGE_ORACLE and STORAGE_WASABI, Region is set from LF.Cp of the connection's
		/// Region and that kind's default. For other kinds, such as STORAGE_S3_COMPATIBLE, Region
		/// is written only when the connection has one. OracleNamespace is copied for
		/// STORAGE_ORACLE when unset. UseVirtualHosting, when unset, takes LF.Cp of the connection
		/// value and "true".
		/// </summary>
		public static void U(iVj context, iBq settings, yP connection, int storageType) {
			WPd.g(context, settings, (Bg)(object)connection);
			string defaultRegion = null;
			if(storageType == WPR.STORAGE_ORACLE)
			{
				defaultRegion = "us-ashburn-1";
				if(LF.Sk(settings.bP("OracleNamespace")) && !LF.Sk(connection.yD("OracleNamespace")))
				{
					settings.PN("OracleNamespace", connection.yD("OracleNamespace"));
				}
			}
			else if(storageType == WPR.STORAGE_WASABI)
			{
				defaultRegion = "us-east-1";
			}
			if(defaultRegion != null)
			{
				settings.PN("Region", LF.Cp(connection.yD("Region"), defaultRegion));
			}
			else if(!LF.Sk(connection.yD("Region")))
			{
				settings.PN("Region", connection.yD("Region"));
			}
			if(LF.Sk(settings.bP("UseVirtualHosting")))
			{
				settings.PN("UseVirtualHosting", LF.Cp(connection.yD("UseVirtualHosting"), "true"));
			}
		}
		public static void X(iBq settings, yP connection) {
			WyF.U(connection, settings);
		}
		public static void I(iVj context, iBq settings) {
			WyF.m(context, settings);
		}
		public static void s(iVj context, iBq settings) {
			context.RT(new WjR(), settings);
		}
		public static void F(iVj context, iBq settings) {
			context.RT(new WjA(), settings);
		}
		public static void n(iVj context, iBq settings) {
			context.RT(new Wjc(), settings);
		}
		public static void p(iBq settings, yP connection) {
			Wyi.l(connection, settings);
		}
		public static void U(iVj context, iBq settings) {
			Wyi.r(context, settings);
		}
		/// <summary>
		/// Authorize in WPU calls r for GetOAuthAuthorizationURL on the gdrive provider and J for
		/// every other operation.
		/// </summary>
		public static void r(iVj context, iBq settings, XU handler) {
			context.yM(new WBg(), settings, handler);
		}
		public static void J(iVj context, iBq settings, XU handler) {
			context.yM(new WBP(), settings, handler);
		}
		/// <summary>
		/// aH gets a null context here, unlike e, which passes the context and its connection.
		/// </summary>
		public static void o(iBq settings, yP connection) {
			new Wyk().aH(null, connection, settings);
			settings.PN("IncludeTeamResources", LF.Cp(connection.yD("IncludeDropboxTeamResources"), "false"));
		}
		public static void e(iVj context, iBq settings) {
			new Wyk().aH(context, (yP)context.bf("connection"), settings);
		}
		public static void F(iVj context, iBq settings, XU handler) {
			context.yM(new WBy(), settings, handler);
		}
		public static void B(iVj context, iBq settings, XU handler) {
			context.yM(new WBs(), settings, handler);
		}
		/// <summary>
		/// For account, accesskey and AzureSharedAccessSignature, an unset setting takes the
		/// Azure-prefixed connection property first and the plain one only when that is unset. For
		/// example, AzureAccount "a1" with account "a2" gives account "a1".
		/// </summary>
		private static void CopyAzureCredentials(iBq settings, yP connection) {
			if(LF.Sk(settings.bP("account")))
			{
				if(LF.Sk(connection.yD("AzureAccount")))
				{
					if(!LF.Sk(connection.yD("account")))
					{
						settings.PN("account", connection.yD("account"));
					}
				}
				else
				{
					settings.PN("account", connection.yD("AzureAccount"));
				}
			}
			if(LF.Sk(settings.bP("accesskey")))
			{
				if(LF.Sk(connection.yD("AzureAccessKey")))
				{
					if(!LF.Sk(connection.yD("accesskey")))
					{
						settings.PN("accesskey", connection.yD("accesskey"));
					}
				}
				else
				{
					settings.PN("accesskey", connection.yD("AzureAccessKey"));
				}
			}
			if(LF.Sk(settings.bP("AzureSharedAccessSignature")))
			{
				if(LF.Sk(connection.yD("AzureSharedAccessSignature")))
				{
					if(!LF.Sk(connection.yD("SharedAccessSignature")))
					{
						settings.PN("AzureSharedAccessSignature", connection.yD("SharedAccessSignature"));
					}
				}
				else
				{
					settings.PN("AzureSharedAccessSignature", connection.yD("AzureSharedAccessSignature"));
				}
			}
		}
		public static void A(iBq settings, yP connection) {
			CopyAzureCredentials(settings, connection);
		}
		/// <summary>
		/// Adds generation and filesystem with the same precedence: AzureDataLakeStoreGeneration
		/// over generation, and AzureFileSystem over filesystem.
		/// </summary>
		public static void k(iBq settings, yP connection) {
			CopyAzureCredentials(settings, connection);
			if(LF.Sk(settings.bP("generation")))
			{
				if(LF.Sk(connection.yD("AzureDataLakeStoreGeneration")))
				{
					if(!LF.Sk(connection.yD("generation")))
					{
						settings.PN("generation", connection.yD("generation"));
					}
				}
				else
				{
					settings.PN("generation", connection.yD("AzureDataLakeStoreGeneration"));
				}
			}
			if(LF.Sk(settings.bP("filesystem")))
			{
				if(LF.Sk(connection.yD("AzureFileSystem")))
				{
					if(!LF.Sk(connection.yD("filesystem")))
					{
						settings.PN("filesystem", connection.yD("filesystem"));
					}
				}
				else
				{
					settings.PN("filesystem", connection.yD("AzureFileSystem"));
				}
			}
		}
		/// <summary>
		/// Takes credentials from the context's connection rather than a parameter and runs
		/// WyW().aH. Only then does it write OAuthVersion "2.0" and GrantType from LF.Cp of
		/// grant_type and oauthgranttype.
		/// </summary>
		public static void Z(iVj context, iBq settings) {
			settings.PN("StorageSourceMode", "true");
			CopyAzureCredentials(settings, (yP)context.bf("connection"));
			new WyW().aH(null, (yP)context.bf("connection"), settings);
			settings.PN("OAuthVersion", "2.0");
			settings.PN("GrantType", LF.Cp(settings.bP("grant_type"), settings.bP("oauthgranttype")));
		}
		public static void n(iVj context, iBq settings, XU handler) {
			context.yM(new Wye(), settings, handler);
		}
		public static void t(iVj context, iBq settings, XU handler) {
			context.yM(new WyO(), settings, handler);
		}
		/// <summary>
		/// Builds a separate settings set with WOg().NM, adds oauthversion 2.0 and copies its
		/// grant_type into granttype, then merges it into settings with LF.XC. wX repeats the same
		/// steps.
		/// </summary>
		public static void wt(iBq settings, iVj context) {
			iBq oauthSettings = new WOg().NM(context);
			oauthSettings.PN("oauthversion", "2.0");
			oauthSettings.PN("granttype", oauthSettings.bP("grant_type"));
			LF.XC(oauthSettings, settings, false);
		}
		public static void l(iVj context, iBq settings, XU handler) {
			context.RT(new WPL.JY(), settings);
		}
		public static void g(iVj context, iBq settings, XU handler) {
			context.RT(new WPL.Jo(), settings);
		}
		public static void wX(iVj context, iBq settings) {
			iBq oauthSettings = new WOg().NM(context);
			oauthSettings.PN("oauthversion", "2.0");
			oauthSettings.PN("granttype", oauthSettings.bP("grant_type"));
			LF.XC(oauthSettings, settings, false);
		}
		public static void p(iVj context, iBq settings, XU handler) {
			context.yM(new Wys(), settings, handler);
		}
		public static void aY(iVj context, iBq settings, XU handler) {
			context.yM(new Wyy(), settings, handler);
		}
		public static void wI(iVj context, iBq settings) {
			WyV.Q(context, settings);
		}
		public static void ar(iVj context, iBq settings, XU handler) {
			settings.PN("OAuthVersion", "2.0");
			context.yM(new WOU(), settings, handler);
		}
		/// <summary>
		/// Like ar, this sets OAuthVersion 2.0. It also fills GrantType with LF.Cp of the GrantType
		/// and grant_type settings before yM runs WOA.
		/// </summary>
		public static void aJ(iVj context, iBq settings, XU handler) {
			settings.PN("OAuthVersion", "2.0");
			settings.PN("GrantType", LF.Cp(settings.bP("GrantType"), settings.bP("grant_type")));
			context.yM(new WOA(), settings, handler);
		}
	}
}
