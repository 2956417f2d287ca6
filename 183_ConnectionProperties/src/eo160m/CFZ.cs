/*
 * Writes rowsets as a call to a named callback taking one object. Its data field holds one array
 * of column values per row, and columnnames and columntypes describe the columns. aX finds the
 * operation, loads the column list through LoadColumns and writes the callback name from
 * ctx.bwy.g. Cp writes each row, and af writes the column arrays and closes the call. Output goes
 * through the inherited buffer h and R, and values are escaped with the inherited l.
 */
namespace eo160m {
using System;

/**
 *
 * <summary>
 * A class that outputs Rowsets (and nothing else) in Javascript format.
 * </summary>
 */

class CFZ : CFF, CWQ, CUl 
{

   private bool first = true;

   public override void Cp(CFn ctx, CXE item) 
   {

      if (!first) 
      {
         h.da(",");
      }

      h.da("[");

      // With a * column, names from each row that are not yet known are appended. A column first
      // seen in a later row therefore has no entry in earlier rows but still appears in
      // columnnames.
      if (allColumns) 
      {
         EyW fields = item.kT(null, false);
         for(int x=0; x < fields.m(); x++) 
         {
            if (!columns.Contains(fields.j(x))) 
            {
               columns.Add(fields.j(x));
            }
         }
      }

      for (int x=0; x < columns.m(); x++) 
      {
         if (x > 0) 
         {
            h.da(",");
         }
         h.da("\"");
         // Values are looked up on the item by column name, so each row array follows the order of
         // columns.
         h.da(l(item.D((string) columns.j(x))));
         h.da("\"");
      }

      h.da("]");

      first = false;

      R(ctx);
   }

   public override void aX(CFn ctx) 
   {
      if (d == null) 
      {
         d = ctx.O();
      }

      // An operation found through the first entry of ctx.bwy.J takes precedence. Only when J is
      // empty is the _opname value of the meta item used to look one up in ctx.bwy.G.
      if (ctx.bwy.J.R() > 0) 
      {
         CZX ms = (CZX)ctx.bwy.J.m();
         if (ms != null) 
         {
            this.operation = ms.A();
         }
      }
      else 
      {
         string opid = d.kC("_opname", false);
         if (opid != null) 
         {
            this.operation = (CFQ)ctx.bwy.G.m(opid);
         }
      }
      LoadColumns();
      h.da(ctx.bwy.g);
      h.da("({\"data\":[");
   }

   public override void af(CFn ctx) 
   {
      h.da("],");
      h.da("\"columnnames\":[");

      for (int x=0; x < columns.m(); x++) 
      {
         if (x > 0) 
         {
            h.da(",");
         }
         h.da("\"");
         h.da(l(columns.j(x).ToString()));
         h.da("\"");
      }

      h.da("],");

      h.da("\"columntypes\":[");

      for (int x=0; x < columns.m(); x++) 
      {
         if (x > 0) 
         {
            h.da(",");
         }
         // Columns with no recorded type are reported as string.
         string hint = "string";
         string j = (string) columns.j(x);
         if (columnTypes.ContainsKey(j))
         {
            hint = (string) columnTypes.m(j);
         }

         h.da("\"");
         h.da(l(hint));
         h.da("\"");
      }

      h.da("]");

      h.da("})");

      R(ctx);
   }

   public override void Qp(CFn ctx, HK e) 
   {
    h.da(ctx.bwy.g);
    h.da("(");
    // base.Qp already calls R once, so the callback name and the error object are sent first, and
    // the closing parenthesis goes out in a second R call.
    base.Qp(ctx, e);
      h.da(")");
      R(ctx);
   }

   private void LoadColumns() 
   {

      if (operation == null) return;

      EyW props = new EyW();
      // Uses bwi when it has entries and bwh otherwise; when both are missing, the list stays
      // empty and no columns come from the operation.
      if (operation.bwi != null && operation.bwi.m() > 0) 
      {
         props = operation.bwi;
      }
      else if (operation.bwh != null) 
      {
         props = operation.bwh;
      }

      for (int i=0; i < props.m(); i++) 
      {
         CHI prop = (CHI) props.j(i);

         // Names are lowercased, so Cp looks values up by the lowercased name. A * entry turns on
         // collecting every name instead of adding a column.
         string title = prop.x.ToLower();
         if(title.Equals("*")) 
         {
				allColumns = true;
         }
         else 
         {
            columns.Add(title);

            if (prop.F != null && prop.F.Length > 0) 
            {
               columnTypes.c(title, prop.F);
            }
         }
      }

      // When the first child of the meta item has prov:*@type attributes, they replace the column
      // list. Each name drops the five-character prov: prefix, and the attribute's value becomes
      // the type unless one was already set. allColumns keeps whatever value it had.
      if (d.dE().m() > 0) 
      {
         CXE first = (CXE) d.dE().l(0);
         EyW attrs = first.P("prov:*@type");
         if (attrs.m() > 0) 
         {
            columns.Clear();
            for (int i=0; i < attrs.m(); i++) 
            {
               string a = (string) attrs.l(i);
               string title = ECB.v(a, 5, a.Length - 5);
               columns.Add(title);
               if (!columnTypes.ContainsKey(title))
               {
                  columnTypes.c(title, first.D(a));
               }
            }
         }
      }
   }

   public CXE d = null;
   private CFQ operation = null;

   private bool allColumns = false;
   private EyW columns = new EyW();
   private ECU columnTypes = new ECU();
}
}
