/*
 * Composes requests for list operations (add, delete, get and update, plus list, web and template
 * collections) with helpers inherited from DirectoryServiceBase, and exposes its state through the
 * string-keyed GetProperty. Each request method calls N, then D with the operation name and a
 * fresh responsePath buffer, then zero or more B, u or T calls, and finally W or V. Field
 * definitions are staged through AddField and the index-based SetField methods, and UpdateList
 * turns them into new, update and delete Fields fragments. Reset clears staged fields, counters
 * and the list and library tables, and it runs once from the constructor.
 */
using System;
using System.Collections.Generic;
using System.Data;
namespace AmazonS3Metadata
{
    internal class ListRequestBuilder : DirectoryServiceBase
    {
        /// <summary>
        /// Read and written through the IncludeHidden property; Reset sets it back to false.
        /// </summary>
        private bool includeHidden = false;
        /// <summary>
        /// ItemCount and the Regional values are zeroed by Reset and by each GetList call;
        /// GetProperty only returns them and never assigns them.
        /// </summary>
        public int ItemCount;
        public int RegionalLanguage;
        public int RegionalLocale;
        public int RegionalCalendarType;
        public int RegionalTimeZone;
        public int RegionalSortOrder;
        /// <summary>
        /// Both flags are set only through the StoreListsList and StoreLibraryList properties, and
        /// Reset clears them.
        /// </summary>
        private bool storeListsList = false;
        private bool storeLibraryList = false;
        /// <summary>
        /// Chains to the two-argument constructor with a null config.
        /// </summary>
        public ListRequestBuilder(object owner) : this(owner, null)
        {
        }
        /// <summary>
        /// Set and read through the RawEntry property; Reset sets it to an empty string.
        /// </summary>
        private TextBuffer rawEntry = new TextBuffer();
        /// <summary>
        /// Set and read through LibraryName; Reset does not touch it, so a library name survives
        /// between requests.
        /// </summary>
        private TextBuffer libraryName = new TextBuffer();
        /// <summary>
        /// Staged field definitions, each a ProfileOptions. A field's position in this collection
        /// is the index that every SetField method, ColumnHidden and the ListFields.* properties
        /// take.
        /// </summary>
        private ObjectList fields = new ObjectList();
        /// <summary>
        /// The Lists tables are read by index through the Lists* properties, and each property
        /// checks the index against its own table, so the tables are bounded separately.
        /// </summary>
        private StringList listIds = new StringList();
        private StringList listTypes = new StringList();
        private StringList listBaseTypes = new StringList();
        private StringList listTitles = new StringList();
        private StringList listDescriptions = new StringList();
        private StringList listCreated = new StringList();
        private StringList listModified = new StringList();
        private StringList listItemCounts = new StringList();
        private StringList listViewUrls = new StringList();
        /// <summary>
        /// Library tables, read by index through the Library* properties; LibraryCount reports the
        /// size of libraryTitles alone.
        /// </summary>
        private StringList libraryTitles = new StringList();
        private StringList libraryDescriptions = new StringList();
        private StringList libraryCreated = new StringList();
        private StringList libraryModified = new StringList();
        private StringList libraryItemCounts = new StringList();
        /// <summary>
        /// Set only when the owner implements IListItemSink; otherwise it stays null.
        /// </summary>
        private IListItemSink sink = null;
        /// <summary>
        /// The owner is kept only if it implements IListItemSink, and Reset runs last so every
        /// counter and table starts from the Reset state.
        /// </summary>
        public ListRequestBuilder(object owner, object config) : base(config)
        {
            if (owner is IListItemSink)
            {
                sink = (IListItemSink)owner;
            }
            Reset();
        }
        /// <summary>
        /// Calls the base Reset first. It then sets this class's flags and counters to false and
        /// zero, empties rawEntry, and clears the field collection and every list and library
        /// table; libraryName is left as it was.
        /// </summary>
        public override void Reset()
        {
            base.Reset();
            includeHidden = false;
            ItemCount = 0;
            RegionalLanguage = 0;
            RegionalLocale = 0;
            RegionalCalendarType = 0;
            RegionalTimeZone = 0;
            RegionalSortOrder = 0;
            rawEntry.f("");
            fields.Clear();
            storeListsList = false;
            listIds.G();
            listTypes.G();
            listBaseTypes.G();
            listTitles.G();
            listDescriptions.G();
            listCreated.G();
            listModified.G();
            listItemCounts.G();
            listViewUrls.G();
            storeLibraryList = false;
            libraryTitles.G();
            libraryDescriptions.G();
            libraryCreated.G();
            libraryModified.G();
            libraryItemCounts.G();
        }
        /// <summary>
        /// Delegates to SendAddList with the same arguments.
        /// </summary>
        public void AddList(string listName, string description, int templateId)
        {
            SendAddList(listName, description, templateId);
        }
        /// <summary>
        /// templateId is put into its own buffer so that it reaches B as text, next to listName and
        /// description.
        /// </summary>
        public void SendAddList(string listName, string description, int templateId)
        {
            TextBuffer responsePath = new TextBuffer();
            TextBuffer templateText = new TextBuffer();
            N();
            templateText.l(templateId);
            D("AddList", responsePath);
            B("listName", listName);
            B("description", description);
            B("templateID", templateText.x());
            W(b.x());
        }
        public void DeleteList(string listName)
        {
            SendDeleteList(listName);
        }
        /// <summary>
        /// Sends the list name as the only parameter.
        /// </summary>
        public void SendDeleteList(string listName)
        {
            TextBuffer responsePath = new TextBuffer();
            N();
            D("DeleteList", responsePath);
            B("listName", listName);
            W(b.x());
        }
        /// <summary>
        /// Zeroes ItemCount and the five Regional values first, so figures from an earlier GetList
        /// do not carry into this one.
        /// </summary>
        public void GetList(string listName)
        {
            TextBuffer responsePath = new TextBuffer();
            ItemCount = 0;
            RegionalLanguage = 0;
            RegionalLocale = 0;
            RegionalCalendarType = 0;
            RegionalTimeZone = 0;
            RegionalSortOrder = 0;
            N();
            D("GetList", responsePath);
            B("listName", listName);
            // Each T call pairs a path under List/RegionalSettings with a short key. The paths are
            // built from responsePath after it has been passed to D.
            T(responsePath.x() + "/List/RegionalSettings/Language", "language");
            T(responsePath.x() + "/List/RegionalSettings/Locale", "locale");
            T(responsePath.x() + "/List/RegionalSettings/CalendarType", "calendertype");
            T(responsePath.x() + "/List/RegionalSettings/TimeZone", "timezone");
            T(responsePath.x() + "/List/RegionalSettings/SortOrder", "sortorder");
            // V gets the request body and a wildcard path over every child of List/Fields.
            V(b.x(), responsePath.x() + "/List/Fields/*/");
        }
        /// <summary>
        /// Takes no parameters; V gets a wildcard path over each child of Lists.
        /// </summary>
        public void GetListCollection()
        {
            TextBuffer responsePath = new TextBuffer();
            N();
            D("GetListCollection", responsePath);
            V(b.x(), responsePath.x() + "/Lists/*/");
        }
        /// <summary>
        /// Unlike GetList and GetListCollection, this method and GetListTemplates pass base.d.x()
        /// to V rather than b.x().
        /// </summary>
        public void GetWebCollection()
        {
            TextBuffer responsePath = new TextBuffer();
            N();
            D("GetWebCollection", responsePath);
            V(base.d.x(), responsePath.x() + "/webs/*/");
        }
        public void GetListTemplates()
        {
            TextBuffer responsePath = new TextBuffer();
            N();
            D("GetListTemplates", responsePath);
            V(base.d.x(), responsePath.x() + "/ListTemplates/*/");
        }
        /// <summary>
        /// Appends a new ProfileOptions whose index is the FieldCount before the call; after two
        /// AddField calls, the second field is at index 1.
        /// </summary>
        public void AddField()
        {
            fields.Add(new ProfileOptions());
        }
        public int FieldCount()
        {
            int count = fields.e();
            return count;
        }
        /// <summary>
        /// SetFieldName stores the value as the field's caption, which BuildFieldsXml writes as the
        /// Name attribute.
        /// </summary>
        public void SetFieldName(int index, string value)
        {
            ((ProfileOptions)fields.f(index)).SetCaption(value);
        }
        /// <summary>
        /// Stored as the field's value, which BuildFieldsXml can emit as the DisplayName attribute.
        /// </summary>
        public void SetFieldTitle(int index, string value)
        {
            ((ProfileOptions)fields.f(index)).SetValue(value);
        }
        public void SetFieldDefault(int index, string value)
        {
            ((ProfileOptions)fields.f(index)).SetPrefix(value);
        }
        /// <summary>
        /// The formula text is stored as the label, which BuildFieldsXml writes as the Type
        /// attribute; a label matching Lookup makes UpdateList throw.
        /// </summary>
        public void SetFieldFormula(int index, string value)
        {
            ((ProfileOptions)fields.f(index)).SetLabel(value);
        }
        public void SetFieldOrder(int index, int value)
        {
            ((ProfileOptions)fields.f(index)).SetMode(value);
        }
        /// <summary>
        /// Stored as the flag read by IsFlagged, which makes BuildFieldsXml emit PrimaryKey="TRUE".
        /// </summary>
        public void SetFieldRequired(int index, bool value)
        {
            ((ProfileOptions)fields.f(index)).SetFlagged(value);
        }
        /// <summary>
        /// Stored through SetEnabled; BuildFieldsXml reads IsEnabled and writes ReadOnly="TRUE"
        /// when it is set.
        /// </summary>
        public void SetFieldHidden(int index, bool value)
        {
            ((ProfileOptions)fields.f(index)).SetEnabled(value);
        }
        public void SetFieldReadOnly(int index, bool value)
        {
            ((ProfileOptions)fields.f(index)).SetVisible(value);
        }
        /// <summary>
        /// Stored as the count, which selects the field's group: where the method compares as new,
        /// update or delete, BuildFieldsXml keeps only fields with count 0, 2 or 1 respectively.
        /// </summary>
        public void SetFieldWidth(int index, int value)
        {
            ((ProfileOptions)fields.f(index)).SetCount(value);
        }
        /// <summary>
        /// Builds the three field fragments in a fixed order (new, update, delete) while reusing
        /// one buffer; listProperties and listVersion are sent as empty strings.
        /// </summary>
        public void UpdateList(string listName)
        {
            TextBuffer responsePath = new TextBuffer();
            TextBuffer fieldsXml = new TextBuffer();
            N();
            D("UpdateList", responsePath);
            B("listName", listName);
            B("listProperties", "");
            BuildFieldsXml("New", fieldsXml);
            u("newFields", fieldsXml.x());
            fieldsXml.B();
            BuildFieldsXml("Update", fieldsXml);
            u("updateFields", fieldsXml.x());
            fieldsXml.B();
            BuildFieldsXml("Delete", fieldsXml);
            u("deleteFields", fieldsXml.x());
            B("listVersion", "");
            W(b.x());
        }
        /// <summary>
        /// Sends a single list attribute in listProperties, with all field parameters empty. For
        /// propertyName Title and value Tasks the fragment is &lt;List Title="Tasks" /&gt;; the
        /// name is appended as given, while the value goes through CT.
        /// </summary>
        public void UpdateListProperty(string listName, string propertyName, string propertyValue)
        {
            TextBuffer responsePath = new TextBuffer();
            TextBuffer properties = new TextBuffer();
            N();
            D("UpdateList", responsePath);
            B("listName", listName);
            properties.u("<List ");
            properties.u(propertyName);
            properties.u("=\"");
            properties.CT(propertyValue);
            properties.u("\" />");
            u("listProperties", properties.x());
            B("newFields", "");
            B("updateFields", "");
            B("deleteFields", "");
            B("listVersion", "");
            W(b.x());
        }
        /// <summary>
        /// Walks every staged field in order and writes one Method element for each field in this
        /// method's group, wrapped in Fields. An entry whose IsDirty is false is written as its tag
        /// text unchanged; otherwise a Field element is composed from its caption, label, flags and
        /// value.
        /// </summary>
        private void BuildFieldsXml(string method, TextBuffer output)
        {
            output.f("<Fields>");
            for (int index = 0; index < fields.e(); index++)
            {
                ProfileOptions field = (ProfileOptions)fields.D(index);
                // Only the filter whose name M matches applies and the other two are passed over,
                // so each call keeps fields of one count value.
                if (M(method, "new") == 0 && field.GetCount() != 0)
                {
                    continue;
                }
                if (M(method, "update") == 0 && field.GetCount() != 2)
                {
                    continue;
                }
                if (M(method, "delete") == 0 && field.GetCount() != 1)
                {
                    continue;
                }
                // The ID comes from index + 1, the field's position in the whole collection, so
                // IDs can skip; fields 0 and 2 in the new group give IDs 1 and 3.
                output.u("<Method ID=\"");
                output.l(index + 1);
                output.u("");
                output.u(method);
                output.u("\">");
                // The tag is the same text that GetCustomizationProperty parses as a Field
                // document.
                if (!field.IsDirty())
                {
                    output.u(field.GetTag());
                }
                else
                {
                    output.u("<Field ");
                    output.u("Name=\"");
                    output.u(field.GetCaption());
                    output.u("\" ");
                    // ReadOnly follows IsEnabled, the value that SetFieldHidden stores.
                    output.u(field.IsEnabled() ? "ReadOnly=\"TRUE\" " : "");
                    // With no label, the field is declared as Text.
                    if (H(field.GetLabel()) > 0)
                    {
                        output.u("Type=\"");
                        output.u(field.GetLabel());
                        output.u("\" ");
                        // The check comes after Type is written, but the throw leaves UpdateList
                        // before its W call is reached.
                        if (M(field.GetLabel(), "Lookup") == 0)
                        {
                            throw new ClientException(909, "Lookup types must contain \"List\" and \"ShowField\" params.  Please use the RawXML property to specify this type.");
                        }
                    }
                    else
                    {
                        output.u("Type=\"Text\" ");
                    }
                    if (field.IsFlagged())
                    {
                        output.u("PrimaryKey=\"TRUE\" ");
                    }
                    if (H(field.GetValue()) > 0)
                    {
                        output.u("DisplayName=\"");
                        output.u(field.GetValue());
                        output.u("\" ");
                    }
                    if (field.IsMarked())
                    {
                        output.u("FromBaseType=\"TRUE\" ");
                    }
                    // Hidden has three outcomes: TRUE when IsLocked, FALSE when only IsBound, and
                    // omitted otherwise. ColumnHidden writes the bound flag and reads the locked
                    // one.
                    if (field.IsLocked())
                    {
                        output.u("Hidden=\"TRUE\" ");
                    }
                    else
                    {
                        output.u(field.IsBound() ? "Hidden=\"FALSE\" " : "");
                    }
                    output.u("/>");
                }
                output.u("</Method>");
            }
            output.u("</Fields>");
        }
        /// <summary>
        /// Looks up a named entry under Field/Customization/ArrayOfProperty in the field's tag and
        /// puts its Value into result. If the path is not found, result is cleared; if no Name
        /// matches, result is left as the caller passed it.
        /// </summary>
        private void GetCustomizationProperty(ProfileOptions field, string propertyName, TextBuffer result)
        {
            // A fresh reader is built for each lookup and fed the field's tag, so every read of
            // SspId, TermSetId or AnchorId parses the tag again.
            XmlDocumentReader reader = new XmlDocumentReader((XmlReaderOptions)null, this);
            TextBuffer path = new TextBuffer();
            path.f("/Field/Customization/ArrayOfProperty");
            reader.R(true);
            reader.RI(field.GetTag());
            if (!reader.Rs(path.x()))
            {
                result.B();
                return;
            }
            // The count from reader.a() bounds the loop: positions run from 1 up to count - 1, so
            // with count 3 only Property[1] and Property[2] are checked.
            reader.Re(path.x());
            int count = reader.a();
            path.u("/Property");
            int baseLength = path.V();
            int position = 1;
            while (position < count)
            {
                // Each pass restarts the path at baseLength and appends a new index, giving
                // .../Property[1]/Name, then .../Property[2]/Name.
                path.CN(baseLength);
                path.u("[");
                path.l(position);
                path.u("]");
                path.u("/Name");
                reader.Re(path.x());
                // The XContents of the Name element is compared with propertyName through S, and a
                // result of 0 stops the search at that position.
                if (S(reader.Rk("XContents"), propertyName) == 0)
                {
                    break;
                }
                position++;
            }
            // position equals count when the loop ran out without a match, and result is then left
            // unchanged.
            if (position < count)
            {
                path.CN(baseLength);
                path.u("[");
                path.l(position);
                path.u("]");
                path.u("/Value");
                reader.Re(path.x());
                result.f(reader.Rk("XContents"));
            }
        }
        /// <summary>
        /// Acts as both getter and setter. Each branch matches a name with property.j, returns the
        /// current value when property.y() is true, and otherwise stores the incoming value. Names
        /// not listed are passed on to the base class.
        /// </summary>
        protected internal override string GetProperty(ConfigSource property)
        {
            if (property.j("LibraryName"))
            {
                if (property.y())
                {
                    return libraryName.x();
                }
                libraryName.f(property.j());
            }
            else if (property.j("RawEntry"))
            {
                if (property.y())
                {
                    return rawEntry.x();
                }
                rawEntry.f(property.j());
            }
            else if (property.j("IncludeHidden"))
            {
                if (property.y())
                {
                    // Booleans and ints are returned through string.Concat, giving their ToString
                    // form, such as True or 0.
                    return string.Concat(includeHidden);
                }
                includeHidden = property.R();
            }
            else if (property.j("ColumnHidden"))
            {
                // ColumnHidden is indexed: an out-of-range index reads as an empty string but
                // throws ClientException 912 on a write.
                int index = property.u();
                if (index < 0 || index >= fields.e())
                {
                    if (property.y())
                    {
                        return "";
                    }
                    throw new ClientException(912, "Index out of bounds.");
                }
                ProfileOptions field = (ProfileOptions)fields.D(index);
                if (property.y())
                {
                    // Reads IsLocked but writes SetBound, the two flags that BuildFieldsXml turns
                    // into Hidden="TRUE" and Hidden="FALSE".
                    return string.Concat(field.IsLocked());
                }
                field.SetBound(property.R());
            }
            else if (property.j("ListFields.SspId"))
            {
                if (property.y())
                {
                    // Read-only: a write falls through to the empty-string return and stores
                    // nothing.
                    int index = property.u();
                    if (index < 0 || index >= fields.e())
                    {
                        return "";
                    }
                    ProfileOptions field = (ProfileOptions)fields.D(index);
                    TextBuffer value = new TextBuffer();
                    GetCustomizationProperty(field, "SspId", value);
                    return value.x();
                }
            }
            else if (property.j("ListFields.TermSetId"))
            {
                if (property.y())
                {
                    int index = property.u();
                    if (index < 0 || index >= fields.e())
                    {
                        return "";
                    }
                    ProfileOptions field = (ProfileOptions)fields.D(index);
                    TextBuffer value = new TextBuffer();
                    GetCustomizationProperty(field, "TermSetId", value);
                    return value.x();
                }
            }
            else if (property.j("ListFields.AnchorId"))
            {
                // This branch does not test property.y(), so a write to AnchorId returns the
                // looked-up value just as a read does.
                int index = property.u();
                if (index < 0 || index >= fields.e())
                {
                    return "";
                }
                ProfileOptions field = (ProfileOptions)fields.D(index);
                TextBuffer value = new TextBuffer();
                GetCustomizationProperty(field, "AnchorId", value);
                return value.x();
            }
            else if (property.j("ListItemCount"))
            {
                if (property.y())
                {
                    // ItemCount and the Regional values are read-only here, and writes are
                    // dropped.
                    return string.Concat(ItemCount);
                }
            }
            else if (property.j("ListRegionalLanguage"))
            {
                if (property.y())
                {
                    return string.Concat(RegionalLanguage);
                }
            }
            else if (property.j("ListRegionalLocale"))
            {
                if (property.y())
                {
                    return string.Concat(RegionalLocale);
                }
            }
            else if (property.j("ListRegionalCalendarType"))
            {
                if (property.y())
                {
                    return string.Concat(RegionalCalendarType);
                }
            }
            else if (property.j("ListRegionalTimeZone"))
            {
                if (property.y())
                {
                    return string.Concat(RegionalTimeZone);
                }
            }
            else if (property.j("ListRegionalSortOrder"))
            {
                if (property.y())
                {
                    return string.Concat(RegionalSortOrder);
                }
            }
            else if (property.j("StoreListsList"))
            {
                if (property.y())
                {
                    return string.Concat(storeListsList);
                }
                storeListsList = property.R();
            }
            else if (property.j("ListsCount"))
            {
                if (property.y())
                {
                    // ListsCount reports the size of listIds only.
                    return string.Concat(listIds.q());
                }
            }
            else if (property.j("ListsId"))
            {
                if (property.y())
                {
                    int index = property.u();
                    if (index < 0 || index >= listIds.q())
                    {
                        return "";
                    }
                    return listIds.a(index);
                }
            }
            else if (property.j("ListsListType"))
            {
                if (property.y())
                {
                    int index = property.u();
                    if (index < 0 || index >= listTypes.q())
                    {
                        return "";
                    }
                    // ListType, ListBaseType and ItemCount entries are read with N and turned into
                    // text, while the other tables return their entry through a.
                    return string.Concat(listTypes.N(index));
                }
            }
            else if (property.j("ListsListBaseType"))
            {
                if (property.y())
                {
                    int index = property.u();
                    if (index < 0 || index >= listBaseTypes.q())
                    {
                        return "";
                    }
                    return string.Concat(listBaseTypes.N(index));
                }
            }
            else if (property.j("ListsTitle"))
            {
                if (property.y())
                {
                    int index = property.u();
                    if (index < 0 || index >= listTitles.q())
                    {
                        return "";
                    }
                    return listTitles.a(index);
                }
            }
            else if (property.j("ListsDescription"))
            {
                if (property.y())
                {
                    int index = property.u();
                    if (index < 0 || index >= listDescriptions.q())
                    {
                        return "";
                    }
                    return listDescriptions.a(index);
                }
            }
            else if (property.j("ListsCreated"))
            {
                if (property.y())
                {
                    int index = property.u();
                    if (index < 0 || index >= listCreated.q())
                    {
                        return "";
                    }
                    return listCreated.a(index);
                }
            }
            else if (property.j("ListsModified"))
            {
                if (property.y())
                {
                    int index = property.u();
                    if (index < 0 || index >= listModified.q())
                    {
                        return "";
                    }
                    return listModified.a(index);
                }
            }
            else if (property.j("ListsItemCount"))
            {
                if (property.y())
                {
                    int index = property.u();
                    if (index < 0 || index >= listItemCounts.q())
                    {
                        return "";
                    }
                    return string.Concat(listItemCounts.N(index));
                }
            }
            else if (property.j("ListsViewURL"))
            {
                if (property.y())
                {
                    int index = property.u();
                    if (index < 0 || index >= listViewUrls.q())
                    {
                        return "";
                    }
                    return listViewUrls.a(index);
                }
            }
            else if (property.j("StoreLibraryList"))
            {
                if (property.y())
                {
                    return string.Concat(storeLibraryList);
                }
                storeLibraryList = property.R();
            }
            else if (property.j("LibraryCount"))
            {
                if (property.y())
                {
                    // LibraryCount reports the size of libraryTitles only.
                    return string.Concat(libraryTitles.q());
                }
            }
            else if (property.j("LibraryTitle"))
            {
                if (property.y())
                {
                    int index = property.u();
                    if (index < 0 || index >= libraryTitles.q())
                    {
                        return "";
                    }
                    return libraryTitles.a(index);
                }
            }
            else if (property.j("LibraryDescription"))
            {
                if (property.y())
                {
                    int index = property.u();
                    if (index < 0 || index >= libraryDescriptions.q())
                    {
                        return "";
                    }
                    return libraryDescriptions.a(index);
                }
            }
            else if (property.j("LibraryCreated"))
            {
                if (property.y())
                {
                    int index = property.u();
                    if (index < 0 || index >= libraryCreated.q())
                    {
                        return "";
                    }
                    return libraryCreated.a(index);
                }
            }
            else if (property.j("LibraryModified"))
            {
                if (property.y())
                {
                    int index = property.u();
                    if (index < 0 || index >= libraryModified.q())
                    {
                        return "";
                    }
                    return libraryModified.a(index);
                }
            }
            else if (property.j("LibraryItemCount"))
            {
                if (property.y())
                {
                    int index = property.u();
                    if (index < 0 || index >= libraryItemCounts.q())
                    {
                        return "";
                    }
                    return string.Concat(libraryItemCounts.N(index));
                }
            }
            else
            {
                // Any name not matched above is handled by DirectoryServiceBase.
                return base.GetProperty(property);
            }
            // Writes that don't throw end here with an empty string, AnchorId aside.
            return "";
        }
    }
}
