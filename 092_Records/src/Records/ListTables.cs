/*
 * Lists every table name, following pages. Execute runs ListTablesCommand repeatedly, each time
 * copying lastevaluatedtablename from pages.P() into tablestartname for the next call. It stops
 * when that name passes the EncodingHelper.eV test. Pages from every call accumulate through
 * AddRow. WriteTableNames then writes one row per name across all pages in page order, with the
 * raw name as internaltablename and a display name as tablename.
 */
using System;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Xml.Xsl;
using System.Security;
namespace Records {
  class ListTables :BatchOperationBase,IQueryHandler,IResultSink {
    public void Execute (ExecutionContext context) {
      O(context);
      String lastTableName = "";
      // pages is cleared once before the loop only, so every page from this run is kept for
      // WriteTableNames.
      pages.Clear();
      do {
        dx((IQueryHandler)new ListTablesCommand(),S,(IResultSink)this);
        if (pages.M() > 0) {
          lastTableName = ((ColumnMetadata)pages.P()).GetAttr("lastevaluatedtablename");
          S.SetAttr("tablestartname",lastTableName);
        } else {
          // Thrown whenever pages.M() is not positive after a call, so an empty listing is an
          // error rather than an empty result.
          throw SqlExceptionFactory.M ("ReturnTablesException","No tables found. Please check your connection settings.",new Object[0]);
        }
      } while (!EncodingHelper.eV(lastTableName));
      WriteTableNames(context);
    }
    public void WriteTableNames (ExecutionContext context) {
      LanguageService language = (LanguageService)context.SB ("language.service");
      ColumnMetadata connection = language.SS ("_connection");
      Boolean useSimpleNames = EncodingHelper.J(connection.GetAttr("UseSimpleNames"),false);
      ValueCollection usedNames= (ValueCollection)new ValueCollection();
      Int32 pageIndex = 0;
      while (pageIndex < pages.M()) {
        ColumnMetadata page = (ColumnMetadata)pages.J(pageIndex);
        Int32 index = 0;
        while (index < page.GetAttrCount("tablenames")) {
          String name = page.GetAttr("tablenames",index);
          // With UseSimpleNames, only the display name goes through EncodingHelper.fk;
          // internaltablename always keeps the raw name.
          if (useSimpleNames) {
            name = EncodingHelper.fk(name);
          }
          name = UniqueName(usedNames,name);
          context.@if("tablename",name);
          context.@if("internaltablename",page.GetAttr("tablenames",index));
          context.Si();
          index++;
        }
        pageIndex++;
      }
    }
    /// <summary>
    /// Returns name unless its lower-case form is in usedNames; otherwise it appends the first free
    /// suffix from 2 upward, so "Orders" with "orders" used becomes "Orders2".
    /// </summary>
    String UniqueName (ValueCollection usedNames,String name) {
      if (usedNames.Contains((Object)name.ToLower())) {
        for (Int32 suffix = (Int32)2; true; suffix++) {
          if (!usedNames.Contains((Object)(name.ToLower() + suffix))) {
            return name + suffix;
          }
        }
      }
      return name;
    }
    public String GetInfo () {
      SqlTextBuilder info = new SqlTextBuilder ();
      info.NQ ("<rsb:info \u0009\u0009\u0009desc='Executes a stored procedure.'>");
      info.NQ ("<input name='*'              \u0009desc='Inputs may vary for various operations.' />");
      info.NQ ("<output name='tablename'          \u0009desc='Displayed table name.' />");
      info.NQ ("<output name='internaltablename'  \u0009desc='Internal table name.' />");
      info.NQ ("<output name='basetemplate'       \u0009desc='Base template for the table.' />");
      info.NQ ("</rsb:info>");
      return info.ToString();
    }
    public void AddRow (ColumnMetadata row) {
      pages.Add((Object)row);
    }
    private ValueCollection pages;
    public ListTables () {
      pages = (ValueCollection)new ValueCollection();
    }
  }
}
