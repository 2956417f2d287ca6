/*
 * Exposes virtual tables derived from an existing provider table, in two name forms: a _queryall
 * suffix, which also reads deleted and archived records, and _columnsubset followed by two
 * letters, which keeps only columns whose names start within that letter range. BuildView and
 * GetFields both strip the suffix to find the base name, then copy the base metadata or fields
 * under this table's name. Both return null unless Connect has enabled the PhantomTables setting
 * and the name matches one of the forms.
 */
using System;

namespace SalesforceConnector
{
internal class PhantomTableProvider : ProviderBase, IBulkTableSource
  {
    /// <summary>
    /// Followed by a two-character letter range, as in Account_columnsubsetam.
    /// </summary>
    private const string ColumnSubsetSuffix = "_columnsubset";

    private ConnectionSettings connectionSettings;
    private bool phantomTablesEnabled; // true if phantom tables are supported

    public ObjectMetadata BuildView(string sqlserverCatalog, string sqlserverSchema, string providerCatalogName)
      {
      // Connect sets this flag; before it runs the flag is false, so the method returns null
      // without touching the unset settings.
      if(! this.phantomTablesEnabled)
        return null; // not supported

      LookupMap<string, string> phantomColumns = new LookupMap<string, string>();
      string queryAlias = null;
      string baseCatCode;
      string description;
      if(IsQueryAllName(providerCatalogName))
        {
        baseCatCode = StringHelper.J(providerCatalogName, 0, providerCatalogName.Length - "_queryall".Length);
        queryAlias = "VIEW";
        description = "Performs queries against " + baseCatCode + " that return deleted and archived records";
        // Only the query-all form seeds a phantom column; the loops below emit it either in place
        // of a same-named base column or at the end.
        phantomColumns.aS("other:usequeryall", "true");
        }
      else
        {
        string restrictedViewCode = restrictedViewCatalogCode(providerCatalogName);
        if(DataUtils.sg(restrictedViewCode))
          return null;

        // The length subtracted covers the suffix and the two range letters, so
        // Account_columnsubsetam yields Account.
        baseCatCode = StringHelper.J(providerCatalogName, 0, providerCatalogName.Length - (ColumnSubsetSuffix.Length + restrictedViewCode.Length));
        description = "Subset of columns available in " + baseCatCode;
        }

      ObjectMetadata packedCats = QueryMetadata.r(this.connectionSettings, sqlserverCatalog, sqlserverSchema, baseCatCode, true, true);
      // Subset views inherit the base alias; query-all views keep VIEW.
      if(queryAlias == null) queryAlias = packedCats.t();

      ObjectList<string> overrides = new ObjectList<string>();
      string pc;
      foreach(string col in packedCats.Mo())
        {
        string col_key = col.ToLower();
        if(phantomColumns.ContainsKey(col_key))
          {
          pc = phantomColumns.t(col_key);
          // Removed once used so the trailing loop does not append it a second time.
          phantomColumns.p(col_key);
          }
        else
          pc = packedCats.Il(col);

        overrides.Add(col);
        overrides.Add(pc);
        }

      // Whatever phantom entries no base column matched are appended after the base columns.
      IKeyEnumerator em = DataUtils.vF<string, string>(phantomColumns);
      while(em.Tw())
        {
        string col_key = (string)em.TK();
        overrides.Add(col_key);
        overrides.Add(phantomColumns.t(col_key));
        }

      // overrides alternates column name and value, so its length is always even.
      return new ObjectMetadata(sqlserverCatalog, sqlserverSchema, providerCatalogName, queryAlias, packedCats.d(), description, false, overrides);

      }

    public FieldDescriptor2[] GetFields(string sqlserverCatalog, string sqlserverSchema, string providerCatalogName)
      {
      if(! this.phantomTablesEnabled)
        return null; // not supported

      string baseCatCode;
      string restrictedViewCatCode = null;
      if(IsQueryAllName(providerCatalogName))
        baseCatCode = StringHelper.J(providerCatalogName, 0, providerCatalogName.Length - "_queryall".Length);
      else
         {
         restrictedViewCatCode = restrictedViewCatalogCode(providerCatalogName);
         if(DataUtils.sg(restrictedViewCatCode))
           return null;

         baseCatCode = StringHelper.J(providerCatalogName, 0, providerCatalogName.Length - (ColumnSubsetSuffix.Length + restrictedViewCatCode.Length));
         }

      FieldDescriptor2[] baseTables = this.connectionSettings.jh(sqlserverCatalog, sqlserverSchema, baseCatCode);
      if(baseTables == null || baseTables.Length == 0)
        return null;

      FieldTable al = new FieldTable();
      // Numbering counts only kept fields, so ids stay 1..n with no gaps where fields were
      // filtered out.
      int j = 1;
      foreach(FieldDescriptor2 bt in baseTables)
        {
        if(restrictedViewCatCode != null)
          {
          // Query-all names leave the code null and keep every base field.
          if(! IsFieldInRange(bt.A(), restrictedViewCatCode))
            continue;
          }
        al.J(BuildFieldDescriptor(bt, j, sqlserverCatalog, sqlserverSchema, providerCatalogName));
        j++;
        }

      return al.p();
      }

    public void Connect(ConnectionSettings configSection)
      {
      this.connectionSettings = configSection;
      // Must run before BuildView or GetFields; it supplies both the settings they query and the
      // enable flag.
      this.phantomTablesEnabled = DataUtils.AU(this.connectionSettings.wP("PhantomTables"), false);
      }

    public ConnectionSettings GetConnection()
      {
      ConnectionSettings lgg = this.connectionSettings;
      return lgg;
      }

    private FieldDescriptor2 BuildFieldDescriptor(FieldDescriptor2 baseTable, int tableTypeId, string sqlserverCatalog, string sqlserverSchema, string providerCatalogName)
      {
      FieldDescriptor2 fullTable = FieldDescriptor2.u(
                        baseTable, tableTypeId, sqlserverCatalog, sqlserverSchema, providerCatalogName, null,
                        baseTable.A(), null, baseTable.H(), baseTable.C(), baseTable.e(),
                        baseTable.V(), baseTable.s(), baseTable.bG(),
                        baseTable.bb(), baseTable.bD(), baseTable.bF(),
                        baseTable.bO(), baseTable.bR(), baseTable.bm(),
                        baseTable.by(), baseTable.bT()
                      );
      return fullTable;
      }

    private static bool IsQueryAllName(string providerCatalogName)
      {
      bool R = providerCatalogName.ToLower().EndsWith("_queryall");
      return R;
      }

    private static string restrictedViewCatalogCode(string providerCatalogName)
      {
      // Names too short to hold the suffix plus two characters are rejected before the last two
      // are indexed.
      if(providerCatalogName.Length < ColumnSubsetSuffix.Length + 2)
        return null;

      string rc = StringHelper.H(providerCatalogName, providerCatalogName.Length - 2);
      string sfx = ColumnSubsetSuffix + rc;
      if(! providerCatalogName.ToLower().EndsWith(sfx.ToLower()))
        return null;
      if(! DataUtils.uN(rc[0]) || ! DataUtils.uN(rc[1]))
        return null;
      // A reversed range such as ma is rejected; only ascending or single-letter ranges like aa
      // count.
      if(rc[0] > rc[1])
        return null;
      return rc.ToLower();
      }

     private static bool IsFieldInRange(string fieldName, string restrictedViewCatCode)
       {
       if(DataUtils.sg(restrictedViewCatCode))
         return true;
       if(DataUtils.Ay(ReservedColumns, fieldName) != -1)
         return true;
       char FCAM = fieldName.ToLower()[0];
       // Inclusive on both ends: with code am, BillingCity (b) is kept and Name (n) is dropped.
       return FCAM >= restrictedViewCatCode[0] && FCAM <= restrictedViewCatCode[1];

       }

     public static bool IsVirtualTableName(string providerCatalogName)
       {
       // True for either the query-all or the column-subset form.
       bool L = IsQueryAllName(providerCatalogName) || ! DataUtils.sg(restrictedViewCatalogCode(providerCatalogName));
       return L;
       }
     /// <summary>
     /// Fields found in this list skip the letter-range check, so every subset view keeps these
     /// columns when the base table has them.
     /// </summary>
     public static string[] ReservedColumns = {"ID", "SystemModstamp", "LastModifiedDate", "CreatedDate", "LoginTime", "IsDeleted", "SOQL", "ExternalIdColumn"};

    public PhantomTableProvider()
      {
      }
}
}
