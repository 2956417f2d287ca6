/*
 * Maps a named connection property onto one field of the partial class vY, converting the supplied
 * object to that field's type as it is stored. The override X walks a fixed chain of name checks.
 * At the first check where aar.Compare returns 0, it assigns the converted value and returns true.
 * A name that matches none of the checks leaves every field untouched and returns false. The
 * fields written here are shared with the rest of vY, so later code sees whatever the most recent
 * X call stored, and a second call with the same name overwrites the earlier value.
 */
using System;

namespace ruo240C
{
	sealed internal partial class vY : vi
	{
		/// <summary>
		/// Returns true when connectionProperty matched one of the listed names and its value was
		/// stored. Conversion uses System.Convert, so a value that cannot be converted throws
		/// inside the matching branch. The exception leaves X before the assignment, so that field
		/// keeps its previous value and no later branch is tried.
		/// </summary>
		public override bool X(string connectionProperty, object value)
		{
			// Each branch compares against a lowercase literal, and the caller must pass names
			// that aar.Compare reports as equal to these literals. Each matching branch returns at
			// once, so only the first match runs. The order of the branches affects only how many
			// comparisons happen before that match.
			if (aar.Compare(connectionProperty, "applicationintent") == 0)
			{
				// Convert.ToString returns a string argument unchanged and turns other types into
				// their string form. A number passed for a text setting is therefore stored as its
				// text rather than rejected.
				zp = Convert.ToString(value);
				return true;
			}

			if (aar.Compare(connectionProperty, "applicationname") == 0)
			{
				v = Convert.ToString(value);
				return true;
			}
			
			if (aar.Compare(connectionProperty, "authscheme") == 0)
			{
				this.G = Convert.ToString(value);
				return true;
			}
			
			if (aar.Compare(connectionProperty, "autocache") == 0)
			{
				// Convert.ToBoolean accepts a bool, a number (zero gives false, anything else
				// true), or the strings "true" and "false" in any letter case. Text such as "yes"
				// or "1" throws FormatException, and a null value gives false.
				E = Convert.ToBoolean(value);
				return true;
			}

            if (aar.Compare(connectionProperty, "azureenvironment") == 0)
            {
                zr = Convert.ToString(value);
                return true;
            }

            if (aar.Compare(connectionProperty, "azuretenant") == 0)
            {
                this.R = Convert.ToString(value);
                return true;
            }

			if (aar.Compare(connectionProperty, "batchmode") == 0)
			{
				zu = Convert.ToString(value);
				return true;
			}

			if (aar.Compare(connectionProperty, "batchsize") == 0)
			{
				// Convert.ToInt32 turns "500" into 500, and a null value gives 0. A fractional
				// number is rounded to the nearest even integer, so 2.5 becomes 2 and 3.5 becomes
				// 4. A value outside the Int32 range throws OverflowException, and text such as
				// "1e3" throws FormatException.
				this.B = Convert.ToInt32(value);
				return true;
			}
			
			if (aar.Compare(connectionProperty, "browsableschemas") == 0)
			{
				zw = Convert.ToString(value);
				return true;
			}
			
			if (aar.Compare(connectionProperty, "cacheconnection") == 0)
			{
				this.t = Convert.ToString(value);
				return true;
			}

			if (aar.Compare(connectionProperty, "cachedriver") == 0)
			{
				this.O = Convert.ToString(value);
				return true;
			}
			
			if (aar.Compare(connectionProperty, "cachelocation") == 0)
			{
				this.a = Convert.ToString(value);
				return true;
			}
			
			if (aar.Compare(connectionProperty, "cachemetadata") == 0)
			{
				d = Convert.ToBoolean(value);
				return true;
			}
			
			if (aar.Compare(connectionProperty, "cacheprovider") == 0)
			{
				this.U = Convert.ToString(value);
				return true;
			}

			// Stored as an int with no range check, so a negative tolerance such as -5 is kept as
			// given.
			if (aar.Compare(connectionProperty, "cachetolerance") == 0)
			{
				zy = Convert.ToInt32(value);
				return true;
			}

			if (aar.Compare(connectionProperty, "callbackurl") == 0)
			{
				this.m = Convert.ToString(value);
				return true;
			}

			if (aar.Compare(connectionProperty, "database") == 0)
			{
				J = Convert.ToString(value);
				return true;
			}

			if (aar.Compare(connectionProperty, "defaultdomain") == 0)
			{
				aaa = Convert.ToString(value);
				return true;
			}

			if (aar.Compare(connectionProperty, "domain") == 0)
			{
				aab = Convert.ToString(value);
				return true;
			}
			
			if (aar.Compare(connectionProperty, "enableforeignkeydetection") == 0)
			{
				aac = Convert.ToBoolean(value);
				return true;
			}

			// Stored as a string rather than a bool, so values other than true and false pass
			// through unchanged.
			if (aar.Compare(connectionProperty, "encrypt") == 0)
			{
				aad = Convert.ToString(value);
				return true;
			}

			if (aar.Compare(connectionProperty, "firewallpassword") == 0)
			{
				i = Convert.ToString(value);
				return true;
			}
			
			// Held as an int, unlike the "port" and "sshport" settings further down, which keep
			// their value as text. Passing "8080" here yields 8080, while passing "abc" throws
			// FormatException.
			if (aar.Compare(connectionProperty, "firewallport") == 0)
			{
				aae = Convert.ToInt32(value);
				return true;
			}
			
			if (aar.Compare(connectionProperty, "firewallserver") == 0)
			{
				Y = Convert.ToString(value);
				return true;
			}
			
			if (aar.Compare(connectionProperty, "firewalltype") == 0)
			{
				W = Convert.ToString(value);
				return true;
			}
			
			if (aar.Compare(connectionProperty, "firewalluser") == 0)
			{
				this.x = Convert.ToString(value);
				return true;
			}
			
			if (aar.Compare(connectionProperty, "includedualtable") == 0)
			{
				aaf = Convert.ToBoolean(value);
				return true;
			}

			if (aar.Compare(connectionProperty, "includesystemschemas") == 0)
			{
				aag = Convert.ToBoolean(value);
				return true;
			}

			if (aar.Compare(connectionProperty, "includetabletypes") == 0)
			{
				q = Convert.ToBoolean(value);
				return true;
			}

			if (aar.Compare(connectionProperty, "initiateoauth") == 0)
			{
				this.C = Convert.ToString(value);
				return true;
			}

			if (aar.Compare(connectionProperty, "integratedsecurity") == 0)
			{
				j = Convert.ToBoolean(value);
				return true;
			}
			
			if (aar.Compare(connectionProperty, "kerberoskdc") == 0)
			{
				aah = Convert.ToString(value);
				return true;
			}
			
			if (aar.Compare(connectionProperty, "kerberoskeytabfile") == 0)
			{
				aai = Convert.ToString(value);
				return true;
			}
			
			if (aar.Compare(connectionProperty, "kerberosrealm") == 0)
			{
				s = Convert.ToString(value);
				return true;
			}
			
			if (aar.Compare(connectionProperty, "kerberosservicekdc") == 0)
			{
				aaj = Convert.ToString(value);
				return true;
			}
			
			if (aar.Compare(connectionProperty, "kerberosservicerealm") == 0)
			{
				z = Convert.ToString(value);
				return true;
			}
			
			if (aar.Compare(connectionProperty, "kerberosspn") == 0)
			{
				this.vH = Convert.ToString(value);
				return true;
			}

			if (aar.Compare(connectionProperty, "kerberosticketcache") == 0)
			{
				this.vv = Convert.ToString(value);
				return true;
			}

			if (aar.Compare(connectionProperty, "kerberosuser") == 0)
			{
				this.vG = Convert.ToString(value);
				return true;
			}

			if (aar.Compare(connectionProperty, "limitkeysize") == 0)
			{
				A = Convert.ToInt32(value);
				return true;
			}

			if (aar.Compare(connectionProperty, "location") == 0)
			{
				this.vK = Convert.ToString(value);
				return true;
			}

			if (aar.Compare(connectionProperty, "logfile") == 0)
			{
				this.vR = Convert.ToString(value);
				return true;
			}

			if (aar.Compare(connectionProperty, "logmodules") == 0)
			{
				this.vl = Convert.ToString(value);
				return true;
			}

			// mapbiginttovarchar, maptoint and maptowvarchar are converted to booleans.
			// maptolongvarchar, listed between them, is stored as a string, so its value is not
			// limited to true or false.
			if (aar.Compare(connectionProperty, "mapbiginttovarchar") == 0)
			{
				V = Convert.ToBoolean(value);
				return true;
			}
			
			if (aar.Compare(connectionProperty, "maptoint") == 0)
			{
				T = Convert.ToBoolean(value);
				return true;
			}

			if (aar.Compare(connectionProperty, "maptolongvarchar") == 0)
			{
				this.vN = Convert.ToString(value);
				return true;
			}
			
			if (aar.Compare(connectionProperty, "maptowvarchar") == 0)
			{
				h = Convert.ToBoolean(value);
				return true;
			}
			
			if (aar.Compare(connectionProperty, "maximumcolumnsize") == 0)
			{
				aak = Convert.ToInt32(value);
				return true;
			}
			
			if (aar.Compare(connectionProperty, "maxlogfilecount") == 0)
			{
				aal = Convert.ToInt32(value);
				return true;
			}
			
			// Kept as text with no parsing, so a size written with a unit, or any other string, is
			// stored unchanged.
			if (aar.Compare(connectionProperty, "maxlogfilesize") == 0)
			{
				this.vt = Convert.ToString(value);
				return true;
			}
			
			if (aar.Compare(connectionProperty, "maxrows") == 0)
			{
				aam = Convert.ToInt32(value);
				return true;
			}
			
			if (aar.Compare(connectionProperty, "ntlmversion") == 0)
			{
				this.vO = Convert.ToString(value);
				return true;
			}
			
			if (aar.Compare(connectionProperty, "oauthaccesstoken") == 0)
			{
				this.va = Convert.ToString(value);
				return true;
			}
			
			if (aar.Compare(connectionProperty, "oauthclientid") == 0)
			{
				this.vU = Convert.ToString(value);
				return true;
			}
			
			if (aar.Compare(connectionProperty, "oauthclientsecret") == 0)
			{
				this.vm = Convert.ToString(value);
				return true;
			}
			
			// The expiry value and the token timestamp further down are both kept as strings, so
			// neither is checked as a number or a date when stored.
			if (aar.Compare(connectionProperty, "oauthexpiresin") == 0)
			{
				this.vJ = Convert.ToString(value);
				return true;
			}
			
			if (aar.Compare(connectionProperty, "oauthgranttype") == 0)
			{
				this.vF = Convert.ToString(value);
				return true;
			}
			
			if (aar.Compare(connectionProperty, "oauthjwtcert") == 0)
			{
				this.vE = Convert.ToString(value);
				return true;
			}
			
			if (aar.Compare(connectionProperty, "oauthjwtcertpassword") == 0)
			{
				this.vP = Convert.ToString(value);
				return true;
			}
			
			if (aar.Compare(connectionProperty, "oauthjwtcertsubject") == 0)
			{
				aan = Convert.ToString(value);
				return true;
			}
			
			if (aar.Compare(connectionProperty, "oauthjwtcerttype") == 0)
			{
				this.vY = Convert.ToString(value);
				return true;
			}
			
			if (aar.Compare(connectionProperty, "oauthrefreshtoken") == 0)
			{
				this.vW = Convert.ToString(value);
				return true;
			}
			
			if (aar.Compare(connectionProperty, "oauthsettingslocation") == 0)
			{
				this.vx = Convert.ToString(value);
				return true;
			}
			
			if (aar.Compare(connectionProperty, "oauthtokentimestamp") == 0)
			{
				this.vC = Convert.ToString(value);
				return true;
			}
			
			if (aar.Compare(connectionProperty, "oauthverifier") == 0)
			{
				this.vB = Convert.ToString(value);
				return true;
			}
			
			if (aar.Compare(connectionProperty, "offline") == 0)
			{
				aao = Convert.ToBoolean(value);
				return true;
			}
			
			if (aar.Compare(connectionProperty, "other") == 0)
			{
				this.vd = Convert.ToString(value);
				return true;
			}
			
			if (aar.Compare(connectionProperty, "password") == 0)
			{
				this.vs = Convert.ToString(value);
				return true;
			}
			
			// Unlike firewallport and proxyport, this port goes through Convert.ToString. An int
			// such as 1433 is kept as "1433", and a non-numeric string is not rejected here.
			if (aar.Compare(connectionProperty, "port") == 0)
			{
				this.vq = Convert.ToString(value);
				return true;
			}
			
			if (aar.Compare(connectionProperty, "proxyauthscheme") == 0)
			{
				this.vz = Convert.ToString(value);
				return true;
			}
			
			if (aar.Compare(connectionProperty, "proxyautodetect") == 0)
			{
				aap = Convert.ToBoolean(value);
				return true;
			}
			
			if (aar.Compare(connectionProperty, "proxyexceptions") == 0)
			{
				this.GH = Convert.ToString(value);
				return true;
			}
			
			if (aar.Compare(connectionProperty, "proxypassword") == 0)
			{
				this.Gv = Convert.ToString(value);
				return true;
			}
			
			if (aar.Compare(connectionProperty, "proxyport") == 0)
			{
				// Passes through Convert.ToInt32, so a long such as 70000L is accepted as 70000,
				// but 3000000000L throws OverflowException.
				o = Convert.ToInt32(value);
				return true;
			}
			
			if (aar.Compare(connectionProperty, "proxyserver") == 0)
			{
				this.GG = Convert.ToString(value);
				return true;
			}
			
			if (aar.Compare(connectionProperty, "proxyssltype") == 0)
			{
				this.GK = Convert.ToString(value);
				return true;
			}
			
			if (aar.Compare(connectionProperty, "proxyuser") == 0)
			{
				this.GR = Convert.ToString(value);
				return true;
			}
			
			if (aar.Compare(connectionProperty, "querypassthrough") == 0)
			{
				u = Convert.ToBoolean(value);
				return true;
			}
			
			if (aar.Compare(connectionProperty, "readonly") == 0)
			{
				aaq = Convert.ToBoolean(value);
				return true;
			}
			
			if (aar.Compare(connectionProperty, "rtk") == 0)
			{
				this.Gl = Convert.ToString(value);
				return true;
			}
			
			if (aar.Compare(connectionProperty, "server") == 0)
			{
				this.GN = Convert.ToString(value);
				return true;
			}
			
			if (aar.Compare(connectionProperty, "sshauthmode") == 0)
			{
				this.Gt = Convert.ToString(value);
				return true;
			}
			
			if (aar.Compare(connectionProperty, "sshclientcert") == 0)
			{
				this.GO = Convert.ToString(value);
				return true;
			}
			
			if (aar.Compare(connectionProperty, "sshclientcertpassword") == 0)
			{
				this.Ga = Convert.ToString(value);
				return true;
			}
			
			if (aar.Compare(connectionProperty, "sshclientcertsubject") == 0)
			{
				this.GU = Convert.ToString(value);
				return true;
			}
			
			if (aar.Compare(connectionProperty, "sshclientcerttype") == 0)
			{
				this.Gm = Convert.ToString(value);
				return true;
			}
			
			if (aar.Compare(connectionProperty, "sshpassword") == 0)
			{
				this.GJ = Convert.ToString(value);
				return true;
			}
			
			if (aar.Compare(connectionProperty, "sshport") == 0)
			{
				// Kept as a string like "port", so an int 22 is stored as "22" with no range
				// check.
				this.GF = Convert.ToString(value);
				return true;
			}
			
			if (aar.Compare(connectionProperty, "sshserver") == 0)
			{
				this.GE = Convert.ToString(value);
				return true;
			}
			
			if (aar.Compare(connectionProperty, "sshserverfingerprint") == 0)
			{
				this.GP = Convert.ToString(value);
				return true;
			}
			
			if (aar.Compare(connectionProperty, "sshuser") == 0)
			{
				this.Gi = Convert.ToString(value);
				return true;
			}
			
			if (aar.Compare(connectionProperty, "sslclientcert") == 0)
			{
				this.GY = Convert.ToString(value);
				return true;
			}
			
			if (aar.Compare(connectionProperty, "sslclientcertpassword") == 0)
			{
				this.GW = Convert.ToString(value);
				return true;
			}
			
			if (aar.Compare(connectionProperty, "sslclientcertsubject") == 0)
			{
				this.Gx = Convert.ToString(value);
				return true;
			}
			
			if (aar.Compare(connectionProperty, "sslclientcerttype") == 0)
			{
				this.GC = Convert.ToString(value);
				return true;
			}
			
			if (aar.Compare(connectionProperty, "sslservercert") == 0)
			{
				this.GB = Convert.ToString(value);
				return true;
			}
			
			if (aar.Compare(connectionProperty, "tables") == 0)
			{
				this.Gd = Convert.ToString(value);
				return true;
			}

			if (aar.Compare(connectionProperty, "timeout") == 0)
			{
				// No bound is applied, so 0 or a negative number is stored as given.
				S = Convert.ToInt32(value);
				return true;
			}
			
			if (aar.Compare(connectionProperty, "uppercaseidentifiers") == 0)
			{
				L = Convert.ToBoolean(value);
				return true;
			}

			if (aar.Compare(connectionProperty, "user") == 0)
			{
				this.Gs = Convert.ToString(value);
				return true;
			}
			
			if (aar.Compare(connectionProperty, "usessh") == 0)
			{
				I = Convert.ToBoolean(value);
				return true;
			}
			
			if (aar.Compare(connectionProperty, "verbosity") == 0)
			{
				this.Gq = Convert.ToString(value);
				return true;
			}

			if (aar.Compare(connectionProperty, "views") == 0)
			{
				this.Gz = Convert.ToString(value);
				return true;
			}

			// Reached only when no literal matched. No field has changed, so false tells the
			// caller the name was not recognised rather than stored.
			return false;
		}
	}
}
