/*
 * Builds and sends SOAP requests that create, delete, read and update lists, and that enumerate
 * lists, webs and list templates. It also exposes stored results and settings through a keyed
 * read/write lookup. Every request method follows the same order: ReloadCredentials, then
 * BuildSoapRequest with the operation name, then the parameters one by one, then a send to the
 * Lists or Webs service path. Field definitions are staged by AddField and the SetField methods,
 * and ApplyPassword turns them into New, Update and Delete Fields XML inside an UpdateList call.
 * ReadConfigValue serves list, library, regional and field values by key and index, while the
 * three small classes at the end only hold text in TextBuilder3 buffers.
 */
namespace DataProvider {
  /// <summary>
  /// Holds per-instance state: the staged field definitions, the item count and regional values
  /// that GetList zeroes, and one ValueList per list or library attribute. ReadConfigValue reads
  /// each of those ValueLists by index, with a bounds check against that list's own count. The
  /// one-argument constructor passes null on to the base constructor.
  /// </summary>
  internal class ListManager : SharePointClient { private bool includeHidden; public int ItemCount; public int RegionalLanguage; public int RegionalLocale; public int RegionalCalendarType; public int RegionalTimeZone; public int RegionalSortOrder; private bool storeListsList; private bool storeLibraryList; public  ListManager(object aa) : this(aa, null) {}  private TextBuilder3 rawEntry = new TextBuilder3(); private TextBuilder3 libraryName = new TextBuilder3(); private TypeMappingList fields = new TypeMappingList(); private ValueList listIds = new ValueList(); private ValueList listTypes = new ValueList(); private ValueList listBaseTypes = new ValueList(); private ValueList listTitles = new ValueList(); private ValueList listDescriptions = new ValueList(); private ValueList listCreated = new ValueList(); private ValueList listModified = new ValueList(); private ValueList listItemCounts = new ValueList(); private ValueList listViewUrls = new ValueList(); private ValueList libraryTitles = new ValueList(); private ValueList libraryDescriptions = new ValueList(); private ValueList libraryCreated = new ValueList(); private ValueList libraryModified = new ValueList(); private ValueList libraryItemCounts = new ValueList();
    /// <summary>
    /// Stays null unless the first constructor argument implements IEntryWriter; any other object
    /// given there is ignored.
    /// </summary>
    private IEntryWriter entryWriter = null;
    /// <summary>
    /// The second argument goes only to the base class. Initialize runs after the base constructor
    /// so that the overridden reset can rely on base state already existing.
    /// </summary>
    public  ListManager(object aa, object ab) : base(ab) {
      if (aa is IEntryWriter) { entryWriter = (IEntryWriter)aa; }
      Initialize();
    }
    /// <summary>
    /// Calls base.Initialize first, then clears the flags, counters, raw entry text, staged fields
    /// and every list and library ValueList. Calling it again discards anything that earlier
    /// requests or setters stored.
    /// </summary>
    public override void Initialize() {base.Initialize();includeHidden = false;ItemCount = 0;RegionalLanguage = 0;RegionalLocale = 0;RegionalCalendarType = 0;RegionalTimeZone = 0;RegionalSortOrder = 0;rawEntry.SetText("");fields.Clear();storeListsList = false;listIds.ClearItems();listTypes.ClearItems();listBaseTypes.ClearItems();listTitles.ClearItems();listDescriptions.ClearItems();listCreated.ClearItems();listModified.ClearItems();listItemCounts.ClearItems();listViewUrls.ClearItems();storeLibraryList = false;libraryTitles.ClearItems();libraryDescriptions.ClearItems();libraryCreated.ClearItems();libraryModified.ClearItems();libraryItemCounts.ClearItems();}
    /// <summary>
    /// Delegates unchanged to AddList.
    /// </summary>
    public void CreateList(string aa, string ab, int ac) {AddList(aa, ab, ac);}
    /// <summary>
    /// The integer template ID is turned into text through a scratch builder because SendNormalized
    /// takes strings only. The three parameters are added after BuildSoapRequest and before
    /// SendSoapRequest, in the order listName, description, templateID.
    /// </summary>
    public void AddList(string aa, string ab, int ac) {TextBuilder3 ae = new TextBuilder3();TextBuilder3 af = new TextBuilder3();ReloadCredentials();af.AppendInt(ac);BuildSoapRequest("AddList", ae);SendNormalized("listName", aa);SendNormalized("description", ab);SendNormalized("templateID", af.GetText());SendSoapRequest(base.ListsServicePath.GetText());}
    /// <summary>
    /// Forwards to SetLastMessage, which is the method that actually sends the DeleteList request.
    /// </summary>
    public void RemoveList(string aa) {SetLastMessage(aa);}
    /// <summary>
    /// Despite its name, this sends a DeleteList request for the given list name to the Lists
    /// service path.
    /// </summary>
    public void SetLastMessage(string aa) {TextBuilder3 ab = new TextBuilder3();ReloadCredentials();BuildSoapRequest("DeleteList", ab);SendNormalized("listName", aa);SendSoapRequest(base.ListsServicePath.GetText());}
    /// <summary>
    /// Zeroes ItemCount and the five regional values before the request, so stale values from a
    /// previous list are not reported. Whatever text BuildSoapRequest leaves in ab is used as the
    /// prefix for every path: the five RegionalSettings paths passed to p with lowercase keys, and
    /// the two semicolon-terminated Field paths given to SendRequestWithHeaders.
    /// </summary>
    public void GetList(string aa) {TextBuilder3 ab = new TextBuilder3();ItemCount = 0;RegionalLanguage = 0;RegionalLocale = 0;RegionalCalendarType = 0;RegionalTimeZone = 0;RegionalSortOrder = 0;ReloadCredentials();BuildSoapRequest("GetList", ab);SendNormalized("listName", aa);p(ab.GetText() + "/List/RegionalSettings/Language", "language");p(ab.GetText() + "/List/RegionalSettings/Locale", "locale");p(ab.GetText() + "/List/RegionalSettings/CalendarType", "calendertype");p(ab.GetText() + "/List/RegionalSettings/TimeZone", "timezone");p(ab.GetText() + "/List/RegionalSettings/SortOrder", "sortorder");SendRequestWithHeaders(base.ListsServicePath.GetText(), ab.GetText() + "/List/Fields/Field/;" + ab.GetText() + "/List/Fields/Field/Customization/ArrayofProperty/;");}
    /// <summary>
    /// Like the web and template calls below, this sends an operation with no parameters and passes
    /// a wildcard child path under the prefix left in aa. GetListCollection goes to the Lists
    /// service path, while the next two go to WebsServicePath.
    /// </summary>
    public void GetListCollection() {TextBuilder3 aa = new TextBuilder3();ReloadCredentials();BuildSoapRequest("GetListCollection", aa);SendRequestWithHeaders(base.ListsServicePath.GetText(), aa.GetText() + "/Lists/*/");}
    public void GetWebCollection() {TextBuilder3 aa = new TextBuilder3();ReloadCredentials();BuildSoapRequest("GetWebCollection", aa);SendRequestWithHeaders(WebsServicePath.GetText(), aa.GetText() + "/webs/*/");}
    public void GetListTemplates() {TextBuilder3 aa = new TextBuilder3();ReloadCredentials();BuildSoapRequest("GetListTemplates", aa);SendRequestWithHeaders(WebsServicePath.GetText(), aa.GetText() + "/ListTemplates/*/");}
    /// <summary>
    /// Appends a new blank QueryParameters; its position in the fields collection is the index that
    /// the SetField methods and ReadConfigValue use.
    /// </summary>
    public void AddField() {this.fields.Add(new QueryParameters());}
    /// <summary>
    /// The count returned here is the upper bound for every field index accepted elsewhere in this
    /// class.
    /// </summary>
    public int FieldCount() {int aa = this.fields.U();return aa;}
    /// <summary>
    /// None of these setters check the index; each casts the entry that fields.U returns for it and
    /// stores the value through the named QueryParameters member.
    /// </summary>
    public void SetFieldName(int aa, string ab) {((QueryParameters)this.fields.U(aa)).ViewName(ab);}
    public void SetFieldDisplayName(int aa, string ab) {((QueryParameters)this.fields.U(aa)).Query(ab);}
    public void SetFieldType(int aa, string ab) {((QueryParameters)this.fields.U(aa)).Attributes(ab);}
    public void SetFieldReadOnly(int aa, string ab) {((QueryParameters)this.fields.U(aa)).Url(ab);}
    public void SetFieldMaxLength(int aa, int ab) {((QueryParameters)this.fields.U(aa)).Mode(ab);}
    public void SetFieldRequired(int aa, string ab) {((QueryParameters)this.fields.U(aa)).ListName(ab);}
    public void SetFieldPrimaryKey(int aa, string ab) {((QueryParameters)this.fields.U(aa)).ListItemId(ab);}
    public void SetFieldDefaultValue(int aa, string ab) {((QueryParameters)this.fields.U(aa)).FileName(ab);}
    public void SetFieldHidden(int aa, int ab) {((QueryParameters)this.fields.U(aa)).RowCount(ab);}
    /// <summary>
    /// Sends UpdateList with empty listProperties and listVersion, and the staged fields as three
    /// Fields blocks. Each block is built into the same builder, which is cleared between uses, and
    /// is added through Execute rather than SendNormalized. AppendFieldMethods may throw for a
    /// Lookup type, in which case the request is never sent.
    /// </summary>
    public void ApplyPassword(string aa) {ReloadCredentials();BuildSoapRequest("UpdateList", new TextBuilder3());SendNormalized("listName", aa);SendNormalized("listProperties", "");TextBuilder3 ab = new TextBuilder3();AppendFieldMethods("New", ab);Execute("newFields", ab.GetText());ab.Clear();AppendFieldMethods("Update", ab);Execute("updateFields", ab.GetText());ab.Clear();AppendFieldMethods("Delete", ab);Execute("deleteFields", ab.GetText());SendNormalized("listVersion", "");SendSoapRequest(base.ListsServicePath.GetText());}
    /// <summary>
    /// Changes list-level properties only: the XML built from ab goes in as listProperties, and no
    /// field blocks are sent.
    /// </summary>
    public void UpdateListProperties(string aa, AttributeCollection2 ab) {ReloadCredentials();BuildSoapRequest("UpdateList", new TextBuilder3());SendNormalized("listName", aa);Execute("listProperties", BuildListProperties(ab));SendSoapRequest(base.ListsServicePath.GetText());}
    /// <summary>
    /// Goes through the three text names and then the nine boolean names, taking each value from
    /// aa. Boolean values are passed through SetSiteUrl first, and any value that fails the vO
    /// check is skipped. Each remaining value is added under the path List@name, so a collection
    /// that supplies only Title and Hidden yields XML holding just those two.
    /// </summary>
    private static string BuildListProperties(AttributeCollection2 aa) {
      string[] textProperties = new string[] { "Title", "Description", "Direction" };
      string[] booleanProperties = new string[] { "AllowMultiResponses", "EnableAssignedToEmail", "EnableAttachments", "EnableModeration", "EnableVersioning", "Hidden", "MultipleDataList", "Ordered", "ShowUser" };
      RecordList2<string> names = new RecordList2<string>();
      names.AddAll(StringUtil.Iw(textProperties));
      names.AddAll(StringUtil.Iw(booleanProperties));
      XPathDocumentBuilder builder = new XPathDocumentBuilder();
      using (ItemEnumerator<string> enumerator = names.CreateEnumerator()) {
        while (enumerator.MoveNext()) {
          string name = enumerator.Current;
          string value = aa.Lf(name);
          if (StringUtil.tm(booleanProperties, name)) {
            value = SetSiteUrl(value);
          }
          if (!StringUtil.vO(value)) {
            builder.AddPathValue("List@" + name, value, true);
          }
        }
      }
      return builder.ToString();
    }
    /// <summary>
    /// Writes one Method element per staged field whose RowCount matches the method kind, always
    /// wrapped in a Fields element. If no field matches, the result is just an empty Fields pair.
    /// </summary>
    private void AppendFieldMethods(string aa, TextBuilder3 ab) {
      // SetText rather than Append, so any earlier content in ab is replaced.
      ab.SetText("<Fields>");
      for (int ac = 0; ac < this.fields.U(); ac++) {
        QueryParameters ae = (QueryParameters)this.fields.q(ac);
        // RowCount picks the block: 0 for New, 2 for Update and 1 for Delete. A field with any
        // other RowCount appears in none of the three blocks.
        if (StringUtil.tA(aa, "New") && ae.RowCount() != 0) { continue; }
        if (StringUtil.tA(aa, "Update") && ae.RowCount() != 2) { continue; }
        if (StringUtil.tA(aa, "Delete") && ae.RowCount() != 1) { continue; }
        // The ID comes from the field's zero-based position plus one, so the third staged field
        // carries 3 even when earlier fields were skipped.
        ab.Append("<Method ID=\"");ab.AppendInt(ac + 1);ab.Append("");ab.Append(aa);ab.Append("\">");ab.Append("<Field ");ab.Append("Name=\"");ab.Append(ae.ViewName());ab.Append("\" ");
        // Each optional attribute is written only when its value passes the vO check. FileName is
        // written as ReadOnly, Url as Type, ListName as PrimaryKey, Query as DisplayName and
        // Comment as Required.
        string af = ae.FileName();
        if (!StringUtil.vO(af)) { ab.Append("ReadOnly=\"" + af + "\" "); }
        string ag = ae.Url();
        if (!StringUtil.vO(ag)) {
          // A Lookup type throws CodedException 909 partway through building, leaving ab holding
          // incomplete XML.
          if (StringUtil.tA(ag, "Lookup")) {
            string ah = "Lookup types must contain \"List\" and \"ShowField\" params.  Please use the RawXML property to specify this type.";
            throw new CodedException(909, ah);
          }
          ab.Append("Type=\"");ab.Append(ag);ab.Append("\" ");
        }
        string ai = ae.ListName();
        if (!StringUtil.vO(ai)) { ab.Append("PrimaryKey=\"" + ai + "\" "); }
        string aj = ae.Query();
        if (!StringUtil.vO(aj)) { ab.Append("DisplayName=\"");ab.Append(aj);ab.Append("\" "); }
        // Hidden has three outcomes: TRUE when IsEnabled, FALSE when only IsLocked is set, and no
        // attribute at all when neither is set.
        if (ae.IsEnabled()) { ab.Append("Hidden=\"TRUE\" "); }
        else { ab.Append(ae.IsLocked()?"Hidden=\"FALSE\" ":""); }
        int ak = ae.Mode();
        // A Mode of zero or less omits MaxLength completely.
        if (ak > 0) { ab.Append("MaxLength=\"");ab.Append(StringUtil.vx(ak));ab.Append("\" "); }
        string aq = ae.Comment();
        if (!StringUtil.vO(aq)) { ab.Append("Required=\"" + aq + "\" "); }
        string ar = ae.Notes();
        // When a Notes value exists, the Field element gets an explicit close with a Default
        // child; otherwise it is self-closed.
        if (!StringUtil.vO(ar)) { ab.Append(">");ab.Append("<Default>");ab.Append(ar);ab.Append("</Default>");ab.Append("</Field>"); }
        else { ab.Append("/>"); }
        ab.Append("</Method>");
      }
      ab.Append("</Fields>");
    }
    /// <summary>
    /// Writes the Value of the named custom property into ac. If the ArrayOfProperty path is
    /// absent, ac is cleared; if no Name matches, ac is left as the caller passed it. The navigator
    /// is loaded from the field's ListItemId text.
    /// </summary>
    private void GetFieldCustomProperty(QueryParameters aa, string ab, TextBuilder3 ac) {
      XmlNavigator ae = new XmlNavigator(null, this);
      TextBuilder3 af = new TextBuilder3();af.SetText("/Field/Customization/ArrayOfProperty");ae.A(true);ae.Al(aa.ListItemId());
      if (!ae.AO(af.GetText())) { ac.Clear(); return; }
      ae.z(af.GetText());
      int ag = ae.m();
      // ah marks the length after "/Property", so each SetLength(ah) trims the previous index and
      // suffix before the next one is appended.
      af.Append("/Property");
      int ah = af.GetLength();
      int ai = 1;
      // Indexes start at 1 and stop below ag. A hit on index 2, for example, builds
      // "/Field/Customization/ArrayOfProperty/Property[2]/Name", breaks there, and leaves ai at 2
      // for the Value lookup.
      for (; ai < ag; ai++) {
        af.SetLength(ah);af.Append("[");af.AppendInt(ai);af.Append("]");af.Append("/Name");ae.z(af.GetText());
        if (l(ae.AA("XContents"), ab) == 0) { break; }
      }
      // ai is below ag only when the loop broke on a match.
      if (ai < ag) {
        af.SetLength(ah);af.Append("[");af.AppendInt(ai);af.Append("]");af.Append("/Value");ae.z(af.GetText());ac.SetText(ae.AA("XContents"));
      }
    }
    /// <summary>
    /// A bare setting returns the current value as text, and any other setting stores the raw value
    /// and then returns an empty string. Keys not listed here go to the base class. Keys that are
    /// only readable, such as ListItemCount or ListsCount, ignore a value that is given and return
    /// an empty string.
    /// </summary>
    protected internal override string ReadConfigValue(KeyValueSetting aa) {
      int ab;
      QueryParameters ac;
      TextBuilder3 ae;
      int af;
      if (aa.KeyEquals("LibraryName")) {
        // LibraryName and RawEntry store the raw text as given, with no conversion.
        if (aa.IsBare()) { return libraryName.GetText(); }
        libraryName.SetText(aa.GetRawValue());
      }
      else if (aa.KeyEquals("RawEntry")) {
        if (aa.IsBare()) { return rawEntry.GetText(); }
        rawEntry.SetText(aa.GetRawValue());
      }
      else if (aa.KeyEquals("IncludeHidden")) {
        // Booleans are returned through string concatenation, so their text is the .NET form True
        // or False.
        if (aa.IsBare()) { return "" + includeHidden; }
        includeHidden = aa.ValueAsBool();
      }
      else if (aa.KeyEquals("ColumnHidden")) {
        // ColumnHidden is the only indexed key that throws: an out-of-range index returns an empty
        // string when read but raises CodedException 912 when written.
        ab = aa.GetIndex();
        if (!(ab >= 0 && ab < this.fields.U())) {
          if (aa.IsBare()) { return ""; }
          throw new CodedException(912, "Index out of bounds.");
        }
        ac = (QueryParameters)this.fields.q(ab);
        if (aa.IsBare()) { return "" + ac.IsEnabled(); }
        ac.IsEnabled(aa.ValueAsBool());
        return "";
      }
      else if (aa.KeyEquals("ListFields.SspId")) {
        if (aa.IsBare()) {
          ab = aa.GetIndex();
          if (!(ab >= 0 && ab < this.fields.U())) { return ""; }
          ac = (QueryParameters)this.fields.q(ab);
          ae = new TextBuilder3();
          GetFieldCustomProperty(ac, "SspId", ae);
          return ae.GetText();
        }
      }
      else if (aa.KeyEquals("ListFields.TermSetId")) {
        if (aa.IsBare()) {
          ab = aa.GetIndex();
          if (!(ab >= 0 && ab < this.fields.U())) { return ""; }
          ac = (QueryParameters)this.fields.q(ab);
          ae = new TextBuilder3();
          GetFieldCustomProperty(ac, "TermSetId", ae);
          return ae.GetText();
        }
      }
      else if (aa.KeyEquals("ListFields.AnchorId")) {
        ab = aa.GetIndex();
        if (!(ab >= 0 && ab < this.fields.U())) { return ""; }
        ac = (QueryParameters)this.fields.q(ab);
        ae = new TextBuilder3();
        GetFieldCustomProperty(ac, "AnchorId", ae);
        return ae.GetText();
      }
      else if (aa.KeyEquals("ListItemCount")) {
        if (aa.IsBare()) { return "" + ItemCount; }
      }
      else if (aa.KeyEquals("ListRegionalLanguage")) {
        if (aa.IsBare()) { return "" + RegionalLanguage; }
      }
      else if (aa.KeyEquals("ListRegionalLocale")) {
        if (aa.IsBare()) { return "" + RegionalLocale; }
      }
      else if (aa.KeyEquals("ListRegionalCalendarType")) {
        if (aa.IsBare()) { return "" + RegionalCalendarType; }
      }
      else if (aa.KeyEquals("ListRegionalTimeZone")) {
        if (aa.IsBare()) { return "" + RegionalTimeZone; }
      }
      else if (aa.KeyEquals("ListRegionalSortOrder")) {
        if (aa.IsBare()) { return "" + RegionalSortOrder; }
      }
      else if (aa.KeyEquals("StoreListsList")) {
        if (aa.IsBare()) { return "" + storeListsList; }
        storeListsList = aa.ValueAsBool();
      }
      else if (aa.KeyEquals("ListsCount")) {
        // ListsCount is the count of listIds only; the other list ValueLists are bounds-checked
        // against their own counts.
        if (aa.IsBare()) { return "" + listIds.GetCount(); }
      }
      else if (aa.KeyEquals("ListsId")) {
        // Every indexed list and library read returns an empty string for a negative index or one
        // at or past that ValueList's count.
        if (aa.IsBare()) {
          af = aa.GetIndex();
          if (!(af >= 0 && af < this.listIds.GetCount())) { return ""; }
          return this.listIds.GetItem(af);
        }
      }
      else if (aa.KeyEquals("ListsListType")) {
        if (aa.IsBare()) {
          af = aa.GetIndex();
          if (!(af >= 0 && af < this.listTypes.GetCount())) { return ""; }
          return "" + this.listTypes.GetIntItem(af);
        }
      }
      else if (aa.KeyEquals("ListsListBaseType")) {
        if (aa.IsBare()) {
          af = aa.GetIndex();
          if (!(af >= 0 && af < this.listBaseTypes.GetCount())) { return ""; }
          return "" + this.listBaseTypes.GetIntItem(af);
        }
      }
      else if (aa.KeyEquals("ListsTitle")) {
        if (aa.IsBare()) {
          af = aa.GetIndex();
          if (!(af >= 0 && af < this.listTitles.GetCount())) { return ""; }
          return this.listTitles.GetItem(af);
        }
      }
      else if (aa.KeyEquals("ListsDescription")) {
        if (aa.IsBare()) {
          af = aa.GetIndex();
          if (!(af >= 0 && af < this.listDescriptions.GetCount())) { return ""; }
          return this.listDescriptions.GetItem(af);
        }
      }
      else if (aa.KeyEquals("ListsCreated")) {
        if (aa.IsBare()) {
          af = aa.GetIndex();
          if (!(af >= 0 && af < this.listCreated.GetCount())) { return ""; }
          return this.listCreated.GetItem(af);
        }
      }
      else if (aa.KeyEquals("ListsModified")) {
        if (aa.IsBare()) {
          af = aa.GetIndex();
          if (!(af >= 0 && af < this.listModified.GetCount())) { return ""; }
          return this.listModified.GetItem(af);
        }
      }
      else if (aa.KeyEquals("ListsItemCount")) {
        if (aa.IsBare()) {
          af = aa.GetIndex();
          if (!(af >= 0 && af < this.listItemCounts.GetCount())) { return ""; }
          return "" + this.listItemCounts.GetIntItem(af);
        }
      }
      else if (aa.KeyEquals("ListsViewURL")) {
        if (aa.IsBare()) {
          af = aa.GetIndex();
          if (!(af >= 0 && af < this.listViewUrls.GetCount())) { return ""; }
          return this.listViewUrls.GetItem(af);
        }
      }
      else if (aa.KeyEquals("StoreLibraryList")) {
        if (aa.IsBare()) { return "" + storeLibraryList; }
        storeLibraryList = aa.ValueAsBool();
      }
      else if (aa.KeyEquals("LibraryCount")) {
        if (aa.IsBare()) { return "" + this.libraryTitles.GetCount(); }
      }
      else if (aa.KeyEquals("LibraryTitle")) {
        if (aa.IsBare()) {
          af = aa.GetIndex();
          if (!(af >= 0 && af < this.libraryTitles.GetCount())) { return ""; }
          return this.libraryTitles.GetItem(af);
        }
      }
      else if (aa.KeyEquals("LibraryDescription")) {
        if (aa.IsBare()) {
          af = aa.GetIndex();
          if (!(af >= 0 && af < this.libraryDescriptions.GetCount())) { return ""; }
          return this.libraryDescriptions.GetItem(af);
        }
      }
      else if (aa.KeyEquals("LibraryCreated")) {
        if (aa.IsBare()) {
          af = aa.GetIndex();
          if (!(af >= 0 && af < this.libraryCreated.GetCount())) { return ""; }
          return this.libraryCreated.GetItem(af);
        }
      }
      else if (aa.KeyEquals("LibraryModified")) {
        if (aa.IsBare()) {
          af = aa.GetIndex();
          if (!(af >= 0 && af < this.libraryModified.GetCount())) { return ""; }
          return this.libraryModified.GetItem(af);
        }
      }
      else if (aa.KeyEquals("LibraryItemCount")) {
        if (aa.IsBare()) {
          af = aa.GetIndex();
          if (!(af >= 0 && af < this.libraryItemCounts.GetCount())) { return ""; }
          return "" + this.libraryItemCounts.GetIntItem(af);
        }
      }
      else {
        return base.ReadConfigValue(aa);
      }
      return "";
    }
    /// <summary>
    /// Returns an empty string when the input fails the vO check. Otherwise it applies tX with
    /// false, then vI, then vM, in that order.
    /// </summary>
    internal static string SetSiteUrl(string aa) {
      string ab = "";
      if (!StringUtil.vO(aa)) { ab = StringUtil.vI(StringUtil.tX(aa, false)); ab = StringUtil.vM(ab); }
      return ab;
    }
  }
  /// <summary>
  /// Holds a position counter, set to zero at construction, and six text buffers; no members shown
  /// here read or write them.
  /// </summary>
  internal class ListXmlBuffers { private int position; private TextBuilder3 nameBuffer = new TextBuilder3(); private TextBuilder3 titleBuffer = new TextBuilder3(); private TextBuilder3 descriptionBuffer = new TextBuilder3(); private TextBuilder3 urlBuffer = new TextBuilder3(); private TextBuilder3 createdBuffer = new TextBuilder3(); private TextBuilder3 modifiedBuffer = new TextBuilder3();
    public  ListXmlBuffers() {position = 0;}  }
  /// <summary>
  /// Keeps each text value in its own TextBuilder3. The getters read the builder's current text,
  /// and the setters replace it through SetText. Both flags start false.
  /// </summary>
  internal class ListOptions { private bool enabled; private bool visible; private TextBuilder3 name = new TextBuilder3(); private TextBuilder3 description = new TextBuilder3(); private TextBuilder3 title = new TextBuilder3(); private TextBuilder3 value = new TextBuilder3(); private TextBuilder3 label = new TextBuilder3(); private TextBuilder3 url = new TextBuilder3();
    public  ListOptions() {enabled = false;visible = false;}
    public string GetName() {string a = name.GetText();return a;}
    public string GetTitle() {string a = title.GetText();return a;}
    public string GetValue() {string a = value.GetText();return a;}
    public string GetLabel() {string a = label.GetText();return a;}
    public void SetName(string a) {name.SetText(a);}
    public void SetTitle(string a) {title.SetText(a);}
    public void SetValue(string a) {value.SetText(a);}
    public void SetLabel(string a) {label.SetText(a);}
   }
  /// <summary>
  /// Same get/set pattern as ListOptions, with a summary in place of a description and an integer
  /// version that starts at zero.
  /// </summary>
  internal class ListInfo { private int version; private TextBuilder3 name = new TextBuilder3(); private TextBuilder3 title = new TextBuilder3(); private TextBuilder3 summary = new TextBuilder3(); private TextBuilder3 value = new TextBuilder3(); private TextBuilder3 label = new TextBuilder3();
    public  ListInfo() {version = 0;}
    public string GetName() {string a = name.GetText();return a;}
    public string GetTitle() {string a = title.GetText();return a;}
    public string GetSummary() {string a = summary.GetText();return a;}
    public string GetValue() {string a = value.GetText();return a;}
    public string GetLabel() {string a = label.GetText();return a;}
    public int GetVersion() {int a = version;return a;}
    public void SetName(string a) {name.SetText(a);}
    public void SetTitle(string a) {title.SetText(a);}
    public void SetSummary(string a) {summary.SetText(a);}
    public void SetValue(string a) {value.SetText(a);}
    public void SetLabel(string a) {label.SetText(a);}
    public void SetVersion(int a) {version = a;}
  }
}
