/*
 * Reads connection settings and turns them into the values other code branches on: a numeric
 * connection type, an authentication scheme, filter lookups and the SingleEntryTables include or
 * exclude decision. G prepares an OAuth request, and G, T and s all get their answers through f,
 * so an unknown ConnectionType makes each of them throw.
 */
namespace alviNor
{
	using System;
	using SystemUtils = alviNor.Utilities.SystemUtils;
	using CaseInsensitiveStringComparer = alviNor.Utilities.CaseInsensitiveStringComparer;

	class WiR
	{
		/// <summary>
		/// Schemes that take the OAuth path in G; T can return "oauth" and "azuread", so both must
		/// stay listed here.
		/// </summary>
		public static string[] dsl = new string[] {"oauth", "oauthisu", "oauthjwt", "azuread"};

		public static void G (DW conn, WFQ req)
		{
			// Hk.I runs before the scheme check, so it applies to every request, including basic
			// authentication.
			Hk.I (req, conn);
			string authScheme = WiR.T (conn);

			if (sR.RP (dsl, authScheme)) {
				WgM.Q (conn, req, null, null, "https://localhost:33333");
				bool useEvdeFenCallback = sR.RY (conn.JJ ("UseEvdeFenCallback"), false);
				// The original callback_url is kept in state before callback_url is replaced with
				// the fixed relay address, so the real target is not lost.
				if (useEvdeFenCallback) {
					req.tH ("state", req.Wy ("callback_url"));
					req.tH ("callback_url", "https://oauth.evdefen.com/oauth/");
				}
			}
		}

		internal static DW e (WWY op)
		{
			DW conn = (DW)op.dH("connection");
			return conn;
		}

		/// <summary>
		/// The codes are not in listing order: REST is 2 and SOAP is 3. T, s, WiW and Wix compare
		/// against these numbers directly.
		/// </summary>
		public static int f (DW conn)
		{
			string type = sR.RL(conn.JJ("ConnectionType"), "WQL");
			if (sR.Rj(type, "WQL")) {
				return 0;
			}
			else if (sR.Rj(type, "Reports")) {
				return 1;
			}
			else if (sR.Rj(type, "SOAP")) {
				return 3;
			}
			else if (sR.Rj(type, "REST")) {
				return 2;
			}
			else {
				string msg = "Unknown connection type {0}. Must be one of: WQL, Reports, REST, SOAP";
				string[] args = new string[] { type };
				throw WiL.n(msg, args);
			}
		}

		/// <summary>
		/// f runs even when a scheme is set, so an unknown ConnectionType throws here first. For
		/// example, an empty or "auto" scheme gives "basic" on SOAP and "oauth" on WQL, while an
		/// explicit "basic" on REST throws.
		/// </summary>
		public static string T (DW conn)
		{
			string scheme = conn.JJ("");
			int type = WiR.f(conn);
			if (sR.TV(scheme) || sR.Rj(scheme, "auto")) {
				if (type == 3) {
					scheme = "basic";
				} else {
					scheme = "oauth";
				}
			} else {
				if (type != 3 && sR.Rj(scheme, "basic")) {
					throw WiL.n("Basic authentication can only be used with SOAP. Please choose another AuthScheme.", new string[0]);
				}
			}
			return scheme;
		}

		/// <summary>
		/// SOAP (3) has no case and returns null.
		/// </summary>
		public static string s (DW conn)
		{
			switch (WiR.f(conn)) {
			case 1:
				return "Reports";
			case 0:
				return "WQL";
			case 2:
				return "REST";
			}
			return null;
		}

		public static int I (DW conn)
		{
			int limit = sR.Rm(conn.JJ("ExpandMultiValueLimit"), 500);
			return limit;
		}

		public static bool o (DW conn)
		{
			bool use = sR.Rh(conn.JJ("UseSplitTables"), WiN.t);
			return use;
		}
		public static bool B (DW conn)
		{
			bool use = sR.Rh(conn.JJ("ExpandIDTypes"), WiN.b);
			return use;
		}
		public static bool L (DW conn)
		{
			bool use = sR.Rh(conn.JJ("ExpandMultiValues"), WiN.D);
			return use;
		}
		public static bool u (DW conn)
		{
			bool use = sR.Rh(conn.JJ("IncludeChildTableAggregates"), WiN.V);
			return use;
		}
		public static bool R (DW conn)
		{
			bool use = sR.Rh(conn.JJ("IncludeIDInDescriptor"), WiN.E);
			return use;
		}
		public static bool h (DW conn)
		{
			bool use = sR.Rh(conn.JJ("SplitSingleValuePrompts"), WiN.M);
			return use;
		}
		public static bool k (DW conn)
		{
			bool use = sR.Rh(conn.JJ("IncludeRESTTenantFields"), WiN.n);
			return use;
		}

		public static string w (DW conn, string key)
		{
			string filter = conn.JJ("WQLDataSourceFilters");
			// Rules without '=' are skipped. The first rule whose part before '=' matches key
			// decides the result, so later duplicates are never reached.
			if (!sR.TV(filter)) {
				// access the DataSourceFilter directly! Dups are possible and object not needed for such a simple operation
				string[] rules = sR.mq(filter, ',');
				foreach (string rule in rules) {
					int idx = rule.IndexOf('=');
					if (idx == -1) {
						continue;
					}
					if (sR.Rj(WeA.Y(rule, 0, idx), key)) { // case insensitive
						return WeA.k(rule, idx+1);
					}
				}
			}
			return null;
		}

		public static bool e (DW conn, string dataset)
		{
			bool sis = Q(conn.JJ("SingleEntryTables"), dataset);
			return sis;
		}
		/// <summary>
		/// An empty setting or "*" means every dataset is single-entry. A leading '-' switches to
		/// exclude mode: "-Payments,-Taxes" gives false for Taxes and true for Orders. Without it,
		/// only listed datasets give true.
		/// </summary>
		public static bool Q (string setting, string dataset)
		{
			setting = sR.RL (setting, "Payments").Trim ();
			if (sR.TV(setting) || setting.Equals ("*")) {
				return true;
			}

			if (setting.Contains ("*")) {
				// must be the first character
				throw WiL.n ("SingleEntryTables can only contain [*] as the first rule", new String[0]);
			}

			bool isSingleEntry = setting.StartsWith ("-");
			string[] rules = sR.mq (setting, ',');
			// Mixed rules are only detected up to the first match, because a match returns before
			// later rules are checked.
			foreach (string rule in rules) {
				string dname = rule;
				if (isSingleEntry) {
					if (!dname.StartsWith ("-")) {
						throw WiL.n ("Invalid SingleEntryTables rule [{0}] does not match, all rules must be include or exclude.", new string[]{dname});
					}
					dname = WeA.k (dname, 1);
					if (sR.Rj (dname, dataset)) {
						return false;
					}
				} else {
					if (dname.StartsWith ("-")) {
						throw WiL.n ("Invalid SingleEntryTables rule [{0}] does not match, all rules must be include or exclude.", new string[]{dname});
					}
					if (sR.Rj (dname, dataset)) {
						return true;
					}
				}
			}
			return isSingleEntry;
		}
	}
}
