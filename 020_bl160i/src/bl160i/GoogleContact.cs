/*
 * Models one contact as scalar name and detail fields plus ten lists of child entries, filled
 * through Set and Add methods and read back through Get, count and HasPrimary methods. ToXml
 * assembles an Atom entry string by passing each fragment, in a fixed order, to a CJU instance.
 * WriteTo pushes the same data onto a Vsm row under flat key names. Remove methods filter a list
 * either by identity of the type instance or by a case-insensitive name.
 */
using System;
using System.Security;
using System.Windows.Forms;
namespace bl160i;

internal sealed class GoogleContact : CaX
{
    /// <summary>
    /// Fragments go to xml.eZ in document order, and the return value is xml.ToString(). Email,
    /// messenger, phone, address, relation and website entries return an empty string when Lg.Qe
    /// holds for their main value.
    /// </summary>
    public string ToXml()
    {
        CJU xml = new CJU();
        xml.eZ("<atom:entry xmlns:atom='http://www.w3.org/2005/Atom' xmlns:gContact='http://schemas.google.com/contact/2008' xmlns:gd='http://schemas.google.com/g/2005'>");
        xml.eZ("<atom:category scheme='http://schemas.google.com/g/2005#kind' term='http://schemas.google.com/contact/2008#contact' />");
        xml.eZ("<gd:name>");
        // The five name parts are tested with Equals(""), so each must be non-null here. If any
        // one part is non-empty, only the non-empty parts are emitted and fullName is left out.
        // For example, givenName "Ann" with the other parts empty yields a single gd:givenName.
        // Only when all five are empty is the escaped fullName written instead.
        if (!namePrefix.Equals("") || !givenName.Equals("") || !additionalName.Equals("") || !familyName.Equals("") || !nameSuffix.Equals(""))
        {
            if (!namePrefix.Equals(""))
                xml.eZ("<gd:namePrefix>" + Lg.tK(GetNamePrefix()) + "</gd:namePrefix>");
            if (!givenName.Equals(""))
                xml.eZ("<gd:givenName>" + Lg.tK(GetGivenName()) + "</gd:givenName>");
            if (!additionalName.Equals(""))
                xml.eZ("<gd:additionalName>" + Lg.tK(GetAdditionalName()) + "</gd:additionalName>");
            if (!familyName.Equals(""))
                xml.eZ("<gd:familyName>" + Lg.tK(GetFamilyName()) + "</gd:familyName>");
            if (!nameSuffix.Equals(""))
                xml.eZ("<gd:nameSuffix>" + Lg.tK(GetNameSuffix()) + "</gd:nameSuffix>");
        }
        else
            xml.eZ("<gd:fullName>" + SecurityElement.Escape(fullName) + "</gd:fullName>");
        // The gd:name element is always opened and closed, so it appears even when every name
        // field is empty.
        xml.eZ("</gd:name>");
        if (!Lg.Qe(nickname))
            xml.eZ("<gContact:nickname>" + Lg.tK(nickname) + "</gContact:nickname>");
        if (!Lg.Qe(billingInformation))
            xml.eZ("<gContact:billingInformation>" + Lg.tK(billingInformation) + "</gContact:billingInformation>");
        // The birthday text goes into the when attribute as stored; it was already reformatted,
        // where possible, by SetBirthday.
        if (!Lg.Qe(birthday))
            xml.eZ("<gContact:birthday when='" + SecurityElement.Escape(birthday) + "'/>");
        // Gender is lowercased before escaping, so "Female" becomes value='female'.
        if (!Lg.Qe(gender))
            xml.eZ("<gContact:gender value='" + SecurityElement.Escape(gender.ToLower()) + "'/>");
        // A single gd:organization element with a fixed work rel is written when either the name
        // or the title is present. Each child element is written only when its own value is
        // present.
        if (!Lg.Qe(organizationName) || !Lg.Qe(organizationTitle))
        {
            xml.eZ("<gd:organization rel='http://schemas.google.com/g/2005#work'>");
            if (!Lg.Qe(organizationName))
                xml.eZ("<gd:orgName>" + Lg.tK(organizationName) + "</gd:orgName>");
            if (!Lg.Qe(organizationTitle))
                xml.eZ("<gd:orgTitle>" + Lg.tK(organizationTitle) + "</gd:orgTitle>");
            xml.eZ("</gd:organization>");
        }
        // Notes become the text body of atom:content, passed through Lg.tK, and are skipped when
        // Lg.Qe holds.
        if (!Lg.Qe(notes))
        {
            xml.eZ("<atom:content type='text'>");
            xml.eZ(Lg.tK(notes));
            xml.eZ("</atom:content>");
        }

        // The child lists follow in a fixed order: emails, messengers, phones, addresses, events,
        // relations, user-defined fields, websites, extended properties, then group links. Each
        // cast assumes the list holds only what its Add method inserts; any other element would
        // throw InvalidCastException.
        for (int index = 0; index < emails.y(); index++)
            xml.eZ(((ContactEmail)emails.x(index)).ToXml());

        for (int index = 0; index < instantMessengers.y(); index++)
            xml.eZ(((ContactInstantMessenger)instantMessengers.x(index)).ToXml());

        for (int index = 0; index < phoneNumbers.y(); index++)
            xml.eZ(((ContactPhoneNumber)phoneNumbers.x(index)).ToXml());

        for (int index = 0; index < postalAddresses.y(); index++)
            xml.eZ(((ContactPostalAddress)postalAddresses.x(index)).ToXml());

        for (int index = 0; index < events.y(); index++)
            xml.eZ(((Caz)events.x(index)).f());

        for (int index = 0; index < relations.y(); index++)
            xml.eZ(((ContactRelation)relations.x(index)).ToXml());

        for (int index = 0; index < userDefinedFields.y(); index++)
            xml.eZ(((CwE)userDefinedFields.x(index)).I());

        for (int index = 0; index < websites.y(); index++)
            xml.eZ(((ContactWebsite)websites.x(index)).ToXml());

        for (int index = 0; index < extendedProperties.y(); index++)
            xml.eZ(((CwV)extendedProperties.x(index)).x());

        // Group links are stored as plain strings, so they are escaped here before going into the
        // quoted href attribute.
        for (int index = 0; index < groups.y(); index++)
            xml.eZ("<gContact:groupMembershipInfo href='" + SecurityElement.Escape((string)groups.x(index)) + "'/>");

        xml.eZ("</atom:entry>");
        string result = xml.ToString();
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
        string result = namePrefix;
        return result;
    }

    public void SetNamePrefix(string value)
    {
        namePrefix = value;
    }

    public string GetGivenName()
    {
        string result = givenName;
        return result;
    }

    public void SetGivenName(string value)
    {
        givenName = value;
    }

    public string GetAdditionalName()
    {
        string result = additionalName;
        return result;
    }

    public void SetAdditionalName(string value)
    {
        additionalName = value;
    }

    public string GetFamilyName()
    {
        string result = familyName;
        return result;
    }

    public void SetFamilyName(string value)
    {
        familyName = value;
    }

    public string GetNameSuffix()
    {
        string result = nameSuffix;
        return result;
    }

    public void SetNameSuffix(string value)
    {
        nameSuffix = value;
    }

    public string GetNotes()
    {
        string result = notes;
        return result;
    }

    public void SetNotes(string value)
    {
        notes = value;
    }

    public string GetNickname()
    {
        string result = nickname;
        return result;
    }

    public void SetNickname(string value)
    {
        nickname = value;
    }

    public string GetBirthday()
    {
        string result = birthday;
        return result;
    }

    /// <summary>
    /// Null or empty input leaves the stored birthday unchanged rather than clearing it. Other
    /// input is passed through LB.v and then vU with the pattern "yyyy-MM-dd". If either call
    /// throws, the raw text is stored as given, so the field can hold text in another form.
    /// </summary>
    public void SetBirthday(string value)
    {
        if (value != null && !value.Equals(""))
            try
            {
                birthday = LB.v(value).vU("yyyy-MM-dd");
            }
            catch (Exception)
            {
                birthday = value;
            }
    }

    public string GetBillingInformation()
    {
        string result = billingInformation;
        return result;
    }

    public void SetBillingInformation(string value)
    {
        billingInformation = value;
    }

    public string GetGender()
    {
        string result = gender;
        return result;
    }

    public void SetGender(string value)
    {
        gender = value;
    }

    public string GetOrganizationName()
    {
        string result = organizationName;
        return result;
    }

    public void SetOrganizationName(string value)
    {
        organizationName = value;
    }

    public string GetOrganizationTitle()
    {
        string result = organizationTitle;
        return result;
    }

    public void SetOrganizationTitle(string value)
    {
        organizationTitle = value;
    }

    public string GetSelfLink()
    {
        string result = selfLink;
        return result;
    }

    public void SetSelfLink(string value)
    {
        selfLink = value;
    }

    public string GetEditLink()
    {
        string result = editLink;
        return result;
    }

    public void SetEditLink(string value)
    {
        editLink = value;
    }

    public string GetPhotoLink()
    {
        string result = photoLink;
        return result;
    }

    public void SetPhotoLink(string value)
    {
        photoLink = value;
    }

    /// <summary>
    /// Nothing is checked or deduplicated here, so the same address can be added twice and several
    /// entries can be flagged primary.
    /// </summary>
    public void AddEmail(string address, CwC type, bool primary)
    {
        emails.Add(new ContactEmail(address, type, primary));
    }

    public int GetEmailCount()
    {
        int result = emails.y();
        return result;
    }

    /// <summary>
    /// Entries to keep are copied to kept before the list is cleared, because Clear would otherwise
    /// lose them; kept is then passed to emails.m. Matching uses ReferenceEquals, so every entry
    /// whose type is the very same CwC instance passed in is removed, and no other entry is.
    /// </summary>
    public void RemoveEmails(CwC type)
    {
        CCz kept = new CCz();
        for (int index = 0; index < emails.y(); index++)
        {
            if (!ReferenceEquals(((ContactEmail)emails.x(index)).GetEmailType(), type))
                kept.Add(emails.x(index));
        }

        emails.Clear();
        emails.m(kept);
    }

    /// <summary>
    /// Scans from index 0 and breaks out to return true at the first primary entry. Running past
    /// emails.y() returns false, which is also the result for an empty list.
    /// </summary>
    public bool HasPrimaryEmail()
    {
        bool result = false;
        int index = 0;
        while (true)
        {
            if (index < emails.y())
            {
                if (((ContactEmail)emails.x(index)).IsPrimary())
                    break;
                index++;
                continue;
            }

            bool result2 = result;
            return result2;
        }

        result = true;
        return result;
    }

    public void AddInstantMessenger(string address, CwJ protocol, bool primary)
    {
        instantMessengers.Add(new ContactInstantMessenger(address, protocol, primary));
    }

    public int GetInstantMessengerCount()
    {
        int result = instantMessengers.y();
        return result;
    }

    /// <summary>
    /// Uses the same keep-then-clear filter as RemoveEmails, matched by reference on the CwJ
    /// protocol instance.
    /// </summary>
    public void RemoveInstantMessengers(CwJ protocol)
    {
        CCz kept = new CCz();
        for (int index = 0; index < instantMessengers.y(); index++)
        {
            if (!ReferenceEquals(((ContactInstantMessenger)instantMessengers.x(index)).GetProtocol(), protocol))
                kept.Add(instantMessengers.x(index));
        }

        instantMessengers.Clear();
        instantMessengers.m(kept);
    }

    /// <summary>
    /// Uses the same early-exit scan as HasPrimaryEmail, applied to the messenger list.
    /// </summary>
    public bool HasPrimaryInstantMessenger()
    {
        bool result = false;
        int index = 0;
        while (true)
        {
            if (index < instantMessengers.y())
            {
                if (((ContactInstantMessenger)instantMessengers.x(index)).IsPrimary())
                    break;
                index++;
                continue;
            }

            bool result2 = result;
            return result2;
        }

        result = true;
        return result;
    }

    public void AddPhoneNumber(string number, CwN type, bool primary)
    {
        phoneNumbers.Add(new ContactPhoneNumber(number, type, primary));
    }

    public int GetPhoneNumberCount()
    {
        int result = phoneNumbers.y();
        return result;
    }

    /// <summary>
    /// Uses the same keep-then-clear filter as RemoveEmails, matched by reference on the CwN
    /// instance.
    /// </summary>
    public void RemovePhoneNumbers(CwN type)
    {
        CCz kept = new CCz();
        for (int index = 0; index < phoneNumbers.y(); index++)
        {
            if (!ReferenceEquals(((ContactPhoneNumber)phoneNumbers.x(index)).GetPhoneType(), type))
                kept.Add(phoneNumbers.x(index));
        }

        phoneNumbers.Clear();
        phoneNumbers.m(kept);
    }

    public bool HasPrimaryPhoneNumber()
    {
        bool result = false;
        int index = 0;
        while (true)
        {
            if (index < phoneNumbers.y())
            {
                if (((ContactPhoneNumber)phoneNumbers.x(index)).IsPrimary())
                    break;
                index++;
                continue;
            }

            bool result2 = result;
            return result2;
        }

        result = true;
        return result;
    }

    /// <summary>
    /// Passes null for street, postcode, city, region and country, so WriteTo later writes null for
    /// those keys. ToXml reads only the formatted text and is unaffected.
    /// </summary>
    public void AddPostalAddress(string formattedAddress, CwC type, bool primary)
    {
        postalAddresses.Add(new ContactPostalAddress(formattedAddress, null, null, null, null, null, type, primary));
    }

    public void AddStructuredPostalAddress(string formattedAddress, string street, string postcode, string city, string region, string country, CwC type, bool primary)
    {
        postalAddresses.Add(new ContactPostalAddress(formattedAddress, street, postcode, city, region, country, type, primary));
    }

    public int GetPostalAddressCount()
    {
        int result = postalAddresses.y();
        return result;
    }

    public void RemovePostalAddresses(CwC type)
    {
        CCz kept = new CCz();
        for (int index = 0; index < postalAddresses.y(); index++)
        {
            if (!ReferenceEquals(((ContactPostalAddress)postalAddresses.x(index)).GetAddressType(), type))
                kept.Add(postalAddresses.x(index));
        }

        postalAddresses.Clear();
        postalAddresses.m(kept);
    }

    public bool HasPrimaryPostalAddress()
    {
        bool result = false;
        int index = 0;
        while (true)
        {
            if (index < postalAddresses.y())
            {
                if (((ContactPostalAddress)postalAddresses.x(index)).IsPrimary())
                    break;
                index++;
                continue;
            }

            bool result2 = result;
            return result2;
        }

        result = true;
        return result;
    }

    /// <summary>
    /// Group links stay unique: a link is added only when groups.Contains does not report it, so
    /// adding the same link twice leaves one entry.
    /// </summary>
    public void AddGroup(string groupLink)
    {
        if (!groups.Contains(groupLink))
            groups.Add(groupLink);
    }

    public int GetGroupCount()
    {
        int result = groups.y();
        return result;
    }

    public void ClearGroups()
    {
        groups.Clear();
    }

    public void AddWebsite(string href, CwD type, bool primary)
    {
        websites.Add(new ContactWebsite(href, type, primary));
    }

    public int GetWebsiteCount()
    {
        int result = websites.y();
        return result;
    }

    /// <summary>
    /// Uses the same keep-then-clear filter as RemoveEmails, matched by reference on the CwD
    /// instance.
    /// </summary>
    public void RemoveWebsites(CwD type)
    {
        CCz kept = new CCz();
        for (int index = 0; index < websites.y(); index++)
        {
            if (!ReferenceEquals(((ContactWebsite)websites.x(index)).GetWebsiteType(), type))
                kept.Add(websites.x(index));
        }

        websites.Clear();
        websites.m(kept);
    }

    public bool HasPrimaryWebsite()
    {
        bool result = false;
        int index = 0;
        while (true)
        {
            if (index < websites.y())
            {
                if (((ContactWebsite)websites.x(index)).IsPrimary())
                    break;
                index++;
                continue;
            }

            bool result2 = result;
            return result2;
        }

        result = true;
        return result;
    }

    public void AddRelation(string value, CwB type)
    {
        relations.Add(new ContactRelation(value, type));
    }

    public int GetRelationCount()
    {
        int result = relations.y();
        return result;
    }

    /// <summary>
    /// Relations have no HasPrimary counterpart because ContactRelation carries no primary flag.
    /// </summary>
    public void RemoveRelations(CwB type)
    {
        CCz kept = new CCz();
        for (int index = 0; index < relations.y(); index++)
        {
            if (!ReferenceEquals(((ContactRelation)relations.x(index)).GetRelationType(), type))
                kept.Add(relations.x(index));
        }

        relations.Clear();
        relations.m(kept);
    }

    /// <summary>
    /// Events are stored as Caz instances. RemoveEvents compares each instance's y() result, by
    /// reference, with the CwQ it is given.
    /// </summary>
    public void AddEvent(string value, CwQ type)
    {
        events.Add(new Caz(value, type));
    }

    public int GetEventCount()
    {
        int result = events.y();
        return result;
    }

    public void RemoveEvents(CwQ type)
    {
        CCz kept = new CCz();
        for (int index = 0; index < events.y(); index++)
        {
            if (!ReferenceEquals(((Caz)events.x(index)).y(), type))
                kept.Add(events.x(index));
        }

        events.Clear();
        events.m(kept);
    }

    public void AddUserDefinedField(string key, string value)
    {
        userDefinedFields.Add(new CwE(key, value));
    }

    /// <summary>
    /// Compares the v() text of each CwE with key after lowercasing both, so key "Color" removes
    /// every entry stored as "color" or "COLOR". Key must be non-null because ToLower is called on
    /// it.
    /// </summary>
    public void RemoveUserDefinedField(string key)
    {
        CCz kept = new CCz();
        for (int index = 0; index < userDefinedFields.y(); index++)
        {
            if (!((CwE)userDefinedFields.x(index)).v().ToLower().Equals(key.ToLower()))
                kept.Add(userDefinedFields.x(index));
        }

        userDefinedFields.Clear();
        userDefinedFields.m(kept);
    }

    public void AddExtendedProperty(string name, string value, Cwh kind)
    {
        extendedProperties.Add(new CwV(name, value, kind));
    }

    /// <summary>
    /// Uses the same case-insensitive match as RemoveUserDefinedField, on the v() text of each CwV;
    /// name must be non-null.
    /// </summary>
    public void RemoveExtendedProperty(string name)
    {
        CCz kept = new CCz();
        for (int index = 0; index < extendedProperties.y(); index++)
        {
            CwV property = (CwV)extendedProperties.x(index);
            if (!property.v().ToLower().Equals(name.ToLower()))
                kept.Add(property);
        }

        extendedProperties.Clear();
        extendedProperties.m(kept);
    }

    /// <summary>
    /// Full name, links, notes and organization values are always written, even when empty. Name
    /// parts, nickname, billing information, birthday and gender are written only when Lg.Qe does
    /// not hold for them. Lists follow in an order different from ToXml: events, groups, emails,
    /// phones, addresses, relations, websites, messengers, user-defined fields, then extended
    /// properties.
    /// </summary>
    public void WriteTo(Vsm row)
    {
        row.Gi("fullname", GetFullName());
        if (!Lg.Qe(namePrefix))
            row.Gi("namePrefix", GetNamePrefix());
        if (!Lg.Qe(givenName))
            row.Gi("givenName", GetGivenName());
        if (!Lg.Qe(additionalName))
            row.Gi("additionalName", GetAdditionalName());
        if (!Lg.Qe(familyName))
            row.Gi("familyName", GetFamilyName());
        if (!Lg.Qe(nameSuffix))
            row.Gi("nameSuffix", GetNameSuffix());
        if (!Lg.Qe(GetNickname()))
            row.Gi("nickname", GetNickname());
        if (!Lg.Qe(GetBillingInformation()))
            row.Gi("billinginfo", GetBillingInformation());
        if (!Lg.Qe(GetBirthday()))
            row.Gi("birthday", GetBirthday());
        if (!Lg.Qe(GetGender()))
            row.Gi("gender", GetGender());
        row.Gi("selflink", GetSelfLink());
        row.Gi("editlink", GetEditLink());
        row.Gi("photo", GetPhotoLink());
        row.Gi("notes", GetNotes());
        row.Gi("orgname", GetOrganizationName());
        row.Gi("orgtitle", GetOrganizationTitle());
        for (int index = 0; index < events.y(); index++)
            ((Caz)events.x(index)).v(row);

        // Each group link is written under the same "group#" key, so two groups mean two calls
        // with that key.
        for (int index = 0; index < groups.y(); index++)
            row.Gi("group#", (string)groups.x(index));

        for (int index = 0; index < emails.y(); index++)
            ((ContactEmail)emails.x(index)).WriteTo(row);

        for (int index = 0; index < phoneNumbers.y(); index++)
            ((ContactPhoneNumber)phoneNumbers.x(index)).WriteTo(row);

        for (int index = 0; index < postalAddresses.y(); index++)
            ((ContactPostalAddress)postalAddresses.x(index)).WriteTo(row);

        for (int index = 0; index < relations.y(); index++)
            ((ContactRelation)relations.x(index)).WriteTo(row);

        for (int index = 0; index < websites.y(); index++)
            ((ContactWebsite)websites.x(index)).WriteTo(row);

        for (int index = 0; index < instantMessengers.y(); index++)
            ((ContactInstantMessenger)instantMessengers.x(index)).WriteTo(row);

        for (int index = 0; index < userDefinedFields.y(); index++)
            ((CwE)userDefinedFields.x(index)).v(row);

        for (int index = 0; index < extendedProperties.y(); index++)
            ((CwV)extendedProperties.x(index)).Q(row);
    }

    /// <summary>
    /// All scalar fields start as empty strings, so the Equals("") calls in ToXml do not throw
    /// unless a setter has stored null.
    /// </summary>
    private string fullName = "";

    private string namePrefix = "";

    private string givenName = "";

    private string additionalName = "";

    private string familyName = "";

    private string nameSuffix = "";

    private string notes = "";

    private string nickname = "";

    private string billingInformation = "";

    private string birthday = "";

    private string gender = "";

    private string organizationName = "";

    private string organizationTitle = "";

    private string selfLink = "";

    private string editLink = "";

    private string photoLink = "";

    /// <summary>
    /// The ten lists below each hold only the type their Add method inserts, and both ToXml and
    /// WriteTo cast elements back to that type.
    /// </summary>
    private CCz emails = new CCz();

    private CCz instantMessengers = new CCz();

    private CCz phoneNumbers = new CCz();

    private CCz postalAddresses = new CCz();

    /// <summary>
    /// Holds bare link strings rather than wrapper objects, and AddGroup keeps them free of
    /// duplicates.
    /// </summary>
    private CCz groups = new CCz();

    private CCz websites = new CCz();

    private CCz relations = new CCz();

    private CCz events = new CCz();

    private CCz userDefinedFields = new CCz();

    private CCz extendedProperties = new CCz();
}
