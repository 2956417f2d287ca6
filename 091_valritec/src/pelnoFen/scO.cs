/*
 * Copies connection settings from a source settings object to a target, renaming some keys and
 * choosing others by precedence. Each source value is tested with sKn.cV and copied only when that
 * returns false, apart from the cases handled specially below. In this method, source.SetAttr is
 * called only when a stsurl value has to be looked up.
 */
using System;
using rsbw;

namespace pelnoFen
{
	class scO
	{
		public static string r = "UseNameForPickListValue";
		
		public static void c(sUx context, sdn source, sdn target, string crmVersion)
		{
			bool empty = sKn.cV(source.GetAttr("user"));
			if (!empty) {
				target.SetAttr("user", source.GetAttr("user"));
			}
			empty = sKn.cV(source.GetAttr("password"));
			if (!empty) {
				target.SetAttr("password", source.GetAttr("password"));
			}
			empty = sKn.cV(source.GetAttr("url"));
			if (!empty) {
				target.SetAttr("url", source.GetAttr("url"));
			}
			empty = sKn.cV(source.GetAttr("AuthScheme"));
			if (!empty) {
				// The scheme is uppercased, and KERBEROSDELEGATION is mapped to PROPRIETARY:
				// "kerberosDelegation" is written as "PROPRIETARY", and "ntlm" as "NTLM".
				string authScheme = source.GetAttr ("authscheme").ToUpper();
				empty = authScheme.Equals ("KERBEROSDELEGATION");
				if (empty) {
					authScheme = "PROPRIETARY";
				}
				target.SetAttr("authscheme", authScheme);
			}
			empty = sKn.cV(source.GetAttr("organizationname"));
			if (!empty) {
				target.SetAttr("organizationname", source.GetAttr("organizationname"));
			}
			empty = sKn.cV(source.GetAttr("urnaddress"));
			if (!empty) {
				target.SetAttr("urnaddress", source.GetAttr("urnaddress"));
			}
			empty = sKn.cV(source.GetAttr("RecordToFile"));
			if (!empty) {
				target.SetAttr("recordtofile", source.GetAttr("RecordToFile"));
			}
			empty = sKn.cV(source.GetAttr("CaseSensitiveTableNames"));
			if (!empty) {
				target.SetAttr("CaseSensitiveTableNames", source.GetAttr("CaseSensitiveTableNames"));
			}
			empty = sKn.cV(source.GetAttr("devicename"));
			if (!empty) {
				target.SetAttr("devicename", source.GetAttr("devicename"));
			}
			empty = sKn.cV(source.GetAttr("devicepassword"));
			if (!empty) {
				target.SetAttr("devicepassword", source.GetAttr("devicepassword"));
			}
			// The callerId input from context takes precedence; the configured callerid is used
			// only when sKn.cV flags the input value.
			string configCallerId = source.GetAttr("callerid");
			string inputCallerId = context.fv("callerId");
			empty = sKn.cV(inputCallerId);
			if (!empty) {
				target.SetAttr("callerid", inputCallerId);
			}
			else {
				empty = sKn.cV(configCallerId);
				if (!empty) {
					target.SetAttr("callerid", configCallerId);
				}
			}
			empty = sKn.cV(source.GetAttr("GetLookUpFields"));
			if (!empty) {
				target.SetAttr("getlookupfields", source.GetAttr("getlookupfields"));
			}
			empty = sKn.cV(source.GetAttr("defaultprecision"));
			if (!empty) {
				// Source keys are renamed here and below: defaultprecision becomes
				// pricingdecimalprecision, CRM4.0Services becomes usev4services, _userconnection
				// becomes connectionid, and httptestfile becomes __httptestfile.
				target.SetAttr("pricingdecimalprecision", source.GetAttr("defaultprecision"));
			}
			empty = sKn.cV(source.GetAttr("devicecredentiallocation"));
			if (!empty) {
				target.SetAttr("devicecredentiallocation", source.GetAttr("devicecredentiallocation"));
			}
			empty = sKn.cV(source.GetAttr("devicecredentialpassword"));
			if (!empty) {
				target.SetAttr("devicecredentialpassword", source.GetAttr("devicecredentialpassword"));
			}
			empty = sKn.cV(source.GetAttr("pagesize"));
			if (!empty) {
				target.SetAttr("pagesize", source.GetAttr("pagesize"));
			}
			
			empty = sKn.cV(crmVersion);
			if (!empty) {
				target.SetAttr("crmversion", crmVersion);
			}
			
			// A Charset of "default" in any letter case is skipped, so "Default" leaves charset
			// unset on target.
			empty = sKn.cV(source.GetAttr("Charset")) || source.GetAttr("Charset").ToLower().Equals("default");
			if (!empty) {
				target.SetAttr("charset", source.GetAttr("charset"));
			}
			
			empty = sKn.cV(source.GetAttr("CRM4.0Services"));
			if (!empty) {
				target.SetAttr("usev4services", source.GetAttr("CRM4.0Services"));
			}
			
			sKn.di(target, source);

			// Precedence is stsurl, then the persisted _persist_stsurl, then a lookup through sEa.
			// The lookup runs only when crmVersion passes cV and matches none of the five listed
			// names.
			empty = sKn.cV(source.GetAttr("stsurl"));
			if (!empty) {
				target.SetAttr("stsurl", source.GetAttr("stsurl"));
			}
			else {
				empty = sKn.cV(source.GetAttr("_persist_stsurl"));
				if (!empty) {
					target.SetAttr("stsurl", source.GetAttr("_persist_stsurl"));
				}
				else {
					empty = sKn.cV(crmVersion);
					if (!empty) {
						empty = !crmVersion.Equals("CRMOnline") && !crmVersion.Equals("CRMOnlineWLID") && !crmVersion.Equals("CRMOnlineOffice365") && !crmVersion.Equals("CRM2011IFD") && !crmVersion.Equals("CRM2013IFD");
						if (!empty) {
							sEa stsLookup = new sEa();
							stsLookup.O(context, target);
							// Storing the looked-up value on source means a later call with the
							// same source takes the _persist_stsurl branch instead of looking it
							// up again. This holds as long as cV does not flag the stored value.
							source.SetAttr("_persist_stsurl", stsLookup.a);
							target.SetAttr("stsurl", stsLookup.a);
						}
					}
				}
			}
			
			string value = source.GetAttr(Lw.bce);
			empty = sKn.cV(value);
			if (!empty) {
				target.SetAttr(Lw.bce, value);
			}

			empty = sKn.cV(source.GetAttr("_userconnection"));
			if (!empty) {
				target.SetAttr("connectionid", source.GetAttr("_userconnection"));
			}

			empty = sKn.cV(source.GetAttr("httptestfile"));
			if (!empty) {
				target.SetAttr("__httptestfile", source.GetAttr ("httptestfile"));
			}
		}
	};
	
}
