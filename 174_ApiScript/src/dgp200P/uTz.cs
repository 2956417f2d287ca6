/*
 * Chooses the executor for a parsed statement by its type and shape. Selects are first checked by
 * a urN validator against the table schema, then routed to a count, aggregate, uru.F-matching or
 * general executor. Inserts, updates and deletes split on whether k(), G() or a() respectively
 * returns null, and procedure calls are matched by name. Unmatched statement types and procedure
 * names yield null.
 */
using cx6k;
using dgF023;
using dC56;
using AHA;
using System.Data.Common;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using dgp200P;

namespace dgp200P
{
  internal sealed class uTz : uTc
  {
    private readonly IE connection;

    private readonly uha settings;

    private readonly object statement;

    private readonly lXQ listener;

    /// <summary>
    /// Used only when a plain select falls through to uNP.
    /// </summary>
    private readonly bool option;

    public uTz(IE connection, uha settings, object statement, lXQ listener, bool option)
    {
      this.connection = connection;
      this.settings = settings;
      this.statement = statement;
      this.listener = listener;
      this.option = option;
    }

    /// <summary>
    /// Validation runs before any executor is created, so a comparison that urN rejects throws here
    /// rather than at execution.
    /// </summary>
    public uNM ET()
    {
      uNM result = null;
      bool condition = !(statement is lIQ);
      if (!condition)
      {
        lIQ query = (lIQ)statement;
        Xd schema = WN.x(this.connection, null, uru.k(query.UV(), settings.G()), query.UV().v());
        urN validator = new urN(schema);
        query.cS(validator);
        // uTY handles only the narrow case where uru.B matches the query against COUNT, YP is
        // empty, R is false, UK has exactly one entry and settings.G().Q is enabled. Failing any
        // one of these conditions falls through to the next checks.
        condition = !uru.B(query, new string[]
        {
          "COUNT"
        }) || query.YP().G() != 0 || query.R() || 1 != query.UK().G() || !settings.G().Q;
        if (!condition)
        {
          result = new uTY(this.connection, settings, query, listener);
        }
        else
        {
          // uTB is chosen when uru.B matches uru.u, when R is true, or when YP has entries.
          condition = !uru.B(query, uru.u) && !query.R() && !(query.YP().G() > 0);
          if (!condition)
          {
            result = new uTB(this.connection, settings, query, listener);
          }
          else
          {
            condition = !uru.B(query, uru.F);
            if (!condition)
            {
              result = new uNc(this.connection, settings, query);
            }
            else
            {
              // Remaining selects go to uTd when uru.W reports true for the table's database and
              // name, or when settings.G().g is set. Otherwise they go to uNP with the
              // constructor's option and false.
              lId table = ((lIQ)statement).UV();
              bool alternate = uru.W(this.connection, true, uru.k(table, settings.G()), table.v());
              condition = !alternate && !settings.G().g;
              if (!condition)
              {
                result = new uTd(this.connection, settings, query, listener);
              }
              else
              {
                result = new uNP(this.connection, settings, query, listener, option, false);
              }
            }
          }
        }
      }
      else
      {
        condition = !(statement is lrr);
        if (!condition)
        {
          lrr insert = (lrr)statement;
          // Inserts whose k() is null first get urT applied, which can create the missing table
          // when the connection allows it, and then run through uTN. Inserts with a k() value use
          // uTr and skip the urT check.
          condition = insert.k() != null;
          if (!condition)
          {
            lSQ creator = new lSQ(this.connection.ng(null, uru.k(insert.UV(), settings.G()), null));
            urT checker = new urT(creator, this.connection);
            insert.cS(checker);
            result = new uTN(this.connection, settings, (lNM)statement, listener);
          }
          else
          {
            result = new uTr(this.connection, settings, (lNM)statement);
          }
        }
        else
        {
          condition = !(statement is lIz);
          if (!condition)
          {
            lIz update = (lIz)statement;
            // Updates and deletes follow the same split: a null accessor goes to the executor
            // built with the listener, otherwise to the variant built without it.
            condition = update.G() != null;
            if (!condition)
            {
              result = new uTQ(this.connection, settings, update, listener);
            }
            else
            {
              result = new uTW(this.connection, settings, update);
            }
          }
          else
          {
            condition = !(statement is lTz);
            if (!condition)
            {
              lTz delete = (lTz)statement;
              condition = delete.a() != null;
              if (!condition)
              {
                result = new uTE(this.connection, settings, delete, listener);
              }
              else
              {
                result = new uTf(this.connection, settings, delete);
              }
            }
            else
            {
              condition = !(statement is lTM);
              if (!condition)
              {
                result = new uTX(this.connection, settings, (lTM)statement);
              }
              else
              {
                condition = !(statement is lTu);
                if (!condition)
                {
                  lTu procedure = (lTu)statement;
                  // Procedure names are compared through NJ.wP in this order, with CreateSchema
                  // handled by uTM. Any other name leaves the result null.
                  string name = procedure.o();
                  condition = !NJ.wP("AddDocument", name);
                  if (!condition)
                  {
                    result = new uTK(this.connection, settings, procedure, listener);
                  }
                  else
                  {
                    condition = !NJ.wP("GetDocument", name);
                    if (!condition)
                    {
                      result = new uTG(this.connection, settings, procedure, listener);
                    }
                    else
                    {
                      condition = !NJ.wP("SearchDocument", name);
                      if (!condition)
                      {
                        result = new uTo(this.connection, settings, procedure, listener);
                      }
                      else
                      {
                        condition = !NJ.wP("eval", name);
                        if (!condition)
                        {
                          result = new uTv(this.connection, settings, procedure, listener);
                        }
                        else
                        {
                          condition = !NJ.wP("CreateSchema", name);
                          if (!condition)
                          {
                            result = new uTM(this.connection, settings, procedure, listener);
                          }
                        }
                      }
                    }
                  }
                }
                else
                {
                  condition = !(statement is lrB);
                  if (!condition)
                  {
                    result = new uTa(this.connection, settings, (lrB)statement);
                  }
                  else
                  {
                    // uIS is the last type tested; anything else returns null, so callers must
                    // handle a missing executor.
                    condition = !(statement is uIS);
                    if (!condition)
                    {
                      result = new uTu(this.connection, settings, (uIS)statement);
                    }
                  }
                }
              }
            }
          }
        }
      }
      return result;
    }
  }
}
