/*
 * Executes an lXo statement by turning its inner select into a query for a collection and choosing
 * an executor for that query. The constructor resolves the schema, validates conditions when
 * present, and lets uIl build the query from the select. ET rejects the TableExists case, then
 * routes the query by its type and by whether uIK.o returns metadata for its table.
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
  internal sealed class urY : uTc
  {
    private readonly IE connection;

    private readonly uha settings;

    private readonly lNM query;

    private readonly lXQ listener;

    private readonly lXo statement;

    public urY(IE connection, uha settings, lXo statement, lXQ listener)
    {
      this.connection = connection;
      this.settings = settings;
      this.listener = listener;
      this.statement = statement;
      // The collection name comes from the statement's v() lookup under the key collection; both
      // uIl and ET use it.
      string collection = (string)statement.v().L("collection");
      lId table = statement.L().e().UV();
      string database = uru.k(table, settings.G());
      Xd schema = WN.x(connection, connection.hr(), database, table.v());
      // Validation runs only when L().u() is set, and before uIl builds the query, so an
      // unsupported comparison throws from the constructor.
      bool condition = statement.L().u() == null;
      if (!condition)
      {
        urN validator = new urN(schema);
        statement.L().e().cS(validator);
      }
      uIl builder = new uIl(schema, collection);
      lIr select = (lIr)statement.L().Ud();
      builder.k(select);
      query = select.e();
    }

    public uNM ET()
    {
      // A statement whose L().B() is TableExists fails at once with the table name from
      // L().e().s().
      bool condition = !(statement.L().B() == lEE.TableExists);
      if (!condition)
      {
        string message = "The table [{0}] already exists.";
        object[] arguments = new object[1];
        arguments[0] = statement.L().e().s();
        throw lWI.G(null, message, arguments);
      }
      uNM result = null;
      uIK metadata = uIK.o(query.UV(), connection);
      condition = !(query is lIQ);
      if (!condition)
      {
        lIQ select = (lIQ)query;
        // Without metadata, a select goes to uTB for uru.u matches, R true or a non-empty YP.
        // Otherwise uru.W picks between uTd and uNP, using the table's t() or settings.G().Y as
        // the database and the collection name. With metadata, every select runs through uNz.
        condition = metadata != null;
        if (!condition)
        {
          condition = !uru.B(select, uru.u) && !select.R() && !(select.YP().G() > 0);
          if (!condition)
          {
            result = new uTB(connection, settings, select, listener);
          }
          else
          {
            string collection = (string)statement.v().L("collection");
            bool alternate = uru.W(connection, true, query.UV().t() != null ? query.UV().t() : settings.G().Y, collection);
            condition = !alternate;
            if (!condition)
            {
              result = new uTd(connection, settings, query, listener);
            }
            else
            {
              result = new uNP(connection, settings, (lNM)select, listener);
            }
          }
        }
        else
        {
          result = new uNz(connection, settings, query, listener);
        }
      }
      else
      {
        // lrT queries share this branch and are cast to lrr when there is no metadata; with
        // metadata, both types go to uTT.
        condition = !(query is lrr) && !(query is lrT);
        if (!condition)
        {
          condition = metadata != null;
          if (!condition)
          {
            lrr insert = (lrr)query;
            condition = insert.k() != null;
            if (!condition)
            {
              result = new uTN(connection, settings, query, listener);
            }
            else
            {
              result = new uTr(connection, settings, query);
            }
          }
          else
          {
            result = new uTT(connection, settings, query, listener);
          }
        }
        else
        {
          condition = !(query is lIz);
          if (!condition)
          {
            // Updates, and deletes below, are supported only when no metadata exists; otherwise
            // they throw a not-implemented error.
            condition = metadata != null;
            if (!condition)
            {
              lIz update = (lIz)query;
              condition = update.G() != null;
              if (!condition)
              {
                result = new uTQ(connection, settings, update, listener);
              }
              else
              {
                result = new uTW(connection, settings, update);
              }
            }
            else
            {
              throw uNS.u(null, "This feature has not yet been implemented.", new object[0]);
            }
          }
          else
          {
            condition = !(query is lTz);
            if (!condition)
            {
              condition = metadata != null;
              if (!condition)
              {
                lTz delete = (lTz)query;
                condition = delete.a() != null;
                if (!condition)
                {
                  result = new uTE(connection, settings, delete, listener);
                }
                else
                {
                  result = new uTf(connection, settings, delete);
                }
              }
              else
              {
                throw uNS.u(null, "This feature has not yet been implemented.", new object[0]);
              }
            }
            else
            {
              // lrB goes to uTa, and any other query type leaves the result null.
              condition = !(query is lrB);
              if (!condition)
              {
                result = new uTa(connection, settings, query);
              }
            }
          }
        }
      }
      return result;
    }
  }
}
