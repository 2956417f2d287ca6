/*
 * Resets one named connection setting of vY to its default value. X compares the given display
 * name against a fixed sequence of names, one `if` per setting, and on the first match writes that
 * setting's default into its backing field and returns true. If no name matches, it returns false
 * and changes nothing. The fields it writes belong to vY and are declared in other parts of this
 * partial class, so whatever reads them afterwards sees the reset value. Each branch touches
 * exactly one field, so a call never resets more than one setting.
 */
using System;

namespace ruo240C
{
    internal sealed partial class vY : vi
    {
		/// <summary>
		/// Overrides vi.X. The bool result is the only signal of whether propertyName was
		/// recognised, so a caller can tell a reset setting from an unknown name.
		/// </summary>
		public override bool X(string propertyName)
		{
			// Every test treats a zero result from aar.Compare as a match. Matching names
			// therefore follows whatever comparison aar.Compare applies, and a name differing in
			// any way that comparison cares about falls through to the final false.
			if (aar.Compare(propertyName, "Application Intent") == 0)
			{
				zp = "ReadWrite";
				return true;
			}
			if (aar.Compare(propertyName, "Application Name") == 0)
			{
				v = "";
				return true;
			}
			if (aar.Compare(propertyName, "Auth Scheme") == 0)
			{
				G = "Password";
				return true;
			}
			if (aar.Compare(propertyName, "Auto Cache") == 0)
			{
				// Convert.ToBoolean(false) simply yields false. Boolean defaults in this method
				// are written this way, with the same result as a plain literal.
				E = Convert.ToBoolean(false);
				return true;
			}
			if (aar.Compare(propertyName, "Azure Environment") == 0)
			{
				zr = "GLOBAL";
				return true;
			}
			if (aar.Compare(propertyName, "Azure Tenant") == 0)
			{
				R = "";
				return true;
			}
			if (aar.Compare(propertyName, "Batch Mode") == 0)
			{
				zu = "STANDARD";
				return true;
			}
			if (aar.Compare(propertyName, "Batch Size") == 0)
			{
				// Batch Size resets to the integer 0, unlike Batch Mode above it, whose default is
				// text.
				B = 0;
				return true;
			}
			if (aar.Compare(propertyName, "Browsable Schemas") == 0)
			{
				zw = "";
				return true;
			}
			if (aar.Compare(propertyName, "Cache Connection") == 0)
			{
				t = "";
				return true;
			}
			if (aar.Compare(propertyName, "Cache Driver") == 0)
			{
				O = "";
				return true;
			}
			if (aar.Compare(propertyName, "Cache Location") == 0)
			{
				// The default path is stored as literal text, with the %APPDATA% token unexpanded.
				// The path in the Location branch further down extends this same prefix with a
				// Schema segment.
				a = "%APPDATA%\\EvdeFen\\SQL Data Provider";
				return true;
			}
			if (aar.Compare(propertyName, "Cache Metadata") == 0)
			{
				d = Convert.ToBoolean(false);
				return true;
			}
			if (aar.Compare(propertyName, "Cache Provider") == 0)
			{
				U = "";
				return true;
			}
			if (aar.Compare(propertyName, "Cache Tolerance") == 0)
			{
				// Cache Tolerance resets to the integer 600. This method does not state its unit.
				zy = 600;
				return true;
			}
			if (aar.Compare(propertyName, "Callback URL") == 0)
			{
				m = "";
				return true;
			}
			if (aar.Compare(propertyName, "Database") == 0)
			{
				J = "";
				return true;
			}
			if (aar.Compare(propertyName, "Default Domain") == 0)
			{
				aaa = "";
				return true;
			}
			if (aar.Compare(propertyName, "Domain") == 0)
			{
				aab = "";
				return true;
			}
			if (aar.Compare(propertyName, "Enable Foreign Key Detection") == 0)
			{
				aac = Convert.ToBoolean(false);
				return true;
			}
			if (aar.Compare(propertyName, "Encrypt") == 0)
			{
				// Encrypt is held as text, so its default is the string "False" rather than a
				// bool. Anything reading this field compares strings, not booleans.
				aad = "False";
				return true;
			}
			if (aar.Compare(propertyName, "Firewall Password") == 0)
			{
				i = "";
				return true;
			}
			if (aar.Compare(propertyName, "Firewall Port") == 0)
			{
				aae = 0;
				return true;
			}
			if (aar.Compare(propertyName, "Firewall Server") == 0)
			{
				Y = "";
				return true;
			}
			if (aar.Compare(propertyName, "Firewall Type") == 0)
			{
				W = "NONE";
				return true;
			}
			if (aar.Compare(propertyName, "Firewall User") == 0)
			{
				x = "";
				return true;
			}
			if (aar.Compare(propertyName, "Include Dual Table") == 0)
			{
				aaf = Convert.ToBoolean(false);
				return true;
			}
			if (aar.Compare(propertyName, "Include System Schemas") == 0)
			{
				// Include System Schemas and Include Table Types are among the few boolean
				// settings here whose default is true rather than false.
				aag = Convert.ToBoolean(true);
				return true;
			}
			if (aar.Compare(propertyName, "Include Table Types") == 0)
			{
				q = Convert.ToBoolean(true);
				return true;
			}
			if (aar.Compare(propertyName, "Initiate OAuth") == 0)
			{
				C = "GETANDREFRESH";
				return true;
			}
			if (aar.Compare(propertyName, "Integrated Security") == 0)
			{
				j = Convert.ToBoolean(false);
				return true;
			}
			if (aar.Compare(propertyName, "Kerberos KDC") == 0)
			{
				aah = "";
				return true;
			}
			if (aar.Compare(propertyName, "Kerberos Keytab File") == 0)
			{
				aai = "";
				return true;
			}
			if (aar.Compare(propertyName, "Kerberos Realm") == 0)
			{
				s = "";
				return true;
			}
			if (aar.Compare(propertyName, "Kerberos Service KDC") == 0)
			{
				aaj = "";
				return true;
			}
			if (aar.Compare(propertyName, "Kerberos Service Realm") == 0)
			{
				z = "";
				return true;
			}
			if (aar.Compare(propertyName, "Kerberos SPN") == 0)
			{
				vH = "";
				return true;
			}
			if (aar.Compare(propertyName, "Kerberos Ticket Cache") == 0)
			{
				vv = "";
				return true;
			}
			if (aar.Compare(propertyName, "Kerberos User") == 0)
			{
				vG = "";
				return true;
			}
			if (aar.Compare(propertyName, "Limit Key Size") == 0)
			{
				// Limit Key Size resets to 255, and Maximum Column Size below resets to 16000.
				// Both are plain integers.
				A = 255;
				return true;
			}
			if (aar.Compare(propertyName, "Location") == 0)
			{
				vK = "%APPDATA%\\EvdeFen\\SQL Data Provider\\Schema";
				return true;
			}
			if (aar.Compare(propertyName, "Logfile") == 0)
			{
				vR = "";
				return true;
			}
			if (aar.Compare(propertyName, "Log Modules") == 0)
			{
				vl = "";
				return true;
			}
			if (aar.Compare(propertyName, "Map Bigint To Varchar") == 0)
			{
				V = Convert.ToBoolean(false);
				return true;
			}
			if (aar.Compare(propertyName, "Map To Int") == 0)
			{
				T = Convert.ToBoolean(false);
				return true;
			}
			if (aar.Compare(propertyName, "Map To Long Varchar") == 0)
			{
				// Map To Long Varchar keeps its default of minus one as the string "-1", whereas
				// Max Log File Count and Max Rows below store -1 as integers. The field types
				// differ even where the value looks the same.
				vN = "-1";
				return true;
			}
			if (aar.Compare(propertyName, "Map To WVarchar") == 0)
			{
				h = Convert.ToBoolean(true);
				return true;
			}
			if (aar.Compare(propertyName, "Maximum Column Size") == 0)
			{
				aak = 16000;
				return true;
			}
			if (aar.Compare(propertyName, "Max Log File Count") == 0)
			{
				aal = -1;
				return true;
			}
			if (aar.Compare(propertyName, "Max Log File Size") == 0)
			{
				// Max Log File Size keeps its unit inside the text ("100MB"), so this field holds
				// a string and not a number.
				vt = "100MB";
				return true;
			}
			if (aar.Compare(propertyName, "Max Rows") == 0)
			{
				aam = -1;
				return true;
			}
			if (aar.Compare(propertyName, "NTLM Version") == 0)
			{
				vO = "1";
				return true;
			}
			if (aar.Compare(propertyName, "OAuth Access Token") == 0)
			{
				va = "";
				return true;
			}
			if (aar.Compare(propertyName, "OAuth Client Id") == 0)
			{
				vU = "";
				return true;
			}
			if (aar.Compare(propertyName, "OAuth Client Secret") == 0)
			{
				vm = "";
				return true;
			}
			if (aar.Compare(propertyName, "OAuth Expires In") == 0)
			{
				vJ = "";
				return true;
			}
			if (aar.Compare(propertyName, "OAuth Grant Type") == 0)
			{
				vF = "CODE";
				return true;
			}
			if (aar.Compare(propertyName, "OAuth JWT Cert") == 0)
			{
				vE = "";
				return true;
			}
			if (aar.Compare(propertyName, "OAuth JWT Cert Password") == 0)
			{
				vP = "";
				return true;
			}
			if (aar.Compare(propertyName, "OAuth JWT Cert Subject") == 0)
			{
				// This default is the single character "*", as are the SSH and SSL client cert
				// subject defaults further down.
				aan = "*";
				return true;
			}
			if (aar.Compare(propertyName, "OAuth JWT Cert Type") == 0)
			{
				this.vY = "USER";
				return true;
			}
			if (aar.Compare(propertyName, "OAuth Refresh Token") == 0)
			{
				vW = "";
				return true;
			}
			if (aar.Compare(propertyName, "OAuth Settings Location") == 0)
			{
				// The default keeps the %DSN% token as literal text inside the value. Nothing in
				// this method substitutes it.
				vx = "registry://%DSN%";
				return true;
			}
			if (aar.Compare(propertyName, "OAuth Token Timestamp") == 0)
			{
				vC = "";
				return true;
			}
			if (aar.Compare(propertyName, "OAuth Verifier") == 0)
			{
				vB = "";
				return true;
			}
			if (aar.Compare(propertyName, "Offline") == 0)
			{
				aao = Convert.ToBoolean(false);
				return true;
			}
			if (aar.Compare(propertyName, "Other") == 0)
			{
				vd = "";
				return true;
			}
			if (aar.Compare(propertyName, "Password") == 0)
			{
				vs = "";
				return true;
			}
			if (aar.Compare(propertyName, "Port") == 0)
			{
				// Port resets to the string "1433", while Proxy Port later resets to the integer
				// 80. A caller copying one port into the other must convert between types.
				vq = "1433";
				return true;
			}
			if (aar.Compare(propertyName, "Proxy Auth Scheme") == 0)
			{
				vz = "BASIC";
				return true;
			}
			if (aar.Compare(propertyName, "Proxy Auto Detect") == 0)
			{
				aap = Convert.ToBoolean(true);
				return true;
			}
			if (aar.Compare(propertyName, "Proxy Exceptions") == 0)
			{
				GH = "";
				return true;
			}
			if (aar.Compare(propertyName, "Proxy Password") == 0)
			{
				Gv = "";
				return true;
			}
			if (aar.Compare(propertyName, "Proxy Port") == 0)
			{
				// Proxy Port is one of the integer fields, alongside Firewall Port, Batch Size and
				// Timeout.
				o = 80;
				return true;
			}
			if (aar.Compare(propertyName, "Proxy Server") == 0)
			{
				GG = "";
				return true;
			}
			if (aar.Compare(propertyName, "Proxy SSL Type") == 0)
			{
				GK = "AUTO";
				return true;
			}
			if (aar.Compare(propertyName, "Proxy User") == 0)
			{
				GR = "";
				return true;
			}
			if (aar.Compare(propertyName, "Query Passthrough") == 0)
			{
				u = Convert.ToBoolean(true);
				return true;
			}
			if (aar.Compare(propertyName, "Readonly") == 0)
			{
				aaq = Convert.ToBoolean(false);
				return true;
			}
			if (aar.Compare(propertyName, "RTK") == 0)
			{
				Gl = "";
				return true;
			}
			if (aar.Compare(propertyName, "Server") == 0)
			{
				GN = "";
				return true;
			}
			if (aar.Compare(propertyName, "SSH Auth Mode") == 0)
			{
				Gt = "Password";
				return true;
			}
			if (aar.Compare(propertyName, "SSH Client Cert") == 0)
			{
				GO = "";
				return true;
			}
			if (aar.Compare(propertyName, "SSH Client Cert Password") == 0)
			{
				Ga = "";
				return true;
			}
			if (aar.Compare(propertyName, "SSH Client Cert Subject") == 0)
			{
				GU = "*";
				return true;
			}
			if (aar.Compare(propertyName, "SSH Client Cert Type") == 0)
			{
				Gm = "PEMKEY_FILE";
				return true;
			}
			if (aar.Compare(propertyName, "SSH Password") == 0)
			{
				GJ = "";
				return true;
			}
			if (aar.Compare(propertyName, "SSH Port") == 0)
			{
				// Convert.ToInt32("22").ToString() round-trips to the string "22". The SSH Port
				// field is therefore a string whose default is the text form of a number.
				GF = (Convert.ToInt32("22")).ToString();
				return true;
			}
			if (aar.Compare(propertyName, "SSH Server") == 0)
			{
				GE = "";
				return true;
			}
			if (aar.Compare(propertyName, "SSH Server Fingerprint") == 0)
			{
				GP = "";
				return true;
			}
			if (aar.Compare(propertyName, "SSH User") == 0)
			{
				Gi = "";
				return true;
			}
			if (aar.Compare(propertyName, "SSL Client Cert") == 0)
			{
				GY = "";
				return true;
			}
			if (aar.Compare(propertyName, "SSL Client Cert Password") == 0)
			{
				GW = "";
				return true;
			}
			if (aar.Compare(propertyName, "SSL Client Cert Subject") == 0)
			{
				Gx = "*";
				return true;
			}
			if (aar.Compare(propertyName, "SSL Client Cert Type") == 0)
			{
				GC = "USER";
				return true;
			}
			if (aar.Compare(propertyName, "SSL Server Cert") == 0)
			{
				GB = "";
				return true;
			}
			if (aar.Compare(propertyName, "Tables") == 0)
			{
				Gd = "";
				return true;
			}
			if (aar.Compare(propertyName, "Timeout") == 0)
			{
				// Timeout resets to the integer 30. This method does not state its unit.
				S = 30;
				return true;
			}
			if (aar.Compare(propertyName, "Upper Case Identifiers") == 0)
			{
				L = Convert.ToBoolean(false);
				return true;
			}
			if (aar.Compare(propertyName, "User") == 0)
			{
				Gs = "";
				return true;
			}
			if (aar.Compare(propertyName, "Use SSH") == 0)
			{
				I = Convert.ToBoolean(false);
				return true;
			}
			if (aar.Compare(propertyName, "Verbosity") == 0)
			{
				// Verbosity uses the same round trip as SSH Port: "1" parses to 1 and is turned
				// back into the string "1".
				Gq = (Convert.ToInt32("1")).ToString();
				return true;
			}
			if (aar.Compare(propertyName, "Views") == 0)
			{
				Gz = "";
				return true;
			}
			// Reached only when no listed name matched. No field has been written at this point,
			// so a false result leaves the object exactly as it was.
			return false;
		}
	}
}
