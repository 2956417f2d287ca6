/*
 * Builds and sends SOAP requests for list views through the inherited SuA helpers: AddView,
 * DeleteView, GetView, GetViewCollection and UpdateView. Each public action (d, p, x, i, z) stores
 * an operation code, checks the fields that action needs, then calls Execute, which checks the
 * list name and writes the method parameters. View settings are kept in SuY buffers behind paired
 * getters and setters, while BI exposes the row limit, stored view lists and other values by name.
 * BZ returns the object to its defaults.
 */
using rxo220u;


namespace rxo220u
{
  internal class SuG : SuA
  {
    private bool makeDefault;
    /// <summary>
    /// Operation code read by Execute: 1 add, 2 delete, 3 get, 4 get collection, 5 update; BZ sets
    /// it to 0, which matches no case.
    /// </summary>
    private int operation;
    /// <summary>
    /// Number written into the RowLimit element; BZ sets it to 100, and it can be changed through
    /// the RowLimit property in BI.
    /// </summary>
    private int rowLimit;
    private bool storeViews;

    public SuG() : this((object) null, (object) null)
    {
    }

    public SuG(object @in) : this(@in, (object) null)
    {
    }

    private SuY listName = new SuY();
    private SuY viewName = new SuY();
    private SuY viewId = new SuY();
    private SuY viewUrl = new SuY();
    private SuY viewType = new SuY();
    private SuY viewFields = new SuY();
    private SuY query = new SuY();
    private SuY responsePath = new SuY();
    private SuY calendarViewData = new SuY();
    private SuY calendarViewStyles = new SuY();
    private SuY rawEntry = new SuY();
    /// <summary>
    /// BZ does not reset these lists; they are cleared only by the view-collection action when
    /// storeViews is set, and are read by index through BI.
    /// </summary>
    private Suc viewIds = new Suc();
    private Suc viewNames = new Suc();
    private Suc viewTypes = new Suc();
    private Suc viewUrls = new Suc();
    private Suc viewDefaults = new Suc();
    private Sfp owner = null;

    public SuG(object @in, object F) : base(F)
    {
      if (@in is Sfp)
      {
        owner = (Sfp) @in;
      }

      BZ();
    }

    public string q()
    {
      string value = listName.q();

      return value;
    }

    public string T()
    {
      string value = query.q();

      return value;
    }

    public string V()
    {
      string value = viewName.q();

      return value;
    }

    public string E()
    {
      string value = viewId.q();

      return value;
    }

    public string S()
    {
      string value = viewType.q();

      return value;
    }

    public string C()
    {
      string value = viewFields.q();

      return value;
    }

    public void G(string str)
    {
      listName.h(str);
    }

    public void K(string str)
    {
      query.h(str);
    }

    public void S(string str)
    {
      viewName.h(str);
    }

    public void O(string str)
    {
      viewId.h(str);
    }

    public void i(string str)
    {
      viewType.h(str);
    }

    public void q(string str)
    {
      viewFields.h(str);
    }

    public bool b()
    {
      bool value = makeDefault;

      return value;
    }

    public void j(bool B)
    {
      makeDefault = B;
    }

    private void RequireList()
    {
      if (listName.O() == 0)
      {
        throw new SGu(903, "List not specified.");
      }
    }

    private void RequireViewName()
    {
      if (viewName.O() == 0)
      {
        throw new SGu(901, "ViewName not specified.");
      }
    }

    private void RequireViewId()
    {
      if (viewId.O() == 0)
      {
        throw new SGu(902, "ViewId not specified.");
      }
    }

    private void RequireViewFields()
    {
      if (viewFields.O() == 0)
      {
        throw new SGu(904, "ViewFields not specified.");
      }
    }

    /// <summary>
    /// UpdateView also calls this check, so viewType must hold one of the three names even for an
    /// update.
    /// </summary>
    private void ValidateViewType()
    {
      bool valid = viewType.p("Calendar") || viewType.p("Grid") || viewType.p("Html");

      if (!valid)
      {
        throw new SGu(906, "Invalid ViewType. ViewType must be one of the values \"Calendar\", \"Grid\" or \"Html\".");
      }
    }

    private void AppendViewFields(SuY soap)
    {
      // Splits on commas, so 'Title,Created' becomes <ViewFields><FieldRef Name="Title"
      // /><FieldRef Name="Created" /></ViewFields>; h starts the buffer over, discarding earlier
      // content.
      cun fields = new cun(viewFields.q(), ",");

      soap.h("<ViewFields>");

      while (fields.f())
      {
        soap.C("<FieldRef Name=\"");
        soap.C(fields.K());
        soap.C("\" />");
      }

      soap.C("</ViewFields>");
    }

    private void AppendRowLimit(SuY soap)
    {
      // Starting with h replaces what the shared buffer held, so callers must read the ViewFields
      // XML from it before calling this.
      soap.h("<RowLimit Paged='TRUE'>");
      soap.w(rowLimit);
      soap.C("</RowLimit>");
    }

    private void AppendAttribute(string name, string value, SuY soap)
    {
      // Empty values are left out; DefaultView always appears because its value is TRUE or FALSE.
      if (base.S(value) > 0)
      {
        soap.C(" ");
        soap.C(name);
        soap.C("='");
        soap.C(value);
        soap.C("'");
      }
    }

    private void WriteViewProperties()
    {
      SuY attributes = new SuY();

      AppendAttribute("Name", viewId.q(), attributes);
      AppendAttribute("DefaultView", makeDefault ? "TRUE" : "FALSE", attributes);
      AppendAttribute("Type", viewType.q(), attributes);
      AppendAttribute("DisplayName", viewName.q(), attributes);
      AppendAttribute("Url", viewUrl.q(), attributes);

      // The collected attributes go to the inherited h as one string for a View element.
      h("View", attributes.q(), "");
    }

    private void Execute()
    {
      SuY fields = new SuY();

      // The inherited S runs first, then the list name is checked for every operation, so any
      // action throws SGu 903 when no list is set.
      base.S();

      RequireList();

      switch (operation)
      {
        case 1:
          K("AddView", responsePath);
          l("listName", listName.q());
          l("viewName", viewName.q());
          AppendViewFields(fields);
          m("viewFields", fields.q());
          m("query", query.q());
          AppendRowLimit(fields);
          m("rowLimit", fields.q());
          l("type", viewType.q());
          l("makeViewDefault", makeDefault ? "true" : "false");
          mm(dkz.q());
          break;
        case 2:
          K("DeleteView", responsePath);
          l("listName", listName.q());
          // DeleteView, GetView and UpdateView send viewId, not viewName, as the viewName
          // parameter.
          l("viewName", viewId.q());
          mm(dkz.q());
          break;
        case 3:
          K("GetView", responsePath);
          l("listName", listName.q());
          l("viewName", viewId.q());
          // Query and ViewFields under the returned View are registered with w before V reads the
          // response at the View path.
          w(responsePath.q() + "/View/Query/", "query");
          w(responsePath.q() + "/View/ViewFields/", "viewfields");
          V(dkz.q(), responsePath.q() + "/View/");
          break;
        case 4:
          // When storeViews is set, the stored view lists are emptied before the collection is
          // fetched.
          if (storeViews)
          {
            viewIds.b();
            viewNames.b();
            viewTypes.b();
            viewUrls.b();
            viewDefaults.b();
          }

          K("GetViewCollection", responsePath);
          l("listName", listName.q());
          V(dkz.q(), responsePath.q() + "/Views/*/");
          break;
        case 5:
          K("UpdateView", responsePath);
          l("listName", listName.q());
          l("viewName", viewId.q());
          WriteViewProperties();
          m("query", query.q());
          AppendViewFields(fields);
          m("viewFields", fields.q());
          AppendRowLimit(fields);
          m("rowLimit", fields.q());
          mm(dkz.q());
          break;
      }
    }

    /// <summary>
    /// Creates any missing buffer, clears all of them, and restores makeDefault to false, operation
    /// to 0 and rowLimit to 100; storeViews and the view lists keep their values.
    /// </summary>
    public override void BZ()
    {
      base.BZ();

      if (listName == null)
      {
        listName = new SuY();
      }

      if (viewName == null)
      {
        viewName = new SuY();
      }

      if (viewId == null)
      {
        viewId = new SuY();
      }

      if (viewUrl == null)
      {
        viewUrl = new SuY();
      }

      if (viewType == null)
      {
        viewType = new SuY();
      }

      if (rawEntry == null)
      {
        rawEntry = new SuY();
      }

      if (viewFields == null)
      {
        viewFields = new SuY();
      }

      if (query == null)
      {
        query = new SuY();
      }

      if (responsePath == null)
      {
        responsePath = new SuY();
      }

      if (calendarViewData == null)
      {
        calendarViewData = new SuY();
      }

      if (calendarViewStyles == null)
      {
        calendarViewStyles = new SuY();
      }

      listName.l();
      viewName.l();
      viewId.l();
      viewUrl.l();
      viewType.l();
      viewFields.l();
      query.l();
      rawEntry.l();
      responsePath.l();
      calendarViewData.l();
      calendarViewStyles.l();
      makeDefault = false;
      operation = 0;
      rowLimit = 100;
    }

    /// <summary>
    /// AddView needs a view name, view fields and a valid view type; these are checked before
    /// Execute checks the list.
    /// </summary>
    public void d()
    {
      operation = 1;
      RequireViewName();
      RequireViewFields();
      ValidateViewType();

      Execute();
    }

    public void p()
    {
      operation = 2;
      RequireViewId();

      Execute();
    }

    public void x()
    {
      operation = 3;
      RequireViewId();

      Execute();
    }

    public void i()
    {
      operation = 4;

      Execute();
    }

    public void z()
    {
      operation = 5;
      RequireViewId();
      ValidateViewType();

      Execute();
    }

    /// <summary>
    /// Handles properties by name: RowLimit and StoreViews can be read or written, the others only
    /// read. A write to a read-only name falls through to base.BI, as does any unknown name.
    /// </summary>
    protected internal override string BI(SGO SP)
    {
      if (SP.n("RowLimit"))
      {
        if (SP.w())
        {
          return rowLimit.ToString();
        }

        rowLimit = SP.R();

        return "";
      }

      if (SP.n("CalendarViewData") && SP.w())
      {
        return calendarViewData.q();
      }

      if (SP.n("CalendarViewStyles") && SP.w())
      {
        return calendarViewStyles.q();
      }

      if (SP.n("StoreViews"))
      {
        if (SP.w())
        {
          return storeViews.ToString();
        }

        storeViews = SP.h();

        return "";
      }

      if (SP.n("ViewCount") && SP.w())
      {
        return viewIds.l().ToString();
      }

      if (SP.n("ViewId") && SP.w())
      {
        int index = SP.b();

        // An index above the stored count returns an empty string; any other index is passed to E.
        if (index > viewIds.l())
        {
          return "";
        }

        return viewIds.E(index);
      }

      if (SP.n("ViewName") && SP.w())
      {
        int index = SP.b();

        if (index > viewNames.l())
        {
          return "";
        }

        return viewNames.E(index);
      }

      if (SP.n("ViewType") && SP.w())
      {
        int index = SP.b();

        if (index > viewTypes.l())
        {
          return "";
        }

        return viewTypes.E(index);
      }

      if (SP.n("ViewURL") && SP.w())
      {
        int index = SP.b();

        if (index > viewUrls.l())
        {
          return "";
        }

        return viewUrls.E(index);
      }

      if (SP.n("ViewIsDefault") && SP.w())
      {
        int index = SP.b();

        if (index > viewDefaults.l())
        {
          return "";
        }

        return viewDefaults.E(index);
      }

      if (SP.n("RawEntry") && SP.w())
      {
        return rawEntry.q();
      }

      return base.BI(SP);
    }
  }
}
