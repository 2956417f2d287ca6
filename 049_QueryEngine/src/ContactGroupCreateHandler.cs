/*
 * Creates a contact group named by the group value, adds any extended properties, inserts it at
 * DefaultGroupsUrl with version 3.0 and writes success, selflink and editlink into the
 * RequestContext2. It mirrors the property and link handling of contact creation, with one
 * difference in how types are parsed. All checks throw before AuthorizeService runs.
 */
using QueryEngine;

namespace QueryEngine
{
	internal class ContactGroupCreateHandler : ContactsFeedParser, ICommand
	{
		public void Process(RequestContext2 oCache)
		{
			GroupEntry oContactGroup;
			string sGroupName;
			int iNumberOfExtendedPropertyNames;
			int iNumberOfExtendedPropertyValues;
			int iNumberOfExtendedPropertyTypes;
			int i;
			string sExtendedPropertyName;
			string sExtendedPropertyValue;
			ExtendedPropertyType oPropertyType;
			string sAuthToken;
			string sResponse;
			string sXPath;
			string sXPath2;
			string[] sResults;

			if (StringUtil.a())
			{
				StringUtil.mZ(oCache, null);
			}
			this.settings = oCache;

			sGroupName = oCache.Qz("group");
			if (StringUtil.yv(sGroupName))
			{
				throw GoogleErrorMessages.CreateError("ContactGroupCreate", "The name of the group must be specified.");
			}

			oContactGroup = new GroupEntry();
			oContactGroup.SetTitle(sGroupName);

			iNumberOfExtendedPropertyNames = oCache.QU("extendedpropertyname");
			iNumberOfExtendedPropertyValues = oCache.QU("extendedpropertyvalue");
			iNumberOfExtendedPropertyTypes = oCache.QU("extendedpropertytype");
			// Names and values must be equal in count; a shorter type list is allowed and the
			// missing entries become KeyValuePair.
			if (iNumberOfExtendedPropertyNames != iNumberOfExtendedPropertyValues)
			{
				throw GoogleErrorMessages.CreateError("ContactGroupCreate", "The ExtendedPropertyName count must equal the ExtendPropertyValue count.");
			}

			for (i = 0; i < iNumberOfExtendedPropertyNames; i++)
			{
				sExtendedPropertyName = oCache.Hj("extendedpropertyname", i);
				sExtendedPropertyValue = oCache.Hj("extendedpropertyvalue", i);
				if (i < iNumberOfExtendedPropertyTypes)
				{
					// Unlike contact creation, the type text goes to Parse without a StringUtil.Qs
					// step, so each given type must be keyvaluepair or xmlblob in any case or
					// Parse throws.
					oPropertyType = ExtendedPropertyType.Parse(oCache.Hj("extendedpropertytype", i));
				}
				else
				{
					oPropertyType = ExtendedPropertyType.KeyValuePair;
				}

				oContactGroup.AddCustomField(sExtendedPropertyName, sExtendedPropertyValue, oPropertyType);
			}

			sAuthToken = this.AuthorizeService(oCache, ContactsFeedParser.ContactsProjection);

			sResponse = this.SendRequestWithVersion(GoogleServiceClient.InsertVerb, oContactGroup.ToXml(), sAuthToken, ContactsFeedParser.DefaultGroupsUrl, "3.0");

			//Load the elements in the feed into the cache.
			this.Navigator = new XmlFlattener();
			this.Navigator.u(true);
			this.Navigator.GE("CacheContent=true");
			this.Navigator.GR(sResponse);

			oCache.HA("success", "true");
			sXPath = "/entry/link[@rel=\"self\"]";
			sXPath2 = "/entry/link[@rel=\"edit\"]";
			// The single slot is reused: element 0 is copied out after each TryReadField call, so
			// the selflink stored first is not changed by the edit lookup.
			sResults = new string[1];
			this.TryReadField(sXPath, "href", sResults);
			oCache.HA("selflink", sResults[0]);
			this.TryReadField(sXPath2, "href", sResults);
			oCache.HA("editlink", sResults[0]);
			this.Report();
		}
		public string GetContentType()
		{
			return "";
		}
	}
}
