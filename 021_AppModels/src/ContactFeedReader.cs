/*
 * Reads contact and contact-group entries from a feed or a single entry held in Navigator, and
 * writes their fields to an IOutputContext; it also sends the update for one contact. ReadFeed is
 * the entry point. It steps through the root's children and emits id, updated, title and etag. It
 * then hands the entry's position to ReadContact or ReadGroups, which pass each child element by
 * name to a Read* helper that fills a ContactRecord or ContactGroup. All readers share the one
 * Navigator position, so each helper that calls z into a child element calls z("..") before
 * returning, and the caller's child loop resumes on its own element.
 */
using System;

namespace App.Models
{
  internal class ContactFeedReader : ServiceBase
  {
    /// <summary>
    /// Passed to Q together with output in UpdateContact.
    /// </summary>
    public static readonly string ContactProjection = "cp";
    /// <summary>
    /// Fixed feed address used as given; BuildContactsUrl yields the same shape with a chosen user
    /// in place of "default".
    /// </summary>
    public static readonly string DefaultContactsUrl = "https://www.google.com/m8/feeds/contacts/default/full";
    public static readonly string GroupsUrl = "https://www.google.com/m8/feeds/groups/default/full";

    /// <summary>
    /// The user string is put between the fixed prefix and "/full" with no change, so user "abc"
    /// gives a path ending in "/contacts/abc/full".
    /// </summary>
    public static String BuildContactsUrl(String user) {
      String url = "https://www.google.com/m8/feeds/contacts/" + user + "/full";
      return url;
    }

    /// <summary>
    /// ReadFeed compares its kind argument against these two values. Any other kind still emits the
    /// entry's id, updated, title, etag and paging fields and calls g, but builds no record.
    /// </summary>
    public static readonly int ContactKind = 0;
    public static readonly int GroupKind = 1;

    /// <summary>
    /// Every read method uses this field. It starts null, so the owner must assign it before
    /// ReadFeed or any other reader runs, or the first call on it throws NullReferenceException.
    /// </summary>
    protected internal FeedCache Navigator = null;
    /// <summary>
    /// With isFeed true the root is "/feed", and each child "entry" is read and counted. With false
    /// the root is "/entry", and one record is read after the loop. Returns the number of entries
    /// read, so single-entry mode always returns 0.
    /// </summary>
    protected internal int ReadFeed(IOutputContext output, int kind, bool isFeed) {
      this.Navigator.z(isFeed ? "/feed" : "/entry");
      int entryCount = 0;
      // The paging values start empty and hold whatever earlier feed children supplied. An entry
      // that comes before the openSearch elements passes empty strings to WritePagingInfo.
      String totalResults = "", startIndex = "", itemsPerPage = "";
      for (int child = 0; child < this.Navigator.c(); child++) {
        String childName = this.Navigator.J(child);
        String childValue = this.Navigator.a(child);
        if (isFeed) {
          if (childName.Equals("openSearch:totalResults")) totalResults = childValue;
          else if (childName.Equals("openSearch:startIndex")) startIndex = childValue;
          else if (childName.Equals("openSearch:itemsPerPage")) itemsPerPage = childValue;
          else if (childName.Equals("entry")) {
            // The predicate uses entryCount + 1, so the first entry read is "entry[1]". entryCount
            // counts only entries, so other children before or between them don't shift the
            // position.
            this.Navigator.z("./entry[" + (entryCount + 1) + "]");
            output.jG("etag", this.Navigator.tH("etag"));
            // This inner loop calls c, J and a after the z into the entry, so the names and values
            // it reads belong to the entry rather than the feed.
            for (int entryChild = 0; entryChild < this.Navigator.c(); entryChild++) {
              String entryChildName = this.Navigator.J(entryChild);
              String entryChildValue = this.Navigator.a(entryChild);
              if (entryChildName.Equals("id")) {
                output.jG("id", entryChildValue);
              }
              else if (entryChildName.Equals("updated")) {
                // Only updated goes through base.u before output; id and title are written as
                // read.
                output.jG("updated", base.u(entryChildValue));
              }
              else if (entryChildName.Equals("title")) {
                output.jG("rss:title", entryChildValue);
              }
            }
            if (kind == ContactKind) {
              // Navigator.m() is passed as the path, so ReadContact finds the path equal, skips
              // its own z call and reads from the entry already selected.
              ContactRecord contact = ReadContact(output, this.Navigator.m());
              contact.At(output);
            }
            else if (kind == GroupKind) {
              ContactGroup group = ReadGroups(output, this.Navigator.m());
              group.N(output);
            }
            // Paging fields are written after every entry's record, not once per feed, each time
            // with the values gathered so far.
            WritePagingInfo(output, totalResults, startIndex, itemsPerPage);
            g();
            entryCount++;
            // The outer loop's next c and J calls rely on this z(".."); without it they would keep
            // indexing inside the entry.
            this.Navigator.z("..");
          }
        }
        else {
          // In single-entry mode the root's id, updated and title are emitted during the loop, and
          // etag and the record follow after it. So etag comes later in the output than in feed
          // mode, where it comes first for each entry.
          if (childName.Equals("id")) {
            output.jG("id", childValue);
          }
          else if (childName.Equals("updated")) {
            output.jG("updated", base.u(childValue));
          }
          else if (childName.Equals("title")) {
            output.jG("rss:title", childValue);
          }
        }
      }
      // Single-entry tail: the record is built from the current path and g is called once, the
      // same steps the feed branch takes for each entry.
      if (!isFeed) {
        output.jG("etag", this.Navigator.tH("etag"));
        if (kind == ContactKind) {
          ContactRecord contact = ReadContact(output, this.Navigator.m());
          contact.At(output);
        }
        else if (kind == GroupKind) {
          ContactGroup group = ReadGroups(output, this.Navigator.m());
          group.N(output);
        }
        g();
      }
      return entryCount;
    }

    /// <summary>
    /// Emits the three raw strings, then computes the next page start from the values Nf returns
    /// for them, with 0 as its second argument. Example: total 25, start 1, perPage 10 gives 11
    /// &lt;= 25, so nextindex "11" is written. Start 21 gives 31 &gt; 25, so it is not.
    /// </summary>
    private void WritePagingInfo(IOutputContext output, string totalResults, string startIndex, string itemsPerPage) {
      output.jG("totalresults", totalResults);
      output.jG("startindex", startIndex);
      output.jG("itemsperpage", itemsPerPage);
      int total = ValidationHelper.Nf(totalResults, 0), start = ValidationHelper.Nf(startIndex, 0), perPage = ValidationHelper.Nf(itemsPerPage, 0);
      // The test uses <=, so with total 25, start 15 and perPage 10 the sum 25 still passes and
      // nextindex "25" is written.
      if (start + perPage <= total) {
        output.jG("nextindex", "" + (start + perPage));
      }
    }

    /// <summary>
    /// Returns url unchanged when parameters is null or its a() count is 0. Otherwise "?" is
    /// appended once, and each pair after the first gets a "&amp;" prefix, because url ends in "?"
    /// only right before the first pair. Values pass through ValidationHelper.dS; keys are added as
    /// they are.
    /// </summary>
    protected internal String AppendQueryParameters(String url, QueryParameters parameters) {
      if (parameters != null && parameters.a() > 0) {
        url += "?";
        // The cursor returned by s() sets the iteration order, so the order of pairs in the URL
        // follows it.
        for (KeyCursor cursor = parameters.s(); cursor.Eh(); ) {
          String key = (String) cursor.EL();
          String value = (String) parameters.t(key);
          if (!url.EndsWith("?")) url += "&";
          url += key + "=" + ValidationHelper.dS(value);
        }
      }
      String result = url;
      return result;
    }

    /// <summary>
    /// The predicate position is contact.GW() + 1, so a value of 0 selects "gd:email[1]".
    /// ReadContact passes no index, so which email is read depends only on what GW returns at the
    /// call.
    /// </summary>
    private void ReadEmail(ContactRecord contact) {
      int index = contact.GW();
      this.Navigator.z("./gd:email[" + (index + 1) + "]");
      String address = this.Navigator.tH("address");
      // The rel attribute is read first. When dn flags it, the label attribute is tried, and
      // AddressLabel.G stays only when dn flags that as well.
      AddressLabel label = AddressLabel.G;
      String rel = this.Navigator.tH("rel");
      if (ValidationHelper.dn(rel)) rel = this.Navigator.tH("label");
      if (!ValidationHelper.dn(rel)) {
        label = AddressLabel.H(rel);
      }
      // primary comes from Nb on the primary attribute, with false as its second argument.
      bool primary = ValidationHelper.Nb(this.Navigator.tH("primary"), false);
      contact.Y(address, label, primary);
      // Steps back out of the email element so ReadContact's child loop continues on the contact
      // entry.
      this.Navigator.z("..");
    }

    /// <summary>
    /// Follows the same pattern as ReadEmail: the index comes from contact.GH() + 1, rel is tried
    /// before label, and PhoneLabel.C stays if dn flags both. The number comes from Navigator.X()
    /// rather than from an attribute.
    /// </summary>
    private void ReadPhoneNumber(ContactRecord contact) {
      int index = contact.GH();
      this.Navigator.z("./gd:phoneNumber[" + (index + 1) + "]");
      String number = this.Navigator.X();
      PhoneLabel label = PhoneLabel.C;
      String rel = this.Navigator.tH("rel");
      if (ValidationHelper.dn(rel)) rel = this.Navigator.tH("label");
      if (!ValidationHelper.dn(rel)) {
        label = PhoneLabel.r(rel);
      }
      bool primary = ValidationHelper.Nb(this.Navigator.tH("primary"), false);
      contact.N(number, label, primary);
      this.Navigator.z("..");
    }

    /// <summary>
    /// Label and primary come from attributes as in ReadEmail. The address parts come from child
    /// elements; each is "" when absent, and the last value wins when a part name repeats.
    /// </summary>
    private void ReadPostalAddress(ContactRecord contact) {
      int index = contact.GQ();
      this.Navigator.z("./gd:structuredPostalAddress[" + (index + 1) + "]");
      AddressLabel label = AddressLabel.G;
      String rel = this.Navigator.tH("rel");
      if (ValidationHelper.dn(rel)) rel = this.Navigator.tH("label");
      if (!ValidationHelper.dn(rel)) {
        label = AddressLabel.H(rel);
      }
      bool primary = ValidationHelper.Nb(this.Navigator.tH("primary"), false);
      string formatted = "", street = "", postcode = "", city = "", region = "", country = "";
      for (int child = 0; child < this.Navigator.c(); child++) {
        String childName = this.Navigator.J(child);
        String childValue = this.Navigator.a(child);
        if (childName.Equals("gd:formattedAddress")) {
          formatted = childValue;
        }
        else if (childName.Equals("gd:street")) {
          street = childValue;
        }
        else if (childName.Equals("gd:postcode")) {
          postcode = childValue;
        }
        else if (childName.Equals("gd:city")) {
          city = childValue;
        }
        else if (childName.Equals("gd:region")) {
          region = childValue;
        }
        else if (childName.Equals("gd:country")) {
          country = childValue;
        }
      }
      // All six parts, the label and primary go to contact.b in one call, whichever parts were
      // present.
      contact.b(formatted, street, postcode, city, region, country, label, primary);
      this.Navigator.z("..");
    }

    /// <summary>
    /// Reads the relation at position contact.Gr() + 1. Unlike the other typed helpers it reads no
    /// primary flag, and RelationKind.Q stays when dn flags both rel and label.
    /// </summary>
    private void ReadRelation(ContactRecord contact) {
      int index = contact.Gr();
      this.Navigator.z("./gContact:relation[" + (index + 1) + "]");
      String value = this.Navigator.X();
      RelationKind relation = RelationKind.Q;
      String rel = this.Navigator.tH("rel");
      if (ValidationHelper.dn(rel)) rel = this.Navigator.tH("label");
      if (!ValidationHelper.dn(rel)) {
        relation = RelationKind.Ah(rel);
      }
      contact.v(value, relation);
      this.Navigator.z("..");
    }

    /// <summary>
    /// href and primary are read as attributes. The kind comes from rel, falling back to label, and
    /// WebsiteKind.u stays when dn flags both.
    /// </summary>
    private void ReadWebsite(ContactRecord contact) {
      int index = contact.Gt();
      this.Navigator.z("./gContact:website[" + (index + 1) + "]");
      String href = this.Navigator.tH("href");
      bool primary = ValidationHelper.Nb(this.Navigator.tH("primary"), false);
      WebsiteKind website = WebsiteKind.u;
      String rel = this.Navigator.tH("rel");
      if (ValidationHelper.dn(rel)) rel = this.Navigator.tH("label");
      if (!ValidationHelper.dn(rel)) {
        website = WebsiteKind.c(rel);
      }
      contact.u(href, website, primary);
      this.Navigator.z("..");
    }

    /// <summary>
    /// Only the href attribute is taken; the position is contact.Gj() + 1.
    /// </summary>
    private void ReadGroupMembership(ContactRecord contact) {
      int index = contact.Gj();
      this.Navigator.z("./gContact:groupMembershipInfo[" + (index + 1) + "]");
      String href = this.Navigator.tH("href");
      contact.Ao(href);
      this.Navigator.z("..");
    }

    /// <summary>
    /// The protocol attribute alone picks the ImProtocol, with no label fallback. ImProtocol.u
    /// stays when dn flags it.
    /// </summary>
    private void ReadIm(ContactRecord contact) {
      int index = contact.GS();
      this.Navigator.z("./gd:im[" + (index + 1) + "]");
      ImProtocol protocol = ImProtocol.u;
      String protocolValue = this.Navigator.tH("protocol");
      if (!ValidationHelper.dn(protocolValue)) {
        protocol = ImProtocol.X(protocolValue);
      }
      bool primary = ValidationHelper.Nb(this.Navigator.tH("primary"), false);
      String address = this.Navigator.tH("address");
      contact.B(address, protocol, primary);
      this.Navigator.z("..");
    }

    /// <summary>
    /// Only the first gd:when child is used, because of the break; startTime stays "" when the
    /// event has none.
    /// </summary>
    private void ReadEvent(ContactRecord contact) {
      int index = contact.GD();
      this.Navigator.z("./gContact:event[" + (index + 1) + "]");
      String startTime = "";
      for (int child = 0; child < this.Navigator.c(); child++) {
        String childName = this.Navigator.J(child);
        if (childName.Equals("gd:when")) {
          // The z into gd:when is paired with z("..") before the break, so the rel and label reads
          // below are taken from the event element.
          this.Navigator.z("./gd:when");
          startTime = this.Navigator.tH("startTime");
          this.Navigator.z("..");
          break;
        }
      }
      EventKind eventKind = EventKind.f;
      String rel = this.Navigator.tH("rel");
      if (ValidationHelper.dn(rel)) rel = this.Navigator.tH("label");
      if (!ValidationHelper.dn(rel)) {
        eventKind = EventKind.W(rel);
      }
      contact.a(startTime, eventKind);
      this.Navigator.z("..");
    }

    /// <summary>
    /// index is the number of user-defined fields the caller has already seen, so the predicate
    /// uses index + 1. An AllFieldsReader instance takes every field; other readers take the list
    /// from the "userdefinedfields" input.
    /// </summary>
    private void ReadUserDefinedField(ContactRecord contact, IOutputContext output, int index) {
      String fieldList = (this is AllFieldsReader) ? "ALL" : output.EC("userdefinedfields");
      FieldList fields = ParseFieldList(fieldList);
      // An empty list returns before any z call, so there is nothing to undo. ReadContact still
      // advances its counter, which keeps later positions aligned.
      if (fields.EL() <= 0) {
        return;
      }
      // Every key matches only when the list is exactly the single entry "ALL", compared
      // case-sensitively. A list entry "all", or "ALL" among other entries, is treated as an
      // ordinary name.
      bool allFields = fields.EL() == 1 && ((String)fields.f(0)).Equals("ALL");
      this.Navigator.z("./gContact:userDefinedField[" + (index + 1) + "]");
      String key = this.Navigator.tH("key");
      // A field whose key dn flags is skipped, but the position is still restored below.
      if (!ValidationHelper.dn(key)) {
        bool wanted = false;
        for (int fieldIndex = 0; fieldIndex < fields.EL(); fieldIndex++) {
          // Names match keys case-insensitively through ToLower, so a list entry "Hobby" keeps a
          // field whose key is "hobby".
          if (allFields || ((String)fields.f(fieldIndex)).ToString().ToLower().Equals(key.ToLower())) {
            wanted = true;
            break;
          }
        }
        if (wanted) {
          String value = this.Navigator.tH("value");
          contact.D(key, value);
        }
      }
      this.Navigator.z("..");
    }

    /// <summary>
    /// Filters the same way ReadUserDefinedField does. AllFieldsReader and
    /// ContactGroupUpdateOperation instances take every property; other readers use the
    /// "extendedproperties" input. record can be a contact or a group, and ReadContact and
    /// ReadGroups each pass their own running index.
    /// </summary>
    private void ReadExtendedProperty(IRecordBase record, IOutputContext output, int index) {
      String propertyList = (this is AllFieldsReader || this is ContactGroupUpdateOperation) ? "ALL" : output.EC("extendedproperties");
      FieldList properties = ParseFieldList(propertyList);
      if (properties.EL() <= 0) {
        return;
      }
      bool allProperties = properties.EL() == 1 && ((String)properties.f(0)).Equals("ALL");
      this.Navigator.z("./gd:extendedProperty[" + (index + 1) + "]");
      String name = this.Navigator.tH("name");
      if (!ValidationHelper.dn(name)) {
        bool wanted = false;
        for (int propertyIndex = 0; propertyIndex < properties.EL(); propertyIndex++) {
          if (allProperties || ((String)properties.f(propertyIndex)).ToString().ToLower().Equals(name.ToLower())) {
            wanted = true;
            break;
          }
        }
        if (wanted) {
          String value = null;
          ExtendedPropertyType valueType = ExtendedPropertyType.y;
          // The attributes are scanned by position and the scan stops at the first one named
          // "value"; its value is used with type y.
          for (int attributeIndex = 0; attributeIndex < this.Navigator.u(); attributeIndex++) {
            String attributeName = this.Navigator.Q(attributeIndex);
            if (attributeName.Equals("value")) {
              valueType = ExtendedPropertyType.y;
              value = this.Navigator.m(attributeIndex);
              break;
            }
          }
          // With no value attribute the type becomes l. The value then comes from f() after a z
          // into the first child element, or from X() on the property itself when it has no
          // children. Only child 0 is looked at.
          if (value == null) {
            valueType = ExtendedPropertyType.l;
            if (this.Navigator.c() > 0) {
              this.Navigator.z("./" + this.Navigator.J(0));
              value = this.Navigator.f();
              this.Navigator.z("..");
            }
            else value = this.Navigator.X();
          }
          record.Cn(name, value, valueType);
        }
      }
      this.Navigator.z("..");
    }

    /// <summary>
    /// Returns an empty list for null or "", and callers treat that as "read nothing". Each part
    /// StringSplitter.r returns for "," is trimmed and added unless dn flags it.
    /// </summary>
    private FieldList ParseFieldList(String list) {
      FieldList fields = new FieldList();
      if (list == null || list.Equals("")) return fields;
      if (!ValidationHelper.dn(list)) {
        String[] parts = StringSplitter.r(list, ",");
        for (int partIndex = 0; partIndex < parts.Length; partIndex++) {
          if (!ValidationHelper.dn(parts[partIndex])) {
            fields.Add(parts[partIndex].Trim());
          }
        }
      }
      return fields;
    }

    /// <summary>
    /// result needs at least one element. result[0] is reset to "" first, so callers see "" when
    /// nothing matched. The loop has no break, so when several attributes share the name, result[0]
    /// holds the last one, trimmed. Any exception is caught, and the method returns found as it
    /// stood. No z("..") follows, so the position stays wherever z left it.
    /// </summary>
    internal bool TrySelectFirstMatch(String path, String attributeName, String[] result) {
      bool found = false;
      result[0] = "";
      try {
        this.Navigator.z(path);
        for (int attributeIndex = 0; attributeIndex < this.Navigator.u(); attributeIndex++) {
          String attributeValue = this.Navigator.m(attributeIndex);
          String currentName = this.Navigator.Q(attributeIndex);
          if (currentName.Equals(attributeName)) {
            result[0] = attributeValue.Trim();
            found = true;
          }
        }
      } catch (System.Exception) {}
      return found;
    }

    /// <summary>
    /// Builds one ContactRecord from the element at path by checking each child's name; names not
    /// listed are ignored. Single-valued children such as nickname and content are set directly,
    /// and repeatable ones go to the Read* helpers.
    /// </summary>
    internal ContactRecord ReadContact(IOutputContext output, String path) {
      ContactRecord contact = new ContactRecord();
      // linkIndex starts at 1 and goes straight into the predicate. The user-field and property
      // counters start at 0 because their helpers add 1.
      int linkIndex = 1;
      int userFieldIndex = 0;
      int propertyIndex = 0;
      // z is skipped when Navigator.m() already equals path, which holds for both calls from
      // ReadFeed.
      if (!this.Navigator.m().Equals(path)) {
        this.Navigator.z(path);
      }
      for (int child = 0; child < this.Navigator.c(); child++) {
        String childName = this.Navigator.J(child);
        String childValue = this.Navigator.a(child);
        // The name parts are children of gd:name, so the reader steps in, reads them and steps
        // back out before the next contact child.
        if (childName.Equals("gd:name")) {
          this.Navigator.z("./gd:name");
          for (int nameChild = 0; nameChild < this.Navigator.c(); nameChild++) {
            String partName = this.Navigator.J(nameChild);
            String partValue = this.Navigator.a(nameChild);
            if (partName.Equals("gd:fullName")) {
              contact.r(partValue);
            }
            else if (partName.Equals("gd:namePrefix")) {
              contact.D(partValue);
            }
            else if (partName.Equals("gd:givenName")) {
              contact.g(partValue);
            }
            else if (partName.Equals("gd:additionalName")) {
              contact.B(partValue);
            }
            else if (partName.Equals("gd:familyName")) {
              contact.K(partValue);
            }
            else if (partName.Equals("gd:nameSuffix")) {
              contact.v(partValue);
            }
          }
          this.Navigator.z("..");
        }
        else if (childName.Equals("gContact:billingInformation")) {
          contact.u(childValue);
        }
        else if (childName.Equals("gContact:birthday")) {
          // Birthday and gender keep their data in attributes (when, value), so the reader steps
          // into the element instead of using childValue.
          this.Navigator.z("./gContact:birthday");
          contact.J(this.Navigator.tH("when"));
          this.Navigator.z("..");
        }
        else if (childName.Equals("gContact:gender")) {
          this.Navigator.z("./gContact:gender");
          contact.l(this.Navigator.tH("value"));
          this.Navigator.z("..");
        }
        else if (childName.Equals("gd:organization")) {
          this.Navigator.z("./gd:organization");
          for (int orgChild = 0; orgChild < this.Navigator.c(); orgChild++) {
            String partName = this.Navigator.J(orgChild);
            String partValue = this.Navigator.a(orgChild);
            if (partName.Equals("gd:orgName")) {
              contact.Y(partValue);
            }
            else if (partName.Equals("gd:orgTitle")) {
              contact.f(partValue);
            }
          }
          this.Navigator.z("..");
        }
        else if (childName.Equals("gContact:nickname")) {
          contact.s(childValue);
        }
        else if (childName.Equals("content")) {
          contact.t(childValue);
        }
        else if (childName.Equals("link")) {
          // Every link child advances linkIndex, including links with no usable rel, so link[n]
          // stays in step with the link elements already passed.
          this.Navigator.z("./link[" + linkIndex + "]");
          String rel = this.Navigator.tH("rel");
          if (!ValidationHelper.dn(rel)) {
            // Only the self, edit and photo rel values are used; other links are skipped.
            if (rel.Equals("self")) {
              contact.z(this.Navigator.tH("href"));
            }
            else if (rel.Equals("edit")) {
              contact.AE(this.Navigator.tH("href"));
            }
            else if (rel.Equals("http://schemas.google.com/contacts/2008/rel#photo")) {
              contact.AA(this.Navigator.tH("href"));
            }
          }
          linkIndex++;
          this.Navigator.z("..");
        }
        else if (childName.Equals("gd:email")) {
          ReadEmail(contact);
        }
        else if (childName.Equals("gd:phoneNumber")) {
          ReadPhoneNumber(contact);
        }
        else if (childName.Equals("gd:structuredPostalAddress")) {
          ReadPostalAddress(contact);
        }
        else if (childName.Equals("gContact:relation")) {
          ReadRelation(contact);
        }
        else if (childName.Equals("gContact:website")) {
          ReadWebsite(contact);
        }
        else if (childName.Equals("gContact:event")) {
          ReadEvent(contact);
        }
        else if (childName.Equals("gContact:groupMembershipInfo")) {
          ReadGroupMembership(contact);
        }
        else if (childName.Equals("gd:im")) {
          ReadIm(contact);
        }
        else if (childName.Equals("gContact:userDefinedField")) {
          // The counter goes up even when ReadUserDefinedField keeps nothing, because it counts
          // elements seen, not fields stored.
          ReadUserDefinedField(contact, output, userFieldIndex);
          userFieldIndex++;
        }
        else if (childName.Equals("gd:extendedProperty")) {
          ReadExtendedProperty(contact, output, propertyIndex);
          propertyIndex++;
        }
      }
      ContactRecord result = contact;
      return result;
    }

    /// <summary>
    /// Follows the same pattern as ReadContact, for groups: title, self and edit links, the
    /// system-group marker and extended properties. Other children are ignored.
    /// </summary>
    internal ContactGroup ReadGroups(IOutputContext output, String path) {
      ContactGroup group = new ContactGroup();
      int linkIndex = 1;
      int propertyIndex = 0;
      if (!this.Navigator.m().Equals(path)) {
        this.Navigator.z(path);
      }
      for (int child = 0; child < this.Navigator.c(); child++) {
        String childName = this.Navigator.J(child);
        String childValue = this.Navigator.a(child);
        if (childName.Equals("title")) {
          // When StringSplitter.r on ": " yields more than one part and the first is exactly
          // "System Group", the second part becomes the title. For example, parts "System Group"
          // and "Coworkers" give "Coworkers". Any other title is stored whole.
          String[] titleParts = StringSplitter.r(childValue, ": ");
          if (titleParts.Length > 1 && titleParts[0].Equals("System Group")) {
            group.l(titleParts[1]);
          }
          else {
            group.l(childValue);
          }
        }
        else if (childName.Equals("link")) {
          this.Navigator.z("./link[" + linkIndex + "]");
          String rel = this.Navigator.tH("rel");
          if (!ValidationHelper.dn(rel)) {
            if (rel.Equals("self")) {
              group.t(this.Navigator.tH("href"));
            }
            else if (rel.Equals("edit")) {
              group.H(this.Navigator.tH("href"));
            }
          }
          linkIndex++;
          this.Navigator.z("..");
        }
        else if (childName.Equals("gContact:systemGroup")) {
          // Any gContact:systemGroup child marks the group through W(true); its contents are not
          // read.
          group.W(true);
        }
        else if (childName.Equals("gd:extendedProperty")) {
          ReadExtendedProperty(group, output, propertyIndex);
          propertyIndex++;
        }
      }
      ContactGroup result = group;
      return result;
    }

    /// <summary>
    /// Stores output in U, builds the body with Q and the "cp" projection, and sends it through q
    /// to the editlink taken from output. If-Match carries the stored etag when dn doesn't flag it,
    /// otherwise "*", which under HTTP matches any current version. If q throws, editlink, success
    /// and hS are not reached.
    /// </summary>
    internal void UpdateContact(IOutputContext output) {
      this.U = output;
      String payload = Q(output, ContactProjection);
      String editLink = output.EC("editlink");
      String etag = output.EC("etag");
      QueryParameters headers = new QueryParameters();
      if (!ValidationHelper.dn(etag)) {
        headers.Q("If-Match", etag);
      }
      else headers.Q("If-Match", "*");
      this.q(ServiceBase.cff, null, payload, editLink, headers, "3.0");
      output.jG("editlink", editLink);
      output.jG("success", "true");
      output.hS();
    }

    public ContactFeedReader() { }

    /// <summary>
    /// A markup-style list that pairs each output name with a description, kept as one string. Its
    /// names are lower case, like the keys passed to jG such as etag, id, updated and editlink.
    /// </summary>
    protected internal static string OutputFieldDescriptions = "<output name=etag                        desc='Note, the quotation marks are part of the etag.' /><output name=id                          desc='The id of the contact.' /><output name=updated                     desc='The last update time.' /><output name=fullname                    desc='The full name of the contact.' /><output name=nameprefix                  desc='The name prefix of the contact.' /><output name=givenname                   desc='The first name of the contact.' /><output name=additionalname              desc='The middle name of the contact.' /><output name=familyname                  desc='The last name of the contact.' /><output name=namesuffix                  desc='The name suffix of the contact.' /><output name=nickname                    desc='The nickname of the contact.' /><output name=billinginfo                 desc='The billing information of the contact.' /><output name=birthday                    desc='The birthday of the contact.' /><output name=gender                      desc='The gender of the person represented by the contact.' /><output name=notes                       desc='The notes added for the contact.' /><output name=orgname                     desc='The name of the organization the contact belongs to.' /><output name=orgtitle                    desc='The title of the contact in the organization.' /><output name=photo                       desc='The photo link of the contact.' /><output name=event_customtype#           desc='The custom event type of the contact.' /><output name=event_custom#               desc='The custom event value of the contact.' /><output name=event_anniversary#          desc='The anniversaries of the contact.' /><output name=group#                      desc='The group the contact belongs to.' /><output name=email_home#                 desc='The home email of the contact.' /><output name=email_work#                 desc='The work email of the contact.' /><output name=email_customtype#           desc='The custom email type of the contact.' /><output name=email_custom#               desc='The custom email value of the contact.' /><output name=phonenumber_home#           desc='The home phone number of the contact.' /><output name=phonenumber_work#           desc='The work phone number of the contact.' /><output name=phonenumber_mobile#         desc='The mobile phone number of the contact.' /><output name=phonenumber_googlevoice#    desc='The google voice phone number of the contact.' /><output name=phonenumber_customtype#     desc='The custom phone number type of the contact.' /><output name=phonenumber_custom#         desc='The custom phone number value of the contact.' /><output name=homefax#                    desc='The home fax of the contact.' /><output name=workfax#                    desc='The work fax of the contact.' /><output name=pager#                      desc='The pager of the contact.' /><output name=address_home#               desc='The home address of the contact.' /><output name=address_home_city#          desc='The home city of the contact.' /><output name=address_home_country#       desc='The home country of the contact.' /><output name=address_home_postcode#      desc='The home postcode of the contact.' /><output name=address_home_region#        desc='The home region of the contact.' /><output name=address_home_street#        desc='The home street of the contact.' /><output name=address_work#               desc='The work address of the contact.' /><output name=address_work_city#          desc='The work city of the contact.' /><output name=address_work_country#       desc='The work country of the contact.' /><output name=address_work_postcode#      desc='The work postcode of the contact.' /><output name=address_work_region#        desc='The work region of the contact.' /><output name=address_work_street#        desc='The work street of the contact.' /><output name=address_customtype#         desc='The custom address type of the contact.' /><output name=address_custom#              desc='The custom address of the contact.' /><output name=address_custom_city#         desc='The custom city of the contact.' /><output name=address_custom_country#      desc='The custom country of the contact.' /><output name=address_custom_postcode#     desc='The custom postcode of the contact.' /><output name=address_custom_region#       desc='The custom region of the contact.' /><output name=address_custom_street#       desc='The custom street of the contact.' /><output name=relation_assistant#         desc='The assistant of the contact.' /><output name=relation_brother#           desc='The brother of the contact.' /><output name=relation_child#             desc='The child of the contact.' /><output name=relation_domesticpartner#   desc='The domestic partner of the contact.' /><output name=relation_father#            desc='The father of the contact.' /><output name=relation_friend#            desc='The friend of the contact.' /><output name=relation_manager#           desc='The manager of the contact.' /><output name=relation_mother#            desc='The mother of the contact.' /><output name=relation_parent#            desc='The parent of the contact.' /><output name=relation_partner#           desc='The partner of the contact.' /><output name=relation_referredby#        desc='The referred by of the contact.' /><output name=relation_relative#          desc='The relative of the contact.' /><output name=relation_sister#            desc='The sister of the contact.' /><output name=relation_spouse#            desc='The spouse of the contact.' /><output name=relation_customtype#        desc='The custom relation type of the contact.' /><output name=relation_custom#            desc='The custom relation value of the contact.' /><output name=website_homepage#           desc='The homepage website of the contact.' /><output name=website_blog#               desc='The work website of the contact.' /><output name=website_profile#            desc='The profile website of the contact.' /><output name=website_home#               desc='The home website of the contact.' /><output name=website_work#               desc='The work website of the contact.' /><output name=website_ftp#                desc='The ftp website of the contact.' /><output name=website_customtype#         desc='The custom website type of the contact.' /><output name=website_custom#             desc='The custom website value of the contact.' /><output name=im_googletalk#              desc='The Google Talk IM of the contact.' /><output name=im_aim#                     desc='The AIM IM of the contact.' /><output name=im_yahoo#                   desc='The Yahoo IM of the contact.' /><output name=im_skype#                   desc='The Skype IM of the contact.' /><output name=im_qq#                      desc='The QQ IM of the contact.' /><output name=im_msn#                     desc='The MSN IM of the contact.' /><output name=im_icq#                     desc='The ICQ IM of the contact.' /><output name=im_jabber#                  desc='The Jabber IM of the contact.' /><output name=im_customtype#              desc='The custom IM type of the contact.' /><output name=im_custom#                  desc='The custom IM value of the contact.' /><output name=selflink                    desc='The self link of the contact.' /><output name=editlink                    desc='The edit link of the contact.' />";
  }
}
