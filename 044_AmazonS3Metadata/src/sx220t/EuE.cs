/*
 * Builds and sends list-view requests (AddView, DeleteView, GetView, GetViewCollection,
 * UpdateView) on top of ENB. Callers store the list, view and field values through the setters and
 * then call one of GX, Gu, Gm, GA or Gs. Each of these sets the numeric operation code, validates
 * the fields that call needs and runs execute, which switches on the code to name the method and
 * add its parameters. Attribute reads and writes for the row limit, stored views and per-view
 * lists go through ywC, and yym clears the per-request buffers between uses.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlTypes;
using System.Xml.XPath;
using System.Data.Common;

using amazons3ADOOpsApi;

namespace sx220t {
  internal class EuE: ENB {
    private bool isDefaultView = false;
    private int operation = 0;
    /// <summary>
    /// Page size written into the RowLimit element. yym restores it to 100, and a write to the
    /// RowLimit attribute replaces it.
    /// </summary>
    private int rowLimit = 100;
    
    /// <summary>
    /// When true, GetViewCollection clears the five per-view lists before its request. It is set
    /// through the StoreViews attribute and is not touched by yym.
    /// </summary>
    private bool storeViews = false;

    public EuE(): this(null, null) {}
    public EuE(object owner): this(owner, null) {}
    
    private ENy listName = new ENy();
    private ENy viewName = new ENy();
    private ENy viewId = new ENy();
    private ENy viewUrl = new ENy();
    private ENy viewType = new ENy();
    private ENy viewFields = new ENy();
    private ENy query = new ENy();

    private ENy methodPath = new ENy();
    private ENy calendarViewData = new ENy();
    private ENy calendarViewStyles = new ENy();
    private ENy rawEntry = new ENy();
    
    /// <summary>
    /// Per-view lists that ywC reads by index (ViewId, ViewName, ViewType, ViewURL, ViewIsDefault);
    /// ViewCount reports the size of viewIds.
    /// </summary>
    private ENh viewIds = new ENh();
    private ENh viewNames = new ENh();
    private ENh viewTypes = new ENh();
    private ENh viewUrls = new ENh();
    private ENh viewIsDefaults = new ENh();

    private EVP owner = null;

    /// <summary>
    /// Field initializers run before this body, and yym then resets them. An owner that is not an
    /// EVP is dropped, leaving the field null.
    /// </summary>
    public EuE(object owner, object context): base(context) {
      if (owner is EVP) {
        this.owner = (EVP) owner;
      }
      yym();
    }

    public string k() 
      {      string result = listName.H();
      return result;    }
    public string G() 
      {      string result = query.H();
      return result;    }
    public string u() 
      {      string result = viewName.H();
      return result;    }
    public string A() 
      {      string result = viewId.H();
      return result;    }
    public string H() 
      {      string result = viewType.H();
      return result;    }
    public string l() 
      {      string result = viewFields.H();
      return result;    }
    
    public void ywJ(string value) {
      listName.q(value);
      return;
    }
    public void ywZ(string value) {
      query.q(value);
      return;
    }
    public void yyw(string value) {
      viewName.q(value);
      return;
    }
    public void yyy(string value) {
      viewId.q(value);
      return;
    }
    public void yyK(string value) {
      viewType.q(value);
      return;
    }
    public void yyN(string value) {
      viewFields.q(value);
      return;
    }
    
    public bool q() 
      {      bool result = this.isDefaultView;
      return result;    }
    
    public void yyX(bool value) {
      this.isDefaultView = value;
      return;
    }
    /// <summary>
    /// Each check below throws ENc with its own code (903 list, 901 view name, 902 view id, 904
    /// fields) when k() on the buffer returns 0, so validation stops at the first missing value.
    /// </summary>
    private void checkListName() {
      bool missing = listName.k() == 0;
      if (missing) {
        throw new ENc(903, "List not specified.");
      }
      return;
    }

    private void checkViewName() {
      bool missing = viewName.k() == 0;
      if (missing) {
        throw new ENc(901, "ViewName not specified.");
      }
      return;
    }

    private void checkViewId() {
      bool missing = viewId.k() == 0;
      if (missing) {
        throw new ENc(902, "ViewId not specified.");
      }
      return;
    }

    private void checkViewFields() {
      bool missing = viewFields.k() == 0;
      if (missing) {
        throw new ENc(904, "ViewFields not specified.");
      }
      return;
    }

    /// <summary>
    /// Accepts only "Calendar", "Grid" or "Html", as tested by e on the buffer, and throws ENc 906
    /// for anything else.
    /// </summary>
    private void checkViewType() {
      bool valid = viewType.e("Calendar") || (viewType.e("Grid") || viewType.e("Html"));
      if (!valid) {
        throw new ENc(906, "Invalid ViewType. ViewType must be one of the values \"Calendar\", \"Grid\" or \"Html\".");
      }
      return;
    }

    /// <summary>
    /// Turns the comma-separated field list into ViewFields XML: "Title,Created" becomes
    /// &lt;ViewFields&gt;&lt;FieldRef Name="Title" /&gt;&lt;FieldRef Name="Created"
    /// /&gt;&lt;/ViewFields&gt;. The buffer is started with q, the same call the setters use to
    /// store a value, and every later piece is added with i.
    /// </summary>
    private void appendViewFields(ENy buffer) {
      uNJ fields = new uNJ(viewFields.H(), ",");
      buffer.q("<ViewFields>");
      while (fields.W()) {
        buffer.i("<FieldRef Name=\"");
        buffer.i(fields.D());
        buffer.i("\" />");
      }
      buffer.i("</ViewFields>");
      
      return;
    }
    /// <summary>
    /// With the default limit the buffer holds &lt;RowLimit Paged='TRUE'&gt;100&lt;/RowLimit&gt;.
    /// Like appendViewFields, it starts the buffer with q.
    /// </summary>
    private void appendRowLimit(ENy buffer) {
      buffer.q("<RowLimit Paged='TRUE'>");
      buffer.u(rowLimit);
      buffer.i("</RowLimit>");
      
      return;
    }

    /// <summary>
    /// Writes name='value' with a leading space. The attribute is skipped entirely unless
    /// this.i(value) is above 0; a view id of V1 gives " Name='V1'".
    /// </summary>
    private void addAttribute(string name, string value, ENy buffer) {
      bool hasValue = (this.i(value) > 0);
      if (hasValue) {
        buffer.i(" ");
        buffer.i(name);
        buffer.i("='");
        buffer.i(value);
        buffer.i("'");
      }
      return;
    }
    
    /// <summary>
    /// Builds the View element for UpdateView from the id, default flag, type, display name and
    /// URL. DefaultView always carries TRUE or FALSE; the other four pass through the check in
    /// addAttribute.
    /// </summary>
    private void buildViewElement() {
      ENy attributes = new ENy();
      
      addAttribute("Name", this.viewId.H(), attributes);
      addAttribute("DefaultView", this.isDefaultView ? "TRUE" : "FALSE", attributes);
      addAttribute("Type", this.viewType.H(), attributes);
      addAttribute("DisplayName", this.viewName.H(), attributes);
      addAttribute("Url", this.viewUrl.H(), attributes);
      this.A("View", attributes.H(), "");
      return;
    }
    
    /// <summary>
    /// Runs after a public entry point has set operation and checked its own fields. Here t() runs
    /// and the list name is checked for every operation. One buffer is reused for the view fields
    /// and the row limit, and it is read with H right after each is built. A code of 0 matches no
    /// case, so no method is named. DeleteView, GetView and UpdateView send viewId under the
    /// parameter name viewName, while AddView sends viewName.
    /// </summary>
    private void execute() {
      ENy buffer = new ENy();
      
      t();
      
      this.checkListName();
      
      switch (operation) {
        case 1: // AddView
          this.A("AddView", this.methodPath);
          this.b("listName", this.listName.H());
          this.b("viewName", this.viewName.H());
          this.appendViewFields(buffer);
          this.p("viewFields", buffer.H());
          this.p("query", query.H());
          this.appendRowLimit(buffer);
          this.p("rowLimit", buffer.H());
          this.b("type", this.viewType.H());
          this.b("makeViewDefault", (this.isDefaultView ? "true" : "false"));
          this.q(gzr.H());
          break;
        case 2: // DeleteView
          this.A("DeleteView", this.methodPath);
          this.b("listName", this.listName.H());
          this.b("viewName", this.viewId.H());
          this.q(gzr.H());
          break;
        case 3: // GetView
          this.A("GetView", this.methodPath);
          this.b("listName", this.listName.H());
          this.b("viewName", this.viewId.H());
          // GetView registers the Query and ViewFields paths under the method path with x, named
          // query and viewfields, before u is called with the View path.
          this.x(this.methodPath.H()+"/View/Query/", "query");
          this.x(this.methodPath.H()+"/View/ViewFields/", "viewfields");
          this.u(gzr.H(), this.methodPath.H()+"/View/");
          break;
        case 4: // GetViewCollection
          // Clearing before the request means the stored lists hold only this collection call.
          // When storeViews is false, the earlier lists remain.
          if (storeViews) {
            this.viewIds.S();
            this.viewNames.S();
            this.viewTypes.S();
            this.viewUrls.S();
            this.viewIsDefaults.S();
          }
          
          this.A("GetViewCollection", this.methodPath);
          this.b("listName", this.listName.H());
          this.u(gzr.H(), this.methodPath.H()+"/Views/*/");
          break;
        case 5: // UpdateView
          this.A("UpdateView", this.methodPath);
          this.b("listName", this.listName.H());
          this.b("viewName", this.viewId.H());
          this.buildViewElement();
          this.p("query", query.H());
          this.appendViewFields(buffer);
          this.p("viewFields", buffer.H());
          this.appendRowLimit(buffer);
          this.p("rowLimit", buffer.H());
          this.q(gzr.H());
          break;
      }
      return;    }

    /// <summary>
    /// Recreates any buffer that is null, calls W on each buffer, and restores isDefaultView,
    /// operation and rowLimit. storeViews and the five view lists are left unchanged.
    /// </summary>
    public override void yym() {
      base.yym();
      
      if (this.listName == null) {
        this.listName = new ENy();
      }
      if (this.viewName == null) {
        this.viewName = new ENy();
      }
      if (this.viewId == null) {
        this.viewId = new ENy();
      }
      if (this.viewUrl == null) {
        this.viewUrl = new ENy();
      }
      if (this.viewType == null) {
        this.viewType = new ENy();
      }
      if (this.rawEntry == null) {
        this.rawEntry = new ENy();
      }
      if (this.viewFields == null) {
        this.viewFields = new ENy();
      }
      if (this.query == null) {
        this.query = new ENy();
      }
      if (this.methodPath == null) {
        this.methodPath = new ENy();
      }
      if (this.calendarViewData == null) {
        this.calendarViewData = new ENy();
      }
      if (this.calendarViewStyles == null) {
        this.calendarViewStyles = new ENy();
      }
      this.listName.W();
      this.viewName.W();
      this.viewId.W();
      this.viewUrl.W();
      this.viewType.W();
      this.viewFields.W();
      this.query.W();
      this.rawEntry.W();
      this.methodPath.W();
      this.calendarViewData.W();
      this.calendarViewStyles.W();
      isDefaultView = false;
      operation = 0;
      rowLimit = 100;
      
      return;
    }
    
    /// <summary>
    /// Each entry point sets operation before validating, so a failed check leaves the code set
    /// while execute is never reached.
    /// </summary>
    public void GX() {
      operation = 1;
      
      this.checkViewName();
      this.checkViewFields();
      this.checkViewType();
      
      execute();      return;
    }

    public void Gu() {
      operation = 2;
      
      this.checkViewId();
      
      execute();      return;
    }

    public void Gm() {
      operation = 3;
      
      this.checkViewId();
      
      execute();      return;
    }

    public void GA() {
      operation = 4;
      execute();      return;
    }

    public void Gs() {
      operation = 5;
      
      this.checkViewId();
      this.checkViewType();
      
      execute();      return;
    }
    
    /// <summary>
    /// Handles RowLimit and StoreViews for both reads and writes. The other names answer reads
    /// only; writes to them, and any unknown name, fall through to base.ywC. For the indexed names,
    /// an index greater than the list count returns an empty string and any other index goes to M.
    /// With two stored views, index 3 returns empty while index 2 is passed on.
    /// </summary>
    protected internal override string ywC(ENu attribute) {
      if (attribute.t("RowLimit")) {
        if (attribute.u()) {
          return rowLimit.ToString();
        } else {
          rowLimit = attribute.tt();
          return "";
        }
      } else if (attribute.t("CalendarViewData") && attribute.u()) {
        return calendarViewData.H();
      } else if (attribute.t("CalendarViewStyles") && attribute.u()) {
        return calendarViewStyles.H();
      } else if (attribute.t("StoreViews")) {
        if (attribute.u()) {
          return storeViews.ToString();
        }  else {
          storeViews = attribute.tV();
          return "";
        }
      } else if (attribute.t("ViewCount") && attribute.u()) {
        return viewIds.G().ToString();
      } else if (attribute.t("ViewId") && attribute.u()) {
        int index = attribute.t();
        
        if (index > viewIds.G()) {
          return "";
        }
        return viewIds.M(index);
      } else if (attribute.t("ViewName") && attribute.u()) {
        int index = attribute.t();
        
        if (index > this.viewNames.G()) {
          return "";
        }
        return this.viewNames.M(index);
      } else if (attribute.t("ViewType") && attribute.u()) {
        int index = attribute.t();
        
        if (index > viewTypes.G()) {
          return "";
        }
        return viewTypes.M(index);
      } else if (attribute.t("ViewURL") && attribute.u()) {
        int index = attribute.t();
        
        if (index > this.viewUrls.G()) {
          return "";
        }
        return this.viewUrls.M(index);
      } else if (attribute.t("ViewIsDefault") && attribute.u()) {
        int index = attribute.t();
        
        if (index > this.viewIsDefaults.G()) {
          return "";
        }
        return viewIsDefaults.M(index);
      } else if (attribute.t("RawEntry") && attribute.u()) {
        return rawEntry.H();
      }
      return base.ywC(attribute);    }
    
  }
  
}
