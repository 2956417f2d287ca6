/*
 * Chooses the executor for a parsed statement on a path that supports only selects, inserts and
 * uIS statements. Selects are validated with urN, also using the joined table's schema when UX()
 * is true, and always run through uNz. Inserts split on k() into uTT or uTI. Any other statement
 * type throws a not-implemented error instead of returning null.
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
  internal sealed class urB : uTc
  {
    private readonly IE connection;

    private readonly uha settings;

    private readonly object statement;

    private readonly lXQ listener;

    public urB(IE connection, uha settings, object statement, lXQ listener)
    {
      this.connection = connection;
      this.settings = settings;
      this.statement = statement;
      this.listener = listener;
    }

    public uNM ET()
    {
      uNM result = null;
      bool condition = !(statement is lIQ);
      if (!condition)
      {
        lIQ query = (lIQ)statement;
        Xd schema = WN.x(connection, null, uru.k(query.UV(), settings.G()), query.UV().v());
        urN validator = null;
        // With a join, both schemas are resolved so urN can check columns of the joined table too;
        // without one, urN is given only the main schema.
        condition = !query.UX();
        if (!condition)
        {
          Xd joinSchema = WN.x(connection, null, uru.k(query.UV().i().W(), settings.G()), query.UV().i().W().v());
          validator = new urN(schema, joinSchema);
        }
        else
        {
          validator = new urN(schema);
        }
        query.cS(validator);
        result = new uNz(connection, settings, (lNM)statement, listener);
      }
      else
      {
        condition = !(statement is lrr);
        if (!condition)
        {
          lrr insert = (lrr)statement;
          condition = insert.k() != null;
          if (!condition)
          {
            result = new uTT(connection, settings, insert, listener);
          }
          else
          {
            result = new uTI(connection, settings, insert);
          }
        }
        else
        {
          condition = !(statement is uIS);
          if (!condition)
          {
            result = new uTh(connection, settings, (uIS)statement);
          }
          else
          {
            throw uNS.u(null, "This feature has not yet been implemented.", new object[0]);
          }
        }
      }
      return result;
    }
  }
}
