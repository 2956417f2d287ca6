/*
 * Keeps a static registry of script text and table lists, keyed by an upper-cased schema name, and
 * hands out JO instances that look up that text by name after upper-casing it. The static
 * constructor fills the registry once, under the single schema key "REDSHIFT". Callers get a JO
 * only through l, because the constructor is private, and then query it with x, P, G and r. JY is
 * an abstract DbCommand base that declares four abstract hooks a concrete command must implement.
 * It also fixes the finalize and dispose order, so derived cleanup goes through Close.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Resources;
using System.IO;

using System.Security.Cryptography;
using System.Security.AccessControl;
using System.Security.Principal;

using System.Data.Common;

using System.Net.NetworkInformation;
using System.Linq;
using EvdeFen.Redshift;
using EvdeFen;
using OFZO;
using nifx;
using OR;
using System.ComponentModel.Design;
using GD6;

namespace frp240r {
	class JO {
		/// <summary>
		/// Shared by every JO. The outer key is the upper-cased schema name, and the static
		/// constructor passes upper-case file names and script text to u on the inner map. Static
		/// field initializers run before the static constructor body, so this map and tableInfos
		/// exist when it fills them.
		/// </summary>
		private static TNV<string, TNV<string, string>> schemas = new TNV<string, TNV<string, string>>();
		private static TNV<string, List<string[]>> tableInfos = new TNV<string, List<string[]>>();
		/// <summary>
		/// Per instance; it stays empty unless l finds the requested schema, in which case l
		/// replaces it with what t returns for that schema.
		/// </summary>
		private TNV<string, string> resources = new TNV<string, string>();
		/// <summary>
		/// Starts as a fresh JMJ list, so r returns a non-null list even for a schema name l does
		/// not know.
		/// </summary>
		private List<string[]> tableInfo = new JMJ<string[]>();

		private JO() { }

		/// <summary>
		/// InitTableInfos runs first, so the table list for "REDSHIFT" is registered before the
		/// script map is built. Both keys are upper-cased the same way l and k upper-case their
		/// argument, so lookups through them match.
		/// </summary>
		static JO() {
			InitTableInfos();
			TNV<string, string> schema = new TNV<string, string>();
			schemas.u("Redshift".ToUpper(), schema);

			// SYS_DATA.rsd
			schema.u("SYS_DATA.RSD", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\"><rsb:info title=\"sys_data\" description=\"This is a system table that provides data from the specified Oracle DB. Normally you do not use this table directly.\"></rsb:info></rsb:script>");
			// SYS_TABLECOLUMNS.rsd
			schema.u("SYS_TABLECOLUMNS.RSD", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\"><rsb:info title=\"sys_tablecolumns\" description=\"This scripts lists the table columns.\"></rsb:info></rsb:script>");
			// SYS_TABLES.rsd
			schema.u("SYS_TABLES.RSD", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\"><rsb:info title=\"sys_tables\" description=\"This scripts lists the table columns.\"></rsb:info></rsb:script>");
			// GetOAuthAccessToken.rsb
			schema.u("GETOAUTHACCESSTOKEN.RSB", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\"><rsb:info title=\"GetOAuthAccessToken\" description=\"Gets an authentication token from Azure Active Directory.\"><input name=\"AuthMode\" description=\"\" values=\"APP,WEB\" default=\"APP\" /><input name=\"Verifier\" description=\"A verifier returned by the service that must be input to return the access token. Needed only when using the Web auth mode. Obtained by navigating to the URL returned in GetOAuthAuthorizationUrl.\" /><input name=\"Scope\" description=\"\" default=\"\" /><input name=\"CallbackUrl\" description=\"\" default=\"\" /><input name=\"State\" description=\"Indicates any state which may be useful to your application upon receipt of the response. Your application receives the same value it sent, as this parameter makes a round-trip to the AzureDataCatalog authorization server and back. Uses include redirecting the user to the correct resource in your site, nonces, and cross-site-request-forgery mitigations.\" /><input name=\"Prompt\" description=\"Defaults to 'select_account' which prompts the user to select account while authenticating. If set to 'None', the user will not be prompted.\" /><output name=\"OAuthAccessToken\" description='The authentication token returned from Azure Active Directory. This can be used in subsequent calls to other operations for this particular service.' /><output name=\"OAuthRefreshToken\" description='This is the same as the access token.' /><output name=\"ExpiresIn\" description='The remaining lifetime on the access token. -1 denotes that it will not expire.' default=\"3000\" /></rsb:info><rsb:push op=\"authGetOAuthToken\" /></rsb:script>");
			// GetOAuthAuthorizationUrl.rsb
			schema.u("GETOAUTHAUTHORIZATIONURL.RSB", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\"><rsb:info title=\"GetOAuthAuthorizationUrl\" description=\"Gets an authorization URL from the data source. The authorization URL can be used to generate a verifier required to obtain the OAuth token.\"><input name=\"CallbackURL\" description=\"The URL the user will be redirected to after authorizing your application.\" /><input name=\"Scope\" description=\"\" default=\"\" /><input name=\"State\" desc=\"This field indicates any state that may be useful to your application upon receipt of the response. Your application receives the same value it sent, as this parameter makes a round-trip to Dynamics authorization server and back. Uses include redirecting the user to the correct resource in your site, using nonces, and mitigating cross-site request forgery.\" /><input name=\"Prompt\" description=\"Defaults to 'select_account' which prompts the user to select account while authenticating. If set to 'None', the user will not be prompted.\" /><output name=\"Url\" description=\"The authorization url that will need to be opened for the user to authorize your app.\" /></rsb:info><rsb:call op=\"authGetOAuthAuthorizationURL\"><rsb:push /></rsb:call></rsb:script>");
			// RefreshOAuthAccessToken.rsb
			schema.u("REFRESHOAUTHACCESSTOKEN.RSB", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\"><rsb:info title=\"RefreshOAuthAccessToken\" description=\"Refreshes the OAuth access token used for authentication with Azure Active Directory.\"><input name=\"OAuthRefreshToken\" desc=\"Set this to the token value that expired.\" required=\"true\" /><output name=\"OAuthAccessToken\" desc='The authentication token returned from Azure Active Directory. This can be used in subsequent calls to other operations for this particular service.' /><output name=\"OAuthRefreshToken\" desc='This is the same as the access token.' /><output name=\"ExpiresIn\" desc='The remaining lifetime on the access token.' /></rsb:info><rsb:set attr=\"_input.GrantType\" value=\"REFRESH\" /><rsb:set attr=\"authMode\" value=\"WEB\" /><rsb:push op=\"authGetOAuthToken\" /></rsb:script>");
			// SYS_ActivateLicense.rsb
			schema.u("SYS_ACTIVATELICENSE.RSB", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\"><rsb:info title=\"SYS_ACTIVATELICENSE\" description=\"\" other:ishidden=\"true\"><input name=\"ProductKey\" required=\"true\" desc=\"The product key to be activated.\" /><input name=\"FileLocation\" required=\"true\" desc=\"The location to store the license file.\" /></rsb:info><rsb:push op=\"coreInstallLicense\" /></rsb:script>");
			// SYS_ClearMetadataCache.rsb
			schema.u("SYS_CLEARMETADATACACHE.RSB", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\"><rsb:info title=\"SYS_CLEARMETADATACACHE\" description=\"\" other:ishidden=\"true\"><input name=\"CacheType\" desc=\"The cache type.\" values=\"All,Tables,Views,TableColumns,Procedures,ProcedureParameters\" /><input name=\"Name\" desc=\"The table or procedure name.\" /></rsb:info><rsb:push op=\"coreClearMetadataCache\" /></rsb:script>");
			// SYS_InstallTrialLicense.rsb
			schema.u("SYS_INSTALLTRIALLICENSE.RSB", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\"><rsb:info title=\"SYS_INSTALLTRIALLICENSE\" description=\"\" other:ishidden=\"true\"><input name=\"Name\" required=\"true\" desc=\"The user name.\" /><input name=\"Email\" required=\"true\" desc=\"The user email address.\" /><input name=\"FileLocation\" required=\"true\" desc=\"The location to store the license file.\" /></rsb:info><rsb:push op=\"coreInstallLicense\" /></rsb:script>");
			// SYS_EXTENSIONCOLUMNS.rsd
			schema.u("SYS_EXTENSIONCOLUMNS.RSD", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\"><rsb:info title=\"sys_extensionColumns\" description=\"A list of extension columns\" other:isinternal=\"true\"><attr name=\"NextPageToken\" xs:type=\"string\" columnsize=\"255\" description=\"The token of the next page data.\" other:extension=\"api_call\" /></rsb:info></rsb:script>");

		}

		/// <summary>
		/// Returns null for a null or empty name, or for a key ContainsKey does not report, so only
		/// a present key reaches t. The name is upper-cased with the invariant culture, so
		/// "sys_tables.rsd" is looked up as "SYS_TABLES.RSD".
		/// </summary>
		public string x(string e) {
			string sb = null;
			if (!string.IsNullOrEmpty(e)) {
				string key = e.ToUpperInvariant();
				if (resources.ContainsKey(key)) {
					sb = resources.t(key);
				}
			}
			return sb;
		}
		/// <summary>
		/// Returns the field itself rather than a copy, so a caller's changes act on whatever list
		/// l left in tableInfo.
		/// </summary>
		public List<string[]> r() {
			return this.tableInfo;
		}
		/// <summary>
		/// <name desc="The name of the requested resource.">table name</name>
		/// </summary>
		/// <returns>
		/// True if resource(if exists).  Otherwise returns false.
		/// </returns>
		public bool P(string U) {
			// x returns null both for a null or empty name and for an absent key, so either case
			// yields false.
			return x(U) != null;
		}
		public string[] G() {
			OHP iter = resources.k();
			// The array length is fixed from resources.f() before iterating. Each step where
			// iter.Dy() is true stores iter.Di() at the next index, and the cast throws
			// InvalidCastException if Di yields a non-string.
			string[] list = new string[resources.f()];
			int index = 0;
			while (iter.Dy()) {
				list[index++] = (string)iter.Di();
			}

			return list;
		}
		/// <summary>
		/// Shortcut for the only schema name the static constructor registers.
		/// </summary>
		public static JO l() {
			return l("Redshift");
		}

		/// <summary>
		/// Upper-cases with the current culture, matching l; a null name throws
		/// NullReferenceException from ToUpper.
		/// </summary>
		public static bool k(string name) {
			string schemaName = name.ToUpper();

			return schemas.ContainsKey(schemaName);
		}
		/// <summary>
		/// Always returns a new JO, even for an unknown name. In that case resources stays empty
		/// and tableInfo stays the fresh list, so x returns null and P returns false for every
		/// name. For "redshift" the key becomes "REDSHIFT", and both fields take what t returns
		/// from schemas and tableInfos.
		/// </summary>
		public static JO l(string name) {
			string schemaName = name.ToUpper();
			JO schemaOperations = new JO();
			// Only schemas is checked. tableInfos is read under the same key, which relies on
			// InitTableInfos having registered a list under every name the static constructor puts
			// into schemas.
			if (schemas.ContainsKey(schemaName)) {
				schemaOperations.resources = schemas.t(schemaName);
				schemaOperations.tableInfo = tableInfos.t(schemaName);
			}
			return schemaOperations;
		}

		/// <summary>
		/// Runs from the static constructor before any script map is built; the list goes to
		/// tableInfos under "REDSHIFT" and is then passed to AddTableInfos.
		/// </summary>
		private static void InitTableInfos() {
			List<string[]> list = new JMJ<string[]>();
			tableInfos.u("Redshift".ToUpper(), list);
			AddTableInfos(list);
		}

		private static void AddTableInfos(List<string[]> list) {
		}
	}
}

namespace frp240r {
	/// <summary>
	/// Concrete commands implement the four abstract members. Because Dispose is sealed here,
	/// derived classes release their resources by overriding Close rather than Dispose.
	/// </summary>
	public abstract class JY : DbCommand {
		internal DbDataReader K;
		internal abstract TOV DeriveParameters();
		internal abstract JzM GetSqlParser(string sql);
		internal abstract JPi GetEvdeFenStatement();
		internal abstract System.Collections.Hashtable GetContextVariables();
		/// <summary>
		/// Exceptions are swallowed because one escaping a finalizer terminates the process.
		/// Passing false means Close is skipped on this path.
		/// </summary>
		~JY() {
			try {
				Dispose(false);
			} catch {
			}
		}

		/// <summary>
		/// Always ends with base.Dispose and GC.SuppressFinalize; Close runs only when disposing,
		/// so Dispose(false) from a finalizer path skips it and the managed cleanup.
		/// </summary>
		protected sealed override void Dispose(bool disposing) {
			try {
				if (disposing) Close();
			} catch {
			}
			base.Dispose(disposing);
			GC.SuppressFinalize(this);
		}
		/// <summary>
		/// No-op by default. It is reached only through Dispose(true), and any exception it throws
		/// is discarded there, so base.Dispose and GC.SuppressFinalize still run.
		/// </summary>
		protected virtual void Close() {
		}
	}
}
