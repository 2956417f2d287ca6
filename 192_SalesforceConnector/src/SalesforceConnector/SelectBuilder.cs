using System;

namespace SalesforceConnector
{
  	/// <summary>
	///      Build the SOQL corresponding to a client query. (the base class implements simple queries)
	/// </summary>
	internal class SelectBuilder
	{
		/// <summary>
		///      (protected) reference to the query this will execute.
		/// </summary>
		protected internal QueryEntry definition;

		/// <summary>
		///      (protected) reference to the connector for accessing metadata.
		/// </summary>
		protected internal ConnectionHandle context;

		/// <summary>
		///   (protected) list containing the indices of the binary projections that were not retrieved.
		/// </summary>
		protected internal ObjectList<int> binaryColumnIndexes;

		/// <summary>
		///      (protected) compiler for generating SOQL expressions from client expressions.
		/// </summary>
		protected internal SelectClauseBuilder functionFormatter;

		/// <summary>
		///      (protected) strategy for projection.
		/// </summary>
		protected internal RelationshipFieldBuilder fieldResolver;

		/// <summary>
		///      (protected) iff true the binary fields are not retrieved in queries.
		/// </summary>
		protected internal bool excludeBinary;

		/// <summary>
		///      (protected) iff true the currency is always included when column is retrieved.
		/// </summary>
		protected internal bool convertCurrency;

		/// <summary>
		///      (protected) naming mode flag of the connection.
		/// </summary>
		protected internal bool hasCompoundFields;

		/// <summary>
		///      (protected) construct this builder.
		/// </summary>
		protected internal SelectBuilder(RelationshipFieldBuilder projection_strategy, SelectClauseBuilder expression_processor, ConnectionHandle conn, QueryEntry query)
		{
			definition = query;
			context = conn;
			binaryColumnIndexes = new ObjectList<int>();
			// Options are read once, so later changes to the connection do not affect this
			// builder.
			convertCurrency = conn.ES("AlwaysConvertCurrency", false);
			excludeBinary = !conn.ES("IncludeBinaryFieldValues", true);
			hasCompoundFields = SalesforceDataLoader.UsesDisplayNamesOrStripSuffix(conn);

			functionFormatter = expression_processor;
			fieldResolver = projection_strategy;
		}

        /// <summary>
        ///      Returns a name list of the aggregate arguments to be used in the SOQL query.
        /// </summary>
        public virtual string BuildAggregateSelect()
        {
            BatchList<ColumnEntry> destColIdxs = this.definition.hM();
            if (destColIdxs == null)
            {
                // no selection expressions --> this is a retrieval
                return "";
            }

            ObjectList<string> aggr_attrs = new ObjectList<string>();
            SqlBuilder result = new SqlBuilder();
            BatchEnumerator<ColumnEntry> enumerator = destColIdxs.k();
            try
            {
                while (enumerator.MoveNext())
                {
                    ColumnEntry selection_expr = enumerator.get_Current();
                    ValidateColumn(selection_expr);

                    if (selection_expr is FunctionExpression)
                    {
                        // Metadata comes from the function's own table name, falling back to the
                        // query's main object when that name is empty.
                        FieldTable table = QueryMetadata.z((ConnectionSettings)this.context, DataUtils.AL(selection_expr.G(), ((ObjectReference)this.definition).B()));
                        // handle COUNT( DISTINCT ... ) aggregations differently
                        if (!DataUtils.AM(selection_expr.n(), "Count") || SalesforceDataLoader.IsAggregatable(table.p(SalesforceDataLoader.FindIdColumnNameInTable(this.hasCompoundFields, table))))
                        {
                            // special name to identify required expressions
                            result.Rb(DataUtils.X(aggr_attrs, "rsbexpr", true)).Rb("=").Rb(selection_expr.X()).Rb(";");
                        }
                        else
                        {
                            result.Rb("size=").Rb(selection_expr.X()).Rb(";");
                        }
                    }
                }
            }
            finally
            {
                if (enumerator != null)
                {
                    ((System.IDisposable)enumerator).Dispose();
                }
            }
            // The whole mapping is lower-cased, expressions included.
            return result.ToString().ToLower();
        }

        ///  <summary>
        /// 	     Returns a comma-separated name list of the values to be retrieved from the SFORCE server.
        /// 	 </summary>
        /// 	 For example SelProject="Id,Email,Last Name, Birth Date__c"
        public virtual string BuildFieldList()
		{
			ObjectList<string> added = new ObjectList<string>();
			SqlBuilder sb = new SqlBuilder();
			ObjectList<ColumnEntry> server_proj = GetSelectableColumns(definition.hM());
			for (int i = 0; i < server_proj.NF(); i++)
			{
				string proj_expr = FormatSelectField(server_proj.FT(i), i);
				// Duplicates are compared without case, so only the first spelling is kept.
				if (!DataUtils.sg(proj_expr) && !added.Contains(proj_expr.ToLower()))
				{
					added.Add(proj_expr.ToLower());
					if (sb.X() > 0)
					{
						sb.Rb(",");
					}

					sb.Rb(proj_expr);
				}
			}

			// If every selected column was a skipped binary, Id is selected so the field list is
			// never empty.
			if (sb.X() == 0 && excludeBinary && binaryColumnIndexes.NF() > 0)
			{
				sb.Rb("Id");
			}

			return sb.ToString();
		}

		/// <summary>
		///      Generate SOQL snippets for an attribute.
		/// </summary>
		public virtual string FormatSelectField(ColumnEntry attr, int pos)
		{
			FieldTable metaTbl = null;
			if (attr is FunctionExpression)
			{
				FunctionExpression function = (FunctionExpression)attr;
				SqlBuilder sb = new SqlBuilder();
				functionFormatter.AppendAggregate(this.definition, function, sb);
				return sb.ToString();
			}
			else
			{
                RelationshipFieldInfo fieldInfo = this.fieldResolver.BuildFieldInfo(attr);
                EventEntity source = QueryHelpers.ResolveTable(attr, definition.hh());
				string nm = source.L();
				// Metadata is loaded only when one of the three options needs it; each branch
				// below depends on that.
				if (!(!excludeBinary && !convertCurrency && !hasCompoundFields))
				{
					metaTbl = QueryMetadata.z((ConnectionSettings)this.context, nm);
				}
				if (convertCurrency)
				{
					fieldInfo.Select = QueryHelpers.WrapCurrency(metaTbl.p(attr.n()), fieldInfo.Select, true);
				}
				if (excludeBinary)
				{
					bool isBinary = DataUtils.AM(metaTbl.Eu(attr.n(), "int_DSType"), "xsd:base64Binary");
					if (isBinary)
					{
						// The index is recorded so the caller can tell which binary columns were
						// not fetched.
						binaryColumnIndexes.Add(pos);
						return "";
					}
				}
				if (DataUtils.sg(fieldInfo.Select))
				{
					return "";
				}
				// The alias replaces the label only under this table-reference condition and when
				// definition.hY() is false.
				if (this.definition.hh() != null && this.definition.hh().KU() && !this.definition.hY())
				{
					fieldInfo.Label = QueryHelpers.ResolveColumnAlias(this.definition, attr);
				}
				// The label wins when present; otherwise the select text is used.
				return DataUtils.AL(fieldInfo.Label, fieldInfo.Select);
			}
		}

		/// <summary>
		///      Generate projections based on the query and metadata.
		/// </summary>
		public virtual ObjectList<ColumnEntry> GetSelectableColumns(BatchList<ColumnEntry> server_proj)
		{

			ObjectList<ColumnEntry> server_proj_full = new ObjectList<ColumnEntry>();
			FieldTable table = QueryMetadata.z((ConnectionSettings)this.context, ((ObjectReference)this.definition).B());
			if (server_proj != null)
			{
				BatchEnumerator<ColumnEntry> enumerator = server_proj.k();
				try
				{
					while (enumerator.MoveNext())
					{
                        ColumnEntry attr = enumerator.get_Current();
                        ValidateColumn(attr);
						if (attr is AllDayEventField)
						{
							// skip attributes: id for CRs and <attr> for item_id column
							if (attr.hx() != null && attr.hx().KU())
							{
								// Columns whose table reference has KU() set are left out of the
								// projection.
								continue;
							}
							if (QueryHelpers.IsPseudoColumn(table, attr.n()))
							{
								continue;
							}
						}
						server_proj_full.Add(attr);
                    }
				}
				finally
				{
					if (enumerator != null)
					{
						((System.IDisposable)enumerator).Dispose();
					}
				}
			}
			return server_proj_full;
		}

		/// <summary>
		/// Accessor.
		/// </summary>
		public ObjectList<int> GetBinaryIndexes()
		{
			ObjectList<int> indexes = this.binaryColumnIndexes;
			return indexes;
		}
		/// <summary>
		///   Validate that this projection can be mapped to a SOQL query.
		/// </summary>
		protected internal void ValidateColumn(ColumnEntry a)
		{
			// Only functions and plain columns can become SOQL; anything else throws.
			if (!((a is FunctionExpression) || (a is AllDayEventField)))
			{
				throw MessageResources.CreateException("500", "Unsupported projection column for SOQL query. Column: {0}", new object[] { a.n() });
			}
		}
	}
}
