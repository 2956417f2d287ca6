/*
 * Turns contacts and contact-group XML feeds into output rows. ReadFeed walks either a whole feed
 * or a single entry through the shared Navigator. For each entry it writes the id, update time and
 * title, then hands off to ReadContact or ReadGroup, and those call the per-element Read helpers.
 * The helpers all depend on one cursor rule: each one steps from the current entry into a numbered
 * child element and steps back out before returning. That lets the caller's child-index loop carry
 * on where it was. A separate method sends a conditional request against an edit link taken from
 * the inputs.
 */
namespace QueryEngine
{
    using System;

    /// <summary>
    /// Parses contact and group feeds through an XmlFlattener cursor held in Navigator, which must
    /// be assigned before any read method runs. Output goes to a RequestContext2 via SetOutput, and
    /// Report marks each finished entry.
    /// </summary>
    internal class ContactsFeedParser : GoogleServiceClient
    {
        /// <summary>
        /// Builds the full contacts feed address for a user by plain concatenation, with no
        /// escaping of the user value; passing "default" yields exactly DefaultContactsUrl.
        /// </summary>
        public static string ContactUrl(string user)
        {
            string url = "https://www.google.com/m8/feeds/contacts/" + user + "/full";
            return url;
        }

        /// <summary>
        /// Returns how many entries were read from a feed. When isFeed is false it reads one entry
        /// and returns 0, because entryCount is only incremented inside the feed branch. The mode
        /// argument picks contact or group parsing by comparing it with ContactMode and GroupMode;
        /// any other value writes only the common fields.
        /// </summary>
        protected internal int ReadFeed(RequestContext2 context, int mode, bool isFeed)
        {
            // The cursor has to start at the document root element, since every later relative
            // move (entry[n], "..") is resolved from here.
            if (isFeed)
            {
                Navigator.MoveTo("/feed");
            }
            else
            {
                Navigator.MoveTo("/entry");
            }

            // The paging values start empty, and they are only filled if their elements come
            // before the first entry. Entries that appear earlier get empty paging outputs.
            int entryCount = 0;
            string totalResults = "";
            string startIndex = "";
            string itemsPerPage = "";
            // GetChildCount and GetChildName(i) are evaluated against the current cursor, so each
            // entry branch must return the cursor to the feed element before the next iteration.
            for (int i = 0; i < Navigator.GetChildCount(); i++)
            {
                string name = Navigator.GetChildName(i);
                string value = Navigator.GetChildValue(i);
                if (isFeed)
                {
                    // Paging elements are only remembered here; they are emitted per entry by
                    // WritePaging so every entry row carries them.
                    if (name.Equals("openSearch:totalResults"))
                    {
                        totalResults = value;
                    }
                    else if (name.Equals("openSearch:startIndex"))
                    {
                        startIndex = value;
                    }
                    else if (name.Equals("openSearch:itemsPerPage"))
                    {
                        itemsPerPage = value;
                    }
                    else if (name.Equals("entry"))
                    {
                        // XPath positions are 1-based, so the nth entry seen (entryCount counting
                        // from 0) is selected as entry[entryCount + 1]. For example, the third
                        // entry child becomes entry[3].
                        Navigator.MoveTo("./entry[" + (entryCount + 1) + "]");
                        // The etag is read as an attribute of the entry element itself, which is
                        // why it is taken right after moving into the entry.
                        context.SetOutput("etag", Navigator.GetAttribute("etag"));
                        // Only id, updated and title are handled here; every other child of the
                        // entry is left to ReadContact or ReadGroup.
                        for (int j = 0; j < Navigator.GetChildCount(); j++)
                        {
                            string entryName = Navigator.GetChildName(j);
                            string entryValue = Navigator.GetChildValue(j);
                            if (entryName.Equals("id"))
                            {
                                context.SetOutput("id", entryValue);
                            }
                            else if (entryName.Equals("updated"))
                            {
                                // The raw timestamp text is passed through ConvertDate before it
                                // is output.
                                context.SetOutput("updated", this.ConvertDate(entryValue));
                            }
                            else if (entryName.Equals("title"))
                            {
                                context.SetOutput("rss:title", entryValue);
                            }
                        }

                        if (mode == ContactMode)
                        {
                            // The current path is passed in, so ReadContact's own path check finds
                            // the cursor already in place and does not move it.
                            ContactEntry contact = ReadContact(context, Navigator.GetCurrentPath());
                            contact.WriteProperties(context);
                        }
                        else if (mode == GroupMode)
                        {
                            GroupEntry group = ReadGroup(context, Navigator.GetCurrentPath());
                            group.WriteProperties(context);
                        }

                        // Paging is written after the entry properties and before Report, so each
                        // reported entry carries the totals captured so far.
                        WritePaging(context, totalResults, startIndex, itemsPerPage);
                        // Report is called once per entry, after all of that entry's outputs have
                        // been set.
                        Report();
                        entryCount++;
                        // Returns to the feed element so the outer loop's child index i again
                        // refers to feed children.
                        Navigator.MoveTo("..");
                    }
                }
                else
                {
                    // Single-entry mode: the cursor is already on the entry, so its direct
                    // children are id, updated and title.
                    if (name.Equals("id"))
                    {
                        context.SetOutput("id", value);
                    }
                    else if (name.Equals("updated"))
                    {
                        context.SetOutput("updated", this.ConvertDate(value));
                    }
                    else if (name.Equals("title"))
                    {
                        context.SetOutput("rss:title", value);
                    }
                }
            }

            // For a single entry, the etag and the contact or group details are read only after
            // the child loop, and then one Report finishes it. No paging is written in this case.
            if (!isFeed)
            {
                context.SetOutput("etag", Navigator.GetAttribute("etag"));
                if (mode == ContactMode)
                {
                    ContactEntry contact = ReadContact(context, Navigator.GetCurrentPath());
                    contact.WriteProperties(context);
                }
                else if (mode == GroupMode)
                {
                    GroupEntry group = ReadGroup(context, Navigator.GetCurrentPath());
                    group.WriteProperties(context);
                }

                Report();
            }

            // Counts only entry elements; paging elements and other children are not counted.
            return entryCount;
        }

        /// <summary>
        /// Writes the three paging values as received, then computes the next start index from
        /// their integer forms; text that cannot be parsed counts as 0.
        /// </summary>
        private void WritePaging(RequestContext2 context, string totalResults, string startIndex, string itemsPerPage)
        {
            context.SetOutput("totalresults", totalResults);
            context.SetOutput("startindex", startIndex);
            context.SetOutput("itemsperpage", itemsPerPage);
            int total = StringUtil.ToInt(totalResults, 0);
            int start = StringUtil.ToInt(startIndex, 0);
            int perPage = StringUtil.ToInt(itemsPerPage, 0);
            // A next index is only emitted while the next page would start at or before the total.
            // With total 25 and 10 per page, start 11 gives nextindex 21, while start 21 gives 31
            // and no nextindex. If all three inputs are empty, 0 + 0 <= 0 holds, so nextindex
            // becomes "0".
            if (start + perPage <= total)
            {
                context.SetOutput("nextindex", string.Empty + (start + perPage));
            }
        }

        /// <summary>
        /// Appends parameters as a query string in the order the key enumerator yields them; a null
        /// or empty collection returns the url unchanged. Keys are added as they are, and only the
        /// values go through StringUtil.UrlEncode. The method always begins with "?", so it expects
        /// a url without an existing query.
        /// </summary>
        protected internal string AppendQueryParameters(string url, HeaderCollection parameters)
        {
            if (parameters != null && parameters.Count() > 0)
            {
                url += "?";
                AttributeEnumerator keys = parameters.GetKeys();
                while (keys.MoveNext())
                {
                    string key = (string)keys.Current();
                    string value = (string)parameters.Get(key);
                    // Every pair after the first is prefixed with "&". For example, keys
                    // max-results=10 and start-index=11 give "?max-results=10&start-index=11".
                    if (!url.EndsWith("?"))
                    {
                        url += "&";
                    }

                    url = url + key + "=" + StringUtil.UrlEncode(value);
                }
            }

            return url;
        }

        /// <summary>
        /// Reads the next gd:email child of the current entry into the contact; it is called once
        /// per gd:email element the caller meets.
        /// </summary>
        private void ReadEmail(ContactEntry contact)
        {
            // The contact's current email count picks the element, so the position only stays
            // right if each earlier gd:email was added. After two emails, the count is 2 and the
            // cursor moves to gd:email[3].
            int index = contact.EmailCount();
            Navigator.MoveTo("./gd:email[" + (index + 1) + "]");
            string address = Navigator.GetAttribute("address");
            EmailType type = EmailType.Home;
            string rel = Navigator.GetAttribute("rel");
            // A rel attribute takes priority; label is used only when rel is empty. The Home type
            // stays when both are empty.
            if (StringUtil.IsEmpty(rel))
            {
                rel = Navigator.GetAttribute("label");
            }

            if (!StringUtil.IsEmpty(rel))
            {
                type = EmailType.Parse(rel);
            }

            // A missing or unparsable primary attribute is treated as false.
            bool primary = StringUtil.ToBool(Navigator.GetAttribute("primary"), false);
            contact.AddEmail(address, type, primary);
            // Steps back to the entry so the caller's child loop keeps its position.
            Navigator.MoveTo("..");
        }

        /// <summary>
        /// Reads the next gd:phoneNumber into the contact, using the same count-based position and
        /// rel/label fallback as ReadEmail.
        /// </summary>
        private void ReadPhone(ContactEntry contact)
        {
            int index = contact.PhoneCount();
            Navigator.MoveTo("./gd:phoneNumber[" + (index + 1) + "]");
            // Unlike email, the number comes from the element's text rather than from an
            // attribute.
            string number = Navigator.GetValue();
            PhoneType type = PhoneType.Home;
            string rel = Navigator.GetAttribute("rel");
            if (StringUtil.IsEmpty(rel))
            {
                rel = Navigator.GetAttribute("label");
            }

            if (!StringUtil.IsEmpty(rel))
            {
                type = PhoneType.Parse(rel);
            }

            bool primary = StringUtil.ToBool(Navigator.GetAttribute("primary"), false);
            contact.AddPhone(number, type, primary);
            Navigator.MoveTo("..");
        }

        /// <summary>
        /// Reads the next gd:structuredPostalAddress; its type is resolved from rel or label with
        /// EmailType.Parse, and it defaults to Home.
        /// </summary>
        private void ReadAddress(ContactEntry contact)
        {
            int index = contact.AddressCount();
            Navigator.MoveTo("./gd:structuredPostalAddress[" + (index + 1) + "]");
            EmailType type = EmailType.Home;
            string rel = Navigator.GetAttribute("rel");
            if (StringUtil.IsEmpty(rel))
            {
                rel = Navigator.GetAttribute("label");
            }

            if (!StringUtil.IsEmpty(rel))
            {
                type = EmailType.Parse(rel);
            }

            bool primary = StringUtil.ToBool(Navigator.GetAttribute("primary"), false);
            string formattedAddress = "";
            string street = "";
            string postcode = "";
            string city = "";
            string region = "";
            string country = "";
            // Each address part is taken from a direct child element. Parts that are absent stay
            // empty strings rather than null, and unknown children are ignored.
            for (int i = 0; i < Navigator.GetChildCount(); i++)
            {
                string name = Navigator.GetChildName(i);
                string value = Navigator.GetChildValue(i);
                if (name.Equals("gd:formattedAddress"))
                {
                    formattedAddress = value;
                }
                else if (name.Equals("gd:street"))
                {
                    street = value;
                }
                else if (name.Equals("gd:postcode"))
                {
                    postcode = value;
                }
                else if (name.Equals("gd:city"))
                {
                    city = value;
                }
                else if (name.Equals("gd:region"))
                {
                    region = value;
                }
                else if (name.Equals("gd:country"))
                {
                    country = value;
                }
            }

            // All six parts are passed together, including any that stayed empty, along with the
            // resolved type and primary flag.
            contact.AddAddressDetailed(formattedAddress, street, postcode, city, region, country, type, primary);
            Navigator.MoveTo("..");
        }

        /// <summary>
        /// Reads the next gContact:relation, using its text as the related name; the type defaults
        /// to Spouse when neither rel nor label is set.
        /// </summary>
        private void ReadRelation(ContactEntry contact)
        {
            int index = contact.RelationCount();
            Navigator.MoveTo("./gContact:relation[" + (index + 1) + "]");
            string value = Navigator.GetValue();
            RelationType type = RelationType.Spouse;
            string rel = Navigator.GetAttribute("rel");
            if (StringUtil.IsEmpty(rel))
            {
                rel = Navigator.GetAttribute("label");
            }

            if (!StringUtil.IsEmpty(rel))
            {
                type = RelationType.Parse(rel);
            }

            contact.AddRelation(value, type);
            Navigator.MoveTo("..");
        }

        /// <summary>
        /// Reads the next gContact:website, whose address is in the href attribute; the type
        /// defaults to Home.
        /// </summary>
        private void ReadWebsite(ContactEntry contact)
        {
            int index = contact.WebsiteCount();
            Navigator.MoveTo("./gContact:website[" + (index + 1) + "]");
            string href = Navigator.GetAttribute("href");
            bool primary = StringUtil.ToBool(Navigator.GetAttribute("primary"), false);
            WebsiteType type = WebsiteType.Home;
            string rel = Navigator.GetAttribute("rel");
            if (StringUtil.IsEmpty(rel))
            {
                rel = Navigator.GetAttribute("label");
            }

            if (!StringUtil.IsEmpty(rel))
            {
                type = WebsiteType.Parse(rel);
            }

            contact.AddWebsite(href, type, primary);
            Navigator.MoveTo("..");
        }

        /// <summary>
        /// Records the href of the next gContact:groupMembershipInfo as a group id of the contact;
        /// the position comes from GroupIdCount.
        /// </summary>
        private void ReadGroupMembership(ContactEntry contact)
        {
            int index = contact.GroupIdCount();
            Navigator.MoveTo("./gContact:groupMembershipInfo[" + (index + 1) + "]");
            string href = Navigator.GetAttribute("href");
            contact.AddGroupId(href);
            Navigator.MoveTo("..");
        }

        /// <summary>
        /// Reads the next gd:im. Its type comes only from the protocol attribute, with no label
        /// fallback, and it defaults to GoogleTalk when that attribute is empty.
        /// </summary>
        private void ReadIm(ContactEntry contact)
        {
            int index = contact.ImCount();
            Navigator.MoveTo("./gd:im[" + (index + 1) + "]");
            ImProtocol protocol = ImProtocol.GoogleTalk;
            string protocolName = Navigator.GetAttribute("protocol");
            if (!StringUtil.IsEmpty(protocolName))
            {
                protocol = ImProtocol.Parse(protocolName);
            }

            bool primary = StringUtil.ToBool(Navigator.GetAttribute("primary"), false);
            string address = Navigator.GetAttribute("address");
            contact.AddIm(address, protocol, primary);
            Navigator.MoveTo("..");
        }

        /// <summary>
        /// Reads the next gContact:event. Its position is taken from GroupMembershipCount, so it
        /// advances only as AddGroupMembership adds items.
        /// </summary>
        private void ReadEvent(ContactEntry contact)
        {
            int index = contact.GroupMembershipCount();
            Navigator.MoveTo("./gContact:event[" + (index + 1) + "]");
            string startTime = "";
            // Only the first gd:when child is used; its startTime is taken and the loop stops. If
            // there is no gd:when, the start time stays empty.
            for (int i = 0; i < Navigator.GetChildCount(); i++)
            {
                string name = Navigator.GetChildName(i);
                if (name.Equals("gd:when"))
                {
                    Navigator.MoveTo("./gd:when");
                    startTime = Navigator.GetAttribute("startTime");
                    Navigator.MoveTo("..");
                    break;
                }
            }

            EventType type = EventType.Anniversary;
            string rel = Navigator.GetAttribute("rel");
            if (StringUtil.IsEmpty(rel))
            {
                rel = Navigator.GetAttribute("label");
            }

            if (!StringUtil.IsEmpty(rel))
            {
                type = EventType.Parse(rel);
            }

            contact.AddGroupMembership(startTime, type);
            Navigator.MoveTo("..");
        }

        /// <summary>
        /// Adds the indexed gContact:userDefinedField to the contact when its key is among the
        /// requested fields. The index is the caller's 0-based count of such elements.
        /// </summary>
        private void ReadUserDefinedField(ContactEntry contact, RequestContext2 context, int index)
        {
            // ContactEditor instances always take every field. Other callers use the
            // comma-separated "userdefinedfields" input, and an empty input also means every
            // field.
            string fieldList = this is ContactEditor ? "ALL" : StringUtil.DefaultIfEmpty(context.GetInput("userdefinedfields"), "ALL");
            CellBatch fields = SplitList(fieldList);
            // If the list splits into no items, for example an input of only commas, the cursor
            // never moves and nothing is added.
            if (fields.Count() > 0)
            {
                // ALL only acts as a wildcard when it is the single item and spelled in upper
                // case; "ALL,Team" is treated as two field names.
                bool all = fields.Count() == 1 && fields.Get(0).Equals("ALL");
                Navigator.MoveTo("./gContact:userDefinedField[" + (index + 1) + "]");
                string key = Navigator.GetAttribute("key");
                if (!StringUtil.IsEmpty(key))
                {
                    bool wanted = false;
                    for (int i = 0; i < fields.Count(); i++)
                    {
                        // Names are compared case-insensitively. For example, the input "Nick,
                        // Team" becomes ["Nick","Team"], and a key "team" matches the second item.
                        if (all || fields.Get(i).ToString().ToLower().Equals(key.ToLower()))
                        {
                            wanted = true;
                            break;
                        }
                    }

                    if (wanted)
                    {
                        string value = Navigator.GetAttribute("value");
                        contact.AddExtraProperty(key, value);
                    }
                }

                // Stepping back happens only inside the non-empty branch, matching the single
                // MoveTo into the element above.
                Navigator.MoveTo("..");
            }
        }

        /// <summary>
        /// Adds the indexed gd:extendedProperty to a contact or group when its name is requested.
        /// It works like ReadUserDefinedField but uses the "extendedproperties" input.
        /// </summary>
        private void ReadExtendedProperty(EntryBase entry, RequestContext2 context, int index)
        {
            // Both ContactEditor and ContactGroupEditor bypass the input and take every property.
            string propertyList = this is ContactEditor || this is ContactGroupEditor ? "ALL" : StringUtil.DefaultIfEmpty(context.GetInput("extendedproperties"), "ALL");
            CellBatch properties = SplitList(propertyList);
            if (properties.Count() > 0)
            {
                bool all = properties.Count() == 1 && properties.Get(0).Equals("ALL");
                Navigator.MoveTo("./gd:extendedProperty[" + (index + 1) + "]");
                string name = Navigator.GetAttribute("name");
                if (!StringUtil.IsEmpty(name))
                {
                    bool wanted = false;
                    for (int i = 0; i < properties.Count(); i++)
                    {
                        if (all || properties.Get(i).ToString().ToLower().Equals(name.ToLower()))
                        {
                            wanted = true;
                            break;
                        }
                    }

                    if (wanted)
                    {
                        string value = null;
                        ExtendedPropertyType type = ExtendedPropertyType.KeyValuePair;
                        // A value attribute makes the property a key/value pair; the loop stops at
                        // the first one found.
                        for (int i = 0; i < Navigator.GetAttributeCount(); i++)
                        {
                            string attributeName = Navigator.GetAttributeName(i);
                            if (attributeName.Equals("value"))
                            {
                                type = ExtendedPropertyType.KeyValuePair;
                                value = Navigator.GetAttributeValue(i);
                                break;
                            }
                        }

                        // Without a value attribute the property is treated as an XML blob. If the
                        // element has children, the inner XML of the first child is used;
                        // otherwise the element's own text is used.
                        if (value == null)
                        {
                            type = ExtendedPropertyType.XmlBlob;
                            if (Navigator.GetChildCount() > 0)
                            {
                                // Only the first child is read, so later sibling children of the
                                // property are not part of the stored value.
                                Navigator.MoveTo("./" + Navigator.GetChildName(0));
                                value = Navigator.GetInnerXml();
                                Navigator.MoveTo("..");
                            }
                            else
                            {
                                value = Navigator.GetValue();
                            }
                        }

                        entry.AddCustomField(name, value, type);
                    }
                }

                Navigator.MoveTo("..");
            }
        }

        /// <summary>
        /// Splits a comma-separated list into trimmed, non-empty items. Null or empty input yields
        /// an empty batch.
        /// </summary>
        private CellBatch SplitList(string list)
        {
            CellBatch items = new CellBatch();
            if (list != null && !list.Equals(""))
            {
                if (!StringUtil.IsEmpty(list))
                {
                    string[] parts = StringUtil2.Split(list, ",");
                    for (int i = 0; i < parts.Length; i++)
                    {
                        if (!StringUtil.IsEmpty(parts[i]))
                        {
                            // Items are trimmed, so " Team " becomes "Team". Items that
                            // StringUtil.IsEmpty rejects are skipped, so "a,,b" gives two items.
                            items.Add(parts[i].Trim());
                        }
                    }
                }
            }

            return items;
        }

        /// <summary>
        /// Moves to path and copies the named attribute's trimmed value into result[0]; the
        /// one-element array stands in for an out parameter. The cursor stays at path afterwards.
        /// </summary>
        internal bool TryReadField(string path, string attributeName, string[] result)
        {
            bool found = false;
            // result[0] is cleared first so that a miss or an exception leaves it empty.
            result[0] = "";
            // Any exception from the move or the attribute reads is swallowed, so the method just
            // returns whether the attribute was found.
            try
            {
                Navigator.MoveTo(path);
                for (int i = 0; i < Navigator.GetAttributeCount(); i++)
                {
                    string value = Navigator.GetAttributeValue(i);
                    string name = Navigator.GetAttributeName(i);
                    if (name.Equals(attributeName))
                    {
                        result[0] = value.Trim();
                        found = true;
                    }
                }
            }
            catch (Exception)
            {
            }

            return found;
        }

        /// <summary>
        /// Builds a ContactEntry from the children of the entry at path, dispatching each child
        /// element by name. Repeated elements are handed to the Read helpers, which find their own
        /// position.
        /// </summary>
        internal ContactEntry ReadContact(RequestContext2 context, string path)
        {
            ContactEntry contact = new ContactEntry();
            // Moving only when the path differs lets ReadFeed call this with the cursor already on
            // the entry.
            if (!Navigator.GetCurrentPath().Equals(path))
            {
                Navigator.MoveTo(path);
            }

            // Links are selected by 1-based XPath position, so this counter starts at 1. The
            // user-field and property counters start at 0 because their helpers add 1 themselves.
            int linkIndex = 1;
            int userFieldIndex = 0;
            int propertyIndex = 0;
            // Child names without a branch below are ignored, so unknown elements do not stop
            // parsing.
            for (int i = 0; i < Navigator.GetChildCount(); i++)
            {
                string name = Navigator.GetChildName(i);
                string value = Navigator.GetChildValue(i);
                if (name.Equals("gd:name"))
                {
                    // Name parts are read from inside gd:name, then the cursor returns so the
                    // outer index i still refers to entry children.
                    Navigator.MoveTo("./gd:name");
                    for (int j = 0; j < Navigator.GetChildCount(); j++)
                    {
                        string part = Navigator.GetChildName(j);
                        string partValue = Navigator.GetChildValue(j);
                        if (part.Equals("gd:fullName"))
                        {
                            contact.SetFullName(partValue);
                        }
                        else if (part.Equals("gd:namePrefix"))
                        {
                            contact.SetNamePrefix(partValue);
                        }
                        else if (part.Equals("gd:givenName"))
                        {
                            contact.SetGivenName(partValue);
                        }
                        else if (part.Equals("gd:additionalName"))
                        {
                            contact.SetAdditionalName(partValue);
                        }
                        else if (part.Equals("gd:familyName"))
                        {
                            contact.SetFamilyName(partValue);
                        }
                        else if (part.Equals("gd:nameSuffix"))
                        {
                            contact.SetNameSuffix(partValue);
                        }
                    }

                    Navigator.MoveTo("..");
                }
                else if (name.Equals("gContact:billingInformation"))
                {
                    contact.SetBillingInfo(value);
                }
                else if (name.Equals("gContact:birthday"))
                {
                    // Birthday and gender are stored in attributes (when and value), so the cursor
                    // enters the element to read them and then leaves.
                    Navigator.MoveTo("./gContact:birthday");
                    contact.SetBirthday(Navigator.GetAttribute("when"));
                    Navigator.MoveTo("..");
                }
                else if (name.Equals("gContact:gender"))
                {
                    Navigator.MoveTo("./gContact:gender");
                    contact.SetGender(Navigator.GetAttribute("value"));
                    Navigator.MoveTo("..");
                }
                else if (name.Equals("gd:organization"))
                {
                    Navigator.MoveTo("./gd:organization");
                    for (int j = 0; j < Navigator.GetChildCount(); j++)
                    {
                        string part = Navigator.GetChildName(j);
                        string partValue = Navigator.GetChildValue(j);
                        if (part.Equals("gd:orgName"))
                        {
                            contact.SetOrgName(partValue);
                        }
                        else if (part.Equals("gd:orgTitle"))
                        {
                            contact.SetOrgTitle(partValue);
                        }
                    }

                    Navigator.MoveTo("..");
                }
                else if (name.Equals("gContact:nickname"))
                {
                    contact.SetNickname(value);
                }
                else if (name.Equals("content"))
                {
                    contact.SetContent(value);
                }
                else if (name.Equals("link"))
                {
                    // Each link element is visited in order. Only self, edit and the photo rel are
                    // stored, but linkIndex is incremented for every link so the position stays
                    // aligned.
                    Navigator.MoveTo("./link[" + linkIndex + "]");
                    string rel = Navigator.GetAttribute("rel");
                    if (!StringUtil.IsEmpty(rel))
                    {
                        if (rel.Equals("self"))
                        {
                            contact.SetSelfLink(Navigator.GetAttribute("href"));
                        }
                        else if (rel.Equals("edit"))
                        {
                            contact.SetEditLink(Navigator.GetAttribute("href"));
                        }
                        else if (rel.Equals("http://schemas.google.com/contacts/2008/rel#photo"))
                        {
                            contact.SetPhotoLink(Navigator.GetAttribute("href"));
                        }
                    }

                    linkIndex++;
                    Navigator.MoveTo("..");
                }
                else if (name.Equals("gd:email"))
                {
                    ReadEmail(contact);
                }
                else if (name.Equals("gd:phoneNumber"))
                {
                    ReadPhone(contact);
                }
                else if (name.Equals("gd:structuredPostalAddress"))
                {
                    ReadAddress(contact);
                }
                else if (name.Equals("gContact:relation"))
                {
                    ReadRelation(contact);
                }
                else if (name.Equals("gContact:website"))
                {
                    ReadWebsite(contact);
                }
                else if (name.Equals("gContact:event"))
                {
                    ReadEvent(contact);
                }
                else if (name.Equals("gContact:groupMembershipInfo"))
                {
                    ReadGroupMembership(contact);
                }
                else if (name.Equals("gd:im"))
                {
                    ReadIm(contact);
                }
                else if (name.Equals("gContact:userDefinedField"))
                {
                    // The running count is passed in, so the nth gContact:userDefinedField is read
                    // as position n+1 whether or not it is kept.
                    this.ReadUserDefinedField(contact, context, userFieldIndex);
                    userFieldIndex++;
                }
                else if (name.Equals("gd:extendedProperty"))
                {
                    // The property counter also advances for properties that ReadExtendedProperty
                    // skips, which keeps later positions correct.
                    this.ReadExtendedProperty(contact, context, propertyIndex);
                    propertyIndex++;
                }
            }

            return contact;
        }

        /// <summary>
        /// Builds a GroupEntry from the entry at path. It keeps the title, the self and edit links,
        /// the system-group flag and the extended properties.
        /// </summary>
        internal GroupEntry ReadGroup(RequestContext2 context, string path)
        {
            GroupEntry group = new GroupEntry();
            if (!Navigator.GetCurrentPath().Equals(path))
            {
                Navigator.MoveTo(path);
            }

            int linkIndex = 1;
            int propertyIndex = 0;
            for (int i = 0; i < Navigator.GetChildCount(); i++)
            {
                string name = Navigator.GetChildName(i);
                string value = Navigator.GetChildValue(i);
                if (name.Equals("title"))
                {
                    // The title is split on ": ", and a leading "System Group" part is dropped.
                    // For example, "System Group: Friends" yields "Friends", while "Work:
                    // Projects" is kept whole.
                    string[] titleParts = StringUtil2.Split(value, ": ");
                    if (titleParts.Length > 1 && titleParts[0].Equals("System Group"))
                    {
                        group.SetTitle(titleParts[1]);
                    }
                    else
                    {
                        group.SetTitle(value);
                    }
                }
                else if (name.Equals("link"))
                {
                    Navigator.MoveTo("./link[" + linkIndex + "]");
                    string rel = Navigator.GetAttribute("rel");
                    if (!StringUtil.IsEmpty(rel))
                    {
                        if (rel.Equals("self"))
                        {
                            group.SetSelfLink(Navigator.GetAttribute("href"));
                        }
                        else if (rel.Equals("edit"))
                        {
                            group.SetEditLink(Navigator.GetAttribute("href"));
                        }
                    }

                    linkIndex++;
                    Navigator.MoveTo("..");
                }
                else if (name.Equals("gContact:systemGroup"))
                {
                    // Only the presence of gContact:systemGroup matters; its attributes are not
                    // read.
                    group.SetSystemGroup(true);
                }
                else if (name.Equals("gd:extendedProperty"))
                {
                    this.ReadExtendedProperty(group, context, propertyIndex);
                    propertyIndex++;
                }
            }

            return group;
        }

        /// <summary>
        /// Sends a request to the edit link from the inputs using the client's DeleteVerb, with no
        /// body, an If-Match header and the "3.0" argument. It then writes editlink and success and
        /// flushes one output row.
        /// </summary>
        internal void UpdateContact(RequestContext2 context)
        {
            // The context is stored in settings before AuthorizeService runs.
            settings = context;
            string url = AuthorizeService(context, ContactsProjection);
            string editLink = context.GetInput("editlink");
            // A missing edit link throws before any request is sent, so no output is written in
            // that case.
            if (StringUtil.IsEmpty(editLink))
            {
                throw new TimeParseException("EditLink parameter must be specified");
            }

            string etag = context.GetInput("etag");
            HeaderCollection headers = new HeaderCollection();
            // When an etag is supplied it goes into If-Match. Otherwise "*" is sent, which under
            // HTTP matches any current version of the resource.
            if (!StringUtil.IsEmpty(etag))
            {
                headers.Set("If-Match", etag);
            }
            else
            {
                headers.Set("If-Match", "*");
            }

            // Success is only written after this call returns, so an exception thrown here leaves
            // no success output.
            SendRequestWithContentType(GoogleServiceClient.DeleteVerb, null, url, editLink, headers, "3.0");
            context.SetOutput("editlink", editLink);
            context.SetOutput("success", "true");
            // Exactly one row is flushed per call.
            context.FlushRow();
        }

        /// <summary>
        /// Shared cursor over the parsed XML. Every Read method moves it and relies on the others
        /// leaving it where they found it, so it must be set before parsing starts.
        /// </summary>
        protected internal XmlFlattener Navigator = null;
        /// <summary>
        /// Passed to AuthorizeService when the request is prepared.
        /// </summary>
        public static readonly string ContactsProjection = "cp";
        public static readonly string DefaultContactsUrl = "https://www.google.com/m8/feeds/contacts/default/full";
        public static readonly string DefaultGroupsUrl = "https://www.google.com/m8/feeds/groups/default/full";
        /// <summary>
        /// ContactMode and GroupMode are the two mode values ReadFeed compares against to choose
        /// ReadContact or ReadGroup.
        /// </summary>
        public static readonly int ContactMode = 0;
        public static readonly int GroupMode = 1;
        /// <summary>
        /// Declares the output columns with a description for each, as a string of output elements.
        /// The trailing # on some names marks columns that repeat.
        /// </summary>
        protected internal static string OutputSchema = "<output name=etag                        desc='Note, the quotation marks are part of the etag.' /><output name=id                          desc='The id of the contact.' /><output name=updated                     desc='The last update time.' /><output name=fullname                    desc='The full name of the contact.' /><output name=nameprefix                  desc='The name prefix of the contact.' /><output name=givenname                   desc='The first name of the contact.' /><output name=additionalname              desc='The middle name of the contact.' /><output name=familyname                  desc='The last name of the contact.' /><output name=namesuffix                  desc='The name suffix of the contact.' /><output name=nickname                    desc='The nickname of the contact.' /><output name=billinginfo                 desc='The billing information of the contact.' /><output name=birthday                    desc='The birthday of the contact.' /><output name=gender                      desc='The gender of the person represented by the contact.' /><output name=notes                       desc='The notes added for the contact.' /><output name=orgname                     desc='The name of the organization the contact belongs to.' /><output name=orgtitle                    desc='The title of the contact in the organization.' /><output name=photo                       desc='The photo link of the contact.' /><output name=event_customtype#           desc='The custom event type of the contact.' /><output name=event_custom#               desc='The custom event value of the contact.' /><output name=event_anniversary#          desc='The anniversaries of the contact.' /><output name=group#                      desc='The group the contact belongs to.' /><output name=email_home#                 desc='The home email of the contact.' /><output name=email_work#                 desc='The work email of the contact.' /><output name=email_customtype#           desc='The custom email type of the contact.' /><output name=email_custom#               desc='The custom email value of the contact.' /><output name=phonenumber_home#           desc='The home phone number of the contact.' /><output name=phonenumber_work#           desc='The work phone number of the contact.' /><output name=phonenumber_mobile#         desc='The mobile phone number of the contact.' /><output name=phonenumber_googlevoice#    desc='The google voice phone number of the contact.' /><output name=phonenumber_customtype#     desc='The custom phone number type of the contact.' /><output name=phonenumber_custom#         desc='The custom phone number value of the contact.' /><output name=homefax#                    desc='The home fax of the contact.' /><output name=workfax#                    desc='The work fax of the contact.' /><output name=pager#                      desc='The pager of the contact.' /><output name=address_home#               desc='The home address of the contact.' /><output name=address_home_city#          desc='The home city of the contact.' /><output name=address_home_country#       desc='The home country of the contact.' /><output name=address_home_postcode#      desc='The home postcode of the contact.' /><output name=address_home_region#        desc='The home region of the contact.' /><output name=address_home_street#        desc='The home street of the contact.' /><output name=address_work#               desc='The work address of the contact.' /><output name=address_work_city#          desc='The work city of the contact.' /><output name=address_work_country#       desc='The work country of the contact.' /><output name=address_work_postcode#      desc='The work postcode of the contact.' /><output name=address_work_region#        desc='The work region of the contact.' /><output name=address_work_street#        desc='The work street of the contact.' /><output name=address_customtype#         desc='The custom address type of the contact.' /><output name=address_custom#              desc='The custom address of the contact.' /><output name=address_custom_city#         desc='The custom city of the contact.' /><output name=address_custom_country#      desc='The custom country of the contact.' /><output name=address_custom_postcode#     desc='The custom postcode of the contact.' /><output name=address_custom_region#       desc='The custom region of the contact.' /><output name=address_custom_street#       desc='The custom street of the contact.' /><output name=relation_assistant#         desc='The assistant of the contact.' /><output name=relation_brother#           desc='The brother of the contact.' /><output name=relation_child#             desc='The child of the contact.' /><output name=relation_domesticpartner#   desc='The domestic partner of the contact.' /><output name=relation_father#            desc='The father of the contact.' /><output name=relation_friend#            desc='The friend of the contact.' /><output name=relation_manager#           desc='The manager of the contact.' /><output name=relation_mother#            desc='The mother of the contact.' /><output name=relation_parent#            desc='The parent of the contact.' /><output name=relation_partner#           desc='The partner of the contact.' /><output name=relation_referredby#        desc='The referred by of the contact.' /><output name=relation_relative#          desc='The relative of the contact.' /><output name=relation_sister#            desc='The sister of the contact.' /><output name=relation_spouse#            desc='The spouse of the contact.' /><output name=relation_customtype#        desc='The custom relation type of the contact.' /><output name=relation_custom#            desc='The custom relation value of the contact.' /><output name=website_homepage#           desc='The homepage website of the contact.' /><output name=website_blog#               desc='The work website of the contact.' /><output name=website_profile#            desc='The profile website of the contact.' /><output name=website_home#               desc='The home website of the contact.' /><output name=website_work#               desc='The work website of the contact.' /><output name=website_ftp#                desc='The ftp website of the contact.' /><output name=website_customtype#         desc='The custom website type of the contact.' /><output name=website_custom#             desc='The custom website value of the contact.' /><output name=im_googletalk#              desc='The Google Talk IM of the contact.' /><output name=im_aim#                     desc='The AIM IM of the contact.' /><output name=im_yahoo#                   desc='The Yahoo IM of the contact.' /><output name=im_skype#                   desc='The Skype IM of the contact.' /><output name=im_qq#                      desc='The QQ IM of the contact.' /><output name=im_msn#                     desc='The MSN IM of the contact.' /><output name=im_icq#                     desc='The ICQ IM of the contact.' /><output name=im_jabber#                  desc='The Jabber IM of the contact.' /><output name=im_customtype#              desc='The custom IM type of the contact.' /><output name=im_custom#                  desc='The custom IM value of the contact.' /><output name=selflink                    desc='The self link of the contact.' /><output name=editlink                    desc='The edit link of the contact.' />";
    }
}
