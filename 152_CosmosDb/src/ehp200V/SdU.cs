/*
 * Builds a schema text for the table named by the statement's TableName value, hands it with the
 * FileName value to dZ.b and then marks the result as "success". generateSchema sets the
 * connection option "_ignore_generateschemafiles" to "true" for the TM lookups of the table and
 * its columns and back to "false" after them, then adds the statement's "rsdattr:" attributes to
 * the properties that TM.l receives.
 */
using System ;


namespace ehp200V
{
  // writes the schema file of a table
  internal class SdU:Bx
  {
    public void rn(gMn stmt)
      {
          string res = generateSchema(stmt);
          dZ.b(stmt, res, stmt.Wu("FileName"), false);
          stmt.PC("result", "success");
          stmt.My();
    }

    private string generateSchema(gMn stmt)
      {
      jY conn = (jY)stmt.Hn("connection");
      string tableName = stmt.Wu("TableName");

      try
          {
          conn.fK("_ignore_generateschemafiles", "true");
      }
      catch (System.Exception)
          {
      }

      nvh tableDef = TM.G(stmt, tableName, true);
      nYU[] cols = TM.U(conn, tableName);

      try
          {
          conn.fK("_ignore_generateschemafiles", "false");
      }
      catch (System.Exception)
          {
      }

      gfd props = stmt.MP();
      string[] ss = stmt.Md().HW("rsdattr:*");
      for (int i = 0 ; i < ss.Length ; i++)
          {
      string s = ss[i];
      // Each key comes from gYZ.G applied to the name and the prefix length 8, while the value is
      // read under the full name.
      props.yT(gYZ.G(s, "rsdattr:".Length), stmt.Wu(s));
      }

      return TM.l(tableDef, cols, props, "cosmosdbadoMultiThreadSelect", "cosmosdbadoSysData", 
      "cosmosdbadoSysData", "cosmosdbadoSysData", null, false);
    }

    public string rl()
      {
      return null;
    }
  }
}
