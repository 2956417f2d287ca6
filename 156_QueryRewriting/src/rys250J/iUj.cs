/*
 * Lists TCDOB, CDHDR, CDPOS and each table named in TCDOB as non-insertable, non-updatable views,
 * with each table's TABCLASS from DD02L. CI first collects TABNAME values into the set, then
 * writes one output row per DD02L row once collectingNames is cleared.
 */
using System.Collections.Generic;
using System.Linq;

namespace rys250J
{
  internal class iUj : iSU, AY, QiX
  {
    /// <summary>
    /// A set, so a table named more than once in TCDOB is queried once.
    /// </summary>
    private HashSet<string> tableNames = new HashSet<string>();

    private bool collectingNames = true;

    private int lastIndex = -1;

    public string xn()
    {
      string result = "";
      return result;
    }

    public void aY(iej context)
    {
      this.i(context);

      this.tableNames.Add("TCDOB");
      this.tableNames.Add("CDHDR");
      this.tableNames.Add("CDPOS");

      this.ebm.vB("Cols", "TABNAME");
      this.ebm.vB("Table", "TCDOB");
      context.wS(new iSF(), this.ebm, this);

      this.collectingNames = false;
      string[] names = this.tableNames.ToArray();
      while (this.lastIndex < names.Length - 1)
      {
        string filter = this.G(names, this.lastIndex + 1);
        this.ebm.vB("Cols", "TABNAME,TABCLASS");
        this.ebm.vB("Table", "DD02L");
        this.ebm.vB("Query", filter);
        context.wS(new iSF(), this.ebm, this);
      }
    }

    public new void CI(iXU row)
    {
      string tableName = row.pf("TABNAME");
      if (this.collectingNames)
      {
        this.tableNames.Add(tableName);
      }
      else
      {
        string tableClass = row.pf("TABCLASS");

        this.S.tH("TableName", tableName);
        this.S.tH("other:saptabletype", "SAPTable");
        this.S.tH("TableType", "VIEW");
        this.S.tH("other:tableClass", tableClass);
        this.S.tH("IsInsertable", "false");
        this.S.tH("IsUpdateable", "false");
        this.S.tH("IsDeletable", "false");
        this.S.oC();
      }
    }

    /// <summary>
    /// Records the last included index in lastIndex, which drives the loop in aY. At least one name
    /// is always included, so the loop advances. A batch stops after 2001 names or once the text
    /// passes 50000 characters, so 4500 short names go in batches of 2001, 2001 and 498.
    /// </summary>
    public string G(string[] names, int start)
    {

      iVA builder = new iVA();
      builder.pI("AS4LOCAL = 'A' AND ( ");

      for (int index = start; index < names.Length; index++)
      {
        if (index - start > 2000 || builder.l() > 50000)
          break;

        if (index > start)
          builder.pI(" OR ");
        builder.pI("TABNAME = '").pI(names[index]).pI("'");

        this.lastIndex = index;
      }
      builder.pI(" ) ");

      string result = builder.ToString();
      return result;
    }
  }
}
