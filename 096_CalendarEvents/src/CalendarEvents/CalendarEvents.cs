/*
 * Groups the reader, schema and metadata types a data provider builds on. ReaderBase is a
 * row-by-row reader contract with two implementations: EmptyReader, which never has rows, and
 * SchemaReader, which wraps an IDataReader, turns each schema-table row into an AttributeBag
 * column and converts values on read using each column's SystemDataType attribute.
 * InputSchema.ParseXml reads the first titled rsb:info element and its input children into an
 * indexed list, filling a SchemaDirectory default from the registry. FilteredPropertyGrid keeps
 * one filter attribute and adds it to or removes it from BrowsableAttributes whenever its two
 * toolbar buttons, the Filter property or the selected objects change. SchemaConnectionBase gives
 * derived connections connection-property, data-type and reserved-word tables.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Text;

namespace CalendarEvents {
    /// <summary>
    /// Row-by-row reader contract: MoveNext advances and reports whether a row is now current,
    /// HasCurrent repeats that answer, GetValue reads a column of the current row by ordinal, and
    /// GetColumnList describes the columns as AttributeBag entries.
    /// </summary>
    internal abstract class ReaderBase: ProviderReaderBase {
        public abstract List<AttributeBag> GetColumnList();

        public abstract object  GetValue(int ordinal);

        public abstract bool    HasCurrent();

        public abstract bool    MoveNext();

        public abstract void    Close();

        public abstract bool    GetHasRows();

        public abstract int GetResultCount();

        /// <summary>
        /// Readers that don't override this report -1; EmptyReader overrides it to return the count
        /// it was built with.
        /// </summary>
        public virtual int GetRecordsAffected() {
            return -1;
        }

        public abstract System.Data.DataTable GetScriptSchema();

        internal CommandSpec    Cursor;
    }

    /// <summary>
    /// Holds a title and an ordered list of input descriptions. The items are read back by index,
    /// and every index getter returns null, or false for IsRequired, when the index is outside
    /// 0..Count()-1 instead of throwing.
    /// </summary>
    internal class InputSchema {
        public InputSchema(string source_) {
            this.title = source_;
        }

        /// <summary>
        /// Inserts a space before every upper-case letter and then trims spaces at both ends.
        /// "ConnectionString" gives "Connection String" and "URLPath" gives "U R L Path"; null or
        /// empty input gives null.
        /// </summary>
        public static string SplitCamelCase(string input_) {
            string result;
            if (string.IsNullOrEmpty(input_)){
                result = null;
            }else{
                System.Text.StringBuilder builder;
                builder = new StringBuilder();

                foreach (char ch in input_) {
                    if (char.IsUpper(ch)) {
                        builder.Append(" ");
                    }
                    builder.Append(ch);
                }
                result = builder.ToString().Trim(' ');
            }
            return result;
        }

        /// <summary>
        /// Passes no schema name, so a SchemaDirectory default found in the registry becomes just
        /// the install path plus "\db".
        /// </summary>
        public static InputSchema FromXml(string productKey, string xml) {
            return InputSchema.ParseXml(productKey, xml, null);
        }

        // used to translate rsb metadata into an object rsb structure that should drive the
        // various designer ui's
        // assumes that there is not external schema directory if null.  For instance designing
        // a connection string with a server/instance combination should not check to see if
        // the network path what not found when no server was present.
        public static InputSchema ParseXml(string productKey, string xml, string schemaName) {
            InputSchema result_ = null;
            InputSchema instance_ = null;
            System.Xml.XmlReader reader = System.Xml.XmlReader.Create(new System.IO.StringReader(xml));

            // Scans forward over every node until the first rsb:info element that carries a
            // non-empty title. Elements without a title are passed over and scanning goes on; if
            // none qualifies, the method returns null.
            while (reader.Read()) {
                // reader.Name includes the prefix, so the match needs the literal prefix "rsb" in
                // any letter case; an element using a different prefix for the same namespace is
                // not matched.
                if (reader.NodeType == System.Xml.XmlNodeType.Element && string.Equals("rsb:info", reader.Name, StringComparison.InvariantCultureIgnoreCase)) {
                    string title = null;

                    while (reader.MoveToNextAttribute()) {
                        if (reader.Name.Equals("title", StringComparison.InvariantCultureIgnoreCase)) {
                            title = reader.Value;

                            // Only the first title attribute counts; the element's remaining
                            // attributes are skipped.
                            break;
                        }
                    }

                    // Returns from the attribute to the element, so ReadToDescendant searches
                    // beneath rsb:info itself.
                    reader.MoveToElement();

                    if (!string.IsNullOrEmpty(title)) {
                        instance_ = new InputSchema(title);

                        // The first input element is found at any depth below rsb:info, and after
                        // it only its siblings of the same name are visited. Both calls compare
                        // the name case-sensitively, so "Input" is not read.
                        if (reader.ReadToDescendant("input")) {
                            do {
                                // Attributes that are absent stay null, so an input without a name
                                // is still added, with a null Name.
                                string name_ = null;
                                string deff_ = null;
                                string values_ = null;
                                string required_ = null;
                                string desc_ = null;

                                while (reader.MoveToNextAttribute()) {
                                    if (reader.Name.Equals("name", StringComparison.InvariantCultureIgnoreCase)) {
                                        name_ = reader.Value;
                                    } else if (reader.Name.Equals("default", StringComparison.InvariantCultureIgnoreCase)) {
                                        deff_ = reader.Value;
                                    } else if (reader.Name.Equals("values", StringComparison.InvariantCultureIgnoreCase)) {
                                        values_ = reader.Value;
                                    } else if (reader.Name.Equals("desc", StringComparison.InvariantCultureIgnoreCase)) {
                                        desc_ = reader.Value;
                                    } else if (reader.Name.Equals("required", StringComparison.InvariantCultureIgnoreCase)) {
                                        required_ = reader.Value;
                                    }
                                }

                                // For the SchemaDirectory input, an install path found in the
                                // registry replaces any default from the XML; with no key or no
                                // path, the XML default stays. For example, install path C:\App
                                // with schemaName "x" gives "C:\App\db\x", and with no schema name
                                // gives "C:\App\db".
                                if (string.Equals(name_, "SchemaDirectory", StringComparison.InvariantCultureIgnoreCase)) {
                                    /* the inno installer hard codes the install dir itself */
                                    Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"Software\" + productKey);

                                    /* also check for wow6432node version? weird but true */
                                    if (key == null) {
                                        key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"Software\Wow6432Node\" + productKey);
                                    }

                                    if (key != null) {
                                        // Reads the key's unnamed default value; a value that
                                        // isn't a string yields null and leaves the default
                                        // unchanged.
                                        string installPath_ = key.GetValue(null) as string;

                                        if (!string.IsNullOrEmpty(installPath_)) {
                                            if (!string.IsNullOrEmpty(schemaName)) {
                                                deff_ = string.Format("{0}\\db\\{1}", installPath_, schemaName);
                                            } else {
                                                deff_ = string.Format("{0}\\db", installPath_);
                                            }
                                        }
                                    }
                                }

                                // Moves back to the input element so ReadToNextSibling continues
                                // from the element rather than from its last attribute.
                                reader.MoveToElement();

                                // Required is true only for the text "true" in any letter case;
                                // "1", "yes" or a missing attribute all give false.
                                instance_.Add(name_, values_, deff_, desc_, string.Equals("true", required_, StringComparison.InvariantCultureIgnoreCase));
                            } while (reader.ReadToNextSibling("input"));
                        }

                        result_ = instance_;

                        // Stops at the first titled rsb:info; any later ones in the same XML are
                        // ignored.
                        break;
                    }
                }
            }
            return result_;
        }

        // Properties
        public string Title {
            get {
                return this.title;
            }
        }


        /// <summary>
        /// Appends without checking names, so two inputs with the same name both stay and are
        /// reached through different indexes.
        /// </summary>
        public void Add(string iname, string ivals, string iapply, string idesc, bool ireq) {
            InputSchema.InputItem item;
            item.Name = iname;
            item.Values = ivals;
            item.DefaultValue = iapply;
            item.Description = idesc;
            item.Required = ireq;
            this.items.Add(item);
        }

        /// <summary>
        /// Count() gives the valid index range for the getters below: 0 through Count()-1.
        /// </summary>
        public int Count() {
            return this.items.Count;
        }

        public string GetName(int index_) {
            string result_;
            if ((index_ > -1) && (index_ < this.items.Count)) {
                result_ = this.items[index_].Name;
            } else {
                result_ = null;
            }
            return result_;
        }


        /// <summary>
        /// Splits the comma-separated Values text and trims spaces from each part, so "a, b ,c"
        /// gives ["a","b","c"]. Empty parts are kept: "" gives one empty string and "a,,b" gives
        /// three entries. A null Values or a bad index gives null.
        /// </summary>
        public string[] GetValues(int index_) {
            string[] result_;

            if ((index_ > -1) && (index_ < this.items.Count)) {
                string values;
                values = this.items[index_].Values;

                if (values != null){
                    string[] parts;
                    parts = values.Split(',');

                    List<string> list;
                    list = new List<string>();

                    foreach (string part in parts){
                        list.Add(part.Trim(' '));
                    }
                    result_ = list.ToArray();
                } else {
                    result_ = null;
                }
            } else {
            result_ = null;
            }

            return result_;
        }
        public string GetDefault(int index_) {
            string result_;
            if ((index_ > -1) && (index_ < this.items.Count)) {
                result_ = this.items[index_].DefaultValue;
            } else {
                result_ = null;
            }
            return result_;
        }

        public string GetDescription(int index_) {
            string result_;
            if ((index_ > -1) && (index_ < this.items.Count)) {
                result_ = this.items[index_].Description;
            } else {
                result_ = null;
            }
            return result_;
        }

        /// <summary>
        /// Out-of-range indexes read as not required, the same answer as an input whose required
        /// attribute was missing.
        /// </summary>
        public bool IsRequired(int index_) {
            bool result_;
            if ((index_ > -1) && (index_ < this.items.Count)) {
                result_ = this.items[index_].Required;
            } else {
                result_ = false;
            }
            return result_;
        }


        // fullName, values, applyTo, description, required
        struct InputItem {
            /// <summary>
            /// Since InputItem is a struct, items[index] hands back a copy, so entries can't be
            /// changed in place; Add fills every field before storing one.
            /// </summary>
            public string Name;
            public string Values;
            public string DefaultValue;
            public string Description;
            public bool Required;
        };

        // Fields
        string                  title;
        /// <summary>
        /// Positions in this list are the indexes the getters take, in the order the inputs
        /// appeared in the XML.
        /// </summary>
        List<InputSchema.InputItem> items = new List<InputSchema.InputItem>();

        #region Misc
        /* ToString
        ============================================================ */
        public override string ToString() {
            // The display text is the title with spaces before capitals, or null when the title is
            // empty.
            return InputSchema.SplitCamelCase(this.title);
        }
        #endregion
    }

    /// <summary>
    /// Carries a name and an options dictionary to handlers and lets them answer through Handled
    /// and Message. Handled starts false and Message starts empty.
    /// </summary>
    internal class ProcessEventArgs: EventArgs {
        internal ProcessEventArgs(string name, Dictionary<string, string> options) {
            this.name          = name;
            this.options       = options;
            this.handled = false;
            this.message       = "";
        }

        public bool Handled {
            get {
                return this.handled;
            }
            set {
                this.handled = value;
            }
        }

        public string Message {
            get {
                // Never returns null: a null set by a handler reads back as "".
                return (this.message == null) ? "" : this.message;
            }
            set {
                this.message = value;
            }
        }

        public string Name {
            get {
                return (this.name == null) ? "" : this.name;
            }
        }

        /// <summary>
        /// Returns the dictionary given to the constructor, which may be null; handlers and the
        /// caller share that same instance.
        /// </summary>
        public Dictionary<string, string> Options {
            get {
                return this.options;
            }
        }


        // Fields
        string                  name;
        Dictionary<string, string>  options;
        bool                    handled;
        string                  message;
    }

/// <summary>
/// Every member has an empty body, so constructing it and calling Log, SetVerbose or Attach has no
/// effect.
/// </summary>
internal sealed class SessionTracer {


        public SessionTracer(string pageRoute, string pageFragment) { }

        public void Log(string key, ColumnRegistry value) { }

        public void SetVerbose(bool verbose) { }

        public void Attach(ProviderReaderBase connection, MetadataConnection trans) { }
    }

    /// <summary>
    /// Reader for a result that has no rows. MoveNext, HasCurrent and GetHasRows always return
    /// false, GetValue returns null for any ordinal, and only the affected-row count and the column
    /// list carry information.
    /// </summary>
    internal sealed class EmptyReader: ReaderBase {
        /// <summary>
        /// Chains to an affected-row count of -1 and an empty column list.
        /// </summary>
        internal EmptyReader() : this (-1) {
        }

        internal EmptyReader(int rowsAffected) : this (rowsAffected, new List<AttributeBag>()) {
        }


        /// <summary>
        /// The list is stored as given, so later changes the caller makes to it show up in
        /// GetColumnList.
        /// </summary>
        internal EmptyReader(int rowsAffected, List<AttributeBag> columns) {
            this.columns          = columns;
            this.rowsAffected = rowsAffected;
        }


        public override int GetRecordsAffected() {
            return this.rowsAffected;
        }


        public override List<AttributeBag> GetColumnList() {
            return this.columns;
        }


        public override Object GetValue(int ordinal) {
            Object result = null;
            return result;
        }


        public override Boolean HasCurrent() {
            Boolean result = false;
            return result;
        }


        public override Boolean MoveNext() {
            Boolean result = false;
            return result;
        }


        public override void Close() {}


        public override Boolean GetHasRows() {
            Boolean result = false;
            return result;
        }

        public override System.Data.DataTable GetScriptSchema()
        {
            // Builds a new EmptySchemaTable on each call, so callers never share one instance.
            System.Data.DataTable schemaTable = new EmptySchemaTable();
            return schemaTable;
        }

        /// <summary>
        /// Returns 0 even when columns were passed in, unlike SchemaReader, which returns its
        /// column count.
        /// </summary>
        public override int GetResultCount() {
            int result = 0;
            return result;
        }


        // Fields
        private List<AttributeBag> columns;
        private int             rowsAffected;
    }

    /// <summary>
    /// Property grid whose toolbar gains a pair of buttons, Show All and Show Required. While Show
    /// Required is checked, the filter attribute sits in BrowsableAttributes, so the grid lists
    /// only properties that match it; Show All takes it back out.
    /// </summary>
    internal sealed class FilteredPropertyGrid: PropertyGrid {

        public FilteredPropertyGrid() : this(null) {
        }

        public FilteredPropertyGrid(Attribute browsableAttribute) : this(browsableAttribute, null) {
        }

        /// <summary>
        /// Setup runs for each ToolStrip child. The filter attribute is stored only inside that
        /// loop, so a grid with no toolbar drops it and never filters.
        /// </summary>
        public FilteredPropertyGrid(Attribute browsableAttribute, System.Resources.ResourceManager resources) {
            // allow the propertygrid to automatically arrange the toolstrip
            foreach(Control control in this.Controls) {
                if (control is ToolStrip) {
                    ToolStrip toolstrip = control as ToolStrip;

                    ToolStripSeparator named_sep = new ToolStripSeparator();

                    // insert a toolstrip separator.
                    toolstrip.Items.Insert(0, named_sep);

                    // create two global toggle buttons.
                    showAllButton_ = new ToolStripButton();
                    showAllButton_.Text        = FilteredPropertyGrid.GetString(resources, "showAllButton.Text", "Show All");
                    showAllButton_.ToolTipText = FilteredPropertyGrid.GetString(resources, "showAllButton.ToolTipText", "Show All");
                    // CheckOnClick is off because OnToolStripButtonClick sets both checked states
                    // itself, keeping exactly one button checked.
                    showAllButton_.CheckOnClick = false;
                    // Show All starts checked, so a new grid lists every property until Show
                    // Required is clicked.
                    showAllButton_.Checked      = true;
                    showAllButton_.Image        = this.LoadImage(resources, "ShowAllButton.png");
                    showAllButton_.Click       += new EventHandler(this.OnToolStripButtonClick);

                    showRequiredButton_ = new ToolStripButton();
                    showRequiredButton_.Text        = FilteredPropertyGrid.GetString(resources, "showRequiredButton.Text", "Show Required");
                    showRequiredButton_.ToolTipText = FilteredPropertyGrid.GetString(resources, "showRequiredButton.ToolTipText", "Show Required");
                    showRequiredButton_.CheckOnClick = false;
                    showRequiredButton_.Checked      = false;
                    showRequiredButton_.Image        = this.LoadImage(resources, "ShowRequiredButton.png");
                    showRequiredButton_.Click       += new EventHandler(this.OnToolStripButtonClick);

                    toolstrip.Items.Insert(0, showAllButton_);
                    toolstrip.Items.Insert(0, showRequiredButton_);

                    if (browsableAttribute != null) {
                        browseAttr_ = browsableAttribute;
                    }

                    // update
                    this.UpdateButtonState();
                }
            }
        }

        /// <summary>
        /// Setting a new filter first strips attributes of the old filter's type, then reapplies
        /// the current button state with the new one. Setting null leaves the grid unfiltered,
        /// because UpdateButtonState then returns early.
        /// </summary>
        public Attribute Filter {
            set {
                this.RemoveBrowsableAttribute(browseAttr_);
                browseAttr_ = value;
                this.UpdateButtonState();
            }
        }

        /// <summary>
        /// After the base handler runs, the filter is removed and forgotten. Each new selection
        /// therefore shows all properties until Filter is set again, even while Show Required stays
        /// checked.
        /// </summary>
        protected override void OnSelectedObjectsChanged(EventArgs e) {
            base.OnSelectedObjectsChanged(e);

            this.RemoveBrowsableAttribute(browseAttr_);

            browseAttr_ = null;
        }

        /// <summary>
        /// Sizes each toolbar to its preferred size before the base layout runs, so the inserted
        /// buttons get room.
        /// </summary>
        protected override void OnLayout(LayoutEventArgs levent) {
            foreach(Control control in this.Controls) {
                // simple hook to allow the proper size for the toolstrip a chance to render correctly.
                if (control is ToolStrip) {
                    ToolStrip toolstrip = control as ToolStrip;

                    toolstrip.Size = toolstrip.GetPreferredSize(System.Drawing.Size.Empty);
                }
            }

            base.OnLayout(levent);
        }

        /// <summary>
        /// Falls back to the given text when there is no resource manager or the key is missing.
        /// </summary>
        private static string GetString(System.Resources.ResourceManager resources, string key, string fallback) {
            string retVal = null;
            if (resources != null) {
                retVal = resources.GetString(key);
            }
            return (retVal == null)?fallback:retVal;
        }

        /// <summary>
        /// Prefers an Image from the resource manager. Otherwise it loads a bitmap from this
        /// assembly's manifest resource of the same key, such as "ShowAllButton.png"; the Bitmap
        /// constructor throws if no such resource exists.
        /// </summary>
        private System.Drawing.Image LoadImage(System.Resources.ResourceManager resources, string key) {
            if (resources != null) {
                System.Drawing.Image image = resources.GetObject(key) as System.Drawing.Image;

                if (image != null) {
                    return image;
                }
            }
            return new System.Drawing.Bitmap(this.GetType().Assembly.GetManifestResourceStream(key));
        }

        /// <summary>
        /// Checks the clicked button and unchecks its partner. For example, clicking Show Required
        /// sets it to true, takes the else branch and sets Show All to !true, which is false;
        /// clicking an already checked button changes nothing.
        /// </summary>
        private void OnToolStripButtonClick(object sender, EventArgs e) {
            if (sender is ToolStripButton) {
                ToolStripButton button = sender as ToolStripButton;

                button.Checked = true;

                if (button.Equals(showAllButton_)) {
                    showRequiredButton_.Checked = !showAllButton_.Checked;
                } else {
                    showAllButton_.Checked = !showRequiredButton_.Checked;
                }
            }

            this.UpdateButtonState();
        }

        /// <summary>
        /// Adds the filter when Show Required is checked and the grid's attributes don't yet match
        /// it, and removes it when Show All is checked and they do. The other two cases leave the
        /// grid as is, so repeated calls never stack copies.
        /// </summary>
        private void UpdateButtonState() {
            // nothing initialized yet
            if (showRequiredButton_ == null || browseAttr_ == null) {
                return;
            }


            if (showRequiredButton_.Checked && !BrowsableAttributes.Matches(this.browseAttr_)) {
                this.InsertBrowsableAttribute(this.browseAttr_);
            } else if (!showRequiredButton_.Checked && BrowsableAttributes.Matches(this.browseAttr_)) {
                this.RemoveBrowsableAttribute(this.browseAttr_);
            }
        }

        /// <summary>
        /// Builds a new collection one longer, with the attribute at the end, and assigns it, so
        /// the existing collection is never changed in place.
        /// </summary>
        private void InsertBrowsableAttribute(Attribute browsableAttribute) {
            // null
            if (browsableAttribute == null) {
                return;
            }

            Attribute[] arr = new Attribute[this.BrowsableAttributes.Count + 1];

            this.BrowsableAttributes.CopyTo(arr, 0);

            arr[this.BrowsableAttributes.Count] = browsableAttribute;

            this.BrowsableAttributes = new System.ComponentModel.AttributeCollection(arr);
        }

        /// <summary>
        /// Removes by runtime type, not by value, so every attribute of the filter's type is
        /// dropped, including ones carrying other values.
        /// </summary>
        private void RemoveBrowsableAttribute(Attribute browsableAttribute) {
            // null
            if (browsableAttribute == null) {
                return;
            }

            List<Attribute> arr = new List<Attribute>();

            foreach(Attribute attr in this.BrowsableAttributes) {
                if (!attr.GetType().Equals(browsableAttribute.GetType())) {
                    arr.Add(attr);
                }
            }

            this.BrowsableAttributes = new System.ComponentModel.AttributeCollection(arr.ToArray());
        }

        protected override void OnVisibleChanged(EventArgs e) {
            base.OnVisibleChanged(e);
        }

        // Fields
        private Attribute browseAttr_ = null;
        private ToolStripButton showRequiredButton_ = null;
        private ToolStripButton showAllButton_ = null;
    }

    /// <summary>
    /// Wraps an IDataReader as a ReaderBase. The column list is built once from the schema table,
    /// and each GetValue passes the raw value through ConvertValue using that column's description.
    /// </summary>
    internal sealed class SchemaReader: ReaderBase {

        // converts the object into the expected format, or leaves it as is
        object ConvertValue(object ret, AttributeBag col) {

            // DBNull and the two marker strings are handled before the convertValues check, so
            // they are translated even when conversion is turned off.
            if (ret == System.DBNull.Value) {
                return null;
            }

            string val_ = ret as string;

            if (val_ == "__0_false__") {
                return  false;
            }

            if (val_ == "__1_true__") {
                return  true;
            }

            if (!this.convertValues) {
                return ret;
            }

            // A null value passes through untouched.
            if (ret != null) {
                string dataType = col.GetAttr("SystemDataType");

                // For a column whose SystemDataType maps through ParameterUtil.c to bool, strings
                // are matched by exact text: "true" or "1" give true, and every other string,
                // including "True", gives false. Values that aren't strings go through
                // Convert.ToBoolean.
                if (typeof(bool) == ParameterUtil.c(dataType)) {
                    if (val_ != null) {
                        if (val_ == "true"
                                || val_ == "1"
                                || val_ == "__1_true__") {
                            return true;
                        } else {
                            return false;
                        }
                    } else {
                        return System.Convert.ToBoolean(ret);
                    }
                } else if (ret is IConvertible) {
                    // if we can converter please do so
                    ret = System.Convert.ChangeType(ret, ParameterUtil.c(dataType));
                }
            }

            return ret;
        }


        // allow null dt
        internal SchemaReader(ReaderOwner connection_, System.Data.IDataReader reader_) : this(connection_, reader_, null) {
        }

        /// <summary>
        /// With no table given, the schema comes from the reader. The column list is built right
        /// away, so the schema has to be final when the object is constructed.
        /// </summary>
        internal SchemaReader(ReaderOwner connection_, System.Data.IDataReader reader_, System.Data.DataTable dt_) {
            this.reader       = reader_;
            owner = connection_;

            // A null schema from the reader produces an empty column list, and GetScriptSchema
            // then returns null.
            if (dt_ == null) {
                schemaTable = reader_.GetSchemaTable();
            } else {
                schemaTable = dt_;
            }

            this.columns = this.BuildColumnList(schemaTable);
        }


        // Methods
        // create a colList in the most generic form of "AttributeBag" which *should* contain
        // everything we would need to know in regards to a result set.  schemaTable should
        // never be null since all ResultSets are required to return one.
        private List<AttributeBag> BuildColumnList(System.Data.DataTable schemaTable) {
            if (schemaTable == null)
            {
                return new List<AttributeBag>();
            }

            List<AttributeBag> columnList;
            columnList = new List<AttributeBag>();
            foreach (System.Data.DataRow row in schemaTable.Rows)
            {
                columnList.Add(this.BuildColumn(row));
            }

            return columnList;
        }

        private AttributeBag BuildColumn(System.Data.DataRow dataRow) {
            AttributeBag column;
            // ColumnName, ColumnOrdinal and DataType are cast directly and throw on DBNull, while
            // BaseTableName and IsKey fall back to "" and false.
            string colName = (string)dataRow["ColumnName"];
            string tableName = (dataRow["BaseTableName"] == System.DBNull.Value) ? "" : ((string)dataRow["BaseTableName"]);
            bool isKey = (dataRow["IsKey"] != System.DBNull.Value && (bool)dataRow["IsKey"]);
            int ordinal = (int)dataRow["ColumnOrdinal"];
            string dataTypeName = ParameterUtil.V((System.Type) dataRow["DataType"]);
            // IsReadOnly is optional and defaults to false; lower-casing first makes "True" and
            // "true" parse alike.
            bool isReadOnly = dataRow.Table.Columns.Contains("IsReadOnly") && ValueParser.ParseBool(dataRow["IsReadOnly"].ToString().ToLowerInvariant());
            
            string ns = "";

            // Every column gets the same two fixed leading strings and an empty namespace; only
            // the table, name, ordinal, type and the key and read-only flags vary by row.
            column = SchemaRows.CreateColumnSchemaWithDescription("EvdeFen", "GoogleApps", tableName, colName, ordinal, dataTypeName, isKey, isReadOnly, ns);
            // IsExpression is stored as lower-case text, "false" when the schema table lacks that
            // column.
            column.SetAttr("IsExpression", dataRow.Table.Columns.Contains("IsExpression") ? dataRow["IsExpression"].ToString().ToLowerInvariant() : "false");

            return column;
        }

        // Methods
        public override List<AttributeBag> GetColumnList() {
            return this.columns;
        }

        /// <summary>
        /// Passing false returns reader values unchanged, apart from DBNull and the two marker
        /// strings; true, the default, turns conversion back on.
        /// </summary>
        public void SetRawValues(bool v) {
            this.convertValues = v;
        }

        /// <summary>
        /// The ordinal indexes the column list, which follows schema-table row order and so has to
        /// line up with the reader's ordinals; an out-of-range ordinal throws.
        /// </summary>
        public override object GetValue(int ordinal) {
            object val = this.reader.GetValue(ordinal);
            AttributeBag col = this.columns[ordinal];

            val = this.ConvertValue(val, col);

            return val;
        }


        public override bool HasCurrent() {
            return hasCurrent;
        }

        /// <summary>
        /// Stores the Read result so HasCurrent can report it; HasCurrent is false before the first
        /// MoveNext and after the last row.
        /// </summary>
        public override bool MoveNext() {
            hasCurrent = this.reader.Read();
            return hasCurrent;
        }

        /// <summary>
        /// Closes the wrapped reader before calling back into the owner.
        /// </summary>
        public override void Close() {
            this.reader.Close();

            owner.W();
        }

        /// <summary>
        /// Only DbDataReader exposes HasRows; for any other IDataReader this reports false, even
        /// when rows exist.
        /// </summary>
        public override bool GetHasRows() {
            if (this.reader is System.Data.Common.DbDataReader) {
                return ((System.Data.Common.DbDataReader)this.reader).HasRows;
            }

            return false;
        }

        public override System.Data.DataTable GetScriptSchema() {
            return schemaTable;
        }

        /// <summary>
        /// Counts columns, not rows.
        /// </summary>
        public override int GetResultCount() {
            return this.columns.Count;
        }


        // by default we try to convert potential 'bool' values into their correct format.
        private bool convertValues = true;

        private bool hasCurrent = false;

        // Fields
        private System.Data.IDataReader reader;
        private ReaderOwner owner;
        /// <summary>
        /// The constructor always replaces this initial table.
        /// </summary>
        private System.Data.DataTable schemaTable = new System.Data.DataTable();
        private List<AttributeBag> columns;
    }

    /// <summary>
    /// Base for DbConnection classes that adds a metadata layer: a static connection-property
    /// table, abstract schema queries, and data-type and reserved-word tables that derived classes
    /// may override.
    /// </summary>
    internal abstract class SchemaConnectionBase: System.Data.Common.DbConnection {
        public SchemaConnectionBase() {}

        /// <summary>
        /// Builds a table of six string columns, fills it from the embedded resource "sysprops.xml"
        /// and returns a copy sorted by Category and then Name. GetManifestResourceStream returns
        /// null when that resource is absent, and the StreamReader constructor then throws.
        /// </summary>
        internal static System.Data.DataTable LoadConnectionProperties() {
            System.Data.DataTable dataTable = new System.Data.DataTable("ConnectionProperties");
            dataTable.Locale = System.Globalization.CultureInfo.InvariantCulture;
            dataTable.Columns.Add("Name", typeof(string));
            dataTable.Columns.Add("ShortDescription", typeof(string));
            dataTable.Columns.Add("Type", typeof(string));
            dataTable.Columns.Add("Values", typeof(string));
            dataTable.Columns.Add("Default", typeof(string));
            dataTable.Columns.Add("Category", typeof(string));
            // BeginLoadData suspends notifications and constraints while ReadXml adds rows;
            // EndLoadData turns them back on after AcceptChanges has marked the rows unchanged.
            dataTable.BeginLoadData();

            using (System.IO.Stream resourceStream = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream("sysprops.xml")) {
                using (System.IO.StreamReader reader = new System.IO.StreamReader(resourceStream)) {
                    using (System.IO.StringReader strReader = new System.IO.StringReader(reader.ReadToEnd())) {
                        dataTable.ReadXml(strReader);
                    }
                }
            }

            dataTable.AcceptChanges();
            dataTable.EndLoadData();

            // sort into categories
            dataTable.DefaultView.Sort = "Category ASC, Name ASC";
            // ToTable copies the rows in view order, so the returned table is sorted, while
            // dataTable keeps its load order.
            System.Data.DataTable ret = dataTable.DefaultView.ToTable();
            return ret;
        }

        internal abstract System.Data.DataTable QuerySchema(string c, string s, string t, System.Data.DataTable f);

        internal abstract System.Data.DataTable GetDataSourceInformation();

        /// <summary>
        /// Each connection instance gets its own descriptor object.
        /// </summary>
        internal MetadataConnection Descriptor = new MetadataConnection("ADO.NET Provider");

        /// <summary>
        /// Key names for data-source information; the later ones reuse the DbMetaDataColumnNames
        /// constants so they match the framework's standard column names.
        /// </summary>
        protected static readonly string Ansi92SqlKey          = "SupportsAnsi92Sql";
        protected static readonly string QuotedIdentifierPartsKey = "SupportsQuotedIdentifierParts";
        protected static readonly string IdentifierOpenQuoteKey               = "IdentifierOpenQuote";
        protected static readonly string IdentifierCloseQuoteKey              = "IdentifierCloseQuote";
        protected static readonly string ParameterPrefixKey             = "ParameterPrefix";
        protected static readonly string ParameterPrefixInNameKey = "ParameterPrefixInName";
        protected static readonly string VerifySqlKey              = "SupportsVerifySQL";
        protected static readonly string ColumnAliasSupportedKey = "ColumnAliasSupported";
        protected static readonly string TableAliasSupportedKey                = "TableAliasSupported";
        protected static readonly string TableSupportedKey                  = "TableSupported";
        protected static readonly string UserSupportedKey                   = "UserSupported";
        protected static readonly string SchemaSupportedKey = "SchemaSupported";
        protected static readonly string CatalogSupportedKey                = "CatalogSupported";
        protected static readonly string SupportedJoinOperatorsKey         = System.Data.Common.DbMetaDataColumnNames.SupportedJoinOperators;
        protected static readonly string GroupByBehaviorKey               = System.Data.Common.DbMetaDataColumnNames.GroupByBehavior;
        protected static readonly string ParameterNamePatternKey        = System.Data.Common.DbMetaDataColumnNames.ParameterNamePattern;
        protected static readonly string ParameterMarkerFormatKey      = System.Data.Common.DbMetaDataColumnNames.ParameterMarkerFormat;
        protected static readonly string ParameterNameMaxLengthKey   = System.Data.Common.DbMetaDataColumnNames.ParameterNameMaxLength;
        protected static readonly string DataSourceProductNameKey    = System.Data.Common.DbMetaDataColumnNames.DataSourceProductName;
        protected static readonly string DataSourceProductVersionKey = System.Data.Common.DbMetaDataColumnNames.DataSourceProductVersion;

        private System.Data.DataTable metaDataCache = null;

        // per CA1047; this member is protected and does not need to be named as an interface implementation
        protected System.StringComparer NameComparer = System.StringComparer.InvariantCultureIgnoreCase;

        /// <summary>
        /// Fixed metadata-collections table in DataTable XML form. Each entry gives a collection
        /// name with its number of restrictions and identifier parts, for example Tables with 4 and
        /// 3, or IndexColumns with 5 and 4.
        /// </summary>
        private static readonly string MetaDataCollectionsXml = "<?xml version='1.0' encoding='utf-8'?><DocumentElement><MetaDataCollections>" +
            "<CollectionName>MetaDataCollections</CollectionName><NumberOfRestrictions>0</NumberOfRestrictions>" +
            "<NumberOfIdentifierParts>0</NumberOfIdentifierParts></MetaDataCollections><MetaDataCollections>" +
            "<CollectionName>DataSourceInformation</CollectionName><NumberOfRestrictions>0</NumberOfRestrictions>" +
            "<NumberOfIdentifierParts>0</NumberOfIdentifierParts></MetaDataCollections><MetaDataCollections>" +
            "<CollectionName>DataTypes</CollectionName><NumberOfRestrictions>0</NumberOfRestrictions>" +
            "<NumberOfIdentifierParts>0</NumberOfIdentifierParts></MetaDataCollections><MetaDataCollections>" +
            "<CollectionName>ReservedWords</CollectionName><NumberOfRestrictions>0</NumberOfRestrictions>" +
            "<NumberOfIdentifierParts>0</NumberOfIdentifierParts></MetaDataCollections><MetaDataCollections>" +
            "<CollectionName>DataTypes</CollectionName><NumberOfRestrictions>0</NumberOfRestrictions>" +
            "<NumberOfIdentifierParts>0</NumberOfIdentifierParts></MetaDataCollections><MetaDataCollections>" +
            "<CollectionName>DataTypes</CollectionName><NumberOfRestrictions>0</NumberOfRestrictions>" +
            "<NumberOfIdentifierParts>0</NumberOfIdentifierParts></MetaDataCollections><MetaDataCollections>" +
            "<CollectionName>Tables</CollectionName><NumberOfRestrictions>4</NumberOfRestrictions>" +
            "<NumberOfIdentifierParts>3</NumberOfIdentifierParts></MetaDataCollections><MetaDataCollections>" +
            "<CollectionName>Columns</CollectionName><NumberOfRestrictions>4</NumberOfRestrictions>" +
            "<NumberOfIdentifierParts>4</NumberOfIdentifierParts></MetaDataCollections><MetaDataCollections>" +
            "<CollectionName>Views</CollectionName><NumberOfRestrictions>3</NumberOfRestrictions>" +
            "<NumberOfIdentifierParts>3</NumberOfIdentifierParts></MetaDataCollections><MetaDataCollections>" +
            "<CollectionName>ViewColumns</CollectionName><NumberOfRestrictions>4</NumberOfRestrictions>" +
            "<NumberOfIdentifierParts>4</NumberOfIdentifierParts></MetaDataCollections><MetaDataCollections>" +
            "<CollectionName>Indexes</CollectionName><NumberOfRestrictions>4</NumberOfRestrictions>" +
            "<NumberOfIdentifierParts>3</NumberOfIdentifierParts></MetaDataCollections><MetaDataCollections>" +
            "<CollectionName>IndexColumns</CollectionName><NumberOfRestrictions>5</NumberOfRestrictions>" +
            "<NumberOfIdentifierParts>4</NumberOfIdentifierParts></MetaDataCollections></DocumentElement>";

        /// <summary>
        /// The default has the ReservedWord column and no rows; derived connections override it to
        /// list their words.
        /// </summary>
        protected virtual System.Data.DataTable GetReservedWords() {
            System.Data.DataTable dataTable = new System.Data.DataTable();
            dataTable.Columns.Add("ReservedWord", typeof(string));
            return dataTable;
        }

        /// <summary>
        /// Adds one row for each of the 16 CLR types, in the order listed.
        /// </summary>
        protected virtual System.Data.DataTable GetDataTypes() {
            System.Data.DataTable dataTable = this.CreateDataTypeSchema();

            foreach (Type colType in new Type[] { typeof(byte), typeof(sbyte), typeof(short), typeof(ushort),
                typeof(int), typeof(uint), typeof(long), typeof(ulong), typeof(float), typeof(double),
                typeof(decimal), typeof(System.DateTime), typeof(Guid), typeof(string), typeof(object), typeof(bool)}) {
                this.AddDataTypeRow(dataTable, colType);
            }


            return dataTable;
        }

        /// <summary>
        /// Creates the standard DataTypes columns; any column that AddDataTypeRow doesn't set, such
        /// as ColumnSize, CreateFormat or the scales, stays DBNull.
        /// </summary>
        protected System.Data.DataTable CreateDataTypeSchema() {
            System.Data.DataTable dataTable = new System.Data.DataTable();
            dataTable.Columns.Add(System.Data.Common.DbMetaDataColumnNames.TypeName, typeof(string));
            dataTable.Columns.Add(System.Data.Common.DbMetaDataColumnNames.ProviderDbType, typeof(int));
            dataTable.Columns.Add(System.Data.Common.DbMetaDataColumnNames.ColumnSize, typeof(int));
            dataTable.Columns.Add(System.Data.Common.DbMetaDataColumnNames.CreateFormat, typeof(string));
            dataTable.Columns.Add(System.Data.Common.DbMetaDataColumnNames.CreateParameters, typeof(string));
            dataTable.Columns.Add(System.Data.Common.DbMetaDataColumnNames.DataType, typeof(string));
            dataTable.Columns.Add(System.Data.Common.DbMetaDataColumnNames.IsAutoIncrementable, typeof(bool));
            dataTable.Columns.Add(System.Data.Common.DbMetaDataColumnNames.IsBestMatch, typeof(bool));
        dataTable.Columns.Add(System.Data.Common.DbMetaDataColumnNames.IsCaseSensitive, typeof(bool));
            dataTable.Columns.Add(System.Data.Common.DbMetaDataColumnNames.IsConcurrencyType, typeof(bool));
            dataTable.Columns.Add(System.Data.Common.DbMetaDataColumnNames.IsFixedLength, typeof(bool));
            dataTable.Columns.Add(System.Data.Common.DbMetaDataColumnNames.IsFixedPrecisionScale, typeof(bool));
            dataTable.Columns.Add(System.Data.Common.DbMetaDataColumnNames.IsLiteralSupported, typeof(bool));
            dataTable.Columns.Add(System.Data.Common.DbMetaDataColumnNames.IsLong, typeof(bool));
            dataTable.Columns.Add(System.Data.Common.DbMetaDataColumnNames.IsNullable, typeof(bool));
            dataTable.Columns.Add(System.Data.Common.DbMetaDataColumnNames.IsSearchable, typeof(bool));
            dataTable.Columns.Add(System.Data.Common.DbMetaDataColumnNames.IsSearchableWithLike, typeof(bool));
            dataTable.Columns.Add(System.Data.Common.DbMetaDataColumnNames.IsUnsigned, typeof(bool));
            dataTable.Columns.Add(System.Data.Common.DbMetaDataColumnNames.LiteralPrefix, typeof(string));
            dataTable.Columns.Add(System.Data.Common.DbMetaDataColumnNames.LiteralSuffix, typeof(string));
            dataTable.Columns.Add(System.Data.Common.DbMetaDataColumnNames.MaximumScale, typeof(int));
            dataTable.Columns.Add(System.Data.Common.DbMetaDataColumnNames.MinimumScale, typeof(int));
            return dataTable;
        }

        /// <summary>
        /// Worked examples: string gives TypeName "String", DataType "System.String", literal
        /// support true, fixed length false and a quote as both prefix and suffix. uint is
        /// primitive, fixed length and unsigned. decimal isn't primitive, so IsLiteralSupported is
        /// false. object is the only type marked not searchable.
        /// </summary>
        protected void AddDataTypeRow(System.Data.DataTable dataTable, Type colType) {
            System.Data.DataRow dataRow = dataTable.NewRow();
            dataRow[System.Data.Common.DbMetaDataColumnNames.TypeName] = colType.Name;
            // ProviderDbType is the result of ParameterUtil.d for the type, stored as an int.
            dataRow[System.Data.Common.DbMetaDataColumnNames.ProviderDbType]               = (int)ParameterUtil.d(colType);
            dataRow[System.Data.Common.DbMetaDataColumnNames.DataType]                        = colType.ToString();
            dataRow[System.Data.Common.DbMetaDataColumnNames.IsBestMatch]                   = true;
            dataRow[System.Data.Common.DbMetaDataColumnNames.IsLiteralSupported]            = colType.IsPrimitive || colType == typeof(string);
            dataRow[System.Data.Common.DbMetaDataColumnNames.IsNullable]                    = true;
            dataRow[System.Data.Common.DbMetaDataColumnNames.IsFixedLength]                 = (colType !=                   typeof(string));
            dataRow[System.Data.Common.DbMetaDataColumnNames.IsSearchable]                  = colType != typeof(object);
            dataRow[System.Data.Common.DbMetaDataColumnNames.IsUnsigned]                    = colType ==             typeof(byte) || colType == typeof(ushort) || colType== typeof(uint) || colType == typeof(ulong);

            if (colType == typeof(string)) {
                dataRow[System.Data.Common.DbMetaDataColumnNames.LiteralPrefix]                 = "'";
                dataRow[System.Data.Common.DbMetaDataColumnNames.LiteralSuffix]                 = "'";
            }

            dataTable.Rows.Add(dataRow);
        }

        // per CA1063; Dispose Pattern Should Be Correctly Implemented
        //             http://msdn.microsoft.com/library/default.asp?url=/library/en-us/cpgenref/html/cpconcorrectlyimplementingdisposepattern.asp
        protected override void Dispose(bool disposing) {
            // Close runs only on explicit disposal; when disposing is false, control goes straight
            // to the base.
            if (disposing) {
                this.Close();
            }

            base.Dispose(disposing);
        }
    }
}
