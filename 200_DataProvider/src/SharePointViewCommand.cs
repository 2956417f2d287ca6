/*
 * Manages list views on the server through SOAP calls to the views service: adding, deleting,
 * fetching, listing and updating views. Callers set list, view and field values through setters,
 * then call one of five public methods. Each one records an action code, validates the inputs that
 * action needs and hands off to SendViewRequest, which builds and sends the request.
 * ReadConfigValue exposes calendar data, the raw entry and per-view lists as named values.
 * Initialize clears the text fields, the default flag and the action.
 */
namespace DataProvider
{
    internal class SharePointViewCommand : SharePointClient
    {
        private bool isDefaultView;
        /// <summary>
        /// Holds 0 after Initialize, then 1 for add, 2 for delete, 3 for get, 4 for the collection
        /// and 5 for update. SendViewRequest has no case for 0.
        /// </summary>
        private int action;
        /// <summary>
        /// Set only through a non-bare StoreViews setting in ReadConfigValue, and Initialize does
        /// not reset it.
        /// </summary>
        private bool storeViews;

        public SharePointViewCommand() : this(null, null)
        {
        }

        public SharePointViewCommand(object writer) : this(writer, null)
        {
        }

        private TextBuilder3 listName = new TextBuilder3();
        private TextBuilder3 viewName = new TextBuilder3();
        private TextBuilder3 viewId = new TextBuilder3();
        private TextBuilder3 viewUrl = new TextBuilder3();
        private TextBuilder3 viewType = new TextBuilder3();
        private TextBuilder3 viewFields = new TextBuilder3();
        private TextBuilder3 query = new TextBuilder3();
        private TextBuilder3 responsePath = new TextBuilder3();
        private TextBuilder3 calendarViewData = new TextBuilder3();
        private TextBuilder3 calendarViewStyles = new TextBuilder3();
        private TextBuilder3 rawEntry = new TextBuilder3();
        private ValueList viewIds = new ValueList();
        private ValueList viewNames = new ValueList();
        private ValueList viewTypes = new ValueList();
        private ValueList viewUrls = new ValueList();
        private ValueList viewDefaults = new ValueList();
        private ILogWriter logWriter = null;

        /// <summary>
        /// writer is kept only when it implements ILogWriter. Any other object, null included,
        /// leaves logWriter null. Initialize runs after the base constructor.
        /// </summary>
        public SharePointViewCommand(object writer, object owner) : base(owner)
        {
            if (writer is ILogWriter)
            {
                logWriter = (ILogWriter)writer;
            }
            Initialize();
        }

        /// <summary>
        /// Returns the viewFields text, the same value SetViewFields stores.
        /// </summary>
        public string GetSiteUrl()
        {
            string fields = viewFields.GetText();
            return fields;
        }

        public void SetListName(string value)
        {
            listName.SetText(value);
        }

        /// <summary>
        /// Stores the query text sent as the query parameter for add and, when non-empty, for
        /// update.
        /// </summary>
        public void GetFirstCharCode(string value)
        {
            query.SetText(value);
        }

        public void SetViewName(string value)
        {
            viewName.SetText(value);
        }

        public void SetViewId(string value)
        {
            viewId.SetText(value);
        }

        /// <summary>
        /// Stores the view type, sent as the type parameter on add and as the Type attribute on
        /// update.
        /// </summary>
        public void ApplyPassword(string value)
        {
            viewType.SetText(value);
        }

        public void SetViewFields(string value)
        {
            viewFields.SetText(value);
        }

        public void SetDefaultView(bool value)
        {
            isDefaultView = value;
        }

        /// <summary>
        /// Each of these checks throws a CodedException when its text is empty: 903 for the list,
        /// 901 for the view name, 902 for the view id and 904 for the fields.
        /// </summary>
        private void EnsureListSpecified()
        {
            if (listName.GetLength() == 0)
            {
                throw new CodedException(903, "List not specified.");
            }
        }

        private void ValidateViewName()
        {
            if (viewName.GetLength() == 0)
            {
                throw new CodedException(901, "ViewName not specified.");
            }
        }

        private void ValidateViewId()
        {
            if (viewId.GetLength() == 0)
            {
                throw new CodedException(902, "ViewId not specified.");
            }
        }

        private void ValidateViewFields()
        {
            if (viewFields.GetLength() == 0)
            {
                throw new CodedException(904, "ViewFields not specified.");
            }
        }

        /// <summary>
        /// Each token LineTokenizer yields from viewFields, with "," as the delimiter, becomes a
        /// FieldRef element inside ViewFields. SetText replaces any earlier content of target
        /// first.
        /// </summary>
        private void BuildViewFieldsXml(TextBuilder3 target)
        {
            LineTokenizer tokens = new LineTokenizer(viewFields.GetText(), ",");
            target.SetText("<ViewFields>");
            while (tokens.C())
            {
                target.Append("<FieldRef Name=\"");
                target.Append(tokens.T());
                target.Append("\" />");
            }
            target.Append("</ViewFields>");
        }

        /// <summary>
        /// Writes a leading space and name='value' only when the value is non-empty, so
        /// AppendAttribute("Type", "HTML") adds " Type='HTML'" and an empty value adds nothing.
        /// </summary>
        private void AppendAttribute(string name, string value, TextBuilder3 target)
        {
            if (StringLength(value) > 0)
            {
                target.Append(" ");
                target.Append(name);
                target.Append("='");
                target.Append(value);
                target.Append("'");
            }
        }

        /// <summary>
        /// DefaultView is never empty, so it is always written. The other four attributes appear
        /// only when they have text.
        /// </summary>
        private void AppendViewProperties()
        {
            TextBuilder3 attributes = new TextBuilder3();
            AppendAttribute("Name", viewId.GetText(), attributes);
            AppendAttribute("DefaultView", isDefaultView ? "TRUE" : "FALSE", attributes);
            AppendAttribute("Type", viewType.GetText(), attributes);
            AppendAttribute("DisplayName", viewName.GetText(), attributes);
            AppendAttribute("Url", viewUrl.GetText(), attributes);
            W("View", attributes.GetText(), "");
        }

        private void SendViewRequest()
        {
            TextBuilder3 fieldsXml = new TextBuilder3();
            base.ReloadCredentials();
            this.EnsureListSpecified();
            switch (action)
            {
                case 1:
                    // Add passes viewName as the viewName parameter, while delete, get and update
                    // pass viewId under that same parameter name.
                    BuildSoapRequest("AddView", responsePath);
                    SendNormalized("listName", listName.GetText());
                    SendNormalized("viewName", viewName.GetText());
                    BuildViewFieldsXml(fieldsXml);
                    Execute("viewFields", fieldsXml.GetText());
                    Execute("query", query.GetText());
                    SendNormalized("type", viewType.GetText());
                    // This parameter uses lowercase true/false, while the DefaultView attribute on
                    // update uses TRUE/FALSE.
                    SendNormalized("makeViewDefault", isDefaultView ? "true" : "false");
                    SendRequestWithHeaders(ViewsServicePath.GetText(), responsePath.GetText() + "/View/");
                    break;
                case 2:
                    BuildSoapRequest("DeleteView", responsePath);
                    SendNormalized("listName", listName.GetText());
                    SendNormalized("viewName", viewId.GetText());
                    SendSoapRequest(ViewsServicePath.GetText());
                    break;
                case 3:
                    BuildSoapRequest("GetView", responsePath);
                    SendNormalized("listName", listName.GetText());
                    SendNormalized("viewName", viewId.GetText());
                    this.U(responsePath.GetText() + "/View/Query/", "query");
                    this.U(responsePath.GetText() + "/View/ViewFields/", "viewfields");
                    SendRequestWithHeaders(ViewsServicePath.GetText(), responsePath.GetText() + "/View/");
                    break;
                case 4:
                    // The five lists are cleared only when storeViews is on, and otherwise they
                    // are left as they are.
                    if (storeViews)
                    {
                        viewIds.ClearItems();
                        viewNames.ClearItems();
                        viewTypes.ClearItems();
                        viewUrls.ClearItems();
                        viewDefaults.ClearItems();
                    }
                    BuildSoapRequest("GetViewCollection", responsePath);
                    SendNormalized("listName", listName.GetText());
                    SendRequestWithHeaders(ViewsServicePath.GetText(), responsePath.GetText() + "/Views/*/");
                    break;
                case 5:
                    BuildSoapRequest("UpdateView", responsePath);
                    SendNormalized("listName", listName.GetText());
                    SendNormalized("viewName", viewId.GetText());
                    AppendViewProperties();
                    // Update sends query and viewFields only when they have text by StringUtil.vO,
                    // so empty parts are left out of the request.
                    if (!StringUtil.vO(query.GetText()))
                    {
                        Execute("query", query.GetText());
                    }
                    if (!StringUtil.vO(viewFields.GetText()))
                    {
                        BuildViewFieldsXml(fieldsXml);
                        Execute("viewFields", fieldsXml.GetText());
                    }
                    SendSoapRequest(ViewsServicePath.GetText());
                    break;
            }
        }

        /// <summary>
        /// Fields found null are recreated before being cleared. The five ValueLists and storeViews
        /// are not cleared here.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
            if (listName == null)
            {
                listName = new TextBuilder3();
            }
            if (viewName == null)
            {
                viewName = new TextBuilder3();
            }
            if (viewId == null)
            {
                viewId = new TextBuilder3();
            }
            if (viewUrl == null)
            {
                viewUrl = new TextBuilder3();
            }
            if (viewType == null)
            {
                viewType = new TextBuilder3();
            }
            if (rawEntry == null)
            {
                rawEntry = new TextBuilder3();
            }
            if (viewFields == null)
            {
                viewFields = new TextBuilder3();
            }
            if (query == null)
            {
                query = new TextBuilder3();
            }
            if (responsePath == null)
            {
                responsePath = new TextBuilder3();
            }
            if (calendarViewData == null)
            {
                calendarViewData = new TextBuilder3();
            }
            if (calendarViewStyles == null)
            {
                calendarViewStyles = new TextBuilder3();
            }
            listName.Clear();
            viewName.Clear();
            viewId.Clear();
            viewUrl.Clear();
            viewType.Clear();
            viewFields.Clear();
            query.Clear();
            rawEntry.Clear();
            responsePath.Clear();
            calendarViewData.Clear();
            calendarViewStyles.Clear();
            isDefaultView = false;
            action = 0;
        }

        /// <summary>
        /// Runs AddView, which needs a view name and fields as well as the list.
        /// </summary>
        public void GetLastMessage()
        {
            action = 1;
            ValidateViewName();
            ValidateViewFields();
            SendViewRequest();
        }

        /// <summary>
        /// Runs DeleteView, identifying the view by viewId.
        /// </summary>
        public void GetPassword()
        {
            action = 2;
            ValidateViewId();
            SendViewRequest();
        }

        public void PrepareGetView()
        {
            action = 3;
            ValidateViewId();
            SendViewRequest();
        }

        /// <summary>
        /// Runs GetViewCollection, which needs only the list name.
        /// </summary>
        public void PrepareGetViewCollection()
        {
            action = 4;
            SendViewRequest();
        }

        public void PrepareUpdateView()
        {
            action = 5;
            ValidateViewId();
            SendViewRequest();
        }

        /// <summary>
        /// Bare keys read values. A non-bare StoreViews sets the flag and returns "". Unknown keys
        /// fall through to the base class.
        /// </summary>
        protected internal override string ReadConfigValue(KeyValueSetting setting)
        {
            int index;
            string result;
            if (setting.KeyEquals("CalendarViewData") && setting.IsBare())
            {
                result = calendarViewData.GetText();
            }
            else if (setting.KeyEquals("CalendarViewStyles") && setting.IsBare())
            {
                result = calendarViewStyles.GetText();
            }
            else if (setting.KeyEquals("StoreViews"))
            {
                if (setting.IsBare())
                {
                    // string.Concat on a bool yields "True" or "False".
                    result = string.Concat(storeViews);
                }
                else
                {
                    storeViews = setting.ValueAsBool();
                    result = "";
                }
            }
            else if (setting.KeyEquals("ViewCount") && setting.IsBare())
            {
                result = string.Concat(viewIds.GetCount());
            }
            else if (setting.KeyEquals("ViewId") && setting.IsBare())
            {
                index = setting.GetIndex();
                // The item is read when index is at most the count. With a count of 3, index 3
                // reads GetItem(3) and index 4 gives "".
                result = index <= viewIds.GetCount() ? viewIds.GetItem(index) : "";
            }
            else if (setting.KeyEquals("ViewName") && setting.IsBare())
            {
                index = setting.GetIndex();
                result = index <= viewNames.GetCount() ? viewNames.GetItem(index) : "";
            }
            else if (setting.KeyEquals("ViewType") && setting.IsBare())
            {
                index = setting.GetIndex();
                result = index <= viewTypes.GetCount() ? viewTypes.GetItem(index) : "";
            }
            else if (setting.KeyEquals("ViewURL") && setting.IsBare())
            {
                index = setting.GetIndex();
                result = index <= viewUrls.GetCount() ? viewUrls.GetItem(index) : "";
            }
            else if (setting.KeyEquals("ViewIsDefault") && setting.IsBare())
            {
                index = setting.GetIndex();
                result = index <= viewDefaults.GetCount() ? viewDefaults.GetItem(index) : "";
            }
            else if (setting.KeyEquals("RawEntry") && setting.IsBare())
            {
                result = rawEntry.GetText();
            }
            else
            {
                result = base.ReadConfigValue(setting);
            }
            return result;
        }
    }
}
