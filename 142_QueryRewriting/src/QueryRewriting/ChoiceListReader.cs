/*
 * Collects the allowed choice values and labels for each column of one table and rejects values
 * that are not among them. The collected sets live in a dictionary kept in the context store under
 * "ColumnValuesStoredItem", keyed by the lower-cased table name, so readers built on the same
 * context share them. LoadChoiceValues registers an empty entry and then runs a metadata request.
 * That request's records come back through ReadChoiceRecord, which fills the entry via SetValue.
 * ValidateChoice reads the entry afterwards and uses BuildString to list the allowed set in its
 * error.
 */
using System;

namespace QueryRewriting {
  //Fetches the choice lists of a table and validates values against them
  internal class ChoiceListReader : CommandBase, IRecordProcessor {
    private readonly ContextVariableDictionary<string, ContextVariableDictionary<string, ProviderEventArgs>> ec;
    private readonly string itemName;
    private ContextVariableDictionary<string, ProviderEventArgs> lst;
    private string[] valueList;
    private string[] labelList;
    private bool storeChoiceValue;
    private bool storeChoiceLabel;

    public ChoiceListReader(ImportRequest request, string _itemName) {
      this.Initialize(request);
      this.itemName = ImportHelpers.ToLower(_itemName);

      ContextStore store = DbTypeConverter.GetStore(Context);
      object clientData = DbTypeConverter.GetItem(store, "ColumnValuesStoredItem");

      //Initialize if the object isn't previously instantiated
      if (clientData == null) {
        ec = new ContextVariableDictionary<string, ContextVariableDictionary<string, ProviderEventArgs>>();
      } else {
        ec = (ContextVariableDictionary<string, ContextVariableDictionary<string, ProviderEventArgs>>)clientData;
        // When the shared cache already holds this table, lst points at its entry, so
        // ValidateChoice can work without a new fetch.
        if (ec.ContainsKey(this.itemName)) {
          lst = ec.Get(this.itemName);
        }
      }
    }

    protected internal void LoadChoiceValues() {
      // A table that is already cached is not fetched again. The empty entry is stored before the
      // request runs, so a second reader on the same context also skips the fetch.
      if ((ec != null) && ec.ContainsKey(itemName)) return;

      lst = new ContextVariableDictionary<string, ProviderEventArgs>();
      ec.Set(itemName, lst);
      DbTypeConverter.SetItem(DbTypeConverter.GetStore(Context), "ColumnValuesStoredItem", ec);

      // The None and Value modes store raw values, Display stores labels, and All stores both.
      storeChoiceValue = ((DisplayMode == DisplayValueMode.None) || (DisplayMode == DisplayValueMode.Value) || (DisplayMode == DisplayValueMode.All));
      storeChoiceLabel = ((DisplayMode == DisplayValueMode.Display) || (DisplayMode == DisplayValueMode.All));

      string _baseurl = Request.Get("baseurl");
      // The base URL is cut at its first "/table", so "A/table/x" becomes "A". The metadata URL
      // then reads "A/ui/meta/" followed by the table name.
      int _indx = _baseurl.IndexOf("/table");
      if (_indx != -1) _baseurl = StringHelper.Substring(_baseurl, 0, _indx);

      string _urlBase = _baseurl + "/ui/meta/" + this.itemName;
      Request.Set("url", _urlBase);
      Request.Set("baseurl", _baseurl);
      Request.Set("requesttype", "get");
      Request.Set("jsonPath", "/json/result/columns/*");

      //Querying the source
      Context.ExecuteRequest(new ServiceNowRequest(Context), Request, this);
    }

    public void ReadChoiceRecord(ImportRecord r) {
      // Records without a choices_value field carry no choices and are ignored.
      if (r.GetValue("choices_value") == null) return;
      // The matching field names are taken from the first record that has choices. They are
      // reused, through GetValue, for every later record.
      if (valueList == null) {
        valueList = ImportHelpers.ToStringArray(r.GetValues("choices*_value"));
        labelList = ImportHelpers.ToStringArray(r.GetValues("choices*_label"));
      }

      string name = ImportHelpers.ToLower(r.GetValue("name"));

      for (int i = 0; i < valueList.Length; i++) {
        string _val = null;
        if (storeChoiceValue) {
          _val = r.GetValue(valueList[i]);
          SetValue(name, ImportHelpers.ToLower(_val));
        }

        if (storeChoiceLabel) {
          var _label = r.GetValue(labelList[i]);
          // A label that equals its value ignoring case is not stored twice. For example, value
          // "open" with label "Open" keeps only "open", while "in_progress" with "In Progress"
          // keeps both.
          if (!ImportHelpers.EqualsIgnoreCase(_val, _label)) {
            SetValue(name, _label);
          }
        }
      }
    }

    //Stash away the value for the column
    private void SetValue(string name, string val) {
      ProviderEventArgs lst = this.lst.Get(name);
      if (lst == null) {
        lst = new ProviderEventArgs();
        this.lst.Set(name, lst);
      }

      // The column's set is created even for a null value. Null values and duplicates are then
      // dropped, so each choice appears once per column.
      if ((val == null) || lst.ContainsKey(val)) return;

      lst.Put(val, true);
    }

    //Throws when the value is not one of the column's choices
    protected internal void ValidateChoice(string name, string val, string data) {
      // The choice set is looked up by the key passed as val; when no set exists, the value is
      // accepted without a check.
      if (!((this.lst != null) && this.lst.ContainsKey(val))) return;
      ProviderEventArgs lst = this.lst.Get(val);
      // An empty set accepts anything. Otherwise data passes when it is found as given or
      // lower-cased, because values were stored lower-cased.
      if ((lst == null) || (lst.Count() <= 0) || lst.ContainsKey(data) || lst.ContainsKey(ImportHelpers.ToLower(data))) return;
      throw ServiceNowErrorFactory.Create("Core", "['{0}'] is not a valid value for '{1}'. Possible values include, [{2}].", new object[] { data, name, BuildString(lst) });
    }

    private string BuildString(ProviderEventArgs list) {
      string[] _st = ImportHelpers.GetKeys(list, true);
      CharBuffer sb = new CharBuffer();

      // Each key is quoted and the keys are separated by commas, e.g. 'high','low'.
      foreach (string _str in _st) {
        if (sb.Length() > 0) sb.Append(",");
        sb.Append("'").Append(_str).Append("'");
      }
      string output = sb.ToString();

      return output;
    }
  }
}
