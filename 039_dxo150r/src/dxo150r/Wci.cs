/*
 * Holds static driver settings and a registry that maps operation names to handler types.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel.Design;
using Microsoft.VisualBasic;
using System.Net.Sockets;
using evdefen.util;
using evdefen.data.xeroado.oauth;
using MelmeTro;

namespace dxo150r {
//START CLASS DEF
internal class Wci {
	public static bool u = false;
	public static bool a = false;
	public static string[] R = null;
	public static string[] k = null;
	public static WvO<string, System.Type> w = new WvO<string, System.Type>();
	public static WvO<string, System.Type> l = null;
	public static cK U = new cK();
	
	/// <summary>
	/// Runs once, before the first use of Wci.
	/// </summary>
	static Wci() {
		SH.ua(new WAX());
		U.F("UseOAuth=*");
		U.F("UseOAuthForSchemaQuery=false");
		U.F("ReplicationTimeCheckColumn=UpdatedDateUTC");
		
		w.N("MELMETRO.XEROADOOPS.XERO", typeof(WAU)); //Send data
		// The OAuth entry maps to the subclass WcT, while STOREDPROCEDURES maps to the base WcS,
		// whose nz and nl hooks do nothing.
		w.N("MELMETRO.XEROADOOPS.OAUTH", typeof(WcT));
		w.N("MELMETRO.XEROADOOPS.STOREDPROCEDURES", typeof(WcS));	
		
	}
}
//END CLASS DEF
}
