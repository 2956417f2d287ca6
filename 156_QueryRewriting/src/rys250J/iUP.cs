/*
 * Runs a query whose parameters come from criteria built over the target table's columns, then
 * re-emits the collected rows with per-column conversions. s fills ebm with settings and one
 * indexed group per criterion, passes this object to uE after clearing rows, then calls Sv to
 * build columns and Sa to write each row through S.
 */
namespace rys250J
{
  internal class iUP : iSU, AY, QiX
  {
    /// <summary>
    /// columns is built by Sv from the query's selected fields and read by Sa; rows holds what CI
    /// adds between the clear in s and the call to Sa.
    /// </summary>
    private iUd[] columns = new iUd[0];
    private iVQ<iXU> rows = new iVQ<iXU>();

    override public string xn()
    {
      string result = "";

      return result;
    }

    override public void aY(iej context)
    {
      s(context);
    }

    public void s(iej context)
    {
      i(context);
      QZU query = (QZU)context.Ro("query");
      rek table = LX.Da(context, query.r().q(), true);
      string workspace = context.RC("workspace");
      string queryName = context.RC("queryname");
      string usergroup = context.RC("usergroup");

      // When the table carries its own other:workspace value, all three settings come from its
      // attributes, overriding the context values for query name and user group as well.
      if (tQ.nd(table.gE("other:workspace")) == false)
      {
        workspace = table.gE("other:workspace");
        queryName = table.gE("other:internaltablename");
        usergroup = table.gE("other:usergroup");
      }

      ich criteria = new ich();

      criteria.s(iSU.c(context,table.s()));
      criteria.l(tQ.Eo(R.tL("InitialValueMode"), "Null"));
      criteria.V(query.b(), tQ.ES(R.tL("SupportOrsInQuery"), false));

      QiL<iUU> list = criteria.P();

      ebm.vB("Workspace", workspace);
      ebm.vB("Queryname", queryName);
      ebm.vB("UserGroup", usergroup);
      if (query.b().q() > 0)
      {
        ebm.vB("Limit", "" + query.b().q());
      }

      for (int i = 0; i < list.to(); i++) 
      {
        iUU item = list.Co(i);
        // VARIANT and WORKSPACE criteria go out as named settings rather than indexed parameters;
        // WORKSPACE adds a second Workspace entry after the one above.
        if (tQ.Eo("VARIANT", item.B))
        {
          ebm.vB("Variant", item.i);
        }
        else if (tQ.Eo("WORKSPACE", item.B))
        {
          ebm.vB("Workspace", item.i);
        }
        else
        {
          ebm.vB("ParamIndex#", "" + item.H);
          ebm.vB("ParamUpperLimit#", item.i);
          ebm.vB("ParamLowerLimit#", item.r);
          ebm.vB("ParamRangeOption#", item.Q);
          ebm.vB("ParamName#", item.B);
        }
        
      }
      if (query.b().q() > 0)
      {
        ebm.vB("limit", "" + query.b().q());
      }

      Sv();
      rows.Clear();
      ((ieg)context).uE(new iSr(), ebm, this,context.oB());
      Sa();
    }

    public void Sv()
    {
      QZU query = (QZU)S.Ro("query");
      riB[] fields = iSU.k(S, query.r().BC().l());

      columns = new iUd[fields.Length];

      for (int i = 0; i < fields.Length; i++)
      {
        iUd column = new iUd();
        column.ecf = fields[i].A();
        column.Y = fields[i].G();
        // ecl stays false unless other:reflectvalue gives true, and when set Sa ignores the row's
        // value for this column.
        column.ecl = tQ.ES(fields[i].gE("other:reflectvalue"), false);
        columns[i] = column;
      }

    }

    public void Sa()
    {
      for (int j = 0; j < rows.T(); j++) 
      {
        iXU row = rows.X(j);

        for (int i = 0; i < columns.Length; i++) 
        {


          string Value = row.pf(columns[i].ecf);

          // Branches are tried in order, so a reflected column is never converted; a type 5 or 17
          // value shorter than 8 or 6 characters, such as a 7-character type 5 value, is written
          // unchanged.
          if (columns[i].ecl == true)
          {
            S.tH(columns[i].ecf, S.RC(columns[i].ecf));
          }
          else if (columns[i].Y == 8 || columns[i].Y == 11 || columns[i].Y == 7)
          {
            Value = iSU.h(Value);
            S.tH(columns[i].ecf, Value);
          }
          else if (columns[i].Y == 5 && Value != null && Value.Length >= 8)
          {
            Value = k(Value, 0, 0);
            S.tH(columns[i].ecf, Value);
          }
          else if (columns[i].Y == 17 && Value != null && Value.Length >= 6)
          {
            Value = iSU.T(Value);
            S.tH(columns[i].ecf, Value);
          }
          else 
          {
            S.tH(columns[i].ecf, Value);
          }
        }
        S.oC();
      }
    }

    public void CI(iXU row)
    {
      rows.Add(row);

      
    }

  }
}
namespace rys250J
{
  internal sealed class iUd
  {
    public string ecf = "";
    /// <summary>
    /// Y defaults to 16, the code iUh skips when recording column types and passes to tQ.Ev as the
    /// fallback for a struct field's DataType.
    /// </summary>
    public int Y = 16;
    public bool ecl = false;
  }
}
