/*
 * Turns connection settings into values the rest of the connector uses. These are a numeric
 * connection type (WQL 0, Reports 1, REST 2, SOAP 3), an auth scheme, several option values with
 * fallbacks, per-table WQL filters and single-entry table rules. GetAuthScheme calls
 * GetConnectionType, so an unknown ConnectionType raises an error on any path that resolves the
 * scheme, including ConfigureOAuth. ConfigureOAuth resolves the scheme first. Only for schemes in
 * the list does it pass the token through DxH.b and, if the callback flag is set, rewrite state
 * and callback_url. The table helpers read comma-separated settings and act on the first matching
 * entry.
 */
using System;
using System.Linq;

namespace jwo230I {
  internal class WorkdayConnectionUtil {

    /// <summary>
    /// ConfigureOAuth checks these schemes with Hw.He against the result of GetAuthScheme; any
    /// other scheme skips the extra token setup.
    /// </summary>
    public static string[] SUPPORTED_OAUTH_AUTH_METHODS = new string[] {"oauth", "oauthisu", "oauthjwt", "azuread"};

    public static void ConfigureOAuth(oI dbConnection, DIw token) {
      // lP.k runs before the scheme is resolved, so it also runs for schemes outside the list and
      // for basic auth.
      lP.k(token, dbConnection);
      string authenticationMethod = GetAuthScheme(dbConnection);

      if (Hw.He(SUPPORTED_OAUTH_AUTH_METHODS, authenticationMethod)) {
            DxH.b(dbConnection, token, null, null, "https://localhost:33333");

        // Order matters: the current callback_url is copied into state before being replaced by
        // the fixed value. Swapping these two calls would store the fixed value as state.
        bool useCallbackFlag = Hw.Hs(dbConnection.AP("UseEvdeFenCallback"), false);
        if (useCallbackFlag) {
          token.vL("state", token.Kx("callback_url"));
          token.vL("callback_url", "https://oauth.provider.example/oauth/");
        }
      }
    }

    public static oI GetConnection(fbM lvc) {
      return (oI)lvc.dZ("connection");
    }

    // Connection types
    public static int GetConnectionType(oI connection) {
      // 'WQL' is the fallback passed to Hw.ayh, so a connection without this setting ends up as
      // type 0.
      string connectionType = Hw.ayh(connection.AP("ConnectionType"), "WQL");
 
      if (Hw.HY(connectionType, "WQL")) {
        return 0;
      } else if (Hw.HY(connectionType, "Reports")) {
        return 1;
      } else if (Hw.HY(connectionType, "REST")) {
        return 2;
      } else if (Hw.HY(connectionType, "SOAP")) {
        return 3;
      } else {
        // Any value other than the four names throws, and the message quotes the value given.
        throw DND.H("Unknown connection type {0}. Must be one of: WQL, Reports, REST, SOAP", new string[] {connectionType});
      }
    }

    // Auth Schemes
    public static string GetAuthScheme(oI connection) {
      string authScheme = connection.AP("");
      int connectionType = GetConnectionType(connection);
 
      // A scheme for which Hw.Fe holds, or one matching 'auto', picks a default by type. For
      // example, SOAP (3) gives 'basic', while WQL, Reports or REST give 'oauth'.
      if (Hw.Fe(authScheme) || Hw.HY(authScheme, "auto")) {
        if (connectionType == 3) {
          authScheme = "basic";
        } else {
          authScheme = "oauth";
        }
      } else if (connectionType != 3 && Hw.HY(authScheme, "basic")) {
        throw DND.H("Basic authentication can only be used with SOAP. Please choose another AuthScheme.", new string[0]);
      }
 
 
      return authScheme;
    }

    public static string GetConnectionTypeName(oI connection) {
      // SOAP (3) has no case here, so for a SOAP connection this returns null.
      switch (GetConnectionType(connection)) {
      case 1:
        return "Reports";
      case 0:
        return "WQL";
      case 2:
        return "REST";
      default: return null;
      }
    }

    // Custom connection properties

    public static int GetExpandMultiValueLimit(oI connection) {
      // The fallback passed to Hw.Hg is 500.
      return Hw.Hg(connection.AP("ExpandMultiValueLimit"), 500);
    }

    /// <summary>
    /// Each flag below passes its setting and a DNf default to Hw.Hr.
    /// </summary>
    public static bool UseSplitTables(oI connection) {
      return Hw.Hr(connection.AP("UseSplitTables"), DNf.U);
    }

    public static bool ExpandIDTypes(oI connection) {
      return Hw.Hr(connection.AP("ExpandIDTypes"), DNf.w);
    }

    public static bool ExpandMultiValues(oI connection) {
      return Hw.Hr(connection.AP("ExpandMultiValues"), DNf.N);
    }

    public static bool IncludeChildTableAggregates(oI connection) {
      return Hw.Hr(connection.AP("IncludeChildTableAggregates"), DNf.i);
    }

    public static bool IncludeIDInDescriptor(oI connection) {
      return Hw.Hr(connection.AP("IncludeIDInDescriptor"), DNf.h);
    }

    public static bool SplitSingleValuePrompts(oI connection) {
      return Hw.Hr(connection.AP("SplitSingleValuePrompts"), DNf.d);
    }

    // WQL filters
    public static string GetWQLDataSourceFilter(oI connection, string tableName) {
      // A null result means the table has no filter, both when the setting is absent and when no
      // entry matches.
      string filters = connection.AP("WQLDataSourceFilters");
      if (Hw.Fe(filters)) {
        return null;
      }

      string[] filterPieces = Hw.Io(filters, ',');
      foreach(string filterPiece in filterPieces) {
        string filter = filterPiece;
        int equalsLoc = filter.IndexOf('=');
        // A piece with no '=' is skipped instead of raising an error.
        if (equalsLoc == -1) {
          continue;
        }
        // equalsLoc bounds the piece for both DDE.M and DDE.vj; the first piece whose left part
        // matches tableName under Hw.HY decides the result.
        if (Hw.HY(DDE.M(filter, 0, equalsLoc), tableName)) {
          return DDE.vj(filter, equalsLoc + 1);
        }
      }

      return null;
    }

    // Single-entry tables
    public static bool IsSingleEntryTable(oI connection, string tableName) {
      return MatchesSingleEntryTablesRule(connection.AP("SingleEntryTables"), tableName);
    }
 
    public static bool MatchesSingleEntryTablesRule(string singleEntryTablesRule, string tableName) {
      // An absent rule falls back to 'Payments' before trimming. With that default, only a table
      // matching Payments counts as single-entry, and every other table gives false.
      singleEntryTablesRule = Hw.ayh(singleEntryTablesRule, "Payments").Trim();

      // An empty rule or a lone '*' makes every table single-entry.
      if (Hw.Fe(singleEntryTablesRule) || singleEntryTablesRule.Equals("*")) {
        return true;
      }
 
      // A '*' anywhere else in the rule is rejected.
      if (singleEntryTablesRule.Contains("*")) {
        throw DND.H("SingleEntryTables can only contain [*] as the first rule", new string[0]);
      }
 
      // A leading '-' selects exclude mode, in which every entry must carry '-'. For example,
      // '-Jobs,-Workers' gives false for Jobs and true for Payments, while 'Jobs,Workers' gives
      // true only for those two.
      bool defaultAllow = singleEntryTablesRule.StartsWith("-");
      foreach(String singleEntryRuleDirty in Hw.Io(singleEntryTablesRule, ',')) {
        String singleEntryRule = singleEntryRuleDirty;
 
        if (defaultAllow) {
          // Mixing include and exclude entries throws on the first entry of the other form.
          if (!singleEntryRule.StartsWith("-")) {
            throw DND.H("Invalid SingleEntryTables rule [{0}] does not match, all rules must be include or exclude.", new string[] {singleEntryRule});
          }
          singleEntryRule = DDE.vj(singleEntryRule, 1);
          if (Hw.HY(singleEntryRule, tableName)) {
            return false;
          }
        } else {
          // Same check as exclude mode, mirrored for include lists.
          if (singleEntryRule.StartsWith("-")) {
            throw DND.H("Invalid SingleEntryTables rule [{0}] does not match, all rules must be include or exclude.", new string[] {singleEntryRule});
          }
          if (Hw.HY(singleEntryRule, tableName)) {
            return true;
          }
        }
      }
      // If no entry matched, exclude mode allows the table and include mode denies it.
      return defaultAllow;
    }
  }

}
