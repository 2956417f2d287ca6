/*
 * Copies settings from the "_connection" attribute row of the service registered as
 * "language.service" into an agent parameter row, and offers getters that each read one value from
 * that same row. Every method fetches the row afresh through rt.Sl and HE, so nothing is cached
 * between calls. CopyConnectionAttributes writes into the caller's row, and the getters return the
 * stored strings unchanged.
 */
using System;

namespace SapConnector
{
	/// <summary>
	/// 共用ユーティリティ
	/// </summary>
	internal class ConnectionAttributes
	{
		/// <summary>
		/// connectionパラメータ.
		/// </summary>
		public static void CopyConnectionAttributes(ActionContext rt, IAttributeRow agent_parms)
		{
			LanguageService ls = (LanguageService)rt.Sl("language.service");

			IAttributeRow _conn = ls.HE("_connection");
			// HttpUtil.YC receives both rows before the explicit copies below, so any value it
			// places in agent_parms under one of their keys is overwritten by them.
			HttpUtil.YC(agent_parms, _conn);

			// Each setting is copied only when HttpUtil.AK returns false for its value; otherwise
			// agent_parms keeps whatever it already held under that key.
			if (!HttpUtil.AK(_conn.GetAttr("Client"))) agent_parms.SetAttr("Client", _conn.GetAttr("Client"));
			if (!HttpUtil.AK(_conn.GetAttr("User"))) agent_parms.SetAttr("User", _conn.GetAttr("User"));
			if (!HttpUtil.AK(_conn.GetAttr("Password"))) agent_parms.SetAttr("Password", _conn.GetAttr("Password"));
			if (!HttpUtil.AK(_conn.GetAttr("Host"))) agent_parms.SetAttr("Host", _conn.GetAttr("Host"));
			if (!HttpUtil.AK(_conn.GetAttr("Destination"))) agent_parms.SetAttr("Destination", _conn.GetAttr("Destination"));
			if (!HttpUtil.AK(_conn.GetAttr("GatewayHost"))) agent_parms.SetAttr("GatewayHost", _conn.GetAttr("GatewayHost"));
			if (!HttpUtil.AK(_conn.GetAttr("GatewayService"))) agent_parms.SetAttr("GatewayService", _conn.GetAttr("GatewayService"));
			if (!HttpUtil.AK(_conn.GetAttr("SystemNumber"))) agent_parms.SetAttr("SystemNumber", _conn.GetAttr("SystemNumber"));
			if (!HttpUtil.AK(_conn.GetAttr("Group"))) agent_parms.SetAttr("Group", _conn.GetAttr("Group"));
			if (!HttpUtil.AK(_conn.GetAttr("MessageServer"))) agent_parms.SetAttr("MessageServer", _conn.GetAttr("MessageServer"));
			// The key changes on the way: "SystemID" is read but "SystemId" is written.
			if (!HttpUtil.AK(_conn.GetAttr("SystemID"))) agent_parms.SetAttr("SystemId", _conn.GetAttr("SystemID"));

			// The Snc* settings are stored under upper-case SNC keys, for example "SncQop" becomes
			// "SNCQOP".
			if (!HttpUtil.AK(_conn.GetAttr("SncMode"))) agent_parms.SetAttr("SNCMode", _conn.GetAttr("SncMode"));
			if (!HttpUtil.AK(_conn.GetAttr("SncName"))) agent_parms.SetAttr("SNCName", _conn.GetAttr("SncName"));
			if (!HttpUtil.AK(_conn.GetAttr("SncQop"))) agent_parms.SetAttr("SNCQOP", _conn.GetAttr("SncQop"));
			if (!HttpUtil.AK(_conn.GetAttr("SncPartnerName"))) agent_parms.SetAttr("SNCPartnerName", _conn.GetAttr("SncPartnerName"));
			if (!HttpUtil.AK(_conn.GetAttr("SncLibPath"))) agent_parms.SetAttr("SNCLibPath", _conn.GetAttr("SncLibPath"));

			// A Charset of "default", in any letter case, is also skipped, and an accepted value
			// goes to the lower-case key "charset".
			if (!(HttpUtil.AK(_conn.GetAttr("Charset")) || _conn.GetAttr("Charset").ToLower().Equals("default")))
				agent_parms.SetAttr("charset", _conn.GetAttr("Charset"));
			if (!HttpUtil.AK(_conn.GetAttr("ConnectionType"))) { String _temp = _conn.GetAttr("ConnectionType"); agent_parms.SetAttr("ConnectionType", _temp); }
			if (!HttpUtil.AK(_conn.GetAttr("EndianType"))) agent_parms.SetAttr("EndianType", _conn.GetAttr("EndianType"));
			if (!HttpUtil.AK(_conn.GetAttr("ReadTableFunction"))) agent_parms.SetAttr("ReadTableFunction", _conn.GetAttr("ReadTableFunction"));
			
			// This must stay after the ConnectionType copy, because a usable RFCUrl forces
			// ConnectionType to "SOAP" and replaces the value copied above.
			if (!HttpUtil.AK(_conn.GetAttr("RFCUrl"))) 
			{ 
				agent_parms.SetAttr("RFCUrl", _conn.GetAttr("RFCUrl")); 
				agent_parms.SetAttr("ConnectionType", "SOAP" ); 
			}

			if (!HttpUtil.AK(_conn.GetAttr("Language"))) agent_parms.SetAttr("Language", _conn.GetAttr("Language"));
			if (!HttpUtil.AK(_conn.GetAttr("UseUnicodeRFC"))) agent_parms.SetAttr("UseUnicodeRFC", _conn.GetAttr("UseUnicodeRFC"));
			if (!HttpUtil.AK(_conn.GetAttr("RecordToFile"))) agent_parms.SetAttr("RecordToFile", _conn.GetAttr("RecordToFile"));
		}

		/// <summary>
		/// 既定の接続属性取得
		/// </summary>
		public static String GetDefaultConnectionAttribute(ActionContext rt)
		{
			LanguageService rs = ((LanguageService)rt.Sl("language.service"));
			IAttributeRow _conn = rs.HE("_connection");
			// ConnectionKeys.bga is the attribute name read, and the value is returned as stored
			// with no AK check.
			String _value = _conn.GetAttr(ConnectionKeys.bga);
			return _value;
		}

		/// <summary>
		/// MaxRows取得
		/// </summary>
		public static String GetMaxRows(ActionContext rt)
		{
			LanguageService rs = ((LanguageService)rt.Sl("language.service"));
			IAttributeRow _conn = rs.HE("_connection");
			// MaxRows comes back as the raw string, and any numeric parsing is left to the caller.
			String MaxRows = _conn.GetAttr("MaxRows");
			return MaxRows;
		}

		/// <summary>
		/// 読み込み Function取得
		/// </summary>
		public static String GetReadTableFunction(ActionContext rt)
		{
			LanguageService rs = ((LanguageService)rt.Sl("language.service"));
			IAttributeRow _conn = rs.HE("_connection");
			String ReadTableFunction = _conn.GetAttr("ReadTableFunction");
			return ReadTableFunction;
		}

		/// <summary>
		/// スキーマ情報 取得。
		/// </summary>
		public static String GetLocation(ActionContext rt)
		{
			LanguageService rs = ((LanguageService)rt.Sl("language.service"));
			IAttributeRow _conn = rs.HE("_connection");
			// Whatever GetAttr gives for "Location" passes through to the caller without checks.
			String _value = _conn.GetAttr("Location");

			return _value;
		}
	}
}
