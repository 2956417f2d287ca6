/*
 * Holds one contact's name parts, single-value details and ten CellBatch lists (emails, IMs,
 * phones, addresses, group ids, websites, relations, events, extra properties, custom fields).
 * ToXml turns them into an Atom entry string, and WriteProperties turns them into keyed values in
 * a RequestContext2. Callers fill the entry through the setters and Add methods, and the Remove
 * methods rebuild a list without one kind. Each list element is rendered by its own field class,
 * so ContactEntry only fixes the order and the surrounding elements.
 */
using System;
using System.Windows.Forms;

namespace QueryEngine
{
	/// <summary>
	/// Each list holds only the element type that its Add method creates, and ToXml and
	/// WriteProperties cast to that type. Any other object placed in a batch would make those casts
	/// throw InvalidCastException.
	/// </summary>
	internal sealed class ContactEntry : EntryBase
	{
		/// <summary>
		/// Goes into the XML only when all five name parts are empty, but WriteProperties always
		/// writes it.
		/// </summary>
		private string fullName = "";

		private string namePrefix = "";

		private string givenName = "";

		private string additionalName = "";

		private string familyName = "";

		private string nameSuffix = "";

		private string content = "";

		private string nickname = "";

		private string billingInfo = "";

		/// <summary>
		/// Changed only through SetBirthday, which keeps the previous value when the input is null
		/// or empty.
		/// </summary>
		private string birthday = "";

		private string gender = "";

		private string orgName = "";

		private string orgTitle = "";

		private string selfLink = "";

		private string editLink = "";

		private string photoLink = "";

		private CellBatch emails = new CellBatch();

		private CellBatch ims = new CellBatch();

		private CellBatch phones = new CellBatch();

		private CellBatch addresses = new CellBatch();

		/// <summary>
		/// Holds plain strings rather than field objects, and AddGroupId skips ids that are already
		/// present.
		/// </summary>
		private CellBatch groupIds = new CellBatch();

		private CellBatch websites = new CellBatch();

		private CellBatch relations = new CellBatch();

		/// <summary>
		/// Filled by AddGroupMembership with ContactEvent items.
		/// </summary>
		private CellBatch events = new CellBatch();

		private CellBatch extraProperties = new CellBatch();

		private CellBatch customFields = new CellBatch();

		/// <summary>
		/// Builds the entry as one string: a fixed Atom root and category, the name block, optional
		/// single-value elements, then every list in a fixed order, then the closing tag. Fragments
		/// go through builder.NV in that order, and the result of builder.ToString is returned.
		/// </summary>
		public string ToXml()
		{
			TextBuilder builder = new TextBuilder();
			builder.NV("<atom:entry xmlns:atom='http://www.w3.org/2005/Atom' xmlns:gContact='http://schemas.google.com/contact/2008' xmlns:gd='http://schemas.google.com/g/2005'>");
			builder.NV("<atom:category scheme='http://schemas.google.com/g/2005#kind' term='http://schemas.google.com/contact/2008#contact' />");
			builder.NV("<gd:name>");
			// Any non-empty name part selects the structured form, and fullName is then left out.
			// For example, givenName 'Ann' with the other parts empty and fullName 'Ann Lee'
			// yields only a gd:givenName element.
			if (!namePrefix.Equals("") || !givenName.Equals("") || !additionalName.Equals("") || !familyName.Equals("") || !nameSuffix.Equals(""))
			{
				if (!namePrefix.Equals(""))
				{
					builder.NV("<gd:namePrefix>" + this.GetNamePrefix() + "</gd:namePrefix>");
				}
				if (!givenName.Equals(""))
				{
					builder.NV("<gd:givenName>" + GetGivenName() + "</gd:givenName>");
				}
				if (!additionalName.Equals(""))
				{
					builder.NV("<gd:additionalName>" + GetAdditionalName() + "</gd:additionalName>");
				}
				if (!familyName.Equals(""))
				{
					builder.NV("<gd:familyName>" + GetFamilyName() + "</gd:familyName>");
				}
				if (!nameSuffix.Equals(""))
				{
					builder.NV("<gd:nameSuffix>" + this.GetNameSuffix() + "</gd:nameSuffix>");
				}
			}
			else
			{
				// Reached only when all five parts are empty, and fullName is written even if it
				// is empty too, giving an empty gd:fullName element.
				builder.NV("<gd:fullName>" + fullName + "</gd:fullName>");
			}
			builder.NV("</gd:name>");
			if (!StringUtil.yv(nickname))
			{
				builder.NV("<gContact:nickname>" + nickname + "</gContact:nickname>");
			}
			if (!StringUtil.yv(billingInfo))
			{
				builder.NV("<gContact:billingInformation>" + StringUtil.yJ(billingInfo) + "</gContact:billingInformation>");
			}
			if (!StringUtil.yv(birthday))
			{
				builder.NV("<gContact:birthday when='" + birthday + "'/>");
			}
			if (!StringUtil.yv(gender))
			{
				// Gender is lowercased before it goes into the value attribute.
				builder.NV("<gContact:gender value='" + gender.ToLower() + "'/>");
			}
			// The organization element is opened when either org field passes the check, and each
			// child is added only for its own field.
			if (!StringUtil.yv(orgName) || !StringUtil.yv(orgTitle))
			{
				builder.NV("<gd:organization rel='http://schemas.google.com/g/2005#work'>");
				if (!StringUtil.yv(orgName))
				{
					builder.NV("<gd:orgName>" + StringUtil.yJ(orgName) + "</gd:orgName>");
				}
				if (!StringUtil.yv(orgTitle))
				{
					builder.NV("<gd:orgTitle>" + StringUtil.yJ(orgTitle) + "</gd:orgTitle>");
				}
				builder.NV("</gd:organization>");
			}
			if (!StringUtil.yv(content))
			{
				builder.NV("<atom:content type='text'>");
				builder.NV(StringUtil.yJ(content));
				builder.NV("</atom:content>");
			}
			// The list order is emails, IMs, phones, addresses, events, relations, extra
			// properties, websites, custom fields, then group ids. WriteProperties uses a
			// different order.
			for (int i = 0; i < emails.u(); i++)
			{
				builder.NV(((EmailField)emails.C(i)).ToXml());
			}
			for (int i = 0; i < ims.u(); i++)
			{
				builder.NV(((ImField)ims.C(i)).ToXml());
			}
			for (int i = 0; i < phones.u(); i++)
			{
				builder.NV(((PhoneField)phones.C(i)).ToXml());
			}
			for (int i = 0; i < addresses.u(); i++)
			{
				builder.NV(((PostalAddressField)addresses.C(i)).ToXml());
			}
			for (int i = 0; i < events.u(); i++)
			{
				builder.NV(((ContactEvent)events.C(i)).ToXml());
			}
			for (int i = 0; i < relations.u(); i++)
			{
				builder.NV(((RelationField)relations.C(i)).ToXml());
			}
			for (int i = 0; i < extraProperties.u(); i++)
			{
				builder.NV(((UserDefinedField)extraProperties.C(i)).ToXml());
			}
			for (int i = 0; i < websites.u(); i++)
			{
				builder.NV(((WebsiteField)websites.C(i)).ToXml());
			}
			for (int i = 0; i < customFields.u(); i++)
			{
				builder.NV(((ExtendedProperty)customFields.C(i)).ToXml());
			}
			for (int i = 0; i < groupIds.u(); i++)
			{
				// Group ids are stored as strings, so the href element is built here rather than
				// by a field class.
				builder.NV("<gContact:groupMembershipInfo href='" + (string)groupIds.C(i) + "'/>");
			}
			builder.NV("</atom:entry>");
			return builder.ToString();
		}

		public string GetFullName()
		{
			return fullName;
		}

		public void SetFullName(string value)
		{
			fullName = value;
		}

		public string GetNamePrefix()
		{
			return namePrefix;
		}

		public void SetNamePrefix(string value)
		{
			namePrefix = value;
		}

		public string GetGivenName()
		{
			return givenName;
		}

		public void SetGivenName(string value)
		{
			givenName = value;
		}

		public string GetAdditionalName()
		{
			return additionalName;
		}

		public void SetAdditionalName(string value)
		{
			additionalName = value;
		}

		public string GetFamilyName()
		{
			return familyName;
		}

		public void SetFamilyName(string value)
		{
			familyName = value;
		}

		public string GetNameSuffix()
		{
			return nameSuffix;
		}

		public void SetNameSuffix(string value)
		{
			nameSuffix = value;
		}

		public string GetContent()
		{
			return content;
		}

		public void SetContent(string value)
		{
			content = value;
		}

		public string GetNickname()
		{
			return nickname;
		}

		public void SetNickname(string value)
		{
			nickname = value;
		}

		public string GetBirthday()
		{
			return birthday;
		}

		/// <summary>
		/// Null or empty input leaves the stored birthday as it was. Otherwise the value goes
		/// through DateTimeValue with the pattern yyyy-MM-dd, and if that throws any exception the
		/// raw input is stored as given.
		/// </summary>
		public void SetBirthday(string value)
		{
			if (value == null || value.Equals(""))
			{
				return;
			}
			try
			{
				birthday = DateTimeValue.L(value).rD("yyyy-MM-dd");
			}
			catch (Exception)
			{
				birthday = value;
			}
		}

		public string GetBillingInfo()
		{
			return billingInfo;
		}

		public void SetBillingInfo(string value)
		{
			billingInfo = value;
		}

		public string GetGender()
		{
			return gender;
		}

		public void SetGender(string value)
		{
			gender = value;
		}

		public string GetOrgName()
		{
			return orgName;
		}

		public void SetOrgName(string value)
		{
			orgName = value;
		}

		public string GetOrgTitle()
		{
			return orgTitle;
		}

		public void SetOrgTitle(string value)
		{
			orgTitle = value;
		}

		public string GetSelfLink()
		{
			return selfLink;
		}

		public void SetSelfLink(string value)
		{
			selfLink = value;
		}

		public string GetEditLink()
		{
			return editLink;
		}

		public void SetEditLink(string value)
		{
			editLink = value;
		}

		public string GetPhotoLink()
		{
			return photoLink;
		}

		public void SetPhotoLink(string value)
		{
			photoLink = value;
		}

		public void AddEmail(string address, EmailType type, bool primary)
		{
			emails.Add(new EmailField(address, type, primary));
		}

		public int EmailCount()
		{
			return emails.u();
		}

		/// <summary>
		/// Copies every email whose label type differs from type into a new batch, then clears
		/// emails and passes the copy to emails.q. The copy must be built before Clear, because
		/// Clear would empty the list being read. RemoveIms, RemovePhones, RemoveAddresses,
		/// RemoveWebsites, RemoveRelations and RemoveGroupMemberships follow the same steps.
		/// </summary>
		public void RemoveEmails(EmailType type)
		{
			CellBatch kept = new CellBatch();
			for (int i = 0; i < emails.u(); i++)
			{
				if (((EmailField)emails.C(i)).GetLabelType() != type)
				{
					kept.Add(emails.C(i));
				}
			}
			emails.Clear();
			emails.q(kept);
		}

		/// <summary>
		/// Stops at the first primary entry, and an empty list gives false. The other HasPrimary
		/// methods work the same way.
		/// </summary>
		public bool HasPrimaryEmail()
		{
			bool result = false;
			for (int i = 0; i < emails.u(); i++)
			{
				if (((EmailField)emails.C(i)).IsPrimary())
				{
					result = true;
					break;
				}
			}
			return result;
		}

		public void AddIm(string address, ImProtocol protocol, bool primary)
		{
			ims.Add(new ImField(address, protocol, primary));
		}

		public int ImCount()
		{
			return ims.u();
		}

		public void RemoveIms(ImProtocol protocol)
		{
			CellBatch kept = new CellBatch();
			for (int i = 0; i < ims.u(); i++)
			{
				if (((ImField)ims.C(i)).GetProtocol() != protocol)
				{
					kept.Add(ims.C(i));
				}
			}
			ims.Clear();
			ims.q(kept);
		}

		public bool HasPrimaryIm()
		{
			bool result = false;
			for (int i = 0; i < ims.u(); i++)
			{
				if (((ImField)ims.C(i)).IsPrimary())
				{
					result = true;
					break;
				}
			}
			return result;
		}

		public void AddPhone(string number, PhoneType type, bool primary)
		{
			phones.Add(new PhoneField(number, type, primary));
		}

		public int PhoneCount()
		{
			return phones.u();
		}

		public void RemovePhones(PhoneType type)
		{
			CellBatch kept = new CellBatch();
			for (int i = 0; i < phones.u(); i++)
			{
				if (((PhoneField)phones.C(i)).GetKind() != type)
				{
					kept.Add(phones.C(i));
				}
			}
			phones.Clear();
			phones.q(kept);
		}

		public bool HasPrimaryPhone()
		{
			bool result = false;
			for (int i = 0; i < phones.u(); i++)
			{
				if (((PhoneField)phones.C(i)).IsPrimary())
				{
					result = true;
					break;
				}
			}
			return result;
		}

		/// <summary>
		/// Address kinds reuse EmailType. The structured parts are passed as null, so
		/// WriteProperties on this address hands null to context.HA for street, postcode, city,
		/// region and country.
		/// </summary>
		public void AddAddress(string formatted, EmailType type, bool primary)
		{
			addresses.Add(new PostalAddressField(formatted, null, null, null, null, null, type, primary));
		}

		public void AddAddressDetailed(string formatted, string street, string postcode, string city, string region, string country, EmailType type, bool primary)
		{
			addresses.Add(new PostalAddressField(formatted, street, postcode, city, region, country, type, primary));
		}

		public int AddressCount()
		{
			return addresses.u();
		}

		public void RemoveAddresses(EmailType type)
		{
			CellBatch kept = new CellBatch();
			for (int i = 0; i < addresses.u(); i++)
			{
				if (((PostalAddressField)addresses.C(i)).GetKind() != type)
				{
					kept.Add(addresses.C(i));
				}
			}
			addresses.Clear();
			addresses.q(kept);
		}

		public bool HasPrimaryAddress()
		{
			bool result = false;
			for (int i = 0; i < addresses.u(); i++)
			{
				if (((PostalAddressField)addresses.C(i)).IsPrimary())
				{
					result = true;
					break;
				}
			}
			return result;
		}

		/// <summary>
		/// An id for which groupIds.Contains is true is not added again, so it appears once in both
		/// outputs.
		/// </summary>
		public void AddGroupId(string groupId)
		{
			if (!groupIds.Contains(groupId))
			{
				groupIds.Add(groupId);
			}
		}

		public int GroupIdCount()
		{
			return groupIds.u();
		}

		public void ClearGroupIds()
		{
			groupIds.Clear();
		}

		public void AddWebsite(string url, WebsiteType type, bool primary)
		{
			websites.Add(new WebsiteField(url, type, primary));
		}

		public int WebsiteCount()
		{
			return websites.u();
		}

		public void RemoveWebsites(WebsiteType type)
		{
			CellBatch kept = new CellBatch();
			for (int i = 0; i < websites.u(); i++)
			{
				if (((WebsiteField)websites.C(i)).GetKind() != type)
				{
					kept.Add(websites.C(i));
				}
			}
			websites.Clear();
			websites.q(kept);
		}

		public bool HasPrimaryWebsite()
		{
			bool result = false;
			for (int i = 0; i < websites.u(); i++)
			{
				if (((WebsiteField)websites.C(i)).IsPrimary())
				{
					result = true;
					break;
				}
			}
			return result;
		}

		public void AddRelation(string name, RelationType type)
		{
			relations.Add(new RelationField(name, type));
		}

		public int RelationCount()
		{
			return relations.u();
		}

		public void RemoveRelations(RelationType type)
		{
			CellBatch kept = new CellBatch();
			for (int i = 0; i < relations.u(); i++)
			{
				if (((RelationField)relations.C(i)).GetKind() != type)
				{
					kept.Add(relations.C(i));
				}
			}
			relations.Clear();
			relations.q(kept);
		}

		/// <summary>
		/// Adds a ContactEvent to the events batch, not to groupIds. GroupMembershipCount and
		/// RemoveGroupMemberships work on that same batch.
		/// </summary>
		public void AddGroupMembership(string value, EventType type)
		{
			events.Add(new ContactEvent(value, type));
		}

		public int GroupMembershipCount()
		{
			return events.u();
		}

		public void RemoveGroupMemberships(EventType type)
		{
			CellBatch kept = new CellBatch();
			for (int i = 0; i < events.u(); i++)
			{
				if (((ContactEvent)events.C(i)).GetEventType() != type)
				{
					kept.Add(events.C(i));
				}
			}
			events.Clear();
			events.q(kept);
		}

		public void AddExtraProperty(string name, string value)
		{
			extraProperties.Add(new UserDefinedField(name, value));
		}

		/// <summary>
		/// Matching is case-insensitive, so removing 'Color' also removes entries named 'color' or
		/// 'COLOR'. Every match is removed, not only the first.
		/// </summary>
		public void RemoveExtraProperty(string name)
		{
			CellBatch kept = new CellBatch();
			for (int i = 0; i < extraProperties.u(); i++)
			{
				if (!((UserDefinedField)extraProperties.C(i)).GetName().ToLower().Equals(name.ToLower()))
				{
					kept.Add(extraProperties.C(i));
				}
			}
			extraProperties.Clear();
			extraProperties.q(kept);
		}

		public void AddCustomField(string name, string value, ExtendedPropertyType type)
		{
			customFields.Add(new ExtendedProperty(name, value, type));
		}

		/// <summary>
		/// Uses the same case-insensitive, remove-every-match rule as RemoveExtraProperty, applied
		/// to customFields.
		/// </summary>
		public void RemoveCustomField(string name)
		{
			CellBatch kept = new CellBatch();
			for (int i = 0; i < customFields.u(); i++)
			{
				ExtendedProperty property = (ExtendedProperty)customFields.C(i);
				if (!property.GetName().ToLower().Equals(name.ToLower()))
				{
					kept.Add(property);
				}
			}
			customFields.Clear();
			customFields.q(kept);
		}

		/// <summary>
		/// Writes the contact as key/value pairs through context.HA. The keys fullname, selflink,
		/// editlink, photo, notes, orgname and orgtitle are written even when their values are
		/// empty. The name parts, nickname, billinginfo, birthday and gender are skipped when
		/// StringUtil.yv returns true for them. List items then write their own keys in this order:
		/// events, groups, emails, phones, addresses, relations, websites, IMs, extra properties,
		/// custom fields.
		/// </summary>
		public void WriteProperties(RequestContext2 context)
		{
			context.HA("fullname", GetFullName());
			if (!StringUtil.yv(namePrefix))
			{
				context.HA("namePrefix", this.GetNamePrefix());
			}
			if (!StringUtil.yv(givenName))
			{
				context.HA("givenName", GetGivenName());
			}
			if (!StringUtil.yv(additionalName))
			{
				context.HA("additionalName", GetAdditionalName());
			}
			if (!StringUtil.yv(familyName))
			{
				context.HA("familyName", GetFamilyName());
			}
			if (!StringUtil.yv(nameSuffix))
			{
				context.HA("nameSuffix", this.GetNameSuffix());
			}
			if (!StringUtil.yv(this.GetNickname()))
			{
				context.HA("nickname", this.GetNickname());
			}
			if (!StringUtil.yv(GetBillingInfo()))
			{
				context.HA("billinginfo", GetBillingInfo());
			}
			if (!StringUtil.yv(GetBirthday()))
			{
				context.HA("birthday", GetBirthday());
			}
			if (!StringUtil.yv(GetGender()))
			{
				context.HA("gender", GetGender());
			}
			context.HA("selflink", GetSelfLink());
			context.HA("editlink", GetEditLink());
			context.HA("photo", GetPhotoLink());
			context.HA("notes", GetContent());
			context.HA("orgname", GetOrgName());
			context.HA("orgtitle", GetOrgTitle());
			for (int i = 0; i < events.u(); i++)
			{
				((ContactEvent)events.C(i)).WriteFields(context);
			}
			for (int i = 0; i < groupIds.u(); i++)
			{
				// One 'group#' pair is written per stored id, so a contact in three groups gives
				// three pairs with the same key.
				context.HA("group#", (string)groupIds.C(i));
			}
			for (int i = 0; i < emails.u(); i++)
			{
				((EmailField)emails.C(i)).WriteProperties(context);
			}
			for (int i = 0; i < phones.u(); i++)
			{
				((PhoneField)phones.C(i)).WriteProperties(context);
			}
			for (int i = 0; i < addresses.u(); i++)
			{
				((PostalAddressField)addresses.C(i)).WriteProperties(context);
			}
			for (int i = 0; i < relations.u(); i++)
			{
				((RelationField)relations.C(i)).WriteProperties(context);
			}
			for (int i = 0; i < websites.u(); i++)
			{
				((WebsiteField)websites.C(i)).WriteProperties(context);
			}
			for (int i = 0; i < ims.u(); i++)
			{
				((ImField)ims.C(i)).WriteProperties(context);
			}
			for (int i = 0; i < extraProperties.u(); i++)
			{
				((UserDefinedField)extraProperties.C(i)).WriteFields(context);
			}
			for (int i = 0; i < customFields.u(); i++)
			{
				((ExtendedProperty)customFields.C(i)).WriteFields(context);
			}
		}
	}
}
