/*
 * Produces a NAME/VALUE table that describes the provider's SQL capabilities and settings.
 * BuildInfoRows queries the provider for feature flags and settings and turns each into one row
 * through CreateRow, with three static helpers normalising the function lists. CX then either
 * returns every row or, when the statement's criterion is a single comparison, keeps only the rows
 * that match it through FilterRows. Comparisons with LIKE or = are evaluated, and any other
 * operator keeps no rows.
 */
using System;
using System.Data.Common;

namespace ljo230d {
internal sealed class Clv  : CFB
{ 
	public static readonly int l      = 0; 
	public static readonly int p       = 1; 
 
	/// <summary>
	/// v and G are parallel: the provider is asked about v[i], and G[i] is what gets reported, so
	/// both arrays must keep the same order and length.
	/// </summary>
	public static readonly string[] v  = new string[7]{ 
      "avg", 
      "count", 
      "max", 
      "min", 
      "sum", 
      "distinct", 
      "countdistinct" 
   }; 
 
   public static readonly string[] G  = new string[7]{ 
      "AVG", 
      "COUNT", 
      "MAX", 
      "MIN", 
      "SUM", 
      "DISTINCT", 
      "COUNTDISTINCT" 
   }; 
 
   public Clv()   : base("sys_sqlinfo") {}
 
   public override void kh() {
      cct = 2;
      ccu = new Clt[0];
      O = new uNu[this.cct + this.ccu.Length];
      O[Clv.l] = this.o(Clv.l,"NAME",255); 
	   O[Clv.p] = this.o(Clv.p,"VALUE",2000); 
 
      base.kh();
   }

   public override Car<ICF> CX(PG connection, CoN statement, uCN arguments) {
      oC provider = (oC) ((CFx) connection).qp();
      provider.ED();
      Car<ICF> table = BuildInfoRows(provider); 
       
      CQz criterion = statement.Wb(); 
      // Filtering applies only when the criterion is a Ctu whose P() is a Ctt and whose J() and
      // K() are both non-null; compound or other criteria return the full table.
      if (criterion is Ctu && ((Ctu) criterion).P() is Ctt && ((Ctu) criterion).J() != null && ((Ctu) criterion).K() != null) { 
         Ctu comparison = (Ctu) criterion; 
         try { 
            return FilterRows(comparison.N() , comparison.J() , comparison.K().Xy().N(null) ,table);
         } catch (System.Exception ex) { 
            // Any failure while evaluating the filter is rethrown as Fa, with the original
            // exception kept as the inner exception.
            throw new Fa(string.Empty, Imz.K(ex), ex); 
         } 
      } 
 
      return table; 
   } 

    private Car<ICF> BuildInfoRows(oC provider) 
   { 
      Car<ICF> rows = new Car<ICF>();
      // When the provider reports "aggs", the full list is written without checking each function.
      if (provider.EM("aggs")) 
         rows.Add(this.CreateRow("AGGREGATE_FUNCTIONS", "AVG, COUNT, MAX, MIN, SUM, DISTINCT, COUNTDISTINCT")); 
      else { 
         Imm aggregates = new Imm(); 
         for (int index = 0; index < v.Length; index++) 
            if (provider.EM(v[index])) { 
               // The separator goes in only once the builder holds text. Example: with only
               // "count" and "max" supported, the result is "COUNT, MAX"; with none, it is an
               // empty string.
               if (aggregates.K() > 0) aggregates.OG(", "); 
               aggregates.OG(G[index]); 
            } 
         rows.Add(this.CreateRow("AGGREGATE_FUNCTIONS", aggregates.ToString())); 
      } 
 
      rows.Add(this.CreateRow("COUNT", provider.EM("count") ? "YES" : "NO")); 
      rows.Add(this.CreateRow("CREATE_TABLE", provider.EM("create") ? "CREATE_TABLE" : "NO")); 
 
      // The values passed to pZ here are the fallbacks used for the quote characters.
      rows.Add(this.CreateRow("IDENTIFIER_QUOTE_OPEN_CHAR", provider.pZ((uNv)63, "[")));
      rows.Add(this.CreateRow("IDENTIFIER_QUOTE_CLOSE_CHAR", provider.pZ((uNv)62, "]"))); 
 
      Imm operators = new Imm(); 
      if (GetSupportedOperators() != null) { 
         String[] supported = GetSupportedOperators(); 
         for (int index = 0; index < supported.Length; index++) { 
               string name = supported[index]; 
               if (operators.K() > 0) operators.OG(", "); 
               operators.OG(name); 
         } 
      } 
      rows.Add(this.CreateRow("SUPPORTED_OPERATORS", operators.ToString())); 
 
      String groupBy = "NO"; 
      // Example: groupby and groupbycollate set, groupbynorelation not set, gives "EQUALS_SELECT,
      // SQL_GB_COLLATE"; without groupby the row reads "NO".
      if (provider.EM("groupby")) { 
         groupBy = ""; 
         if (provider.EM("groupbynorelation")) 
            groupBy = "NO_RELATION"; 
         else 
            groupBy = "EQUALS_SELECT"; 
         if (provider.EM("groupbycollate")) 
            groupBy += ", SQL_GB_COLLATE"; 
      } 
      rows.Add(this.CreateRow("GROUP_BY", groupBy)); 
 
      String joins = ""; 
      // "joins" takes precedence over "joinsfull", and the two rows below report NO only when
      // neither is set.
      if (provider.EM("joins")) 
         joins = "LEFT, RIGHT, FULL, INNER"; 
      else if (provider.EM("joinsfull")) 
         joins = "NESTED, LEFT, RIGHT, INNER, NOT_ORDERED, ALL_COMPARISON_OPS"; 
      rows.Add(this.CreateRow("OJ_CAPABILITIES", provider.EM("joins") || provider.EM("joinsfull") ? joins : "NO"));
      rows.Add(this.CreateRow("OUTER_JOINS", provider.EM("joins") || provider.EM("joinsfull") ? "YES" : "NO"));

      String subqueries = ""; 
      // "subqueriesfull" takes precedence over "subqueries"; when neither is set, subqueries stays
      // empty and vE.qq decides whether NO is written.
      if (provider.EM("subqueriesfull")) 
         subqueries = "COMPARISON, EXISTS, IN, CORRELATED_SUBQUERIES, QUANTIFIED"; 
      else if (provider.EM("subqueries")) 
      { 
         subqueries = "COMPARISON, EXISTS, IN"; 
      } 
      rows.Add(this.CreateRow("SUBQUERIES", vE.qq(subqueries) ? "NO" : subqueries)); 
 
      // Each function list is normalised by its helper, which substitutes a fixed default list
      // when vE.qq holds for the provider text.
      rows.Add(this.CreateRow("STRING_FUNCTIONS", Clv.FormatStringFunctions(provider.KK((uNv)140))));
      rows.Add(this.CreateRow("NUMERIC_FUNCTIONS", Clv.FormatNumericFunctions(provider.KK((uNv)77)))); 
      rows.Add(this.CreateRow("TIMEDATE_FUNCTIONS", Clv.FormatDateFunctions(provider.KK((uNv)164)))); 
      rows.Add(this.CreateRow("REPLICATION_SKIP_TABLES", provider.pZ((uNv)117, (string)null)));
      rows.Add(this.CreateRow("REPLICATION_TIMECHECK_COLUMNS", provider.pZ((uNv)114, (string)null)));
      rows.Add(this.CreateRow("IDENTIFIER_PATTERN", provider.pZ((uNv)64, (string)null)));
      rows.Add(this.CreateRow("SUPPORT_TRANSACTION", provider.Cf((uNv)158, false) ? "YES" : "NO")); 
      Object dialect = provider.EX((uNv)49);
      // A DIALECT row is added only for a non-null value that is not an EF, so the row count can
      // vary between providers.
      if (dialect != null && !(dialect is EF)) { 
         rows.Add(this.CreateRow("DIALECT", (string)dialect));
      } 
      rows.Add(this.CreateRow("KEY_PROPERTIES", provider.pZ((uNv)70, (string)null)));
      rows.Add(this.CreateRow("SUPPORTS_MULTIPLE_SCHEMAS", provider.Cf((uNv)155, false) ? "YES" : "NO")); 
      rows.Add(this.CreateRow("SUPPORTS_MULTIPLE_CATALOGS", provider.Cf((uNv)154, false) ? "YES" : "NO")); 

      rows.Add(this.CreateRow("DataSyncVersion".ToUpper(), CN.Q("DataSyncVersion")));
      rows.Add(this.CreateRow("DataSyncCategory".ToUpper(), CN.Q("DataSyncCategory")));
      // Any batch capability (bulk insert, update or delete) is enough to report YES.
      rows.Add(this.CreateRow("SUPPORTSENHANCEDSQL",  SupportsEnhancedSql(provider) ? "true" : "false"));
      rows.Add(this.CreateRow("SUPPORTS_BATCH_OPERATIONS", provider.EM("bulkinsert") || provider.EM("bulkupdate") || provider.EM("bulkdelete") ? "YES" : "NO"));
      rows.Add(this.CreateRow("SQL_CAP", Clv.GetSqlCapabilities()));
      rows.Add(this.CreateRow("PREFERRED_CACHE_OPTIONS", (string)provider.Eq((uNv)88)));
      rows.Add(this.CreateRow("ENABLE_EF_ADVANCED_QUERY", provider.Cf((uNv)52, false) ? "YES" : "NO"));
      rows.Add(this.CreateRow("PSEUDO_COLUMNS", provider.pZ((uNv)94, (string)null)));
      rows.Add(this.CreateRow("MERGE_ALWAYS", provider.Cf((uNv)74, false) ? "true" : "false"));
      rows.Add(this.CreateRow("REPLICATION_MIN_DATE_QUERY", provider.pZ((uNv)109, (string)null)));
      rows.Add(this.CreateRow("REPLICATION_MIN_FUNCTION", provider.pZ((uNv)110, (string)null)));
      rows.Add(this.CreateRow("REPLICATION_START_DATE", provider.pZ((uNv)111, (string)null)));
      rows.Add(this.CreateRow("REPLICATION_MAX_DATE_QUERY", provider.pZ((uNv)107, (string)null)));
      rows.Add(this.CreateRow("REPLICATION_MAX_FUNCTION", provider.pZ((uNv)108, (string)null)));
      rows.Add(this.CreateRow("IGNORE_INTERVALS_ON_INITIAL_REPLICATE", provider.pZ((uNv)115, (string)null)));
      rows.Add(this.CreateRow("CHECKCACHE_USE_PARENTID", provider.Cf((uNv)42, false) ? "true" : "false"));

      string[] schemaProcedures = provider.Cy((uNv)44, null);
      // A null array gives an empty value; otherwise the entries are joined with ",".
      rows.Add(this.CreateRow("CREATE_SCHEMA_PROCEDURES", schemaProcedures!=null?vE.Uq(",", schemaProcedures):""));
      rows.Add(this.CreateRow("ALLOW_MULTIPLE_SCHEMAS", provider.Cf((uNv)4, false)?"YES":"NO"));
      rows.Add(this.CreateRow("RealDB".ToUpper(), CN.Q("RealDB")));
      return rows; 
 
   } 
 
   /// <summary>
   /// Rows whose column value is null never match. For an operator other than LIKE or =, matched
   /// stays false, so the result is empty.
   /// </summary>
   private static Car<ICF> FilterRows(string column, String op, String value, Car<ICF> rows) { 
      Car<ICF> matches = new Car<ICF>();
      foreach(ICF row in rows) { 
         string current = row.OC(column); 
         if (current == null) 
            continue; 
         bool matched = false; 
         // For LIKE, the filter value is first passed through vE.ob and then checked against the
         // row value by vP.P; for =, ImN.r compares the two directly.
         if (ImN.r(op, "LIKE")) 
            matched = vP.P(current, vE.ob(value)); 
         else if (op.Equals("=")) 
            matched = ImN.r(current, value); 
         if (matched) 
            matches.Add(row);
      } 
 
      return matches; 
   } 
 
   private ICF CreateRow(String name, String value) { 
      // The name goes into slot l and the value into slot p, matching the NAME and VALUE columns
      // defined in kh.
      IIv values = new IIv(O.Length); 
      values.P(O.Length); 
      values.e(Clv.l, name); 
      values.e(Clv.p, value); 
      ICF record = new ICl(new uzx(string.Empty, new ICS(false, base.p, values, null)), true); 
      return record; 
   } 
 
   private static String[] GetSupportedOperators() { 
      return CN.N(); 
   } 
 
   /// <summary>
   /// Entries are trimmed, uppercased and rejoined with "," and no spaces. Example: " left , right"
   /// becomes "LEFT,RIGHT".
   /// </summary>
   private static String FormatStringFunctions(String functions) { 
      if (!vE.qq(functions)) { 
         Imm builder = new Imm(); 
         String[] parts = vE.Ua(functions, ','); 
         for (int index = 0; index < parts.Length; index++) { 
            string part = parts[index]; 
            part = part.Trim(); 
            if (builder.K() > 0) 
               builder.OG(","); 
            builder.OG(part.ToUpper()); 
         } 
         return builder.ToString();
      } else { 
         return "ASCII,CHAR,CONCAT,LEFT,LTRIM,REPLACE,RIGHT,RTRIM,SOUNDEX,SPACE,SUBSTRING"; 
      } 
   } 
 
   /// <summary>
   /// Same normalisation as the string list; only the fallback list differs.
   /// </summary>
   private static String FormatNumericFunctions(String functions) { 
      if (!vE.qq(functions)) { 
         Imm builder = new Imm(); 
         String[] parts = vE.Ua(functions, ','); 
         for (int index = 0; index < parts.Length; index++) { 
            string part = parts[index]; 
            part = part.Trim(); 
            if (builder.K() > 0) 
               builder.OG(","); 
            builder.OG(part.ToUpper()); 
         } 
         return builder.ToString();
      } else { 
         return "ABS,ACOS,ASIN,ATAN,CEILING,COS,COT,DEGREES,EXP,FLOOR,LOG,LOG10,PI,POWER,RADIANS,RAND,ROUND,SIGN,SIN,SQRT,TAN"; 
      } 
   } 
 
   /// <summary>
   /// Same normalisation; the block after the if acts as the fallback branch and is reached only
   /// when vE.qq holds.
   /// </summary>
   private static String FormatDateFunctions(String functions) { 
      if (!vE.qq(functions)) { 
         Imm builder = new Imm(); 
         String[] parts = vE.Ua(functions, ','); 
         for (int index = 0; index < parts.Length; index++) { 
            string part = parts[index]; 
            part = part.Trim(); 
            if (builder.K() > 0) 
               builder.OG(","); 
            builder.OG(part.ToUpper()); 
         } 
         return builder.ToString();
      }
      { 
         return "CURRENT_DATE,CURRENT_TIMESTAMP,MONTH,YEAR"; 
      } 
   }

    /// <summary>
    /// Walks the chain from ED through fZ and returns true if any link is a uEE. An exception from
    /// fZ ends the walk at the current link.
    /// </summary>
    private static bool SupportsEnhancedSql(oC provider)
    {
        bool result = false;
        // The walk does not stop at the first uEE, so fZ is called on every link until it returns
        // null or throws.
        for (PG pg = provider.ED(); pg != null; )
        {
            if (pg is uEE)
            {
                result = true;
            }
            try
            {
                pg = pg.fZ();
            }
            catch (System.Exception)
            {
                pg = null;
            }
        }

        return result;
    }

   private static String GetSqlCapabilities() { 
      return CN.R(); 
   } 
}

}
