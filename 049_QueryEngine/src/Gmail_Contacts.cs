/*
 * Runs Google Data commands against a contacts service and against generic Atom endpoints. Each
 * public command method first calls the StringUtil.a/mZ guard, stores the work item in settings,
 * gets a service string from AuthorizeService, and only then sends requests with the inherited
 * send helpers. The contact editors fetch the current entry, load it into Navigator, build an
 * entry object from it, overlay the supplied inputs and send it back with an If-Match header
 * before re-reading the reply through ReadFeed. The generic commands pass the response body to
 * EmitFeedOutputs, which walks the parsed document by calling EmitEntry, EmitEntryList and
 * EmitEntryFields recursively.
 */
using System;
using System.Data.Common;
using System.Data.SqlClient;
using System.Text.RegularExpressions;
using System.Xml;
using EvdeFen.Raldebex;

namespace QueryEngine
{
	#region ContactGroupEditor
#line 1 "GDataUpdateContactGroupProcedure.cs"
	/// <summary>
	/// Command that changes a contact group's title and extended properties, starting from the
	/// group entry fetched from the server.
	/// </summary>
	internal class ContactGroupEditor : ContactsFeedParser, ICommand
	{
		#region ICommand Members

		/// <summary>
		/// The order matters: the current entry is fetched first, so ReadGroup builds the request
		/// from the server copy. Only the supplied inputs are then applied on top. The update goes
		/// to the edit link read from that entry, and the reply is parsed again before ReadFeed
		/// turns it into outputs.
		/// </summary>
		public void UpdateContactGroup(RequestContext2 gcWorkItem)
		{
			if ( StringUtil.a() ) StringUtil.mZ(gcWorkItem, null);
			// Stored on the instance before AuthorizeService and the send helpers are called.
			settings = gcWorkItem;
			// Retrieve inputs.
			string service = AuthorizeService(gcWorkItem, ContactsFeedParser.ContactsProjection);
			string editLink = gcWorkItem.Qz("editlink");
			// Checked before any request, so nothing is sent without an edit link.
			if ( StringUtil.yv(editLink) ) throw new TimeParseException("EditLink parameter must be specified");
			// Get existing entry.
			string response = SendRequestWithVersion(GoogleServiceClient.GetVerb, null, service, editLink, "3.0");
			// An empty fetch result is treated as a group that does not exist.
			if ( StringUtil.yv(response) ) throw GoogleErrorMessages.CreateError("ContactGroupUpdateException", "The contact group specified cannot be found.");
			// A new XmlFlattener gets the fetched XML so ReadGroup reads the current entry. The
			// same u/GE/GR setup runs again after the update, preceded by n().
			Navigator = new XmlFlattener();
			Navigator.u(true);
			Navigator.GE("CacheContent=true");
			Navigator.GR(response);
			// Build Xml Request
			GroupEntry request = ReadGroup(gcWorkItem, "/entry");
			// Add ETag
			string etag = gcWorkItem.Qz("etag");
			HeaderCollection headers = new HeaderCollection();
			// A supplied etag makes the update conditional on that version. Otherwise "*" is sent,
			// which in HTTP If-Match matches any current version, so the update goes ahead without
			// a version check.
			if (!StringUtil.yv(etag))
			{
				headers.C("If-Match", etag);
			}
			else
			{
				headers.C("If-Match", "*");
			}
			// Grab Contents from Action Properties
			string group = gcWorkItem.Qz("group");
			// A null group leaves the existing title unchanged. Any non-null value, including an
			// empty string, is passed to SetTitle.
			if (group != null) request.SetTitle(group);
			int sNameCount = gcWorkItem.QU("extendedpropertyname");
			int sValueCount = gcWorkItem.QU("extendedpropertyvalue");
			int sTypeCount = gcWorkItem.QU("extendedpropertytype");
			// Names and values must pair up, but types may be fewer. For example, 3 names, 3
			// values and 1 type give a parsed type for index 0 and KeyValuePair for indexes 1 and
			// 2.
			if (sNameCount != sValueCount) throw GoogleErrorMessages.CreateError("ContactGroupUpdateException", "The ExtendedPropertyName count must equal the ExtendPropertyValue count.");
			for (int i = 0; i < sNameCount; i++)
			{
				string sName = gcWorkItem.Hj("extendedpropertyname", i);
				string sValue = gcWorkItem.Hj("extendedpropertyvalue", i);
				ExtendedPropertyType sType = (i < sTypeCount) ? ExtendedPropertyType.Parse(gcWorkItem.Hj("extendedpropertytype", i)) : ExtendedPropertyType.KeyValuePair;
				// There is no record of names already handled, so a name repeated in the input
				// removes its earlier addition and only the last value is kept.
				request.RemoveCustomField(sName);
				request.AddCustomField(sName, sValue, sType);
			}
			// Sent to the edit link taken from the fetched entry, not to the editlink input, with
			// the If-Match header built above.
			response = SendRequestWithContentType(GoogleServiceClient.UpdateVerb, request.ToXml(), service, request.GetEditLink(), headers, "3.0");
			Navigator.n();
			Navigator.u(true);
			Navigator.GE("CacheContent=true");
			Navigator.GR(response);
			// The success flag is set before ReadFeed runs, so it stays set even if reading the
			// reply fails.
			gcWorkItem.HA("success", "true");
			ReadFeed(gcWorkItem, ContactsFeedParser.GroupMode, false);
		}

		/// <summary>
		/// Returns a fixed identifier string. The seven commands here differ only in its last
		/// character.
		/// </summary>
		public string GetDescription()
		{
			string guid = "#" + "13494" + "0" + "b";
			return guid;
		}

		#endregion
	}
	#endregion

	#region ContactListQuery
#line 1 "GDataGetContactListProcedure.cs"
	/// <summary>
	/// Command that builds a filtered query URL for the contacts feed and turns the returned feed
	/// into outputs.
	/// </summary>
	internal class ContactListQuery : ContactsFeedParser, ICommand
	{
		#region ICommand Members

		/// <summary>
		/// Each optional input adds one query-string pair only when yv does not hold for it. The
		/// collected pairs are appended to the base URL, a GET is sent with version "3.0", and the
		/// feed is loaded into Navigator before ReadFeed.
		/// </summary>
		public void QueryContactList(RequestContext2 gcWorkItem)
		{
			if ( StringUtil.a() ) StringUtil.mZ(gcWorkItem, null);
			settings = gcWorkItem;

			// Retrieve inputs
			serviceName = AuthorizeService(gcWorkItem, ContactsFeedParser.ContactsProjection);
			string domain;
			string requestUrl;
			// Without a domain input the default contacts URL is used. Otherwise ContactUrl builds
			// one from the domain.
			if (StringUtil.yv(gcWorkItem.Qz("domain")))
			{
				domain = ContactsFeedParser.DefaultContactsUrl;
			}
			else
			{
				domain = ContactsFeedParser.ContactUrl(gcWorkItem.Qz("domain"));
			}
			HeaderCollection querystring = new HeaderCollection();

			string maxResults = gcWorkItem.Qz("maxresults");
			// The value goes through NumberParser.S and is re-rendered with ToString, rather than
			// being sent as typed.
			if (!StringUtil.yv(maxResults)) querystring.C("max-results", NumberParser.S(maxResults).ToString());

			string startIndex = gcWorkItem.Qz("startindex");
			if (!StringUtil.yv(startIndex)) querystring.C("start-index", NumberParser.S(startIndex).ToString());


			string startModifiedDate = gcWorkItem.Qz("startmodifieddate");
			if (!StringUtil.yv(startModifiedDate))
			{
				string updatedMin;
				// A conversion failure becomes a ContactListException whose message repeats the
				// raw input text.
				try { updatedMin = ConvertDate(startModifiedDate); }
				catch (System.Exception ex) { throw GoogleErrorMessages.CreateError("ContactListException", "The date [{0}] cannot be parsed.", startModifiedDate); }
				querystring.C("updated-min", updatedMin);
			}

			string endModifiedDate = gcWorkItem.Qz("endmodifieddate");
			if (!StringUtil.yv(endModifiedDate))
			{
				string updatedMax;
				try { updatedMax = ConvertDate(endModifiedDate); }
				catch (System.Exception ex) { throw GoogleErrorMessages.CreateError("ContactListException", "The date [{0}] cannot be parsed.", endModifiedDate); }
				querystring.C("updated-max", updatedMax);
			}

			string group = gcWorkItem.Qz("group");
			if (!StringUtil.yv(group)) querystring.C("group", group);

			string showDeleted = gcWorkItem.Qz("showdeleted");
			// Passed through NumberParser.X and ToString before it is sent.
			if (!StringUtil.yv(showDeleted)) querystring.C("showdeleted", NumberParser.X(showDeleted).ToString());

			string query = gcWorkItem.Qz("query");
			if (!StringUtil.yv(query)) querystring.C("q", query);

			// The collection holds only the inputs that were present, so it may be empty.
			requestUrl = AppendQueryParameters(domain, querystring);

			responseText = SendRequestWithVersion(GoogleServiceClient.GetVerb, null, serviceName, requestUrl, "3.0");
			// An empty response is reported as an error rather than as an empty list.
			if (StringUtil.yv(responseText)) throw GoogleErrorMessages.CreateError("ContactListException", "No results were returned.");

			Navigator = new XmlFlattener();
			Navigator.u(true);
			Navigator.GE("CacheContent=true");
			Navigator.GR(responseText);

			// Passes true for the last argument, where both editors pass false.
			ReadFeed(gcWorkItem, ContactsFeedParser.ContactMode, true);
		}
		#endregion

		#region ICommand Members


		public string GetDescription()
		{
			string guid = "#" + "13494" + "0" + "c";
			return guid;
		}

		#endregion

		/// <summary>
		/// Instance state written on every QueryContactList call, so a second call replaces the
		/// first call's values.
		/// </summary>
		private string serviceName = "";
		private string responseText = "";
	}
	#endregion

	#region ContactEditor
#line 1 "GDataUpdateContactProcedure.cs"
	/// <summary>
	/// Command that updates a contact by layering the supplied fields onto the contact entry
	/// fetched from its edit link.
	/// </summary>
	internal class ContactEditor : ContactsFeedParser, ICommand
	{
		/// <summary>
		/// Follows the same fetch, overlay, conditional update and reparse sequence as the group
		/// editor. Each multi-valued section clears the existing values of a type the first time
		/// that type appears, then adds the new values. Nothing is sent until every section has
		/// been applied, so a validation error in any section leaves the server unchanged.
		/// </summary>
		public void UpdateContact2(RequestContext2 gcWorkItem)
		{
			if ( StringUtil.a() ) StringUtil.mZ(gcWorkItem, null);
			settings = gcWorkItem;
			// Retrieve inputs.
			string service = AuthorizeService(gcWorkItem, ContactsFeedParser.ContactsProjection);
			string editLink = gcWorkItem.Qz("editlink");
			if ( StringUtil.yv(editLink) ) throw new TimeParseException("EditLink parameter must be specified");
			// Get existing entry.
			string response = SendRequestWithVersion(GoogleServiceClient.GetVerb, null, service, editLink, "3.0");
			if ( StringUtil.yv(response) ) throw GoogleErrorMessages.CreateError("ContactUpdateException", "The contact specified cannot be found.");
			Navigator = new XmlFlattener();
			Navigator.u(true);
			Navigator.GE("CacheContent=true");
			Navigator.GR(response);
			// Build Xml Request
			ContactEntry request = ReadContact(gcWorkItem, "/entry");
			// Add ETag
			string etag = gcWorkItem.Qz("etag");
			HeaderCollection headers = new HeaderCollection();
			if (!StringUtil.yv(etag))
			{
				headers.C("If-Match", etag);
			}
			else
			{
				headers.C("If-Match", "*");
			}
			// Grab Contents from Action Properties
			#region FullName
			string fullname = gcWorkItem.Qz("fullname");
			string namePrefix = gcWorkItem.Qz("namePrefix");
			string givenName = gcWorkItem.Qz("givenName");
			string additionalName = gcWorkItem.Qz("additionalName");
			string familyName = gcWorkItem.Qz("familyName");
			string nameSuffix = gcWorkItem.Qz("nameSuffix");
			// A full name takes priority. An empty one is rejected, and a non-empty one replaces
			// the name and blanks all five parts. Otherwise, if any part is non-null, they must
			// not all satisfy yv, and only the non-null parts are set. For example, givenName
			// "Ann" alone changes only the given name.
			if ( fullname != null ) 
			{
				if ( fullname.Equals("") ) throw GoogleErrorMessages.CreateError("ContactUpdateException", "The name of the contact must be specified.");
				request.SetFullName(fullname);
				request.SetNamePrefix("");
				request.SetGivenName("");
				request.SetAdditionalName("");
				request.SetFamilyName("");
				request.SetNameSuffix("");
			} 
			else if ( namePrefix != null || givenName != null || additionalName != null || familyName != null || nameSuffix != null )
			{
				if ( StringUtil.yv(namePrefix) && StringUtil.yv(givenName) && StringUtil.yv(additionalName) && StringUtil.yv(familyName) && StringUtil.yv(nameSuffix) ) throw GoogleErrorMessages.CreateError("ContactUpdateException", "The name of the contact must be specified.");
				if ( namePrefix != null ) request.SetNamePrefix(namePrefix);
				if ( givenName != null ) request.SetGivenName(givenName);
				if ( additionalName != null ) request.SetAdditionalName(additionalName);
				if ( familyName != null ) request.SetFamilyName(familyName);
				if ( nameSuffix != null ) request.SetNameSuffix(nameSuffix);
			}
			#endregion
			#region Other Name Fields
			// For each single field, null leaves the stored value alone. Any non-null value, even
			// an empty one, overwrites it.
			string nickName=gcWorkItem.Qz("nickname");
			if(nickName!=null)
			{
				request.SetNickname(nickName);
			}
			string orgName=gcWorkItem.Qz("orgname");
			if(orgName!=null)
			{
				request.SetOrgName(orgName);
			}
			string orgTitle=gcWorkItem.Qz("orgtitle");
			if(orgTitle!=null)
			{
				request.SetOrgTitle(orgTitle);
			}
			string billingInfo=gcWorkItem.Qz("billinginfo");
			if(billingInfo!=null)
			{
				request.SetBillingInfo(billingInfo);
			}
			string gender=gcWorkItem.Qz("gender");
			if(gender!=null)
			{
				request.SetGender(gender);
			}
			string birthday=gcWorkItem.Qz("birthday");
			if(birthday!=null)
			{
				request.SetBirthday(birthday);
			}
			string notes=gcWorkItem.Qz("notes");
			if(notes!=null)
			{
				request.SetContent(notes);
			}
			
			#endregion
			#region Add Event Values
			// Reused by every section below as the set of types or names already cleared, and
			// emptied at the start of each section. For example, types home, home, work remove the
			// existing home values once and the work values once, then add all three new values.
			CellBatch added = new CellBatch();
			int eventTypeCount = gcWorkItem.QU("eventtype");
			// Values are read from the "event" array when it has items, otherwise from "when".
			// Items are addressed from 1 with a "#" suffix.
			string eventArrayType = (gcWorkItem.QU("event")>0) ? "event" : "when";
			int eventCount = gcWorkItem.QU(eventArrayType);
			added.Clear();
			for(int j=0;j<eventCount;j++)
			{
				string eventValue=gcWorkItem.Qz(eventArrayType + "#" + (j + 1));
				// Throws at the first value that has no matching type. Earlier values were applied
				// only to the in-memory request, which is never sent.
				if(j>=eventTypeCount) throw GoogleErrorMessages.CreateError("ContactUpdateException", "You must specify an equal number of Event Types and Event Values");
				EventType eventType= EventType.Parse(gcWorkItem.Qz("eventtype#" + (j + 1)));
				if(!added.Contains(eventType))
				{
					request.RemoveGroupMemberships(eventType);
					added.Add(eventType);
				}
				// A non-empty value adds a membership. An explicit empty string removes all
				// memberships of that type, including ones added earlier in this loop. A null
				// value adds nothing, but the first appearance of its type still clears that type.
				if(!StringUtil.yv(eventValue))
				{
					request.AddGroupMembership(eventValue,eventType);
				}
				else if(eventValue!=null && eventValue.Equals(""))
				{
					request.RemoveGroupMemberships(eventType);
				}
			}
			#endregion
			#region Add Email Values
			int emailTypeCount=gcWorkItem.QU("emailaddresstype");
			int emailCount=gcWorkItem.QU("emailaddress");
			added.Clear();
			for(int j=0;j<emailCount;j++)
			{
				string emailValue=gcWorkItem.Qz("emailaddress" + "#" + (j + 1));
				if(j>=emailTypeCount) throw GoogleErrorMessages.CreateError("ContactUpdateException", "You must specify an equal number of Email Types and Email Values");
				EmailType emailType= EmailType.Parse(gcWorkItem.Qz("emailaddresstype" + "#" + (j + 1)));
				if(!added.Contains(emailType))
				{
					request.RemoveEmails(emailType);
					added.Add(emailType);
				}
				if(emailValue!=null)
				{
					// Only the first item can be marked primary, and only if the entry has no
					// primary email after the removals above.
					request.AddEmail(emailValue,emailType,request.HasPrimaryEmail()==false && j==0);
				}
			}
			#endregion
			#region Add Phone Number Values
			int phoneNumberTypeCount=gcWorkItem.QU("phonenumbertype");
			int phoneNumberCount=gcWorkItem.QU("phonenumber");
			added.Clear();
			for(int j=0;j<phoneNumberCount;j++)
			{
				string phoneNumberValue=gcWorkItem.Qz("phonenumber#" + (j + 1));
				if(j>=phoneNumberTypeCount) throw GoogleErrorMessages.CreateError("ContactUpdateException", "You must specify an equal number of PhoneNumber Types and PhoneNumber Values");
				PhoneType phoneNumberType= PhoneType.Parse(gcWorkItem.Qz("phonenumbertype" + "#" + (j + 1)));
				if(!added.Contains(phoneNumberType))
				{
					request.RemovePhones(phoneNumberType);
					added.Add(phoneNumberType);
				}
				if(phoneNumberValue!=null)
				{
					request.AddPhone(phoneNumberValue,phoneNumberType,request.HasPrimaryPhone()==false && j==0);
				}
			}
			#endregion
			#region Add Address Values
			int addressTypeCount=gcWorkItem.QU("addresstype");
			int addressCount=gcWorkItem.QU("address");
			added.Clear();
			for(int j=0;j<addressCount;j++)
			{
				string addressValue=gcWorkItem.Qz("address" + "#" + (j + 1));
				if(j>=addressTypeCount) throw GoogleErrorMessages.CreateError("ContactUpdateException", "You must specify an equal number of Address Types and Address Values");
				EmailType addressType= EmailType.Parse(gcWorkItem.Qz("addresstype" + "#" + (j + 1)));
				if(!added.Contains(addressType))
				{
					request.RemoveAddresses(addressType);
					added.Add(addressType);
				}
				if(addressValue!=null)
				{
					request.AddAddress(addressValue,addressType,request.HasPrimaryAddress()==false && j==0);
				}
			}
			#endregion
			#region Add Relation Values
			int relationTypeCount = gcWorkItem.QU("relationtype");
			string relationArrayType = (gcWorkItem.QU("relation")>0) ? "relation" : "person";
			int relationCount = gcWorkItem.QU(relationArrayType);
			added.Clear();
			for(int j = 0; j < relationCount; j++)
			{
				string relationValue = gcWorkItem.Qz(relationArrayType + "#" + (j + 1));
				if(j >= relationTypeCount) throw GoogleErrorMessages.CreateError("ContactUpdateException", "You must specify an equal number of Relation Types and Relation Values");
				RelationType relationType = RelationType.Parse(gcWorkItem.Qz("relationtype" + "#" + (j + 1)));
				if(!added.Contains(relationType))
				{
					request.RemoveRelations(relationType);
					added.Add(relationType);
				}
				if(relationValue != null)
				{
					// Relations are added without a primary flag, unlike the other multi-valued
					// sections.
					request.AddRelation(relationValue, relationType);
				}
			}
			#endregion
			#region Add Website Values
			int websiteTypeCount=gcWorkItem.QU("websitetype");
			int websiteCount=gcWorkItem.QU("website");
			added.Clear();
			for(int j=0;j<websiteCount;j++)
			{
				string websiteValue=gcWorkItem.Qz("website" + "#" + (j + 1));
				if(j>=websiteTypeCount) throw GoogleErrorMessages.CreateError("ContactUpdateException", "You must specify an equal number of Website Types and Website Values");
				WebsiteType websiteType= WebsiteType.Parse(gcWorkItem.Qz("websitetype" + "#" + (j + 1)));
				if(!added.Contains(websiteType))
				{
					request.RemoveWebsites(websiteType);
					added.Add(websiteType);
				}
				if(websiteValue!=null)
				{
					request.AddWebsite(websiteValue,websiteType,request.HasPrimaryWebsite()==false && j==0);
				}
			}
			#endregion
			#region Add IM Values
			int imTypeCount=gcWorkItem.QU("imtype");
			int imCount=gcWorkItem.QU("im");
			added.Clear();
			for(int j=0;j<imCount;j++)
			{
				string imValue=gcWorkItem.Qz("im" + "#" + (j + 1));
				if(j>=imTypeCount) throw GoogleErrorMessages.CreateError("ContactUpdateException", "You must specify an equal number of IM Types and IM Values");
				ImProtocol imType= ImProtocol.Parse(gcWorkItem.Qz("imtype" + "#" + (j + 1)));
				if(!added.Contains(imType))
				{
					request.RemoveIms(imType);
					added.Add(imType);
				}
				if(imValue!=null)
				{
					request.AddIm(imValue,imType,request.HasPrimaryIm()==false && j==0);
				}
			}
			#endregion
			#region Add Group Values
			// Any group input replaces the whole set of group ids. An empty-string item clears
			// everything gathered so far, so group#1 "a" followed by group#2 "" leaves no groups.
			int groupTypeCount = gcWorkItem.QU("group");
			if(groupTypeCount > 0) request.ClearGroupIds();
			for (int j = 0; j < groupTypeCount; j++)
			{
				string groupValue = gcWorkItem.Qz("group" + "#" + (j + 1));
				if(!StringUtil.yv(groupValue))
				{
					request.AddGroupId(groupValue);
				}
				else if(groupValue != null && groupValue.Equals(""))
				{
					request.ClearGroupIds();
				}
			}
			#endregion
			#region UserDefined Fields
			int sNameCount = gcWorkItem.QU("userdefinedname");
			int sValueCount = gcWorkItem.QU("userdefinedvalue");
			// The name and value counts must match exactly. Unlike extended properties, there is
			// no type array here.
			if (sNameCount != sValueCount) throw GoogleErrorMessages.CreateError("ContactUpdateException", "The UserDefinedName count must equal the UserDefinedValue count.");
			added.Clear();
			for (int i = 0; i < sNameCount; i++)
			{
				string sName = gcWorkItem.Hj("userdefinedname", i);
				string sValue = gcWorkItem.Hj("userdefinedvalue", i);
				// The check is on the lower-cased name, so "Foo" and "foo" clear the existing
				// property only once. RemoveExtraProperty still receives the name as given.
				if(!added.Contains(sName.ToLower()))
				{
					// Only the first appearance of a name removes the stored property, so repeated
					// names add several values rather than replacing one another.
					request.RemoveExtraProperty(sName);
					added.Add(sName.ToLower());
				}
				request.AddExtraProperty(sName, sValue);
			}
			#endregion
			#region Extended Property Fields
			int ExtPropNameCount = gcWorkItem.QU("extendedpropertyname");
			int ExtPropValueCount = gcWorkItem.QU("extendedpropertyvalue");
			int ExtPropTypeCount = gcWorkItem.QU("extendedpropertytype");
			if (ExtPropNameCount != ExtPropValueCount) throw GoogleErrorMessages.CreateError("ContactUpdateException", "The ExtendedPropertyName count must equal the ExtendPropertyValue count.");
			added.Clear();
			for (int i = 0; i < ExtPropNameCount; i++)
			{
				string sName = gcWorkItem.Hj("extendedpropertyname", i);
				string sValue = gcWorkItem.Hj("extendedpropertyvalue", i);
				// Missing types default to KeyValuePair, as in the group editor. Here, though, the
				// added set lets duplicate names accumulate instead of the last one winning.
				ExtendedPropertyType sType = (i < ExtPropTypeCount) ? ExtendedPropertyType.Parse(gcWorkItem.Hj("extendedpropertytype", i)) : ExtendedPropertyType.KeyValuePair;
				if(!added.Contains(sName.ToLower()))
				{
					request.RemoveCustomField(sName);
					added.Add(sName.ToLower());
				}
				request.AddCustomField(sName, sValue, sType);
			}
			#endregion
			// Sent to the entry's own edit link with the If-Match header. The reply is then loaded
			// into a reset Navigator for ReadFeed in contact mode.
			response = SendRequestWithContentType(GoogleServiceClient.UpdateVerb, request.ToXml(), service, request.GetEditLink(), headers, "3.0");
			Navigator.n();
			Navigator.u(true);
			Navigator.GE("CacheContent=true");
			Navigator.GR(response);
			gcWorkItem.HA("success", "true");
			ReadFeed(gcWorkItem, ContactsFeedParser.ContactMode, false);
		}
		
		public string GetDescription()
		{
			string guid = "#" + "13494" + "0" + "d";
			return guid;
		}
	}
	#endregion
	/// <summary>
	/// Base for the generic commands: it turns an Atom response into name/value outputs on the work
	/// item using a FeedReader held in Navigator.
	/// </summary>
	internal  class GDataServiceBase: GoogleServiceClient
	{
		/// <summary>
		/// An empty title becomes "Google Data Entry" and an empty edit link becomes null. When the
		/// string from Navigator.M() starts with "/entry", the document is handled as one entry:
		/// its keys are copied, its children are emitted and HT is called once. Otherwise each
		/// child is handled in turn. Children named entry produce one HT record each, and the other
		/// children are collected into nameValues.
		/// </summary>
		protected internal void EmitFeedOutputs(  RequestContext2 gcWorkItem ,  string processedTitle ,  string editLink ,  string xml  )
		{
			HeaderCollection nameValues = new HeaderCollection();
			if(StringUtil.yv(processedTitle)) processedTitle="Google Data Entry";
			if(StringUtil.yv(editLink)) editLink=null;
			Navigator = new FeedReader(gcWorkItem,xml);
			CellBatch linkTags = Navigator.a(Navigator.M(),"");
			bool isAtomFormat=false;
			if(Navigator.M().StartsWith("/entry"))
			{
				isAtomFormat=true;
			}
			if(isAtomFormat)
			{
				HeaderCollection feed = Navigator.M("/entry");
				AttributeEnumerator itrFeed = feed.t();
				// Each key of the entry's collection is copied onto the work item under the same
				// name.
				while(itrFeed.UK())
				{
					string feedKey = (string)itrFeed.UH();
					gcWorkItem.HA(feedKey, (string)feed.M(feedKey));
				}
				for(int i=0;i<linkTags.u();i++)
				{
					string linkKey= (string) linkTags.C(i);
					this.EmitEntry(gcWorkItem,linkKey,null,null);
				}
				gcWorkItem.HT(processedTitle, editLink);
			}
			else
			{
				// Counts only children named entry, so "/feed/entry[n]" selects the n-th entry
				// even when other children come before it.
				int counter = 0;
				for(int i=0;i<linkTags.u();i++)
				{
					string tagSelect= (string) linkTags.k(i);
					Navigator.HH(tagSelect);
					if(Navigator.W().ToLower().Equals("entry"))
					{
						counter++;
						HeaderCollection feed = Navigator.M("/feed/entry[" + counter + "]");
						AttributeEnumerator itrFeed = feed.t();
						while(itrFeed.UK())
						{
							string feedKey = (string)itrFeed.UH();
							gcWorkItem.HA(feedKey, (string)feed.M(feedKey));
						}
						CellBatch feedLinkTags = Navigator.a(tagSelect,"");
						for(int j=0;j<feedLinkTags.u();j++)
						{
							this.EmitEntry(gcWorkItem,(string)feedLinkTags.C(j),null,null);
						}
						// nameValues is never reset, so each entry repeats every non-entry value
						// gathered before it. List values are written under "feed_" + key + "#",
						// one HA call per item.
						itrFeed = nameValues.t();
						while(itrFeed.UK())
						{
							string feedKey = (string)itrFeed.UH();
							if(nameValues.M(feedKey) is CellBatch)
							{
								CellBatch feedKeyList = (CellBatch)nameValues.M(feedKey);
								for(int j=0;j<feedKeyList.u();j++)
								{
									gcWorkItem.HA("feed_" + feedKey + "#", (string)feedKeyList.k(j));
								}
							}
							else
							{
								gcWorkItem.HA("feed_" + feedKey, (string)nameValues.M(feedKey));
							}
						}
						// The record title gets the entry number, for example "Google data search
						// 2" for the second entry.
						gcWorkItem.HT(processedTitle + " " + counter,editLink);
					}
					else
					{
						// Passing nameValues sends this child's values into the shared collection
						// instead of onto the work item.
						this.EmitEntry(gcWorkItem,tagSelect,null,nameValues);
					}
				}
			}
		}

		/// <summary>
		/// Calls EmitEntry for each selector, with the same prefix and target. Together with
		/// EmitEntry this recurses once for each level of nesting.
		/// </summary>
		protected internal void EmitEntryList(  RequestContext2 gcWorkItem ,  CellBatch links ,  string name ,  HeaderCollection nameValues  )
		{
			for (int i=0;i<links.u();i++)
			{
				this.EmitEntry(gcWorkItem,(string)links.C(i),name,nameValues);
			}
		}

		/// <summary>
		/// Moves Navigator to the selector, then picks one of four cases. A positive Navigator.C()
		/// emits attributes and recurses into the children, prefixed with this node's name.
		/// Non-empty text is emitted with its attributes. A link element is emitted as its href.
		/// Anything else emits only its attributes. Keys written directly to the work item end in
		/// "#".
		/// </summary>
		protected internal void EmitEntry(  RequestContext2 gcWorkItem ,  string selectorString ,  string name ,  HeaderCollection nameValues  )
		{
			Navigator.HH(selectorString);
			string nodeName = Navigator.W();
			string nodeText = Navigator.B();
			string processedName = "";
			if(name!=null)
			{
				// Nested names are joined with "_", so a child "name" under "author" gets the key
				// "author_name" before StringUtil.yu.
				processedName=name+"_";
			}
			try
			{
				if(Navigator.C()>0)
				{
					this.EmitEntryFields(gcWorkItem,selectorString,processedName + nodeName,nameValues);
					EmitEntryList(gcWorkItem,Navigator.a(selectorString,""),Navigator.W(),nameValues);
				}
				else if(!StringUtil.yv(Navigator.B()))
				{
					if(nameValues==null)
						gcWorkItem.HA(StringUtil.yu(processedName + nodeName) + "#",nodeText);
					else
						nameValues.C(StringUtil.yu(processedName + nodeName),nodeText);
					this.EmitEntryFields(gcWorkItem,selectorString,processedName + nodeName,nameValues);
				}
				else if(nodeName.Equals("link"))
				{
					HeaderCollection attributeList = Navigator.M(selectorString);
					// Without a rel attribute the key stays "link". A rel of "alternate", which
					// has no '#' and is not "replies", gives "alternatelink".
					if(attributeList.ContainsKey("rel"))
					{
						string relVal=(string)attributeList.M("rel");
						if(relVal.Equals("replies"))
						{
							string typeVal=(string)attributeList.M("type");
							if(typeVal.IndexOf("/")>-1)
							{
								typeVal = StringUtil2.S(typeVal,(typeVal.LastIndexOf('/') + 1));
							}
							// Plus signs are removed from the type text before it is appended to
							// "replies".
							relVal+=typeVal.Replace("+","");
						}
						if(relVal.IndexOf("#")>-1)
						{
							relVal = StringUtil2.S(relVal,(relVal.LastIndexOf('#') + 1));
						}
						nodeName=relVal + "link";
					}
					// The output value for a link is its href attribute, not its element text.
					nodeText=(string) attributeList.M("href");
					if(nameValues==null)
						gcWorkItem.HA(StringUtil.yu(processedName + nodeName) + "#",nodeText);
					else
						nameValues.C(StringUtil.yu(processedName + nodeName),nodeText);
				}
				else
				{
					this.EmitEntryFields(gcWorkItem,selectorString,processedName + nodeName,nameValues);
				}
			}
			catch(SinkException)
			{
			}
		}

		/// <summary>
		/// Copies every attribute of the selected element. When writing directly, each goes to the
		/// work item as name_attribute plus "#". When collecting, values gather in a CellBatch per
		/// key, so the same attribute on repeated elements forms a list, which EmitFeedOutputs
		/// detects with "is CellBatch".
		/// </summary>
		protected internal void EmitEntryFields(  RequestContext2 gcWorkItem ,  string selectorString ,  string name ,  HeaderCollection nameValues  )
		{
			HeaderCollection tagAtts = Navigator.M(selectorString);
			AttributeEnumerator itrTagAtts = tagAtts.t();
			while(itrTagAtts.UK())
			{
				string attKey = (string)itrTagAtts.UH();
				string attVal = (string)tagAtts.M(attKey);
				if(nameValues == null)
				{
					gcWorkItem.HA(StringUtil.yu(name + "_" + attKey) + "#",attVal);
				}
				else
				{
					string mapName=StringUtil.yu(name + "_" + attKey);
					if(nameValues.M(mapName) != null)
					{
						CellBatch attValues = (CellBatch) nameValues.M(mapName);
						attValues.Add(attVal);
					}
					else
					{
						CellBatch attValues = new CellBatch();
						attValues.Add(attVal);
						nameValues.C(StringUtil.yu(name + "_" + attKey),attValues);
					}
				}
			}
		}
		/// <summary>
		/// Shared cursor for all the Emit methods. EmitFeedOutputs replaces it and EmitEntry
		/// repositions it, so these methods must run one at a time on an instance.
		/// </summary>
		protected internal FeedReader Navigator = null;
		/// <summary>
		/// Static descriptor strings for the inputs and outputs of the generic commands.
		/// </summary>
		protected internal static String ServiceInputDescription = "<input name=service desc='The service identifier to authenticate with (i.e. blogger, cl, writely, etc.). Refer to Google Data API documentation for details.' required='true'/>" ;
		protected internal static String UrlInputDescription = "<input name=url desc='The endpoint URL to submit gdata requests to.' required='true' />" ;
		protected internal static String IdOutputDescription = "<output name=id desc='The identifier of the entry.'/>" ;
		protected internal static String TitleOutputDescription = "<output name=title desc='The title of the entry.'/>" ;
		protected internal static String UpdatedOutputDescription = "<output name=updated desc='The last updated date and time of the entry.'/>" ;
		protected internal static String EditLinkOutputDescription = "<output name=editlink desc='The edit link for the entry. Used for subsequent updating and/or deleting.'/>" ;
	}

	#region EntryDeleter
#line 1 "GDataDeleteProcedure.cs"
	/// <summary>
	/// Command that deletes the entry at a given edit link.
	/// </summary>
	internal class EntryDeleter : GDataServiceBase, ICommand
	{
		#region ICommand Members

		/// <summary>
		/// The edit link is checked before authorization. The delete carries an empty body and the
		/// same If-Match rule as the contact editors: the etag input if present, otherwise "*".
		/// </summary>
		public void DeleteEntry(  RequestContext2 gcWorkItem )
		{
			if ( StringUtil.a() ) StringUtil.mZ(gcWorkItem, null);
			settings = gcWorkItem;
			
			// Retrieve inputs.
			string editLink = gcWorkItem.Qz("editlink");
			if ( StringUtil.yv(editLink) ) throw new TimeParseException("EditLink parameter must be specified");
			// Process the request.
			string service = AuthorizeService(gcWorkItem,gcWorkItem.Qz("service"));
			
			string responseData = null;
			try 
			{
				HeaderCollection headers = new HeaderCollection();
				if(!StringUtil.yv(gcWorkItem.Qz("etag")))
				{
					headers.C("If-Match", gcWorkItem.Qz("etag"));
				}
				else
				{
					headers.C("If-Match", "*");
				}
				responseData = SendRequestWithHeaders(GoogleServiceClient.DeleteVerb, "",  service, editLink,headers);
			} 
			catch (SinkException ex) 
			{
				if ( !StringUtil.yv(responseData) ) throw new TimeParseException(responseData);
				throw new TimeParseException(ex);
			}
			// Only status 200 counts as success. Any other status, even another 2xx code, throws
			// with ResponseBody as the message.
			if (StatusCode == 200) 
			{
				gcWorkItem.HA("success", "true");
			} 
			else 
			{
				throw new TimeParseException(ResponseBody);
			}
			gcWorkItem.HT("Entry deleted",null);
		}

		public string GetDescription()
		{
			string guid = "#" + "13494" + "0" + "e";
			return guid;
		}

		#endregion
	}
	#endregion

	#region EntryInserter
#line 1 "GDataPostProcedure.cs"
	/// <summary>
	/// Command that posts a new Atom entry to the url input and emits the reply as outputs.
	/// </summary>
	internal class EntryInserter : GDataServiceBase, ICommand
	{
		#region ICommand Members

		public void InsertEntry( RequestContext2 gcWorkItem ) 
		{   
			if ( StringUtil.a() ) StringUtil.mZ(gcWorkItem, null);
			settings = gcWorkItem;

			// Process the request.
			string service = AuthorizeService(gcWorkItem,gcWorkItem.Qz("service"));
			string serviceUrl = gcWorkItem.Qz("url");
			if ( StringUtil.yv(UrlInputDescription) ) throw new TimeParseException("Url must be specified");
			// Create the query content
			string requestContent = "";
			// A non-empty "entry" input is sent exactly as given. Otherwise the XML is built from
			// the title, content and author inputs.
			if (!StringUtil.yv(gcWorkItem.Qz("entry")))
			{
				requestContent = gcWorkItem.Qz("entry");
			}
			else
			{
				requestContent = BuildEntryXml(gcWorkItem);
			}
			string responseData = null;
			try 
			{
				responseData = this.SendRequest(GoogleServiceClient.InsertVerb, requestContent, service, serviceUrl);
			} 
			catch (SinkException ex) 
			{
				if ( !StringUtil.yv(responseData) ) throw new TimeParseException(responseData);
				throw new TimeParseException(ex);
			}
			// Success is recorded before the reply is flattened by EmitFeedOutputs.
			gcWorkItem.HA("success", "true");
			this.EmitFeedOutputs(gcWorkItem, "New entry inserted", null, responseData);
		}

		/// <summary>
		/// The title and content inputs are required, and the content type must match text, html or
		/// xhtml according to StringUtil.Qn. Each value passes through StringUtil.yJ before being
		/// placed in the XML.
		/// </summary>
		public string BuildEntryXml( RequestContext2 gcWorkItem ) 
		{
			TextBuilder sb = new TextBuilder();
			string title = gcWorkItem.Qz("title");
			string subtitle = gcWorkItem.Qz("subtitle");
			string content = gcWorkItem.Qz("content");
			string contentType = StringUtil.Qs(gcWorkItem.Qz("contenttype"),"TEXT");      
			string authorName = gcWorkItem.Qz("authorname");
			string authorEmail = gcWorkItem.Qz("authoremail");
			sb.NV("<?xml version='1.0' encoding='utf-8'?>");
			sb.NV("<entry xmlns='http://www.w3.org/2005/Atom'>");
			if( StringUtil.yv(title) || StringUtil.yv(content))  
			{ 
				throw new TimeParseException("Title and content parameters must be specified");       
			}      
			if(!(StringUtil.Qn(contentType,"text") || StringUtil.Qn(contentType,"html") || StringUtil.Qn(contentType,"xhtml"))) 
			{ 
				throw new TimeParseException("ContentType should be set to one of the values: TEXT, HTML, XHTML");
			}        
			sb.NV("<title>" + StringUtil.yJ(title) + "</title>");      
			if ( !StringUtil.yv(subtitle) ) 
			{ 
				sb.NV("<subtitle>" + StringUtil.yJ(subtitle) + "</subtitle>");
			}        
			// The author block is written only when a name or an email is present, and each child
			// only when its own value is. Email alone gives <author><email>…</email></author>.
			if ( !StringUtil.yv(authorName) || !StringUtil.yv(authorEmail)  ) {
				sb.NV("<author>");
				if (!StringUtil.yv(authorName)) 
				{ 
					sb.NV("<name>" + StringUtil.yJ(authorName) + "</name>");
				}
				if (!StringUtil.yv(authorEmail))  
				{
					sb.NV("<email>" + StringUtil.yJ(authorEmail) + "</email>");
				}
				sb.NV("</author>");
			}
			// The type attribute is written in lower case, so TEXT becomes type='text'.
			sb.NV("<content type='" + StringUtil.yJ(contentType.ToLower()) + "'>" + StringUtil.yJ(content) + "</content>");
			sb.NV("</entry>");  
			string requestContent = sb.ToString();
			return requestContent;
		}
		#endregion

		#region ICommand Members


		public string GetDescription()
		{
			string guid = "#" + "13494" + "0" + "f";
			return guid;
		}

		#endregion
	}
	#endregion

	#region DataSearcher
#line 4 "GDataGetRequestProcedure.cs"
	/// <summary>
	/// Command that sends a GET to a given URL with an optional query string and emits the reply as
	/// outputs.
	/// </summary>
	internal class DataSearcher : GDataServiceBase, ICommand
	{
		#region ICommand Members

		public void SearchData(RequestContext2 gcWorkItem)
		{
			if ( StringUtil.a() ) StringUtil.mZ(gcWorkItem, null);
			settings = gcWorkItem;
			string service = AuthorizeService(gcWorkItem,gcWorkItem.Qz("service"));
			string serviceUrl = gcWorkItem.Qz("url");
			if ( StringUtil.yv(serviceUrl) ) throw new TimeParseException("Url must be specified");
			string responseData = null;
			// The "?" is always appended, so an empty query sends the URL followed by a bare "?".
			string paramString = StringUtil.yv(gcWorkItem.Qz("query")) ? "" : StringUtil.yf(gcWorkItem.Qz("query"));
			try
			{
				responseData = this.SendRequest(GoogleServiceClient.GetVerb, "", service, serviceUrl + "?" + paramString);
			} 
			catch (SinkException ex) 
			{
				if ( !StringUtil.yv(responseData) ) throw new TimeParseException(responseData);
				throw new TimeParseException(ex);
			}
			// Unlike insert and update, no success output is set before the reply is emitted.
			this.EmitFeedOutputs(gcWorkItem, "Google data search", null, responseData);
		}
		#endregion

		#region ICommand Members


		public string GetDescription()
		{
			string guid = "#" + "13494" + "0" + "9";
			return guid;
		}

		#endregion
	}

	#endregion

	#region EntryUpdater
#line 1 "GDataUpdateProcedure.cs"
	internal class EntryUpdater : GDataServiceBase, ICommand
	{
		#region ICommand Members

		/// <summary>
		/// Updates an existing Google data entry.
		/// </summary>
		public void UpdateEntry(  RequestContext2 gcWorkItem ) 
		{   
			if ( StringUtil.a() ) StringUtil.mZ(gcWorkItem, null);
			settings = gcWorkItem;

			// Process the request.
			string editLink = gcWorkItem.Qz("editlink");
			if ( StringUtil.yv(editLink) ) throw new TimeParseException("Editlink parameter must be specified");
			string service = AuthorizeService(gcWorkItem,gcWorkItem.Qz("service"));
			// Create the query content
			string requestContent = null;
			string responseData = null;
			if (!StringUtil.yv(gcWorkItem.Qz("entry")))
			{
				requestContent = gcWorkItem.Qz("entry");
			}
			else
			{
				// Without a raw entry, the current entry is fetched and edited as text: the new
				// content, title and subtitle values replace the old node text just before its
				// closing tag.
				try 
				{
					responseData = this.SendRequest(GoogleServiceClient.GetVerb, null,  service, editLink);
				} 
				catch (SinkException ex) 
				{
					if ( !StringUtil.yv(responseData) ) throw new TimeParseException(responseData);
					throw new TimeParseException(ex);
				}
				XmlFlattener docToManipulate = new XmlFlattener();
				docToManipulate.u(true);
				docToManipulate.GE("CacheContent=true");
				docToManipulate.GR(responseData);
				docToManipulate.Gq("/");
				int nextIndex = docToManipulate.S();
				for(int i=0;i<nextIndex;i++)
				{
					// Node names are compared case-insensitively. An input that satisfies yv
					// leaves that node unchanged.
					if (docToManipulate.B(i).ToLower().Equals("content")) 
					{				    
						if (!StringUtil.yv(gcWorkItem.Qz("content")))
						{				    
							// String.Replace changes every match in the whole response, not only
							// this node. Content is inserted unescaped, while title and subtitle
							// go through SecurityElement.Escape.
							responseData=responseData.Replace(docToManipulate.Gu(i) + "</content>",	gcWorkItem.Qz("content") + "</content>");
						} 
					} 
					else if (docToManipulate.B(i).ToLower().Equals("title")) 
					{
						if (!StringUtil.yv(gcWorkItem.Qz("title")))
						{			
							responseData=responseData.Replace(docToManipulate.Gu(i) + "</title>",System.Security.SecurityElement.Escape(gcWorkItem.Qz("title")) + "</title>");
						}
					} 
					else if (docToManipulate.B(i).ToLower().Equals("subtitle")) 
					{
						if (!StringUtil.yv(gcWorkItem.Qz("subtitle")))
						{
							responseData=responseData.Replace(docToManipulate.Gu(i) + "</subtitle>",System.Security.SecurityElement.Escape(gcWorkItem.Qz("subtitle")) + "</subtitle>");
						}
					}			
				}		
				requestContent=responseData;
			}
			// Cleared so that, if the update throws, the catch block does not report the earlier
			// fetched entry as the error text.
			responseData = null;
			try 
			{
				// Process the request.
				responseData = this.SendRequest(GoogleServiceClient.UpdateVerb, requestContent, service, editLink);
			} 
			catch (SinkException ex) 
			{
				if ( !StringUtil.yv(responseData) ) throw new TimeParseException(responseData);
				throw new TimeParseException(ex);
			}      
			gcWorkItem.HA("success", "true");
			this.EmitFeedOutputs(gcWorkItem, "Entry updated", null, responseData);
		}
		#endregion

		#region ICommand Members


		public string GetDescription()
		{
			string guid = "#" + "13494" + "0" + "a";
			return guid;
		}

		#endregion
	}
	#endregion
}
