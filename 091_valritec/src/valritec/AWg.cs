/*
 * Copies connection settings from a source attribute set onto a target, skipping each value for
 * which Any.Rx holds. Most keys keep their name, but some are renamed or reshaped. The caller id
 * prefers the request over the connection. The token-service address comes from the settings, from
 * a value cached on source, or from an AST lookup for certain version keys. L writes that lookup
 * result back into source so that later calls can reuse it.
 */
using System;

namespace valritec
{
	internal class AWg
	{
		public static void L(Amj request, Ayy source, Ayy target, string crmVersion)
		{
			if (!Any.Rx(source.GetAttr("user")))
			{
				target.SetAttr("user", source.GetAttr("user"));
			}
			if (!Any.Rx(source.GetAttr("password")))
			{
				target.SetAttr("password", source.GetAttr("password"));
			}
			if (!Any.Rx(source.GetAttr("url")))
			{
				target.SetAttr("url", source.GetAttr("url"));
			}
			if (!Any.Rx(source.GetAttr("AuthScheme")))
			{
				// The scheme is upper-cased before the comparison, so "KerberosDelegation" becomes
				// "KERBEROSDELEGATION" and is then stored as "PROPRIETARY". Any other scheme is
				// stored upper-cased.
				string authScheme = source.GetAttr("authscheme").ToUpper();
				if (authScheme.Equals("KERBEROSDELEGATION"))
				{
					authScheme = "PROPRIETARY";
				}
				target.SetAttr("authscheme", authScheme);
			}
			if (!Any.Rx(source.GetAttr("organizationname")))
			{
				target.SetAttr("organizationname", source.GetAttr("organizationname"));
			}
			if (!Any.Rx(source.GetAttr("urnaddress")))
			{
				target.SetAttr("urnaddress", source.GetAttr("urnaddress"));
			}
			if (!Any.Rx(source.GetAttr("RecordToFile")))
			{
				target.SetAttr("recordtofile", source.GetAttr("RecordToFile"));
			}
			if (!Any.Rx(source.GetAttr("CaseSensitiveTableNames")))
			{
				target.SetAttr("CaseSensitiveTableNames", source.GetAttr("CaseSensitiveTableNames"));
			}
			if (!Any.Rx(source.GetAttr("devicename")))
			{
				target.SetAttr("devicename", source.GetAttr("devicename"));
			}
			if (!Any.Rx(source.GetAttr("devicepassword")))
			{
				target.SetAttr("devicepassword", source.GetAttr("devicepassword"));
			}
			// A callerId on the request takes priority. The connection's callerid is used only
			// when the request gives none, and when neither passes, target gets no callerid.
			string connectionCallerId = source.GetAttr("callerid");
			string requestCallerId = request.Vf("callerId");
			if (!Any.Rx(requestCallerId))
			{
				target.SetAttr("callerid", requestCallerId);
			}
			else
			{
				if (!Any.Rx(connectionCallerId))
				{
					target.SetAttr("callerid", connectionCallerId);
				}
			}
			if (!Any.Rx(source.GetAttr("GetLookUpFields")))
			{
				target.SetAttr("getlookupfields", source.GetAttr("getlookupfields"));
			}
			if (!Any.Rx(source.GetAttr("defaultprecision")))
			{
				// Several keys are renamed on the way: defaultprecision to
				// pricingdecimalprecision, CRM4.0Services to usev4services, _userconnection to
				// connectionid and httptestfile to __httptestfile.
				target.SetAttr("pricingdecimalprecision", source.GetAttr("defaultprecision"));
			}
			if (!Any.Rx(source.GetAttr("devicecredentiallocation")))
			{
				target.SetAttr("devicecredentiallocation", source.GetAttr("devicecredentiallocation"));
			}
			if (!Any.Rx(source.GetAttr("devicecredentialpassword")))
			{
				target.SetAttr("devicecredentialpassword", source.GetAttr("devicecredentialpassword"));
			}
			if (!Any.Rx(source.GetAttr("pagesize")))
			{
				target.SetAttr("pagesize", source.GetAttr("pagesize"));
			}
			if (!Any.Rx(crmVersion))
			{
				target.SetAttr("crmversion", crmVersion);
			}
			// A charset of "default", in any letter case, is left out, so target then receives no
			// charset entry.
			if (!Any.Rx(source.GetAttr("Charset")) && !source.GetAttr("Charset").ToLower().Equals("default"))
			{
				target.SetAttr("charset", source.GetAttr("charset"));
			}
			if (!Any.Rx(source.GetAttr("CRM4.0Services")))
			{
				target.SetAttr("usev4services", source.GetAttr("CRM4.0Services"));
			}
			Any.kz(target, source);
			// Resolution order: an explicit stsurl, then a value cached on source by an earlier
			// call, then a lookup for the five version keys tested below. For any other key, no
			// stsurl is set.
			if (!Any.Rx(source.GetAttr("stsurl")))
			{
				target.SetAttr("stsurl", source.GetAttr("stsurl"));
			}
			else
			{
				if (!Any.Rx(source.GetAttr("_persist_stsurl")))
				{
					target.SetAttr("stsurl", source.GetAttr("_persist_stsurl"));
				}
				else
				{
					if (!Any.Rx(crmVersion) && (crmVersion.Equals("CRMOnline") || crmVersion.Equals("CRMOnlineWLID") || crmVersion.Equals("CRMOnlineOffice365") || crmVersion.Equals("CRM2011IFD") || crmVersion.Equals("CRM2013IFD")))
					{
						// The lookup receives target, which by now carries whatever url,
						// credentials and version were copied above. Its result h is stored on
						// source as "_persist_stsurl", so a later call with the same source takes
						// the cached branch instead.
						AST stsLookup = new AST();
						stsLookup.k(request, target);
						source.SetAttr("_persist_stsurl", stsLookup.h);
						target.SetAttr("stsurl", stsLookup.h);
					}
				}
			}
			// The key name comes from eh.azs and is copied under that same name.
			string extraSetting = source.GetAttr(eh.azs);
			if (!Any.Rx(extraSetting))
			{
				target.SetAttr(eh.azs, extraSetting);
			}
			if (!Any.Rx(source.GetAttr("_userconnection")))
			{
				target.SetAttr("connectionid", source.GetAttr("_userconnection"));
			}
			if (!Any.Rx(source.GetAttr("httptestfile")))
			{
				target.SetAttr("__httptestfile", source.GetAttr("httptestfile"));
			}
		}

		public static string G = "UseNameForPickListValue";
	}
}
