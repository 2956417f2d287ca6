/*
 * Lists a list's columns, one pushed item per column. nX(this) hands this object to the VqY helper
 * before o(list) runs. gY fills columns: on its first call it copies list-level settings into
 * operationImpl, and on every call it appends a VOW built from the current output item. Afterwards
 * SortColumns reorders the columns, Exec emits each column's name, type and flags, and VqM.w runs
 * last.
 */
namespace dwo240f
{
  using System;
  using System.Collections.Generic;

  using MelmeTro;

  class VOV : RSBOperation, WA
  {
    private RSBContext context;
    private VqY operationImpl;

    public void Exec(RSBContext context)
    {
      this.context = context;
      // Get a new operation implementation
      operationImpl = new VqY(this);

      VqM.y(context, operationImpl);
      bool isGoogleCloud = LA.R();
      if (isGoogleCloud)
      {
        LA.TL(context, null);
        operationImpl.ji("UsePlatformHTTPClient=true");
      }
      VqM.S("list", context);

      // Issue Remote Command
      try
      {
        operationImpl.nX(this);
        operationImpl.o(context.GetInput("list"));
      }
      catch (VqD e)
      {
        VqM.y(context, operationImpl, e);
        VqM.m(context, e);
        // When the query object's K() is true, a failed read also sets Success to false. The loop
        // still runs over whatever gY collected.
        if (((gZr)context.GetObject("query")).K())
        {
          context.SetOutput("Success", "false");
        }
      }
      catch (RSBException e)
      {
        VqM.y(context, operationImpl, e);
        throw;
      }

      columns = SortColumns(columns);
      for (int index = 0; index < columns.Lq(); ++index)
      {
        VOW column = columns.EN(index);
        context.SetOutput("name", column.k);
        // Example: a Calculated column whose S is Number is typed Calculated(Number). If S is
        // empty, the type is Calculated alone.
        if (column.I.Equals("Calculated") && !column.S.Equals("")) 
        {
          context.SetOutput("type", column.I + "(" + column.S + ")");
        }
        else 
        {
          context.SetOutput("type", column.I);
        }
        // Only taxonomy columns get the term store, term set and anchor outputs.
        if (column.I.Equals("TaxonomyFieldType")) 
        {
          context.SetOutput("termstoreid", column.R);
          context.SetOutput("termsetid", column.O);
          context.SetOutput("anchorid", column.U);
        }
        context.SetOutput("columnsize", "" + column.D);
        context.SetOutput("displayname", column.J);
        context.SetOutput("isrequired", "" + column.f);
        context.SetOutput("hidden", "" + column.s);
        context.SetOutput("iskey", "" + column.p);
        context.SetOutput("readonly", "" + column.dpl);
        context.SetOutput("frombasetype", "" + column.o);
        context.SetOutput("filterable", "" + column.g);
        // Each column is pushed under its name k.
        context.PushItem(column.k, "");
      }

      VqM.w(context, operationImpl);
    }

    public String Info()
    {
      String info = "";
      return info;
    }

    /// <summary>
    /// Moves each column whose k matches id by LA.NL and whose p is not yet set into r, setting p
    /// to true. All other columns go into c, which is sorted through a p()/e() list round trip
    /// using VOW.CompareTo, that is by k. Inserting r's entries at index 0 one by one puts them
    /// ahead of the sorted columns, in reverse order if there are several.
    /// </summary>
    private gEA<VOW> SortColumns(gEA<VOW> a)
    {
      gEA<VOW> r = new gEA<VOW>();
      gEA<VOW> c = new gEA<VOW>();
      foreach (VOW column in a) 
      {
        if (!column.p && LA.NL(column.k, "id"))
        {
          // Setting p here is why such columns report iskey as True.
          column.p = true;
          r.Add(column);
        }
        else
        {
          c.Add(column);
        }
      }

      List<VOW> q = c.p();
      q.Sort();
      c.e(q);

      foreach(VOW column in r) 
      {
        c.Insert(0, column);
      }
      return c;
    }

    private gEA<VOW> columns = new gEA<VOW>();
    /// <summary>
    /// set makes only the first gY call copy language, locale, calendertype, timezone and sortorder
    /// into operationImpl.
    /// </summary>
    private Boolean set = false;

    public void gY(RSBContext a)
    {
      RSBItem b = a.GetOutputItem();

      if (!set)
      {
        set = true;
        operationImpl.dri = LA.LQ(b.GetAttr("language"), 0);
        operationImpl.drj = LA.LQ(b.GetAttr("locale"), 0);
        operationImpl.W = LA.LQ(b.GetAttr("calendertype"), 0);
        operationImpl.V = LA.LQ(b.GetAttr("timezone"), 0);
        operationImpl.drk = LA.LQ(b.GetAttr("sortorder"), 0);
      }

      String resultType = VqM.o(b.GetAttr("ResultType"));
      VOW column = new VOW();
      column.I = b.GetAttr("Type");
      if (LA.NL("calculated", b.GetAttr("type")) && !LA.Gh(resultType)) 
      {
        column.S = resultType;
      }
      else if (LA.NL("TaxonomyFieldType", b.GetAttr("type"))) 
      {
        // Each property*.name attribute is compared with SSpId, TermSetId and AnchorId. The value
        // comes from the attribute named by LA.ot(prop, ".name", ".value"). Properties that match
        // nothing leave R, O and U as they were.
        String[] props = b.ListAttrs("customization.arrayofproperty.property*.name");
        foreach (String prop in props) 
        {
          column.R = LA.NL(b.GetAttr(prop), "SSpId") ? b.GetAttr(LA.ot(prop, ".name", ".value")) : column.R;
          column.O = LA.NL(b.GetAttr(prop), "TermSetId") ? b.GetAttr(LA.ot(prop, ".name", ".value")) : column.O;
          column.U = LA.NL(b.GetAttr(prop), "AnchorId") ? b.GetAttr(LA.ot(prop, ".name", ".value")) : column.U;
        }
      }
      column.k = b.GetAttr("name");
      column.J = b.GetAttr("displayname");
      column.n = b.GetAttr("colname");
      column.f = LA.LS(b.GetAttr("required"), false);
      column.s = LA.LS(b.GetAttr("hidden"), false);
      column.p = LA.LS(b.GetAttr("primarykey"), false);
      column.dpl = LA.LS(b.GetAttr("readonly"), false);
      column.o = LA.LS(b.GetAttr("frombasetype"), false);
      column.D = LA.LQ(b.GetAttr("maxlength"), 0);
      column.g = LA.LS(b.GetAttr("frombasetype"), true);
      columns.Add(column);
    }
  }  
}
