/*
 * Adapts the base N1QL translator for the analytics service. It quotes dataverse, scope and
 * collection names with backticks and turns child arrays into UNNEST subqueries that give each
 * element an id made of the parent id, '$' and a row number. It allows only UNION ALL unions and
 * only SELECT statements. Nested contexts are built from clones of this dialect that share its
 * expression, bucket metadata and schema information.
 */
using System;

namespace App.Counters
{
  /// <summary>
  /// SQL translation handler for Couchbase (Analytics)
  /// </summary>
  internal class CouchbaseSqlDialect : N1qlTranslatorBase
  {

		public CouchbaseSqlDialect(QueryExpression expression, KeyIndex<String, ColumnInfo2> columns, SchemaRegistry schema): base(expression, columns, schema)
		{
  		}

    protected internal override bool AllowsCrossJoin()
    {
      bool result = true;
      return result;
    }

    public override void TranslateSelect(FromClause clause)
    {
      if (clause is AliasedSource)
      {
        AliasedSource source = (AliasedSource)(object)clause;
        if(source.L() != UnionKind.UNION_ALL)
        {
          // The error is recorded and the base translation still runs.
          RecordError("Only UNION ALL is supported when querying without enhanced SQL", source);
        }
      }
      base.TranslateSelect(clause);
    }


    protected internal override string FormatBucketName(string colName)
    {
      // With dataverse "dv", scope "s" and collection "c" this gives `dv`.`s`.`c`; when ji holds
      // for the scope, the result is `dv`.`c`.
      String dataverse = schemaInfo.GetDataverseName(colName);
      String scope = schemaInfo.GetScopeName(colName);
      String collection = schemaInfo.GetCollectionName(colName);
      String result = CouchbaseContext.QuoteIdentifier(dataverse);
      if (!KeywordValidator.ji(scope))
        result = result + "." + CouchbaseContext.QuoteIdentifier(scope);
      result = result + "." + CouchbaseContext.QuoteIdentifier(collection);
      return result;
    }

    protected internal override string BuildJoinClause(string alias, string path, string source, bool useMetaId, bool isScalarArray)
    {
			String idSrc;
			// A child row's parent id is either the Document…Id column of the source or the
			// source's META id.
			if (!useMetaId)
				idSrc = "`" + source + "`.`" + CouchbaseContext.DocumentIdField(PathSeparator) + "`";
				else
				idSrc = "META(`" + source + "`).id";

      QueryBuilder builder = new QueryBuilder();

			// The generated id is the parent id, '$' and the element's row number, such as "p1$2",
			// which matches how SplitPath and prefix matching take child ids apart. Scalar arrays
			// expose each element as `value`, and object arrays expand its fields.
			builder.Ti(" UNNEST (SELECT CONCAT(").Ti(idSrc).Ti(", '").Ti('$').Ti("', TOSTRING(ROW_NUMBER() OVER (ORDER BY `$childRow`))) AS `").Ti(CouchbaseContext.DocumentIdField(PathSeparator)).Ti("`");
			if (isScalarArray)
				builder.Ti(", `$childRow` AS `value` FROM ");
				else
				builder.Ti(", `$childRow`.* FROM ");
			builder.Ti("`"+source+"`").Ti("."+path).Ti(" AS `$childRow`) AS ").Ti("`"+alias+"`");

      return builder.ToString();
    }

    protected internal override string FormatKeyRef(string colName)
    {
			string flavorField = schemaInfo.GetFlavorField(colName);
			// Without a flavor field the key is the META id of the FamilyJoins alias for "";
			// otherwise it is the Document…Id column of the flavor's alias.
			if (KeywordValidator.ji(flavorField)) {
        return "META(" + CouchbaseContext.QuoteIdentifier(FamilyJoins.C("").C) + ").id";
			} else
				return CouchbaseContext.QuoteIdentifier(FamilyJoins.C(flavorField).C) + "." + CouchbaseContext.QuoteIdentifier(CouchbaseContext.DocumentIdField(PathSeparator));
    }

    protected internal override string FormatValueRef(string colName)
    {
			string flavorField = schemaInfo.GetFlavorField(colName);
      return CouchbaseContext.QuoteIdentifier(FamilyJoins.C(flavorField).C) + "." + CouchbaseContext.QuoteIdentifier("value");
    }

    protected internal override string ExpandDocumentColumns(string[] names)
    {
      // Names must have two or three parts: dataverse and function, or dataverse, scope and
      // function, joined with dots after quoting.
      if (names.Length > 3)
      {
        throw new ComparisonException("Couchbase", "Scoped user-defined function names must be of the form `dataverse" + EnhancedSqlMarker + "function` or `dataverse" + EnhancedSqlMarker + "scope" + EnhancedSqlMarker + "function`");
      }

      string result = CouchbaseContext.QuoteIdentifier(names[0]) + "." + CouchbaseContext.QuoteIdentifier(names[1]) + (names.Length == 3 ? ("." + CouchbaseContext.QuoteIdentifier(names[2])) : "");
      return result;
    }

    public override string GetQueryText()
    {
      // chf must be a FromClause; anything else means the statement is not a SELECT and is
      // rejected.
      if (!(chf is FromClause)) throw new ComparisonException("Couchbase", "Only SELECT queries are supported when using the Analytics service");
      String result = base.GetQueryText();
      return result;
    }



    public override QueryExpression CreateSubContext(IQueryNode node)
    {
      // Both overloads ignore their argument and return a DefaultSqlContext that holds a fresh
      // clone of this dialect.
      QueryExpression result = CreateSubContext("");
      return result;
    }
    
    public override QueryExpression CreateSubContext(String tableNamingConvention)
    {
      QueryExpression result = new DefaultSqlContext();
      result.A(CloneContext());
      return result;
    }


    /// <summary>
    /// Copy state into the clone instance
    /// </summary>
    /// <param name="clone"></param>
    protected internal void CopyStateTo(CouchbaseSqlDialect clone)
    {
      base.CopyStateTo(clone);
    }

		/// <summary>
    /// Create clone living within new SQL translator
    /// </summary>
    /// <returns>clone instance</returns>
		protected internal CouchbaseSqlDialect CloneContext()
    {
      // The clone shares che, bucketMetadata and schemaInfo and then receives the base state
      // through CopyStateTo.
      CouchbaseSqlDialect clone = new CouchbaseSqlDialect(che, bucketMetadata, schemaInfo);
      CopyStateTo(clone);
      return clone;
    }
  }
}
