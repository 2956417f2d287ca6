/*
 * Creates a contact from command inputs. It copies scalar fields into an SNQ, then walks each
 * typed multi-value input. Each value needs a type at the same index, and the type classes parse
 * those types into predefined or custom instances. User-defined fields and extended properties are
 * read by zero-based index instead. Only after every input has been checked does it build the
 * request XML, send it to the default feed or to a domain feed, and parse the reply. It then
 * outputs success and the self and edit links.
 */
using System;
using System.Web;

namespace dlo150T
{
	/// <summary>
	/// Creates a Google Contact.
	/// </summary>
	internal class SZh : SNC, yU
	{
		public void oC(SaO output)
		{
			if (SKh.m())
			{
				SKh.Fs(output, null);
			}

			// Get inputs
			SNq contact = new SNq();
			C = output;
			String fullname = output.ph("fullname");
			contact.l(fullname);

			String nickname = output.ph("nickname");
			contact.y(nickname);

			String orgname = output.ph("orgname");
			contact.e(orgname);

			String orgtitle = output.ph("orgtitle");
			contact.D(orgtitle);

			String billinginfo = output.ph("billinginfo");
			contact.x(billinginfo);

			String birthday = output.ph("birthday");
			contact.f(birthday);

			String gender = output.ph("gender");
			contact.c(gender);

			String notes = output.ph("notes");
			contact.t(notes);

			Int32 eventTypeCount = output.pW("eventtype");
			// Event values are read from "event#n" when at least one exists, and otherwise from
			// "when#n", the name uQ advertises. Types always come from "eventtype#n".
			string eventValueElement = (output.pW("event") > 0) ? "event" : "when";
			Int32 eventValueCount = output.pW(eventValueElement);

			for (int i = 0; i < eventValueCount; ++i)
			{
				String eventValue = output.ph(eventValueElement + "#" + (i + 1));

				// Only a surplus of values is rejected: extra types are ignored. For example, 3
				// values with 2 types add two events and then throw at i = 2, before anything is
				// sent.
				if (i >= eventTypeCount)
				{
					throw GFM.e("Contact Create", "You must specify an equal number of Event Types and Event Values");
				}

				// An unrecognized type becomes a custom event type, so it is written with a label
				// attribute instead of rel.
				ExtendedContactEventType eventType = ExtendedContactEventType.a(output.ph("eventtype#" + (i + 1)));

				contact.K(eventValue, eventType);
			}

			Int32 emailAddressTypeCount = output.pW("emailaddresstype");
			Int32 emailAddressCount = output.pW("emailaddress");

			for (int i = 0; i < emailAddressCount; ++i)
			{
				String emailAddress = output.ph("emailaddress#" + (i + 1));

				if (i >= emailAddressTypeCount)
				{
					throw GFM.e("Contact Create", "You must specify an equal number of Email Types and Email Values");
				}

				SZB emailAddressType = SZB.y(output.ph("emailaddresstype#" + (i + 1)));
				// The third argument is true only for the first email (index 0). Email types
				// accept "home", "work", "other" or the full schema URI, and anything else becomes
				// custom.
				contact.y(emailAddress, emailAddressType, i == 0);

			}

			Int32 phoneNumberTypeCount = output.pW("phonenumbertype");
			Int32 phoneNumberCount = output.pW("phonenumber");

			for (int i = 0; i < phoneNumberCount; ++i)
			{
				String phoneNumber = output.ph("phonenumber#" + (i + 1));

				if (i >= phoneNumberTypeCount)
				{
					throw GFM.e("Contact Create", "You must specify an equal number of PhoneNumber Types and PhoneNumber Values");
				}

				// Besides the plain names, SZW.l accepts "workfax", "homefax" and "googlevoice",
				// matching the values listed in uQ.
				SZW phoneNumberType = SZW.l(output.ph("phonenumbertype#" + (i + 1)));
				contact.c(phoneNumber, phoneNumberType, i == 0);
			}

			Int32 addressTypeCount = output.pW("addresstype");
			Int32 addressCount = output.pW("address");

			for (int i = 0; i < addressCount; ++i)
			{
				String address = output.ph("address#" + (i + 1));


				if (i >= addressTypeCount)
				{
					throw GFM.e("Contact Create", "You must specify an equal number of Address Types and Address Values");
				}

				// Address types go through SZB.y, the same parser used for email types, so they
				// accept the same set of names.
				SZB addressType = SZB.y(output.ph("addresstype#" + (i + 1)));
				contact.K(address, addressType, i == 0);

			}

			Int32 relationTypeCount = output.pW("relationtype");
			// This follows the same fallback as events: "relation#n" values are used if any are
			// present, otherwise the advertised "person#n".
			string relationValueElement = (output.pW("relation") > 0) ? "relation" : "person";
			Int32 relationValueCount = output.pW(relationValueElement);

			for (int i = 0; i < relationValueCount; ++i)
			{

				String relationValue = output.ph(relationValueElement + "#" + (i + 1));


				if (i >= relationTypeCount)
				{
					throw GFM.e("Contact Create", "You must specify an equal number of Relation Types and Relation Values");
				}

				ExtendedContactRelationType relationType = ExtendedContactRelationType.t(output.ph("relationtype#" + (i + 1)));

				contact.N(relationValue, relationType);
			}

			Int32 websiteTypeCount = output.pW("websitetype");
			Int32 websiteCount = output.pW("website");

			for (int i = 0; i < websiteCount; ++i)
			{
				String website = output.ph("website#" + (i + 1));

				if (i >= websiteTypeCount)
				{
					throw GFM.e("Contact Create", "You must specify an equal number of Website Types and Website Values");
				}

				// ExtendedContactWebsiteType.e also accepts "homepage" for the "home-page" type,
				// which is the default that uQ advertises.
				ExtendedContactWebsiteType websiteType = ExtendedContactWebsiteType.e(output.ph("websitetype#" + (i + 1)));
				contact.g(website, websiteType, i == 0);

			}

			Int32 imTypeCount = output.pW("imtype");
			Int32 imCount = output.pW("im");

			for (int i = 0; i < imCount; ++i)
			{
				String im = output.ph("im#" + (i + 1));

				if (i >= imTypeCount)
				{
					throw GFM.e("Contact Create", "You must specify an equal number of IM Types and IM Values");
				}

				// SZR.K also matches "googletalk", the underscore-free form of GOOGLE_TALK.
				SZR imType = SZR.K(output.ph("imtype#" + (i + 1)));
				contact.U(im, imType, i == 0);
			}

			// Groups have no paired type, so every "group#n" value is added as it is.
			Int32 groupCount = output.pW("group");

			for (int i = 0; i < groupCount; ++i)
			{
				String group = output.ph("group#" + (i + 1));

				contact.lG(group);
			}

			Int32 userDefinedCountName = output.pW("userdefinedname");
			Int32 userDefinedCountValue = output.pW("userdefinedvalue");

			// Unlike the typed lists above, a mismatch in either direction is rejected here,
			// before the loop runs.
			if (userDefinedCountName != userDefinedCountValue)
			{
				throw GFM.e("Contact Create", "The UserDefinedName count must equal the UserDefinedValue count.");
			}

			for (int i = 0; i < userDefinedCountName; ++i)
			{

				// EI takes a zero-based index, while the ph calls above build one-based "name#n"
				// keys.
				String name = output.EI("userdefinedname", i);
				String value = output.EI("userdefinedvalue", i);

				contact.g(name, value);
			}

			Int32 extendedNamesCount = output.pW("extendedpropertyname");
			Int32 extendedValuesCount = output.pW("extendedpropertyvalue");
			// Types are optional here and are not required to match the name count.
			Int32 extendedTypesCount = output.pW("extendedpropertytype");

			if (extendedNamesCount != extendedValuesCount)
			{
				throw GFM.e("Contact Create", "The ExtendedPropertyName count must equal the ExtendPropertyValue count.");
			}

			for (int i = 0; i < extendedNamesCount; ++i)
			{
				string name = output.EI("extendedpropertyname", i);
				string value = output.EI("extendedpropertyvalue", i);

				// Entries past the supplied type count default to SZx.Q. For example, 3 names with
				// 1 type parse the first type and give the other two KeyValuePair. SZx.t throws on
				// any value that is neither keyvaluepair nor xmlblob, ignoring case.
				SZx extendedPropertyType = (i < extendedTypesCount) ? SZx.t(output.EI("extendedpropertytype", i)) : SZx.Q;

				contact.rS(name, value, extendedPropertyType);

			}

			C = output;
			String xmlData = l(output, SNC.A);

			String link;
			// With no domain input, the request goes to SNC.E; otherwise the target is built from
			// the domain by SNC.l.
			if (SKh.KO(output.ph("domain")))
			{
				link = A(SNM.y, contact.l(), xmlData, SNC.E, "3.0");
			}
			else
			{
				link = A(SNM.y, contact.l(), xmlData, SNC.l(output.ph("domain")), "3.0");
			}

			ctf = new yM();
			ctf.P(true);
			ctf.m("CacheContent=true");
			ctf.PW(link);

			// success is written before the links are read from the parsed reply in ctf.
			output.EA("success", "true");

			const string selfLinkXPath = "/entry/link[@rel=\"self\"]";
			const string editLinkXPath = "/entry/link[@rel=\"edit\"]";

			// A single one-slot array is reused. The self link must be output before the second a
			// call overwrites the slot with the edit link.
			string[] selfLinkOutput = new string[1];
			a(selfLinkXPath, "href", selfLinkOutput);
			output.EA("selflink", selfLinkOutput[0]);

			a(editLinkXPath, "href", selfLinkOutput);
			output.EA("editlink", selfLinkOutput[0]);

			B();
		}

		/// <summary>
		/// Builds the command's metadata. The defaults and common values listed here are the
		/// spellings that the type parsers used in oC accept.
		/// </summary>
		public string uQ()
		{


			SID infoBuilder = new SID();

			infoBuilder.Xp("<rsb:info desc='Creates a google contact.'>");

			infoBuilder.Xp(SNM.V);
			infoBuilder.Xp(SNM.m);
			infoBuilder.Xp(SNM.T);
			infoBuilder.Xp(SNM.csw);


			infoBuilder.Xp("<input name=fullname                     desc='The fullname of the contact.'  req=true/>");
			infoBuilder.Xp("<input name=nickname                     desc='The nickname of the contact.' />");

			infoBuilder.Xp("<input name=orgname                      desc='The name of the orgnization which the contact belongs to.' />");
			infoBuilder.Xp("<input name=orgtitle                     desc='The title the contact has in the orgnization' />");

			infoBuilder.Xp("<input name=billinginfo                  desc='The billing information of the contact.' />");
			infoBuilder.Xp("<input name=birthday                     desc='The birthday of the contact.(yyyy-MM-dd)' />");

			infoBuilder.Xp("<input name=gender                       desc='The gender of the person represented by the contact.' values='Female,Male' />");

			infoBuilder.Xp("<input name=notes                        desc='The notes for the contact. ' />");

			infoBuilder.Xp("<input name=eventtype#                   desc='The type of the event to create for the contact. Common values: ANNIVERSARY'  def='ANNIVERSARY' />");
			infoBuilder.Xp("<input name=when#                        desc='The time of the event to create.(yyyy-MM-dd)'  />");

			infoBuilder.Xp("<input name=emailaddresstype#            desc='The type of email for the contact. Common values: HOME, WORK' def='HOME' />");
			infoBuilder.Xp("<input name=emailaddress#                desc='The email address of the contact.' />");

			infoBuilder.Xp("<input name=phonenumbertype#             desc='The type of phone number for the contact. Common values: MOBILE, HOME, GOOGLEVOICE, WORKFAX, HOMEFAX, WORK, PAGER' def='HOME' />");
			infoBuilder.Xp("<input name=phonenumber#                 desc='The phone number of the contact.'  />");


			infoBuilder.Xp("<input name=addresstype#                 desc='The type of address for the contact. Common values: HOME, WORK'  def='HOME' />");
			infoBuilder.Xp("<input name=address#                     desc='The address of the contact.' />");

			infoBuilder.Xp("<input name=relationtype#                desc='The person&apos;s relationship to the contact. Common values: ASSISTANT, BROTHER, CHILD, DOMESTIC-PARTNER, FATHER, FRIEND, MANAGER, MOTHER, PARENT, PARTNER, REFERRED-BY, RELATIVE, SISTER, SPOUSE'  def='SPOUSE' />");
			infoBuilder.Xp("<input name=person#                      desc='The person who is related to the contact.' />");

			infoBuilder.Xp("<input name=websitetype#                 desc='The type of website for the contact. Common values: HOMEPAGE, BLOG, PROFILE, HOME, WORK, FTP'  def='HOMEPAGE'  />");
			infoBuilder.Xp("<input name=website#                     desc='The website of the contact.' />");

			infoBuilder.Xp("<input name=imtype#                      desc='The instant messaging protocol for the contact. Common values: GOOGLETALK, AIM, YAHOO, SKYPE, MSN, ICQ, JABBER, QQ'  def='GOOGLETALK' />");
			infoBuilder.Xp("<input name=im#                          desc='The instant messaging number or screen name of the contact.' />");

			infoBuilder.Xp("<input name=group#                       desc='Assigns the contact to a group. You can use ContactGroupList to find the ID for the specified group.' />");

			infoBuilder.Xp("<input name=userdefinedname#             desc='Adds custom field name for the contact.' />");
			infoBuilder.Xp("<input name=userdefinedvalue#            desc='Adds custom field value for the contact.' />");

			infoBuilder.Xp("<input name=extendedpropertytype#        desc='The type of the extended property to associate with the contact.'  values='KEYVALUEPAIR, XMLBLOB'  def='KEYVALUEPAIR' />");
			infoBuilder.Xp("<input name=extendedpropertyname#        desc='The name of the extended property to associate with the contact. Each contact may have at most ten (10) extended properties associated.' />");
			infoBuilder.Xp("<input name=extendedpropertyvalue#       desc='The value of the extended property to associate with the contact. Each contact may have at most ten (10) extended properties associated.' />");

			infoBuilder.Xp("<input name=domain                       desc='If specified, determines whether or not to list domain contacts. Ex: example.com' />");

			infoBuilder.Xp(SNM.cta);

			infoBuilder.Xp("<output name=success               desc='True if the contact is created successfully.' />");
			infoBuilder.Xp("<output name=selflink              desc='The selflink of the contact.'/>");
			infoBuilder.Xp("<output name=editlink              desc='The editlink of the contact.'/>");
			infoBuilder.Xp("</rsb:info>");

			return infoBuilder.ToString();
		}


	}
}
