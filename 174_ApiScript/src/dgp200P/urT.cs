/*
 * Visits an insert's target table and asks the table creator to create it when the connection's
 * CreateTableOnInsert property is true and uIK.o finds no metadata. A creation failure is reported
 * as a missing-table error. Column and expression visits do nothing.
 */
using System;
using cx6k;
using dgF023;
using dC56;
using AHA;
using System.Data.Common;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace dgp200P
{
  internal sealed class urT : lNT
  {
    private readonly lSQ tableCreator;

    private readonly IE connection;

    public urT(lSQ tableCreator, IE connection)
    {
      this.tableCreator = tableCreator;
      this.connection = connection;
    }

    public void cT(lId table)
    {
      bool createOnInsert = false;
      try
      {
        // A missing or unreadable property counts as false, in which case no check or creation
        // happens.
        createOnInsert = NJ.wF(this.connection.hI("CreateTableOnInsert"), false);
      }
      catch (System.Exception)
      {
      }
      bool condition = !createOnInsert;
      if (!condition)
      {
      }
      else
      {
        uIK metadata = uIK.o(table, this.connection);
        condition = metadata != null;
        if (!condition)
        {
          try
          {
            this.tableCreator.e(table.v());
          }
          catch (System.Exception)
          {
            string message = "The table [{0}] does not exist.";
            object[] arguments = new object[1];
            arguments[0] = table.v();
            throw KP.s(null, message, arguments);
          }
        }
      }
    }

    /// <summary>
    /// Statements are handled through their target table, so the check runs once per statement
    /// visit.
    /// </summary>
    public void cT(lNM statement)
    {
      this.cT(statement.UV());
    }

    public void cT(lTE column)
    {
    }

    public void cT(lTX expression)
    {
    }
  }
}
