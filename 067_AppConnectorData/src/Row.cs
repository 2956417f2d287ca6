/*
 * Models address-book contacts and contact groups and turns them into two outputs: an Atom entry
 * XML string and a series of key/value pairs passed to a PropertyWriter. ContactEntry holds
 * single-valued name and profile strings plus several ItemList collections of EmailAddress,
 * InstantMessage, PhoneNumber, PostalAddress, Website, Relation, Organization, ExtendedProperty
 * and GroupMembership items, and plain group link strings. Its BuildXml and WriteProperties
 * methods walk those collections in a fixed order and let each item write its own fragment or
 * pairs. ContactGroup does the same for a title and its memberships. The small item classes each
 * choose between a custom-label form and a predefined-type form, based on a flag read from their
 * type value.
 */
using System;
using System.Security;
namespace App.Connector.Data {
    /// <summary>
    /// Mutable contact record: callers fill it through the setters and Add methods, then call
    /// BuildXml or WriteProperties, and both read the current state without changing it.
    /// </summary>
    internal sealed class ContactEntry : ContactBase{
        /// <summary>
        /// Builds the full entry by appending fragments in sequence to one XmlBuilder, so elements
        /// appear in the order of the statements below; reordering those statements changes the
        /// document.
        /// </summary>
        public string BuildXml() {
        XmlBuilder odStringBuilder = new XmlBuilder();
        // The root element declares the atom, gd and gContact prefixes. Fragments returned by the
        // child items' serializers use these prefixes without declaring them, so the items' XML is
        // only well-formed inside this wrapper.
        odStringBuilder.Df("<atom:entry xmlns:atom='http://www.w3.org/2005/Atom' xmlns:gContact='http://schemas.google.com/contact/2008' xmlns:gd='http://schemas.google.com/g/2005'>");
        odStringBuilder.Df("<atom:category scheme='http://schemas.google.com/g/2005#kind' term='http://schemas.google.com/contact/2008#contact' />");
        odStringBuilder.Df("<gd:name>");
        // When all five name parts are "", only fullName is written as gd:fullName. Otherwise
        // fullName is left out and only the non-empty parts are written. For example, givenName
        // "Ann" and familyName "Lee" give gd:givenName and gd:familyName, and no fullName at all.
        if (this.namePrefix.Equals("") && givenName.Equals("") && additionalName.Equals("") && this.familyName.Equals("") && this.nameSuffix.Equals("")) {
              odStringBuilder.Df("<gd:fullName>" + XmlHelper.cg(fullName) + "</gd:fullName>");
        } else {
              if (!this.namePrefix.Equals("")) {
                     odStringBuilder.Df("<gd:namePrefix>" + XmlHelper.cg(GetNamePrefix()) + "</gd:namePrefix>");
              }
              if (!givenName.Equals("")) {
                     odStringBuilder.Df("<gd:givenName>" + XmlHelper.cg(GetGivenName()) + "</gd:givenName>");
              }
              if (!additionalName.Equals("")) {
                     odStringBuilder.Df("<gd:additionalName>" + XmlHelper.cg(GetAdditionalName()) + "</gd:additionalName>");
              }
              if (!this.familyName.Equals("")) {
                     odStringBuilder.Df("<gd:familyName>" + XmlHelper.cg(GetFamilyName()) + "</gd:familyName>");
              }
              if (!this.nameSuffix.Equals("")) {
                     odStringBuilder.Df("<gd:nameSuffix>" + XmlHelper.cg(this.GetNameSuffix()) + "</gd:nameSuffix>");
              }
        }
        odStringBuilder.Df("</gd:name>");
        // Unlike the name parts above, which are compared with "", these optional fields are
        // guarded by XmlHelper.gu, and the element is left out whenever that test is true.
        if (!XmlHelper.gu(nickname)) {
            odStringBuilder.Df("<gContact:nickname>" + XmlHelper.cg(nickname) + "</gContact:nickname>");
        }
        if (!XmlHelper.gu(billingInfo)) {
            odStringBuilder.Df("<gContact:billingInformation>" + XmlHelper.cg(billingInfo) + "</gContact:billingInformation>");
        }
        // Birthday and gender go into single-quoted attributes, so they pass through
        // SecurityElement.Escape, which also escapes apostrophes, instead of XmlHelper.cg used for
        // element text.
        if (!XmlHelper.gu(birthday)) {
            odStringBuilder.Df("<gContact:birthday when='" + SecurityElement.Escape(birthday) + "'/>");
        }
        if (!XmlHelper.gu(gender)) {
            // Gender is lowercased before escaping, so "Female" is written as value='female'.
            odStringBuilder.Df("<gContact:gender value='" + SecurityElement.Escape(gender.ToLower()) + "'/>");
        }
        // A single work organization element is written if either orgName or orgTitle passes the
        // gu test, with only the passing children inside it. This is separate from the
        // organizations list written further down.
        if (!XmlHelper.gu(orgName) || !XmlHelper.gu(orgTitle)) {
            odStringBuilder.Df("<gd:organization rel='http://schemas.google.com/g/2005#work'>");
            if (!XmlHelper.gu(orgName)) {
                odStringBuilder.Df("<gd:orgName>" + XmlHelper.cg(orgName) + "</gd:orgName>");
            }
            if (!XmlHelper.gu(orgTitle)) {
                odStringBuilder.Df("<gd:orgTitle>" + XmlHelper.cg(orgTitle) + "</gd:orgTitle>");
            }
            odStringBuilder.Df("</gd:organization>");
        }
        // Notes become the entry's text content rather than a gContact element.
        if (!XmlHelper.gu(notes)) {
              odStringBuilder.Df("<atom:content type='text'>");
              odStringBuilder.Df(XmlHelper.cg(notes));
              odStringBuilder.Df("</atom:content>");
        }
        // Each collection is walked by index up to its E() count, and each element is cast back to
        // the one type that its Add method stores. Items whose main value fails their own gu check
        // return "" from ToXml and add nothing.
        for (int i = 0; i < emails.E(); i++) {
            odStringBuilder.Df(((EmailAddress)emails.K(i)).ToXml());
        }
        for (int i = 0; i < ims.E(); i++) {
            odStringBuilder.Df(((InstantMessage)ims.K(i)).ToXml());
        }
        for (int i = 0; i < phones.E(); i++) {
            odStringBuilder.Df(((PhoneNumber)phones.K(i)).ToXml());
        }
        for (int i = 0; i < addresses.E(); i++) {
            odStringBuilder.Df(((PostalAddress)addresses.K(i)).ToXml());
        }
        // Organizations, extended properties and group memberships are serialized through their
        // own A, P and m methods rather than ToXml.
        for (int i = 0; i < organizations.E(); i++) {
            odStringBuilder.Df(((Organization)organizations.K(i)).A());
        }
        for (int i = 0; i < relations.E(); i++) {
            odStringBuilder.Df(((Relation)relations.K(i)).ToXml());
        }
        for (int i = 0; i < extendedProperties.E(); i++) {
            odStringBuilder.Df(((ExtendedProperty)extendedProperties.K(i)).P());
        }
        for (int i = 0; i < websites.E(); i++) {
            odStringBuilder.Df(((Website)websites.K(i)).ToXml());
        }
        for (int i = 0; i < groupMemberships.E(); i++) {
            odStringBuilder.Df(((GroupMembership)groupMemberships.K(i)).m());
        }
        // Group links are stored as bare strings, so their membership element is built here, with
        // the link escaped into the href attribute.
        for (int i = 0; i < groupLinks.E(); i++) {
            odStringBuilder.Df("<gContact:groupMembershipInfo href='" + SecurityElement.Escape((string)groupLinks.K(i)) + "'/>");
        }
        odStringBuilder.Df("</atom:entry>");

        return odStringBuilder.ToString();
        }
        /// <summary>
        /// Every string field starts as "" rather than null. BuildXml calls Equals("") on the five
        /// name parts, and calling that on a null field throws a NullReferenceException.
        /// </summary>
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
        /// <summary>
        /// selfLink, editLink and photo never appear in BuildXml; they are only emitted by
        /// WriteProperties.
        /// </summary>
        private string selfLink = "";
        private string editLink = "";
        private string photo = "";
        public string GetFullName() {
            return fullName;
        }
        public void SetFullName(string value) {
            fullName = value;
        }
        public string GetNamePrefix() {
            return this.namePrefix;
        }
        public void SetNamePrefix(string value) {
            this.namePrefix = value;
        }
        public string GetGivenName() {
            return givenName;
        }
        public void SetGivenName(string value) {
            givenName = value;
        }
        public string GetAdditionalName() {
            return additionalName;
        }
        public void SetAdditionalName(string value) {
            additionalName = value;
        }
        public string GetFamilyName() {
            return this.familyName;
        }
        public void SetFamilyName(string value) {
            this.familyName = value;
        }
        public string GetNameSuffix() {
            return this.nameSuffix;
        }
        public void SetNameSuffix(string value) {
            this.nameSuffix = value;
        }
        public string GetNotes() {
            return notes;
        }
        public void SetNotes(string value) {
            notes = value;
        }
        public string GetNickname() {
            return nickname;
        }
        public void SetNickname(string value) {
            nickname = value;
        }
        public string GetBirthday() {
            return birthday;
        }
        /// <summary>
        /// A null or "" value returns early, so the previously stored birthday is kept rather than
        /// cleared.
        /// </summary>
        public void SetBirthday(string value) {
            if (value == null || value.Equals("")) {
                return;
            }
            try
            {
                // The text is converted through DateHelper.H and then formatted with the pattern
                // yyyy-MM-dd, so a successful conversion stores a normalized year-month-day
                // string.
                birthday = DateHelper.H(value).S("yyyy-MM-dd");
            }
            catch (Exception)
            {
                // Any exception from the conversion is swallowed, and the raw input is stored
                // unchanged, so GetBirthday may return text in other formats.
                birthday = value;
            }
        }
        public string GetBillingInfo() {
            return billingInfo;
        }
        public void SetBillingInfo(string value) {
            billingInfo = value;
        }
        public string GetGender() {
            return gender;
        }
        public void SetGender(string value) {
            gender = value;
        }
        public string GetOrgName() {
            return orgName;
        }
        public void SetOrgName(string value) {
            orgName = value;
        }
        public string GetOrgTitle() {
            return orgTitle;
        }
        public void SetOrgTitle(string value) {
            orgTitle = value;
        }
        public string GetSelfLink() {
            return selfLink;
        }
        public void SetSelfLink(string value) {
            selfLink = value;
        }
        public string GetEditLink() {
            return editLink;
        }
        public void SetEditLink(string value) {
            editLink = value;
        }
        public string GetPhoto() {
            return photo;
        }
        public void SetPhoto(string value) {
            photo = value;
        }
        /// <summary>
        /// Each ItemList here holds objects of one class only, and every reader casts elements back
        /// to that class; adding another type to a list would make those casts throw an
        /// InvalidCastException.
        /// </summary>
        private ItemList emails = new ItemList();
        public void AddEmail(string address, EmailType type, bool primary) {
            emails.Add(new EmailAddress(address, type, primary));
        }
        public int EmailCount() {
            return emails.E();
        }
        /// <summary>
        /// Removal copies every item whose type differs into a new list, clears the original and
        /// hands the survivors to j. The order of the kept items is preserved, all matches are
        /// removed, and an unmatched type leaves the list with the same contents.
        /// </summary>
        public void RemoveEmails(EmailType type) {
            ItemList olNew = new ItemList();
            for (int i = 0; i < emails.E(); i++) {
                if (((EmailAddress)emails.K(i)).GetEmailType() != type) {
                    olNew.Add(emails.K(i));
                }
            }
            emails.Clear();
            emails.j(olNew);
        }
        /// <summary>
        /// Linear scan that stops at the first primary flag; an empty list returns false. More than
        /// one email may be flagged primary, since AddEmail does not check.
        /// </summary>
        public bool HasPrimaryEmail() {
            bool found = false;
            for (int i = 0; i < emails.E(); i++) {
                if (((EmailAddress)emails.K(i)).IsPrimaryEmail()) {
                    found = true;
                    break;
                }
            }
            return found;
        }
        private ItemList ims = new ItemList();
        public void AddIm(string address, ImProtocol protocol, bool primary) {
          ims.Add(new InstantMessage(address, protocol, primary));
        }
        public int ImCount() {
            return ims.E();
        }
        public void RemoveIms(ImProtocol protocol) {
            ItemList olNew = new ItemList();
            for (int i = 0; i < ims.E(); i++) {
                if (((InstantMessage)ims.K(i)).GetProtocol() != protocol) {
                    olNew.Add(ims.K(i));
                }
            }
            ims.Clear();
            ims.j(olNew);
        }
        public bool HasPrimaryIm() {
            bool found = false;
            for (int i = 0; i < ims.E(); i++) {
                if (((InstantMessage)ims.K(i)).IsPrimaryIm()) {
                    found = true;
                    break;
                }
            }
            return found;
        }
        private ItemList phones = new ItemList();
        public void AddPhone(string number, PhoneType type, bool primary) {
            phones.Add(new PhoneNumber(number, type, primary));
        }
        public int PhoneCount() {
            return phones.E();
        }
        public void RemovePhones(PhoneType type) {
            ItemList olNew = new ItemList();
            for (int i = 0; i < phones.E(); i++) {
                if (((PhoneNumber)phones.K(i)).GetPhoneType() != type) {
                    olNew.Add(phones.K(i));
                }
            }
            phones.Clear();
            phones.j(olNew);
        }
        public bool HasPrimaryPhone() {
            bool found = false;
            for (int i = 0; i < phones.E(); i++) {
                if (((PhoneNumber)phones.K(i)).IsPrimaryPhone()) {
                    found = true;
                    break;
                }
            }
            return found;
        }
        private ItemList addresses = new ItemList();
        /// <summary>
        /// The short form passes null for street, postcode, city, region and country.
        /// PostalAddress.WriteProperties still writes those five keys, with null values.
        /// </summary>
        public void AddAddress(string formatted, EmailType type, bool primary) {
          addresses.Add(new PostalAddress(formatted, null, null, null, null, null, type, primary));
        }
        public void AddDetailedAddress(string formatted, string street, string postcode, string city, string region, string country, EmailType type, bool primary) {
            addresses.Add(new PostalAddress(formatted, street, postcode, city, region, country, type, primary));
        }
        public int AddressCount() {
            return addresses.E();
        }
        public void RemoveAddresses(EmailType type) {
            ItemList olNew = new ItemList();
            for (int i = 0; i < addresses.E(); i++) {
                if (((PostalAddress)addresses.K(i)).GetAddressType() != type) {
                    olNew.Add(addresses.K(i));
                }
            }
            addresses.Clear();
            addresses.j(olNew);
        }
        public bool HasPrimaryAddress() {
            bool found = false;
            for (int i = 0; i < addresses.E(); i++) {
                if (((PostalAddress)addresses.K(i)).IsPrimaryAddress()) {
                    found = true;
                    break;
                }
            }
            return found;
        }
        private ItemList groupLinks = new ItemList();
        /// <summary>
        /// A link is added only if groupLinks.Contains does not already report it, so repeated
        /// calls with the same string keep one copy.
        /// </summary>
        public void AddGroupLink(string link) {
            if (!groupLinks.Contains(link)) {
                groupLinks.Add(link);
            }
        }
        public int GroupLinkCount() {
            return groupLinks.E();
        }
        public void ClearGroupLinks() {
            groupLinks.Clear();
        }
        private ItemList websites = new ItemList();
        public void AddWebsite(string url, WebsiteType type, bool primary) {
          websites.Add(new Website(url, type, primary));
        }
        public int WebsiteCount() {
            return websites.E();
        }
        public void RemoveWebsites(WebsiteType type) {
            ItemList olNew = new ItemList();
            for (int i = 0; i < websites.E(); i++) {
                if (((Website)websites.K(i)).GetWebsiteType() != type) {
                    olNew.Add(websites.K(i));
                }
            }
            websites.Clear();
            websites.j(olNew);
        }
        public bool HasPrimaryWebsite() {
            bool found = false;
            for (int i = 0; i < websites.E(); i++) {
                if (((Website)websites.K(i)).IsPrimaryWebsite()) {
                    found = true;
                    break;
                }
            }
            return found;
        }
        private ItemList relations = new ItemList();
        public void AddRelation(string value, RelationType type) {
          relations.Add(new Relation(value, type));
        }
        public int RelationCount() {
            return relations.E();
        }
        public void RemoveRelations(RelationType type) {
            ItemList olNew = new ItemList();
            for (int i = 0; i < relations.E(); i++) {
                if (((Relation)relations.K(i)).GetRelationType() != type) {
                    olNew.Add(relations.K(i));
                }
            }
            relations.Clear();
            relations.j(olNew);
        }
        private ItemList organizations = new ItemList();
        public void AddOrganization(string name, OrganizationType type) {
            organizations.Add(new Organization(name, type));
        }
        public int OrganizationCount() {
            return organizations.E();
        }
        public void RemoveOrganizations(OrganizationType type) {
            ItemList olNew = new ItemList();
            for (int i = 0; i < organizations.E(); i++) {
                if (((Organization)organizations.K(i)).H() != type) {
                    olNew.Add(organizations.K(i));
                }
            }
            organizations.Clear();
            organizations.j(olNew);
        }
        private ItemList extendedProperties = new ItemList();
        public void AddExtendedProperty(string name, string value) {
          extendedProperties.Add(new ExtendedProperty(name, value));
        }
        /// <summary>
        /// Names are compared after ToLower on both sides, so "Color" removes an entry named
        /// "color", and every matching entry is removed, not just the first.
        /// </summary>
        public void RemoveExtendedProperty(string name) {
            ItemList olNew = new ItemList();
            for (int i = 0; i < extendedProperties.E(); i++) {
                if (!((ExtendedProperty)extendedProperties.K(i)).d().ToLower().Equals(name.ToLower())) {
                    olNew.Add(extendedProperties.K(i));
                }
            }
            extendedProperties.Clear();
            extendedProperties.j(olNew);
        }
        private ItemList groupMemberships = new ItemList();
        public void AddGroupMembership(string id, string href, MembershipType type) {
          groupMemberships.Add(new GroupMembership(id, href, type));
        }
        /// <summary>
        /// Membership ids are matched case-insensitively through P(), in the same copy, clear and j
        /// pattern as the other Remove methods.
        /// </summary>
        public void RemoveGroupMembership(string id) {
            ItemList olNew = new ItemList();
            for (int i = 0; i < groupMemberships.E(); i++) {
                GroupMembership item = ((GroupMembership)groupMemberships.K(i));
                if (!item.P().ToLower().Equals(id.ToLower())) {
                    olNew.Add(item);
                }
            }
            groupMemberships.Clear();
            groupMemberships.j(olNew);
        }
        /// <summary>
        /// Emits the contact as flat key/value pairs. Keys ending in "#" are written once per item,
        /// so the writer can receive the same key several times in a row.
        /// </summary>
        public void WriteProperties(PropertyWriter writer) {
            // fullname is written even when it is "", unlike the name parts, nickname, billing
            // info, birthday and gender, which are skipped when XmlHelper.gu returns true.
            writer.Ty("fullname", GetFullName());
            if (!XmlHelper.gu(this.namePrefix)) {
                writer.Ty("namePrefix", GetNamePrefix());
            }
            if (!XmlHelper.gu(givenName)) {
                writer.Ty("givenName", GetGivenName());
            }
            if (!XmlHelper.gu(additionalName)) {
                writer.Ty("additionalName", GetAdditionalName());
            }
            if (!XmlHelper.gu(this.familyName)) {
                writer.Ty("familyName", GetFamilyName());
            }
            if (!XmlHelper.gu(this.nameSuffix)) {
                writer.Ty("nameSuffix", this.GetNameSuffix());
            }
            if (!XmlHelper.gu(this.GetNickname())) {
                writer.Ty("nickname", this.GetNickname());
            }
            if (!XmlHelper.gu(this.GetBillingInfo())) {
                writer.Ty("billinginfo", this.GetBillingInfo());
            }
            if (!XmlHelper.gu(this.GetBirthday())) {
                writer.Ty("birthday", this.GetBirthday());
            }
            if (!XmlHelper.gu(GetGender())) {
                writer.Ty("gender", GetGender());
            }
            // These six keys are always written, even with empty values, so every call emits at
            // least seven pairs, counting fullname.
            writer.Ty("selflink", GetSelfLink());
            writer.Ty("editlink", GetEditLink());
            writer.Ty("photo", GetPhoto());
            writer.Ty("notes", GetNotes());
            writer.Ty("orgname", GetOrgName());
            writer.Ty("orgtitle", GetOrgTitle());
            // Collection pairs follow a different order from BuildXml: organizations, group links,
            // emails, phones, addresses, relations, websites, IMs, extended properties, then
            // memberships.
            for (int i = 0; i < organizations.E(); i++) {
                ((Organization)organizations.K(i)).Y(writer);
            }
            // Each stored link is written under the same key group#, in insertion order.
            for (int i = 0; i < groupLinks.E(); i++) {
                writer.Ty("group#", (string)groupLinks.K(i));
            }
            for (int i = 0; i < emails.E(); i++) {
                ((EmailAddress)emails.K(i)).WriteProperties(writer);
            }
            for (int i = 0; i < phones.E(); i++) {
                ((PhoneNumber)phones.K(i)).WriteProperties(writer);
            }
            for (int i = 0; i < addresses.E(); i++) {
                ((PostalAddress)addresses.K(i)).WriteProperties(writer);
            }
            for (int i = 0; i < relations.E(); i++) {
                ((Relation)relations.K(i)).WriteProperties(writer);
            }
            for (int i = 0; i < websites.E(); i++) {
                ((Website)websites.K(i)).WriteProperties(writer);
            }
            for (int i = 0; i < ims.E(); i++) {
                ((InstantMessage)ims.K(i)).WriteProperties(writer);
            }
            for (int i = 0; i < extendedProperties.E(); i++) {
                ((ExtendedProperty)extendedProperties.K(i)).B(writer);
            }
            for (int i = 0; i < groupMemberships.E(); i++) {
                ((GroupMembership)groupMemberships.K(i)).A(writer);
            }
        }
    }
    /// <summary>
    /// Contact group record with a title, a system flag, links and a list of memberships; it
    /// serializes in the same two ways as ContactEntry.
    /// </summary>
    internal sealed class ContactGroup : ContactBase{
      private ItemList memberships = new ItemList();
      private string title = "";
      private string selfLink = "";
      private string editLink = "";
      /// <summary>
      /// The system flag is never written by ToXml; it only reaches WriteProperties.
      /// </summary>
      private bool systemGroup = false;
      public ContactGroup() {
      }
      public void SetTitle(string value) {
            title = value;
        }
      public string GetTitle() {
          return title;
        }
        public bool IsSystemGroup() {
          return systemGroup;
        }
        public void SetSystemGroup(bool value) {
          systemGroup = value;
        }
      public void AddMembership(string id, string href, MembershipType type) {
        this.memberships.Add(new GroupMembership(id, href, type));
      }
        /// <summary>
        /// Removes every membership whose P() matches id ignoring case, keeping the others in
        /// order, by copying, clearing and handing the survivors to j.
        /// </summary>
        public void RemoveMembership(string id) {
            ItemList olNew = new ItemList();
            for (int i = 0; i < this.memberships.E(); i++) {
              GroupMembership item = (GroupMembership)this.memberships.K(i);
              if (!item.P().ToLower().Equals(id.ToLower()))
            {
                olNew.Add(item);
            }
            }
            this.memberships.Clear();
            this.memberships.j(olNew);
        }
        /// <summary>
        /// The group entry declares only the atom and gd prefixes. The title is always written,
        /// even when it is "", followed by each membership fragment from m().
        /// </summary>
        public string ToXml() {
            XmlBuilder odStringBuilder = new XmlBuilder();
            odStringBuilder.Df("<atom:entry xmlns:atom='http://www.w3.org/2005/Atom' xmlns:gd='http://schemas.google.com/g/2005'>");
            odStringBuilder.Df("<atom:category scheme='http://schemas.google.com/g/2005#kind' term='http://schemas.google.com/contact/2008#group'/>");
            odStringBuilder.Df("<atom:title type='text'>" + XmlHelper.cg(title) + "</atom:title>");
            for (int i = 0; i < this.memberships.E(); i++) {
                odStringBuilder.Df(((GroupMembership)this.memberships.K(i)).m());
            }
            odStringBuilder.Df("</atom:entry>");
            return odStringBuilder.ToString();
        }
        public void SetSelfLink(string value) {
            selfLink = value;
        }
        public string GetSelfLink() {
            return selfLink;
        }
        public void SetEditLink(string value) {
            editLink = value;
        }
        public string GetEditLink() {
            return editLink;
        }
        public void WriteProperties(PropertyWriter writer) {
            writer.Ty("group", GetTitle());
            writer.Ty("selflink", GetSelfLink());
            writer.Ty("editlink", GetEditLink());
            // Concatenating a bool with "" uses bool.ToString, so the value written is "True" or
            // "False" with a capital first letter.
            writer.Ty("systemgroup", IsSystemGroup() + "");
            for (int i = 0; i < this.memberships.E(); i++) {
                ((GroupMembership)this.memberships.K(i)).A(writer);
            }
        }
    }
    /// <summary>
    /// One email address with a type and a primary flag; the fields are set only by the
    /// constructor.
    /// </summary>
    internal sealed class EmailAddress {
        private bool primary = false;
        private string address = "";
        private EmailType type = EmailType.O;
        public EmailAddress(string address, EmailType type, bool primary) {
            this.address = address;
            this.primary = primary;
            this.type = type;
        }
        /// <summary>
        /// Returns "" when XmlHelper.gu is true for the address. Otherwise it returns one gd:email
        /// element, using label= with the escaped j() text when type.E() is true, and rel= with
        /// type.A() otherwise.
        /// </summary>
        public string ToXml() {
            String result = "";
            if (!XmlHelper.gu(address)) {
                if (type.E()) {
                    // The primary attribute is either present or replaced by "", so a non-primary
                    // address yields address='a@b' followed by a space before "/>", which is still
                    // valid XML.
                    result += "<gd:email label='" + SecurityElement.Escape(type.j()) + "' address='" + SecurityElement.Escape(address) + "' " + (primary ? "primary='true'" : "") + "/>";
                } else {
                    // The rel value from type.A() is concatenated without SecurityElement.Escape,
                    // unlike the label branch.
                    result += "<gd:email rel='" + type.A() + "' address='" + SecurityElement.Escape(address) + "' " + (primary ? "primary='true'" : "") + "/>";
                }
            }
            return result;
        }
        public EmailType GetEmailType() {
            return type;
        }
        public bool IsPrimaryEmail() {
            return primary;
        }
        /// <summary>
        /// Custom types emit two keys, the lowercased label and the address. Predefined types build
        /// the key from the lowercased j() text, for example a j() value of "Other" gives
        /// email_other#.
        /// </summary>
        public void WriteProperties(PropertyWriter writer) {
            if (type.E()) {
                writer.Ty("email_customtype#", type.j().ToLower());
                writer.Ty("email_custom#", address);
            } else {
                writer.Ty("email_" + type.j().ToLower() + "#", address);
            }
            // Only emails add a separate primaryemail pair; the other item classes here write no
            // primary key.
            if (this.IsPrimaryEmail()) {
                writer.Ty("primaryemail", address);
            }
        }
    }
    /// <summary>
    /// One instant-messaging address with a protocol and a primary flag.
    /// </summary>
    internal sealed class InstantMessage {
        /// <summary>
        /// relType is never assigned outside this initializer, so every non-custom IM element
        /// carries the rel value from EmailType.Y.
        /// </summary>
        private EmailType relType = EmailType.Y;
        private string address = "";
        private ImProtocol protocol = ImProtocol.r;
        private bool primary = false;
        public InstantMessage(string address, ImProtocol protocol, bool primary) {
            this.address = address;
            this.protocol = protocol;
            this.primary = primary;
        }
        public string ToXml() {
            String result = "";
            if (!XmlHelper.gu(address)) {
                // For custom protocols the escaped K() text is used both as the protocol attribute
                // and as the label.
                if (protocol.G()) {
                    result += "<gd:im address='" + SecurityElement.Escape(address) + "' protocol='" + SecurityElement.Escape(protocol.K()) + "' " + (primary ? "primary='true'" : "") + " label='" + SecurityElement.Escape(protocol.K()) + "' />";
                } else {
                    // Predefined protocols write protocol.F() and relType.A() without escaping,
                    // and the primary attribute is placed between protocol and rel.
                    result += "<gd:im address='" + SecurityElement.Escape(address) + "' protocol='" + protocol.F() + "' " + (primary ? "primary='true'" : "") + " rel='" + relType.A() + "' />";
                }
            }
            return result;
        }
        public ImProtocol GetProtocol() {
            return protocol;
        }
        public bool IsPrimaryIm() {
            return primary;
        }
        public void WriteProperties(PropertyWriter writer) {
          // The key part is K() lowercased with underscores removed; a K() value of "A_B" gives
          // "ab" and the key im_ab#.
          String key = protocol.K().ToLower().Replace("_", "");
          if (protocol.G())
          {
                 writer.Ty("im_customtype#", protocol.K().ToLower());
                 writer.Ty("im_custom#", address);
          }
          else
          {
                 writer.Ty("im_" + key + "#", address);
          }
        }
    }
    /// <summary>
    /// One phone number with a type and a primary flag. Unlike the other items, the number is
    /// element text rather than an attribute.
    /// </summary>
    internal sealed class PhoneNumber {
        private string number = "";
        private bool primary = false;
        private PhoneType type = PhoneType.V;
        public PhoneNumber(string number, PhoneType type, bool primary) {
            this.number = number;
            this.type = type;
            this.primary = primary;
        }
        public string ToXml() {
            String result = "";
            if (!XmlHelper.gu(this.number)) {
                // type.O() selects label= with the escaped A() text; otherwise rel= takes type.E()
                // without escaping.
                if (this.type.O()) {
                    result += "<gd:phoneNumber label='" + SecurityElement.Escape(this.type.A()) + "' " + (this.primary ? "primary='true'" : "") + ">" + XmlHelper.cg(this.number) + "</gd:phoneNumber>";
                } else {
                    result += "<gd:phoneNumber rel='" + this.type.E() + "' " + (this.primary ? "primary='true'" : "") + ">" + XmlHelper.cg(this.number) + "</gd:phoneNumber>";
                }
            }
            return result;
        }
        public PhoneType GetPhoneType() {
            return this.type;
        }
        public bool IsPrimaryPhone() {
            return this.primary;
        }
        /// <summary>
        /// The if-chain first picks a fixed key for seven PhoneType members and falls back to
        /// "phonenumber_customtype#" for the rest.
        /// </summary>
        public void WriteProperties(PropertyWriter writer) {
            String key = "";
            if (this.type == PhoneType.B) {
                key = "phonenumber_home#";
            } else if (this.type == PhoneType.V) {
                key = "phonenumber_mobile#";
            } else if (this.type == PhoneType.M) {
                key = "phonenumber_work#";
            } else if (this.type == PhoneType.H) {
                key = "homefax#";
            } else if (this.type == PhoneType.p) {
                key = "workfax#";
            } else if (this.type == PhoneType.x) {
                key = "pager#";
            } else if (this.type == PhoneType.L) {
                key = "phonenumber_googlevoice#";
            } else {
                key = "phonenumber_customtype#";
            }
            // When O() is true, the custom pair is written for every type except PhoneType.L,
            // which keeps its own key from the chain. A member outside the chain whose O() is
            // false writes its number under phonenumber_customtype#.
            if (this.type.O() && this.type != PhoneType.L) {
                writer.Ty("phonenumber_customtype#", this.type.A().ToLower());
                writer.Ty("phonenumber_custom#", number);
            } else {
                writer.Ty(key, number);
            }
        }
    }
    /// <summary>
    /// Postal address holding a formatted string plus optional street, postcode, city, region and
    /// country, typed with EmailType as the other address code does.
    /// </summary>
    internal sealed class PostalAddress {
        private EmailType type = EmailType.O;
        private string formattedAddress = "";
        private string street = "";
        private string postcode = "";
        private string city = "";
        private string region = "";
        private string country = "";
        private bool primary = false;
        public PostalAddress(string formattedAddress, string street, string postcode, string city, string region, string country, EmailType type, bool primary) {
            this.formattedAddress = formattedAddress;
            this.street = street;
            this.postcode = postcode;
            this.city = city;
            this.region = region;
            this.country = country;
            this.type = type;
            this.primary = primary;
        }
        /// <summary>
        /// Only the formatted address reaches the XML, wrapped in gd:structuredPostalAddress. The
        /// street-level fields are never written here, and a formatted address that fails the gu
        /// test yields "".
        /// </summary>
        public string ToXml() {
            String result = "";
            if (!XmlHelper.gu(this.formattedAddress)) {
                if (type.E()) {
                    result += "<gd:structuredPostalAddress label='" + SecurityElement.Escape(type.j()) + "' " + (primary ? "primary='true'" : "") + "><gd:formattedAddress>" + XmlHelper.cg(this.formattedAddress) + "</gd:formattedAddress></gd:structuredPostalAddress>";
                } else {
                    result += "<gd:structuredPostalAddress rel='" + type.A() + "' " + (primary ? "primary='true'" : "") + "><gd:formattedAddress>" + XmlHelper.cg(this.formattedAddress) + "</gd:formattedAddress></gd:structuredPostalAddress>";
                }
            }
            return result;
        }
        public EmailType GetAddressType() {
            return type;
        }
        public bool IsPrimaryAddress() {
            return primary;
        }
        /// <summary>
        /// Always writes six pairs, one for the formatted address and one for each part, including
        /// null or "" parts.
        /// </summary>
        public void WriteProperties(PropertyWriter writer) {
          String key;
          if (type.E())
          {
                 writer.Ty("address_customtype#", type.j().ToLower());
                 writer.Ty("address_custom#", this.formattedAddress);
                 writer.Ty("address_custom_street#", this.street);
                 writer.Ty("address_custom_postcode#", this.postcode);
                 writer.Ty("address_custom_city#", this.city);
                 writer.Ty("address_custom_region#", this.region);
                 writer.Ty("address_custom_country#", country);
          }
          else
          {
                 // For a j() value of "Other" the keys are address_other#, address_other_street#,
                 // address_other_postcode#, address_other_city#, address_other_region# and
                 // address_other_country#.
                 key = "address_" + type.j().ToLower() + "#";
                 writer.Ty(key, this.formattedAddress);
                 key = "address_" + type.j().ToLower() + "_street#";
                 writer.Ty(key, this.street);
                 key = "address_" + type.j().ToLower() + "_postcode#";
                 writer.Ty(key, this.postcode);
                 key = "address_" + type.j().ToLower() + "_city#";
                 writer.Ty(key, this.city);
                 key = "address_" + type.j().ToLower() + "_region#";
                 writer.Ty(key, this.region);
                 key = "address_" + type.j().ToLower() + "_country#";
                 writer.Ty(key, country);
          }
        }
    }
    /// <summary>
    /// Website URL with a type and a primary flag. type has no initializer and is set only by the
    /// constructor.
    /// </summary>
    internal sealed class Website {
        private WebsiteType type;
        private string url = "";
        private bool primary = false;
        public Website(string url, WebsiteType type, bool primary) {
            this.url = url;
            this.type = type;
            this.primary = primary;
        }
        public string ToXml() {
            String result = "";
            if (!XmlHelper.gu(this.url)) {
                if (type.E()) {
                    result += "<gContact:website href='" + SecurityElement.Escape(this.url) + "' label='" + SecurityElement.Escape(type.j()) + "' />";
                } else {
                    result += "<gContact:website href='" + SecurityElement.Escape(this.url) + "' rel='" + type.G() + "' />";
                }
            }
            return result;
        }
        public WebsiteType GetWebsiteType() {
            return type;
        }
        public bool IsPrimaryWebsite() {
            return primary;
        }
        public void WriteProperties(PropertyWriter writer) {
            // The key is j() lowercased with hyphens removed, so "Home-Page" becomes "homepage".
            // The custom branch writes this stripped text as its custom type, while ToXml uses the
            // unstripped j() as the label.
            String key = type.j().ToLower().Replace("-", "");
            if (type.E()) {
                writer.Ty("website_customtype#", key);
                writer.Ty("website_custom#", this.url);
            } else {
                writer.Ty("website_" + key + "#", this.url);
            }
        }
    }
    /// <summary>
    /// Named relation, such as another person's name, with a relation type. It has no primary flag.
    /// </summary>
    internal sealed class Relation {
        private string value = "";
        private RelationType type = RelationType.j;
        public Relation(string value, RelationType type) {
            this.value = value;
            this.type = type;
        }
        public string ToXml() {
            String result = "";
            if (!XmlHelper.gu(value)) {
                if (type.A()) {
                    result += "<gContact:relation label='" + SecurityElement.Escape(type.X()) + "'>" + XmlHelper.cg(value) + "</gContact:relation>";
                } else {
                    result += "<gContact:relation rel='" + type.t() + "'>" + XmlHelper.cg(value) + "</gContact:relation>";
                }
            }
            return result;
        }
        public RelationType GetRelationType() {
            return type;
        }
        public void WriteProperties(PropertyWriter writer) {
            // Hyphens are removed from X() but, unlike Website, the case is not lowered, so a
            // value of "a-B" gives the key relation_aB#.
            String key = type.X().Replace("-", "");
            if (type.A()) {
                writer.Ty("relation_customtype#", key);
                writer.Ty("relation_custom#", value);
            } else {
                writer.Ty("relation_" + key + "#", value);
            }
        }
    }
}
