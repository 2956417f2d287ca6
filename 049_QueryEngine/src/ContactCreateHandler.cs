/*
 * Builds a new contact from the values held in a RequestContext2, inserts it into the contacts
 * feed and writes the returned self and edit links back into that same context. Process works in a
 * fixed order: single fields first, then numbered lists read as key#1, key#2 and paired with a
 * type list at the same position, then user-defined and extended properties read by index. Every
 * check throws before any request is made, so rejected input never reaches AuthorizeService or the
 * server. After the insert, the reply is loaded into a new XmlFlattener on Navigator and the links
 * are read from it.
 */
using QueryEngine;

namespace QueryEngine
{
	internal class ContactCreateHandler : ContactsFeedParser, ICommand
	{
		public void Process(RequestContext2 oCache)
		{
			ContactEntry oContact;
			string sName;
			string sNickName;
			string sOrgName;
			string sOrgTitle;
			string sBillingInfo;
			string sBirthday;
			string sGender;
			string sNotes;
			int iNumberOfEventTypes;
			string sEventTypeKeyName;
			int iNumberOfEvents;
			int i;
			string sEventValue;
			EventType oEventType;
			int iNumberOfEmailTypes;
			int iNumberOfEmails;
			string sEmailValue;
			EmailType oEmailType;
			int iNumberOfPhoneNumberTypes;
			int iNumberOfPhoneNumbers;
			string sPhoneNumberValue;
			PhoneType oPhoneNumberType;
			int iNumberOfAddressTypes;
			int iNumberOfAddresses;
			string sAddressValue;
			int iNumberOfRelationTypes;
			int iNumberOfRelations;
			string sRelationKeyName;
			string sRelationValue;
			RelationType oRelationType;
			int iNumberOfWebsiteTypes;
			int iNumberOfWebsites;
			string sWebsiteValue;
			WebsiteType oWebsiteType;
			int iNumberOfIMTypes;
			int iNumberOfIMs;
			string sIMValue;
			ImProtocol oIMType;
			int iNumberOfGroups;
			string sGroupId;
			int iNumberOfUserDefinedNames;
			int iNumberOfUserDefinedValues;
			string sUserDefinedName;
			string sUserDefinedValue;
			int iNumberOfExtendedPropertyNames;
			int iNumberOfExtendedPropertyValues;
			int iNumberOfExtendedPropertyTypes;
			ExtendedPropertyType oExtendedPropertyType;
			string sAuthToken;
			string sResponse;
			string sXPath;
			string sXPath2;
			string[] sResults;

			if (StringUtil.a())
			{
				StringUtil.mZ(oCache, null);
			}
			oContact = new ContactEntry();
			// settings is assigned here and again just before AuthorizeService; both assignments
			// store the same oCache.
			this.settings = oCache;

			// The full name is the only required field; when StringUtil.yv accepts it, the create
			// stops with the name error.
			sName = oCache.Qz("fullname");
			if (StringUtil.yv(sName))
			{
				throw GoogleErrorMessages.CreateError("Contact Create", "The name of the contact must be specified.");

			}
			oContact.SetFullName(sName);

			// The optional single fields below go straight to their setters with no check.
			sNickName = oCache.Qz("nickname");
			oContact.SetNickname(sNickName);

			sOrgName = oCache.Qz("orgname");
			oContact.SetOrgName(sOrgName);

			sOrgTitle = oCache.Qz("orgtitle");
			oContact.SetOrgTitle(sOrgTitle);

			sBillingInfo = oCache.Qz("billinginfo");
			oContact.SetBillingInfo(sBillingInfo);

			sBirthday = oCache.Qz("birthday");
			oContact.SetBirthday(sBirthday);

			sGender = oCache.Qz("gender");
			// Gender is accepted only if it passes StringUtil.yv or StringUtil.Qn holds for it
			// with male or female; any other text throws before the lists are read.
			if (!((StringUtil.yv(sGender) || StringUtil.Qn(sGender, "male") || StringUtil.Qn(sGender, "female"))))
			{
				throw GoogleErrorMessages.CreateError("Contact Create", "Gender should be set to one of these values: male, female");
			}
			oContact.SetGender(sGender);

			sNotes = oCache.Qz("notes");
			oContact.SetContent(sNotes);

			iNumberOfEventTypes = oCache.QU("eventtype");
			// Events may be listed under either event or when. event is used whenever its count is
			// above zero, so if both are given the when values are never read; types always come
			// from eventtype.
			if (oCache.QU("event") > 0)
			{
				sEventTypeKeyName = "event";
			}
			else
			{
				sEventTypeKeyName = "when";
			}
			iNumberOfEvents = oCache.QU(sEventTypeKeyName);

			// Keys are numbered from 1 while i starts at 0, hence i + 1. Each value needs a type
			// at the same position: with 3 event values and 2 eventtypes, i = 2 meets i >= 2 and
			// throws after the first two events were already added to oContact. Surplus types are
			// never read.
			for (i = 0; i < iNumberOfEvents; i++)
			{
				sEventValue = oCache.Qz(sEventTypeKeyName + ("#" + ((i + 1))));
				//If this condition is true then the we will not have matching arrays and the values won't
				//be paired up correctly
				if (i >= iNumberOfEventTypes)
				{
					throw GoogleErrorMessages.CreateError("Contact Create", "You must specify an equal number of Event Types and Event Values");
				}
				// EventType.Parse turns anniversary in any letter case into the shared Anniversary
				// instance and any other text into a custom type carrying that text; ANNIVERSARY
				// is the second argument to StringUtil.Qs.
				oEventType = EventType.Parse(StringUtil.Qs(oCache.Qz("eventtype#" + ((i + 1))), "ANNIVERSARY"));
				oContact.AddGroupMembership(sEventValue, oEventType);
			}

			iNumberOfEmailTypes = oCache.QU("emailaddresstype");
			iNumberOfEmails = oCache.QU("emailaddress");

			for (i = 0; i < iNumberOfEmails; i++)
			{
				sEmailValue = oCache.Qz("emailaddress#" + (i + 1));
				//If this condition is true then the we will not have matching arrays and the values won't
				//be paired up correctly
				if (i >= iNumberOfEmailTypes)
				{
					throw GoogleErrorMessages.CreateError("Contact Create", "You must specify an equal number of Email Types and Email Values");
				}
				oEmailType = EmailType.Parse(StringUtil.Qs(oCache.Qz("emailaddresstype#" + ((i + 1))), "HOME"));
				// (i == 0) is true only for the first item, so email#1 alone gets true; phones,
				// addresses, websites and IMs pass the same flag, while events and relations take
				// none.
				oContact.AddEmail(sEmailValue, oEmailType, ((i == 0)));
			}

			iNumberOfPhoneNumberTypes = oCache.QU("phonenumbertype");
			iNumberOfPhoneNumbers = oCache.QU("phonenumber");

			for (i = 0; i < iNumberOfPhoneNumbers; i++)
			{
				sPhoneNumberValue = oCache.Qz("phonenumber#" + ((i + 1)));
				//If this condition is true then the we will not have matching arrays and the values won't
				//be paired up correctly
				if (i >= iNumberOfPhoneNumberTypes)
				{
					throw GoogleErrorMessages.CreateError("Contact Create", "You must specify an equal number of PhoneNumber Types and PhoneNumber Values");
				}
				// PhoneType.Parse also accepts workfax, homefax and googlevoice besides the stored
				// names, and turns unknown text into a custom type.
				oPhoneNumberType = PhoneType.Parse(StringUtil.Qs(oCache.Qz("phonenumbertype#" + ((i + 1))), "HOME"));
				oContact.AddPhone(sPhoneNumberValue, oPhoneNumberType, ((i == 0)));
			}

			iNumberOfAddressTypes = oCache.QU("addresstype");
			iNumberOfAddresses = oCache.QU("address");

			for (i = 0; i < iNumberOfAddresses; i++)
			{
				sAddressValue = oCache.Qz("address#" + ((i + 1)));
				//If this condition is true then the we will not have matching arrays and the values won't
				//be paired up correctly
				if (i >= iNumberOfAddressTypes)
				{
					throw GoogleErrorMessages.CreateError("Contact Create", "You must specify an equal number of Address Types and Address Values");
				}
				oEmailType = EmailType.Parse(StringUtil.Qs(oCache.Qz("addresstype#" + ((i + 1))), "HOME"));
				oContact.AddAddress(sAddressValue, oEmailType, ((i == 0)));
			}

			iNumberOfRelationTypes = oCache.QU("relationtype");
			// As with events, relation takes precedence over person when its count is above zero;
			// types always come from relationtype.
			if (oCache.QU("relation") > 0)
			{
				sRelationKeyName = "relation";
			}
			else
			{
				sRelationKeyName = "person";
			}
			iNumberOfRelations = oCache.QU(sRelationKeyName);

			for (i = 0; i < iNumberOfRelations; i++)
			{
				sRelationValue = oCache.Qz(sRelationKeyName + ("#" + ((i + 1))));
				//If this condition is true then the we will not have matching arrays and the values won't
				//be paired up correctly
				if (i >= iNumberOfRelationTypes)
				{
					throw GoogleErrorMessages.CreateError("Contact Create", "You must specify an equal number of Relation Types and Relation Values");
				}
				// RelationType.Parse has no schema-prefix branch, so only the fourteen stored
				// names match and anything else, such as domesticpartner, becomes a custom
				// relation.
				oRelationType = RelationType.Parse(StringUtil.Qs(oCache.Qz("relationtype#" + ((i + 1))), "SPOUSE"));
				oContact.AddRelation(sRelationValue, oRelationType);

			}

			iNumberOfWebsiteTypes = oCache.QU("websitetype");
			iNumberOfWebsites = oCache.QU("website");

			for (i = 0; i < iNumberOfWebsites; i++)
			{
				sWebsiteValue = oCache.Qz("website#" + ((i + 1)));
				//If this condition is true then the we will not have matching arrays and the values won't
				//be paired up correctly
				if (i >= iNumberOfWebsiteTypes)
				{
					throw GoogleErrorMessages.CreateError("Contact Create", "You must specify an equal number of Website Types and Website Values");
				}
				// WebsiteType.Parse accepts homepage as an alias of home-page, so HOMEPAGE, when
				// it reaches Parse, resolves to the built-in HomePage.
				oWebsiteType = WebsiteType.Parse(StringUtil.Qs(oCache.Qz("websitetype#" + ((i + 1))), "HOMEPAGE"));
				oContact.AddWebsite(sWebsiteValue, oWebsiteType, ((i == 0)));
			}

			iNumberOfIMTypes = oCache.QU("imtype");
			iNumberOfIMs = oCache.QU("im");

			for (i = 0; i < iNumberOfIMs; i++)
			{
				sIMValue = oCache.Qz("im#" + ((i + 1)));
				//If this condition is true then the we will not have matching arrays and the values won't
				//be paired up correctly
				if (i >= iNumberOfIMTypes)
				{
					throw GoogleErrorMessages.CreateError("Contact Create", "You must specify an equal number of IM Types and IM Values");
				}
				// GOOGLETALK reaches GoogleTalk in ImProtocol.Parse because the underscore-free
				// form of GOOGLE_TALK is accepted there.
				oIMType = ImProtocol.Parse(StringUtil.Qs(oCache.Qz("imtype#" + ((i + 1))), "GOOGLETALK"));
				oContact.AddIm(sIMValue, oIMType, ((i == 0)));
			}

			// Group ids carry no type and no count check; each group#n value is added as given.
			iNumberOfGroups = oCache.QU("group");

			for (i = 0; i < iNumberOfGroups; i++)
			{
				sGroupId = oCache.Qz("group#" + ((i + 1)));
				oContact.AddGroupId(sGroupId);
			}

			// Names and values here must have exactly equal counts, checked once before the loop
			// rather than per item, and are read with Hj using the zero-based i instead of a
			// #-numbered key.
			iNumberOfUserDefinedNames = oCache.QU("userdefinedname");
			iNumberOfUserDefinedValues = oCache.QU("userdefinedvalue");
			if (iNumberOfUserDefinedNames != iNumberOfUserDefinedValues)
			{
				throw GoogleErrorMessages.CreateError("Contact Create", "The UserDefinedName count must equal the UserDefinedValue count.");
			}

			for (i = 0; i < iNumberOfUserDefinedNames; i++)
			{
				sUserDefinedName = oCache.Hj("userdefinedname", i);
				sUserDefinedValue = oCache.Hj("userdefinedvalue", i);
				oContact.AddExtraProperty(sUserDefinedName, sUserDefinedValue);
			}

			// Only names and values must match in count; the type list may be shorter, and any
			// index past its end gets KeyValuePair.
			iNumberOfExtendedPropertyNames = oCache.QU("extendedpropertyname");
			iNumberOfExtendedPropertyValues = oCache.QU("extendedpropertyvalue");
			iNumberOfExtendedPropertyTypes = oCache.QU("extendedpropertytype");
			if (iNumberOfExtendedPropertyNames != iNumberOfExtendedPropertyValues)
			{
				throw GoogleErrorMessages.CreateError("Contact Create", "The ExtendedPropertyName count must equal the ExtendPropertyValue count.");
			}

			for (i = 0; i < iNumberOfExtendedPropertyNames; i++)
			{
				sUserDefinedName = oCache.Hj("extendedpropertyname", i);
				sUserDefinedValue = oCache.Hj("extendedpropertyvalue", i);
				if (i < iNumberOfExtendedPropertyTypes)
				{
					// ExtendedPropertyType.Parse throws for anything other than keyvaluepair or
					// xmlblob in any case, which aborts the whole create.
					oExtendedPropertyType = ExtendedPropertyType.Parse(StringUtil.Qs(oCache.Hj("extendedpropertytype", i), "KEYVALUEPAIR"));
				}
				else
				{
					oExtendedPropertyType = ExtendedPropertyType.KeyValuePair;
				}
				oContact.AddCustomField(sUserDefinedName, sUserDefinedValue, oExtendedPropertyType);
			}

			this.settings = oCache;
			// Authorization comes only after all input checks, so invalid input never triggers it.
			sAuthToken = this.AuthorizeService(oCache, ContactsFeedParser.ContactsProjection);
			// When the domain value passes StringUtil.yv the insert goes to DefaultContactsUrl;
			// otherwise the URL is built by ContactsFeedParser.ContactUrl from that domain. Both
			// sends use version 3.0.
			if (StringUtil.yv(oCache.Qz("domain")))
			{
				sResponse = this.SendRequestWithVersion(GoogleServiceClient.InsertVerb, oContact.ToXml(), sAuthToken, ContactsFeedParser.DefaultContactsUrl, "3.0");
			}
			else
			{
				sResponse = this.SendRequestWithVersion(GoogleServiceClient.InsertVerb, oContact.ToXml(), sAuthToken, ContactsFeedParser.ContactUrl(oCache.Qz("domain")), "3.0");
			}

			// Navigator is replaced with a fresh XmlFlattener holding the reply before any link is
			// looked up.
			this.Navigator = new XmlFlattener();
			this.Navigator.u(true);
			this.Navigator.GE("CacheContent=true");
			this.Navigator.GR(sResponse);

			oCache.HA("success", "true");
			sXPath = "/entry/link[@rel=\"self\"]";
			sXPath2 = "/entry/link[@rel=\"edit\"]";
			// One single-slot array serves both lookups; element 0 is copied into oCache after
			// each TryReadField call, so the edit lookup does not alter the stored selflink.
			sResults = new string[1];
			this.TryReadField(sXPath, "href", sResults);
			oCache.HA("selflink", sResults[0]);
			this.TryReadField(sXPath2, "href", sResults);
			oCache.HA("editlink", sResults[0]);
			this.Report();
		}
		/// <summary>
		/// ICommand member; this handler returns an empty string.
		/// </summary>
		public string GetContentType()
		{
			return "";
		}
	}
}
