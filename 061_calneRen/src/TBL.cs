/*
 * TBL holds the state that procedures share: the connection, a property table for outgoing
 * requests, the language service and its "_connection" and "_query" settings, and the table name.
 * m must run before f, because it fills these fields and then calls EnsureToken. EnsureToken
 * reuses the token values cached in the "_connection" settings while they have not expired;
 * otherwise it runs a TBK request through the connection, caches what comes back and then copies
 * the values into the property table. f sends a key through that same table and removes the
 * response wrapper described by H and s.
 */
using System;
using System.Data.Odbc;
using EvdeFen.ODBC.DynamicsGP;
namespace calneRen {
/*	<summary>
	Utility class for shared procedures.
	</summary>	*/
internal class TBL {
	protected internal TdN W;
	protected internal TyG cia;
	protected internal TJJ T;
	protected internal TyG cib;
	protected internal TyG B;
	protected internal string cic;
	/*	<summary>
	Prepares the connection properties and the authentication token
	</summary>
	<param name='connection'>
	Connection object
	</param>	*/
	protected internal void m(TdN connection) {
		W = connection;
		cia = connection.Nb();
		TSm.mg(connection.Nd(), cia, false);
		TBr.P(connection, cia);
		T = (TJJ)connection.CH("language.service");
		cib = T.Ni("_connection");
		B = T.Ni("_query");
		cic = B.HN("table");
		EnsureToken();
	}
	private void EnsureToken() {
		string identifier = cib.HN("_identifier");
		string issuerEntropy = cib.HN("_issuerentropy");
		string securityContext = cib.HN("_securitycontext");
		string tokenId = cib.HN("_tokenId");
		string expires = cib.HN("_expires");
		string now = TSA.P().TH("");
		// The token counts as valid only when the expiry is non-empty and the current time string
		// does not sort after it; this is a plain string comparison, so both values must share one
		// sortable format.
		bool valid = !(TSm.Pn(expires)) && !(now.CompareTo(expires) > 0);
		if (!valid) {
			// Only the first result is read.
			TyG[] results = ((TdO)this.W).wb(new TBK(), cia);
			identifier = results[0].HN("gp:identifier");
			issuerEntropy = results[0].HN("gp:issuerentropy");
			securityContext = results[0].HN("gp:securitycontext");
			tokenId = results[0].HN("gp:tokenid");
			expires = results[0].HN("gp:expires");
			cib.FL("_identifier", identifier);
			cib.FL("_issuerentropy", issuerEntropy);
			cib.FL("_securitycontext", securityContext);
			cib.FL("_tokenId", tokenId);
			cib.FL("_expires", expires);
		}

		// This copy runs on every call, so later requests carry the token whether it was cached or
		// newly fetched.
		cia.FL("identifier", identifier);
		cia.FL("issuerentropy", issuerEntropy);
		cia.FL("securitycontext", securityContext);
		cia.FL("tokenId", tokenId);
	}

	/*	<summary>
	Gets the XML record returned for the specified key
	</summary>
	<param name='id'>
	Record key
	</param>
	<param name='method'>
	Entity name used in the response envelope
	</param>
	<return>
	XML response
	</return>	*/
	protected internal string f(string id, string method) {
		string result;
		// This overwrites any id left on the shared property table by an earlier call.
		cia.FL("id", id);
		TyG[] responses = ((TdO)(object)this.W).wb(new TBS(), cia);
		string response = responses[0].HN("gp:response");
		// Only the lengths of the formatted wrappers are used; the response text is not checked
		// against them.
		response = TNN.t(response, string.Format(H, method).Length);
		// For example, with method "Customer" the closing wrapper is 52 characters long, so the
		// length passed is response.Length minus 52.
		response = TNN.U(response, 0, response.Length - string.Format(s, method).Length);
		result = response;
		return result;
	}
	protected internal string i = "dynamicsgpLogin";
	protected internal string A = "dynamicsgpGetRecordList";
	protected internal string chz = "dynamicsgpGetRecordByKey";
	protected internal string d = "dynamicsgpDeleteRecord";
	protected internal string F = "dynamicsgpCreateRecord";
	protected internal string C = "dynamicsgpUpdateRecord";
	protected internal string V = "dynamicsgpadoGetTableColumns";
	protected internal static string H = "<Get{0}ByKeyResponse xmlns=\"http://schemas.microsoft.com/dynamics/gp/2010/01\"><Get{0}ByKeyResult xmlns:a=\"http://schemas.datacontract.org/2004/07/Microsoft.Dynamics.GP\" xmlns:i=\"http://www.w3.org/2001/XMLSchema-instance\">";
	protected internal static string s = "</Get{0}ByKeyResult></Get{0}ByKeyResponse>";
	protected internal static string Q = "<{0} xmlns:a=\"http://schemas.datacontract.org/2004/07/Microsoft.Dynamics.GP\" xmlns:i=\"http://www.w3.org/2001/XMLSchema-instance\">\n{1}</{0}>";
}
}
