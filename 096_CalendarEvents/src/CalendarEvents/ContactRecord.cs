/*
 * Models one contact as single-valued name, note, date and organization strings plus ordered lists
 * of emails, messengers, phones, addresses, group ids, websites, relations, custom fields, custom
 * attributes and extended properties. Callers fill it through the Set and Add methods and may
 * prune lists by kind or name. They then call ToXml for an Atom entry string, or WriteFields to
 * pass the same data as name/value pairs to a ContactWriter. Each entry class renders itself in
 * both paths, and the six typed ones return an empty string from ToXml when StringUtil2.LC holds
 * for their main value.
 */
using System.Security;

namespace CalendarEvents
{
	internal sealed class ContactRecord : ContactItemBase
	{
		private string fullName = "";
		private string namePrefix = "";
		private string givenName = "";
		private string additionalName = "";
		private string familyName = "";
		private string nameSuffix = "";
		private string notes = "";
		private string nickname = "";
		private string billingInfo = "";
		private string birthday = "";
		private string gender = "";
		private string orgName = "";
		private string orgTitle = "";
		private string selfLink = "";
		private string editLink = "";
		/// <summary>
		/// Like selfLink and editLink, the photo is passed on only by WriteFields, and ToXml writes
		/// no element for it.
		/// </summary>
		private string photo = "";

		/// <summary>
		/// These lists are untyped and are read back with a cast to one entry class each, so only
		/// that class may be stored in each list; groupIds holds plain strings.
		/// </summary>
		private ItemList2 emails = new ItemList2();
		private ItemList2 instantMessengers = new ItemList2();
		private ItemList2 phoneNumbers = new ItemList2();
		private ItemList2 postalAddresses = new ItemList2();
		private ItemList2 groupIds = new ItemList2();
		private ItemList2 websites = new ItemList2();
		private ItemList2 relations = new ItemList2();
		private ItemList2 customFields = new ItemList2();
		private ItemList2 customAttributes = new ItemList2();
		private ItemList2 extendedProperties = new ItemList2();

		/// <summary>
		/// Builds the entry in a fixed order: name, nickname, billing information, birthday,
		/// gender, organization, notes, then each list from emails through group memberships.
		/// Attribute values go through SecurityElement.Escape, which replaces quotes, ampersands
		/// and angle brackets with entities, so a value cannot close the single-quoted attribute.
		/// </summary>
		public string ToXml()
		{
			XmlBuilder atomFeed = new XmlBuilder();

			atomFeed.XG("<atom:entry xmlns:atom='http://www.w3.org/2005/Atom' xmlns:gContact='http://schemas.google.com/contact/2008' xmlns:gd='http://schemas.google.com/g/2005'>");
			atomFeed.XG("<atom:category scheme='http://schemas.google.com/g/2005#kind' term='http://schemas.google.com/contact/2008#contact' />");
			// The name element is always written, even when every part is empty.
			atomFeed.XG("<gd:name>");
			// Either the full name or the separate parts are emitted, never both. With all five
			// parts "", the fullName element carries the full name. If only givenName is
			// non-empty, the element holds just givenName and the full name is left out. The parts
			// are tested with Equals, so none of them may be null here.
			if (namePrefix.Equals("") && givenName.Equals("") && additionalName.Equals("") && familyName.Equals("") && nameSuffix.Equals(""))
			{
				atomFeed.XG("<gd:fullName>" + StringUtil2.LD(fullName) + "</gd:fullName>");
			}
			else
			{
				if (!namePrefix.Equals(""))
				{
					atomFeed.XG("<gd:namePrefix>" + StringUtil2.LD(GetNamePrefix()) + "</gd:namePrefix>");
				}
				if (!givenName.Equals(""))
				{
					atomFeed.XG("<gd:givenName>" + StringUtil2.LD(GetGivenName()) + "</gd:givenName>");
				}
				if (!additionalName.Equals(""))
				{
					atomFeed.XG("<gd:additionalName>" + StringUtil2.LD(GetAdditionalName()) + "</gd:additionalName>");
				}
				if (!familyName.Equals(""))
				{
					atomFeed.XG("<gd:familyName>" + StringUtil2.LD(GetFamilyName()) + "</gd:familyName>");
				}
				if (!nameSuffix.Equals(""))
				{
					atomFeed.XG("<gd:nameSuffix>" + StringUtil2.LD(GetNameSuffix()) + "</gd:nameSuffix>");
				}
			}
			atomFeed.XG("</gd:name>");
			// From here on, each optional single value is written only when StringUtil2.LC does
			// not hold for it.
			if (!StringUtil2.LC(nickname))
			{
				atomFeed.XG("<gContact:nickname>" + StringUtil2.LD(nickname) + "</gContact:nickname>");
			}
			if (!StringUtil2.LC(billingInfo))
			{
				atomFeed.XG("<gContact:billingInformation>" + StringUtil2.LD(billingInfo) + "</gContact:billingInformation>");
			}
			if (!StringUtil2.LC(birthday))
			{
				// The birthday is escaped because it sits in an attribute, and it is written in
				// the form that SetBirthday stored.
				atomFeed.XG("<gContact:birthday when='" + SecurityElement.Escape(birthday) + "'/>");
			}
			if (!StringUtil2.LC(gender))
			{
				// The gender is lowercased before it is escaped and written.
				atomFeed.XG("<gContact:gender value='" + SecurityElement.Escape(gender.ToLower()) + "'/>");
			}
			// The organization wrapper appears when LC fails for at least one of orgName and
			// orgTitle. Inside it, each child is written only when LC fails for that child.
			if (!(StringUtil2.LC(orgName) && StringUtil2.LC(orgTitle)))
			{
				atomFeed.XG("<gd:organization rel='http://schemas.google.com/g/2005#work'>");
				if (!StringUtil2.LC(orgName))
				{
					atomFeed.XG("<gd:orgName>" + StringUtil2.LD(orgName) + "</gd:orgName>");
				}
				if (!StringUtil2.LC(orgTitle))
				{
					atomFeed.XG("<gd:orgTitle>" + StringUtil2.LD(orgTitle) + "</gd:orgTitle>");
				}
				atomFeed.XG("</gd:organization>");
			}
			if (!StringUtil2.LC(notes))
			{
				atomFeed.XG("<atom:content type='text'>");
				atomFeed.XG(StringUtil2.LD(notes));
				atomFeed.XG("</atom:content>");
			}
			// Emails, messengers, phones, addresses, relations and websites supply markup through
			// ToXml, while custom fields, custom attributes and extended properties use K, W and
			// L.
			for (int i = 0; i < emails.i(); i++)
			{
				atomFeed.XG(((EmailAddress)emails.j(i)).ToXml());
			}
			for (int i = 0; i < instantMessengers.i(); i++)
			{
				atomFeed.XG(((InstantMessenger)instantMessengers.j(i)).ToXml());
			}
			for (int i = 0; i < phoneNumbers.i(); i++)
			{
				atomFeed.XG(((PhoneNumber)phoneNumbers.j(i)).ToXml());
			}
			for (int i = 0; i < postalAddresses.i(); i++)
			{
				atomFeed.XG(((PostalAddress)postalAddresses.j(i)).ToXml());
			}
			for (int i = 0; i < customFields.i(); i++)
			{
				atomFeed.XG(((CustomField)customFields.j(i)).K());
			}
			for (int i = 0; i < relations.i(); i++)
			{
				atomFeed.XG(((RelationEntry)relations.j(i)).ToXml());
			}
			for (int i = 0; i < customAttributes.i(); i++)
			{
				atomFeed.XG(((CustomAttribute)customAttributes.j(i)).W());
			}
			for (int i = 0; i < websites.i(); i++)
			{
				atomFeed.XG(((WebsiteLink)websites.j(i)).ToXml());
			}
			for (int i = 0; i < extendedProperties.i(); i++)
			{
				atomFeed.XG(((ExtendedProperty)extendedProperties.j(i)).L());
			}
			// Group ids come last, each escaped into the href of its own groupMembershipInfo
			// element.
			for (int i = 0; i < groupIds.i(); i++)
			{
				atomFeed.XG("<gContact:groupMembershipInfo href='" + SecurityElement.Escape((string) groupIds.j(i)) + "'/>");
			}
			atomFeed.XG("</atom:entry>");
			string result = atomFeed.ToString();
			return result;
		}

		public string GetFullName()
		{
			string result = fullName;
			return result;
		}

		public void SetFullName(string value)
		{
			fullName = value;
		}

		public string GetNamePrefix()
		{
			string result = this.namePrefix;
			return result;
		}

		public void SetNamePrefix(string value)
		{
			this.namePrefix = value;
		}

		public string GetGivenName()
		{
			string result = this.givenName;
			return result;
		}

		public void SetGivenName(string value)
		{
			this.givenName = value;
		}

		public string GetAdditionalName()
		{
			string result = this.additionalName;
			return result;
		}

		public void SetAdditionalName(string value)
		{
			this.additionalName = value;
		}

		public string GetFamilyName()
		{
			string result = this.familyName;
			return result;
		}

		public void SetFamilyName(string value)
		{
			this.familyName = value;
		}

		public string GetNameSuffix()
		{
			string result = this.nameSuffix;
			return result;
		}

		public void SetNameSuffix(string value)
		{
			this.nameSuffix = value;
		}

		public string GetNotes()
		{
			string result = this.notes;
			return result;
		}

		public void SetNotes(string value)
		{
			this.notes = value;
		}

		public string GetNickname()
		{
			string result = this.nickname;
			return result;
		}

		public void SetNickname(string value)
		{
			this.nickname = value;
		}

		public string GetBirthday()
		{
			string sResult = this.birthday;
			return sResult;
		}

        /// <summary>
        /// A null or empty argument returns early and leaves the previous birthday in place.
        /// Otherwise the value stored is what DateParser.m followed by x with the pattern
        /// yyyy-MM-dd produces. If either call throws, the input text is stored as given, so
        /// GetBirthday can return text in any format.
        /// </summary>
        public void SetBirthday(string birthday)
        {
            if (birthday == null ||
                birthday.Equals(""))
            {
                return;
            }

            try
            {
                this.birthday = DateParser.m(birthday).x("yyyy-MM-dd");
            }
            catch (System.Exception)
            {
                this.birthday = birthday;
            }
        }

		public string GetBillingInfo()
		{
			string result = this.billingInfo;
			return result;
		}

		public void SetBillingInfo(string billingInfo)
		{
			this.billingInfo = billingInfo;
		}

		public string GetGender()
		{
			string result = this.gender;
			return result;
		}

		public void SetGender(string gender)
		{
			this.gender = gender;
		}

		public string GetOrgName()
		{
			string result = this.orgName;
			return result;
		}

		public void SetOrgName(string value)
		{
			this.orgName = value;
		}

		public string GetOrgTitle()
		{
			string result = this.orgTitle;
			return result;
		}

		public void SetOrgTitle(string value)
		{
			this.orgTitle = value;
		}

		public string GetSelfLink()
		{
			string result = this.selfLink;
			return result;
		}

		public void SetSelfLink(string value)
		{
			this.selfLink = value;
		}

		public string GetEditLink()
		{
			string result = this.editLink;
			return result;
		}

		public void SetEditLink(string value)
		{
			this.editLink = value;
		}

		public string GetPhoto()
		{
			string result = this.photo;
			return result;
		}

		public void SetPhoto(string photo)
		{
			this.photo = photo;
		}

		/// <summary>
		/// The Add methods make no check for duplicates or for an existing primary entry, so
		/// several entries of one list can be marked primary.
		/// </summary>
		public void AddEmail(string address, LabelKind kind, bool isPrimary)
		{
			emails.Add(new EmailAddress(address, kind, isPrimary));
		}

		public int GetEmailCount()
		{
			int result = emails.i();
			return result;
		}

		/// <summary>
		/// Entries to keep are collected in a copy and the list is then rebuilt from it, which
		/// avoids index skips from in-place removal. For example, with emails of kinds A, B, A,
		/// removing A leaves only the B entry. The other Remove methods follow the same pattern.
		/// </summary>
		public void RemoveEmailsByLabel(LabelKind kind)
		{
			ItemList2 kept = new ItemList2();
			for (int i = 0;i < emails.i();++i)
			{
				if (((EmailAddress) emails.j(i)).GetKind() != kind)
				{
					kept.Add(emails.j(i));
				}
			}
			emails.Clear();
			emails.r(kept);
		}

		/// <summary>
		/// Stops at the first primary entry and gives false for an empty list. The other HasPrimary
		/// methods scan in the same way.
		/// </summary>
		public bool HasPrimaryEmail()
		{
			bool result = false;
			for (int i = 0;i < emails.i();++i)
			{
				if (((EmailAddress) emails.j(i)).IsPrimary())
				{
					result = true;
					break;
				}
			}
			return result;
		}

		public void AddInstantMessenger(string address, ImProtocol protocol, bool isPrimary)
		{
			instantMessengers.Add(new InstantMessenger(address, protocol, isPrimary));
		}

		public int GetInstantMessengerCount()
		{
			int result = instantMessengers.i();
			return result;
		}

		public void RemoveInstantMessengersByProtocol(ImProtocol protocol)
		{
			ItemList2 kept = new ItemList2();
			for (int i = 0;i < instantMessengers.i();++i)
			{
				if (((InstantMessenger) instantMessengers.j(i)).GetProtocol() != protocol)
				{
					kept.Add(instantMessengers.j(i));
				}
			}
			instantMessengers.Clear();
			instantMessengers.r(kept);
		}

		public bool HasPrimaryInstantMessenger()
		{
			bool result = false;
			for (int i = 0;i < instantMessengers.i();++i)
			{
				if (((InstantMessenger) instantMessengers.j(i)).IsPrimary())
				{
					result = true;
					break;
				}
			}
			return result;
		}

		public void AddPhoneNumber(string number, PhoneKind kind, bool isPrimary)
		{
			phoneNumbers.Add(new PhoneNumber(number, kind, isPrimary));
		}

		public int GetPhoneNumberCount()
		{
			int result = phoneNumbers.i();
			return result;
		}

		public void RemovePhoneNumbersByKind(PhoneKind kind)
		{
			ItemList2 kept = new ItemList2();
			for (int i = 0;i < phoneNumbers.i();++i)
			{
				if (((PhoneNumber) phoneNumbers.j(i)).GetKind() != kind)
				{
					kept.Add(phoneNumbers.j(i));
				}
			}
			phoneNumbers.Clear();
			phoneNumbers.r(kept);
		}

		public bool HasPrimaryPhoneNumber()
		{
			bool result = false;
			for (int i = 0;i < phoneNumbers.i();++i)
			{
				if (((PhoneNumber) phoneNumbers.j(i)).IsPrimary())
				{
					result = true;
					break;
				}
			}
			return result;
		}

		/// <summary>
		/// Passes null for street, postcode, city, region and country, so WriteFields later hands
		/// those nulls to the writer. Only the formatted address reaches ToXml, whichever Add
		/// method is used.
		/// </summary>
		public void AddPostalAddress(string formattedAddress, LabelKind kind, bool isPrimary)
		{
			postalAddresses.Add(new PostalAddress(formattedAddress, null, null, null, null, null, kind, isPrimary));
		}

		public void AddPostalAddressDetailed(string formattedAddress, string street, string postcode, string city, string region, string country, LabelKind kind, bool isPrimary)
		{
			postalAddresses.Add(new PostalAddress(formattedAddress, street, postcode, city, region, country, kind, isPrimary));
		}

		public int GetPostalAddressCount()
		{
			int result = postalAddresses.i();
			return result;
		}

		public void RemovePostalAddressesByKind(LabelKind kind)
		{
			ItemList2 kept = new ItemList2();
			for (int i = 0;i < postalAddresses.i();++i)
			{
				if (((PostalAddress) postalAddresses.j(i)).GetKind() != kind)
				{
					kept.Add(postalAddresses.j(i));
				}
			}
			postalAddresses.Clear();
			postalAddresses.r(kept);
		}

		public bool HasPrimaryPostalAddress()
		{
			bool result = false;
			for (int i = 0;i < postalAddresses.i();++i)
			{
				if (((PostalAddress) postalAddresses.j(i)).IsPrimary())
				{
					result = true;
					break;
				}
			}
			return result;
		}

		/// <summary>
		/// An id that Contains already reports in the list is skipped, so adding the same id twice
		/// leaves one entry.
		/// </summary>
		public void AddGroupId(string groupId)
		{
			if (!groupIds.Contains(groupId))
			{
				groupIds.Add(groupId);
			}
		}

		public int GetGroupIdCount()
		{
			int result = groupIds.i();
			return result;
		}

		public void ClearGroupIds()
		{
			groupIds.Clear();
		}

		public void AddWebsite(string href, WebsiteKind kind, bool isPrimary)
		{
			websites.Add(new WebsiteLink(href, kind, isPrimary));
		}

		public int GetWebsiteCount()
		{
			int result = websites.i();
			return result;
		}

		public void RemoveWebsitesByKind(WebsiteKind kind)
		{
			ItemList2 kept = new ItemList2();
			for (int i = 0;i < websites.i();++i)
			{
				if (((WebsiteLink) websites.j(i)).GetKind() != kind)
				{
					kept.Add(websites.j(i));
				}
			}
			websites.Clear();
			websites.r(kept);
		}

		public bool HasPrimaryWebsite()
		{
			bool result = false;
			for (int i = 0;i < websites.i();++i)
			{
				if (((WebsiteLink) websites.j(i)).IsPrimary())
				{
					result = true;
					break;
				}
			}
			return result;
		}

		public void AddRelation(string value, RelationKind kind)
		{
			relations.Add(new RelationEntry(value, kind));
		}

		public int GetRelationCount()
		{
			int result = relations.i();
			return result;
		}

		public void RemoveRelationsByKind(RelationKind kind)
		{
			ItemList2 kept = new ItemList2();
			for (int i = 0;i < relations.i();++i)
			{
				if (((RelationEntry) relations.j(i)).GetKind() != kind)
				{
					kept.Add(relations.j(i));
				}
			}
			relations.Clear();
			relations.r(kept);
		}

		public void AddCustomField(string value, CustomFieldKind kind)
		{
			customFields.Add(new CustomField(value, kind));
		}

		public int GetCustomFieldCount()
		{
			int result = customFields.i();
			return result;
		}

		/// <summary>
		/// Custom fields are matched on the kind returned by B().
		/// </summary>
		public void RemoveCustomFieldsByKind(CustomFieldKind kind)
		{
			ItemList2 kept = new ItemList2();
			for (int i = 0;i < customFields.i();++i)
			{
				if (((CustomField) customFields.j(i)).B() != kind)
				{
					kept.Add(customFields.j(i));
				}
			}
			customFields.Clear();
			customFields.r(kept);
		}

		public void AddCustomAttribute(string name, string value)
		{
			customAttributes.Add(new CustomAttribute(name, value));
		}

		/// <summary>
		/// Attribute names, read through L(), are compared case-insensitively, and a null name
		/// throws on ToLower.
		/// </summary>
		public void RemoveCustomAttributesByName(string name)
		{
			ItemList2 kept = new ItemList2();
			for (int i = 0;i < customAttributes.i();++i)
			{
				if (!((CustomAttribute) customAttributes.j(i)).L().ToLower().Equals(name.ToLower()))
				{
					kept.Add(customAttributes.j(i));
				}
			}
			customAttributes.Clear();
			customAttributes.r(kept);
		}

		public void AddExtendedProperty(string name, string value, ExtendedPropertyScope scope)
		{
			extendedProperties.Add(new ExtendedProperty(name, value, scope));
		}

		/// <summary>
		/// Property names, read through W(), are compared case-insensitively, and a null name
		/// throws on ToLower.
		/// </summary>
		public void RemoveExtendedPropertiesByName(string name)
		{
			ItemList2 kept = new ItemList2();
			for (int i = 0; i < extendedProperties.i(); ++i)
			{
				ExtendedProperty property = (ExtendedProperty)extendedProperties.j(i);
				if (!property.W().ToLower().Equals(name.ToLower()))
				{
					kept.Add(property);
				}
			}
			extendedProperties.Clear();
			extendedProperties.r(kept);
		}

		/// <summary>
		/// Always writes the full name, links, photo, notes, organization name and title, even when
		/// they are empty. The name parts, nickname, billing information, birthday and gender are
		/// written only when LC fails for them. Then come custom fields, group ids, emails, phones,
		/// addresses, relations, websites, messengers, custom attributes and extended properties.
		/// This list order differs from the one ToXml uses.
		/// </summary>
		public void WriteFields(ContactWriter writer)
		{
			writer.tD("fullname", GetFullName());
			if (!StringUtil2.LC(namePrefix))
			{
				writer.tD("namePrefix", GetNamePrefix());
			}
			if (!StringUtil2.LC(givenName))
			{
				writer.tD("givenName", GetGivenName());
			}
			if (!StringUtil2.LC(additionalName))
			{
				writer.tD("additionalName", GetAdditionalName());
			}
			if (!StringUtil2.LC(familyName))
			{
				writer.tD("familyName", GetFamilyName());
			}
			if (!StringUtil2.LC(nameSuffix))
			{
				writer.tD("nameSuffix", GetNameSuffix());
			}
			if (!StringUtil2.LC(GetNickname()))
			{
				writer.tD("nickname", GetNickname());
			}
			if (!StringUtil2.LC(GetBillingInfo()))
			{
				writer.tD("billinginfo", GetBillingInfo());
			}
			if (!StringUtil2.LC(GetBirthday()))
			{
				writer.tD("birthday", GetBirthday());
			}
			if (!StringUtil2.LC(GetGender()))
			{
				writer.tD("gender", GetGender());
			}
			writer.tD("selflink", GetSelfLink());
			writer.tD("editlink", GetEditLink());
			writer.tD("photo", GetPhoto());
			writer.tD("notes", GetNotes());
			writer.tD("orgname", GetOrgName());
			writer.tD("orgtitle", GetOrgTitle());
			for (int i = 0;i < customFields.i();++i)
			{
				((CustomField) customFields.j(i)).Q(writer);
			}
			for (int i = 0;i < groupIds.i();++i)
			{
				// Every group id shares the single "group#" key, one call per id in insertion
				// order.
				writer.tD("group#", (string) groupIds.j(i));
			}
			for (int i = 0;i < emails.i();++i)
			{
				((EmailAddress) emails.j(i)).WriteFields(writer);
			}
			for (int i = 0;i < phoneNumbers.i();++i)
			{
				((PhoneNumber) phoneNumbers.j(i)).WriteFields(writer);
			}
			for (int i = 0;i < postalAddresses.i();++i)
			{
				((PostalAddress) postalAddresses.j(i)).WriteFields(writer);
			}
			for (int i = 0;i < relations.i();++i)
			{
				((RelationEntry) relations.j(i)).WriteFields(writer);
			}
			for (int i = 0;i < websites.i();++i)
			{
				((WebsiteLink) websites.j(i)).WriteFields(writer);
			}
			for (int i = 0;i < instantMessengers.i();++i)
			{
				((InstantMessenger) instantMessengers.j(i)).WriteFields(writer);
			}
			for (int i = 0; i < customAttributes.i(); ++i)
			{
				((CustomAttribute)customAttributes.j(i)).B(writer);
			}
			for (int i = 0; i < extendedProperties.i(); ++i)
			{
				((ExtendedProperty) extendedProperties.j(i)).i(writer);
			}
		}
	}
}
