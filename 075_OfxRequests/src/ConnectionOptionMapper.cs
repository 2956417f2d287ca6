/*
 * Copies connection and query settings from the procedure context's "language.service" object into
 * a response map under new key names, for example fiurl becomes fi_url and limit becomes
 * filter_maxrows. Each key is copied only when StringUtil.UL reports false for its value, so keys
 * it flags are left out rather than written. StringUtil.NE then gets both maps, and
 * usemanagedsecurityapi is copied last.
 */
namespace OfxRequests
{
    /// <summary>
    /// Static functions for the ofx ado provider.
    /// </summary>
	class ConnectionOptionMapper
	{
		/// <summary>
		/// Get Connection Context values.
		/// </summary>
		public static void CopyOptions(ProcedureContext context, ParameterMap response)
		{
			// The "_connection" and "_query" maps both come from this one object. The cast throws
			// InvalidCastException if the entry holds any other type.
			LanguageService fncContext = (LanguageService)context.JD("language.service");

			ParameterMap connContext = fncContext.Jh("_connection");
			ParameterMap queryContext = fncContext.Jh("_query");

			// Only limit comes from the query map. Every other key below comes from the connection
			// map.
			if (!StringUtil.UL(queryContext.Sy("limit")))
			{
				response.aW("filter_maxrows", queryContext.Sy("limit"));
			}
			if (!StringUtil.UL(connContext.Sy("applicationid")))
			{
				response.aW("appid", connContext.Sy("applicationid"));
			}
			if (!StringUtil.UL(connContext.Sy("applicationversion")))
			{
				response.aW("appversion", connContext.Sy("applicationversion"));
			}
			if (!StringUtil.UL(connContext.Sy("fiurl")))
			{
				response.aW("fi_url", connContext.Sy("fiurl"));
			}
			if (!StringUtil.UL(connContext.Sy("fiid")))
			{
				response.aW("fi_id", connContext.Sy("fiid"));
			}
			if (!StringUtil.UL(connContext.Sy("fiorganizationname")))
			{
				response.aW("fi_orgname", connContext.Sy("fiorganizationname"));
			}
			if (!StringUtil.UL(connContext.Sy("ofxpassword")))
			{
				response.aW("password", connContext.Sy("ofxpassword"));
			}
			if (!StringUtil.UL(connContext.Sy("ofxuser")))
			{
				response.aW("user", connContext.Sy("ofxuser"));
			}
			if (!StringUtil.UL(connContext.Sy("ofxversion")))
			{
				response.aW("ofxversion", connContext.Sy("ofxversion"));
			}
			// ClientUID keeps its mixed-case name on both sides, unlike the lower-case renames
			// around it.
			if (!StringUtil.UL(connContext.Sy("ClientUID")))
			{
				response.aW("ClientUID", connContext.Sy("ClientUID"));
			}
			if (!StringUtil.UL(connContext.Sy("ccnumber")))
			{
				response.aW("ccnumber", connContext.Sy("ccnumber"));
			}
			if (!StringUtil.UL(connContext.Sy("accountid")))
			{
				response.aW("accountid", connContext.Sy("accountid"));
			}
			if (!StringUtil.UL(connContext.Sy("accounttype")))
			{
				response.aW("accounttype", connContext.Sy("accounttype"));
			}
			if (!StringUtil.UL(connContext.Sy("bankid")))
			{
				response.aW("bankid", connContext.Sy("bankid"));
			}
			if (!StringUtil.UL(connContext.Sy("brokerid")))
			{
				response.aW("brokerid", connContext.Sy("brokerid"));
			}

			// Runs after the fixed copies, so it sees the response map with those entries already
			// added.
			StringUtil.NE(response, connContext);

			// The mixed-case source key is written under a lower-case name.
			if (!StringUtil.UL(connContext.Sy("UseManagedSecurityAPI")))
			{
				response.aW("usemanagedsecurityapi", connContext.Sy("UseManagedSecurityAPI"));
			}

		}
	}
}
