/*
 * Shared base for rowsets that report catalogs, schemas and tables as query results. A subclass
 * fills Columns in Initialize with the Create*Column helpers and names its configuration option
 * through GetSchemaId. In BuildRows it reads restriction values from the query's condition tree
 * with the Resolve* methods, fetches metadata from the connection and builds rows. Extra columns
 * configured on the connection are parsed by GetCustomizedColumns, appended after the base columns
 * by MergeColumns and filled per row by FillCustomValues, so the order is always base columns
 * first, then customized ones.
 */
using QueryRewriting;
using System;

namespace QueryRewriting
{
	internal abstract class SchemaRowsetBase
	{
        /// <summary>
        /// Used as both table-name arguments of every created column and passed to ToElement for
        /// customized columns.
        /// </summary>
        public readonly string RowsetName;
        /// <summary>
        /// Null until a subclass's Initialize assigns it; GetColumns, MergeColumns and
        /// FillCustomValues all read it, so Initialize has to run first.
        /// </summary>
        protected internal ColumnInfo2[] Columns = null;
        /// <summary>
        /// Starts as a fresh ProviderOptions and can be replaced through SetContext. Its x flag
        /// decides whether the Create*Column helpers pass names through StringUtil2.Cy, and it is
        /// set as owner of every customized column node.
        /// </summary>
        protected internal ProviderOptions Context = null;
        /// <summary>
        /// Created on the first FormatExtraInfo call that has names, then reused for every later
        /// row, with k(0) called on it before each reuse.
        /// </summary>
        private TextBuilder extraInfoBuilder = null;

        protected internal SchemaRowsetBase(string tableName)
		{
			this.RowsetName = tableName;
			this.Context = new ProviderOptions();
		}

        /// <summary>
        /// Implemented per rowset: the query and parameters supply restriction values, and the
        /// result holds one row per item fetched from the connection, laid out in the MergeColumns
        /// order.
        /// </summary>
        public abstract ResultList<ResultRow> BuildRows(IQuerySource source, ColumnSetNode query, BindParameterList parameters);

        public virtual string[] GetRequiredRestrictions()
        {
            return null;
        }

		/// <summary>
		/// Gives the same layout that BuildRows writes, base columns followed by customized ones,
		/// so metadata and rows line up. A subclass that adds columns while building rows must
		/// override this as well, as TablesRowset does for ExtraInfo.
		/// </summary>
		public virtual ColumnInfo2[] GetColumns(IQuerySource source)
		{
			XmlNodeBase[] customized_columns = GetCustomizedColumns(source);
			ColumnInfo2[] columns = MergeColumns(this.Columns, customized_columns);
            return columns;
		}

		/// <summary>
		/// Replacing the context does not change columns already built in Initialize, because their
		/// names were computed with the earlier Context.
		/// </summary>
		public void SetContext(ProviderOptions conversion_settings_)
		{
			this.Context = conversion_settings_;
		}

        public virtual void Initialize()
		{
		}

        /// <summary>
        /// Returning null means no connection option is read, so GetCustomizedColumns yields an
        /// empty array and the rowset has only its base columns.
        /// </summary>
        protected internal virtual Nullable<OptionKey> GetSchemaId()
		{
			Nullable<OptionKey> reOut = null as Nullable<OptionKey>;
			return reOut;
		}

		// CustomizedSysTableOrViewColumns
        protected internal XmlNodeBase[] GetCustomizedColumns(IQuerySource source)
		{
            // The option value can be an XmlNodeBase[] used as is, or a string[] of key=value
            // entries. Any other type, including null when GetSchemaId has no value, gives an
            // empty array.
            Nullable<OptionKey> option = GetSchemaId();
			object customized_columns = null;
			if (option.HasValue)
			{
                ConnectionAdapter c = (ConnectionAdapter)source;
				Connection connection = (Connection)c.gn();
                customized_columns = connection.GetOption(option.Value);
			}
			
			if (customized_columns is XmlNodeBase[])
			{
				XmlNodeBase[] tmp = (XmlNodeBase[])customized_columns;
				for (int i = 0; i < tmp.Length; ++i)
				{
					// The nodes in the option's own array are given this rowset's Context as owner
					// in place; the cast makes no copy.
					tmp[i].SetOwner(this.Context);
				}
				return tmp;
			}
			else if (customized_columns is string[])
			{
				string[] tmp = (string[])customized_columns;
				if (null == tmp)
				{
                    return new XmlNodeBase[0];
				}
				else
				{
                    XmlNodeBase[] fields = new XmlNodeBase[tmp.Length];
					for (int i = 0; i < tmp.Length; ++i)
					{
						string value = tmp[i];
                        // IndexOf finds the first '=', and the text on either side of it, taken
                        // with Y and N, is trimmed into key and value. One entry without '='
                        // throws and rejects the whole list.
                        int ndx = value.IndexOf('=');
						if (-1 < ndx)
						{
							String key = StringHelper.Y(value, 0, ndx).Trim();
							String val = StringHelper.N(value, ndx + 1).Trim();
							fields[i] = new XmlNodeBase(key, val);
							fields[i].SetOwner(this.Context);
						}
						else
						{
							throw SqlExceptionFactory.CreateExceptionForInstance(ErrorCode._EVDEFEN_VALUE_INPUT, "CustomizedSysTableOrViewColumns value is invalid.", new object[0]);
						}
					}
					return fields;
				}
			}

            return new XmlNodeBase[0];
		}

		// Create the merged set of columns metadata
        protected internal ColumnInfo2[] MergeColumns(ColumnInfo2[] base_column_metadata, XmlNodeBase[] extended_column_metadata)
		{
			// With no customized columns the base array itself is returned, not a copy, so callers
			// must not modify the result.
			if (null == extended_column_metadata || 0 == extended_column_metadata.Length)
			{
                return base_column_metadata;
			}

            // Customized columns take ordinals after the base ones. With 2 base columns and 3
            // customized columns the result has 5 entries, and ToElement receives ordinals 2, 3
            // and 4 for the customized ones.
            int base_copied_length = base_column_metadata.Length;
            ColumnInfo2[] combined_metadata = new ColumnInfo2[base_copied_length + extended_column_metadata.Length];
            ArrayCopier.Y(base_column_metadata, 0, combined_metadata, 0, base_copied_length);

			for (int i = 0; i < extended_column_metadata.Length; ++i)
			{
                combined_metadata[base_copied_length + i] = extended_column_metadata[i].ToElement(base_copied_length + i, this.RowsetName);
			}

            return combined_metadata;
		}

        /// <summary>
        /// Writes customized values at ordinals starting at this.Columns.Length, matching
        /// MergeColumns. customColumns must therefore be the same array that was merged, or the
        /// values land in the wrong columns.
        /// </summary>
        protected internal void FillCustomValues(XmlNodeBase[] customColumns, RowValues row, ITextResolver source)
		{
            if (customColumns != null && customColumns.Length > 0)
			{
                int baseColumnCount = this.Columns.Length;
                for (int i = 0; i < customColumns.Length; ++i)
                {
                    XmlNodeBase col = customColumns[i];
                    // GetContent supplies the name looked up in the source; GetLabel supplies the
                    // value written when there is no source, and the value combined with the
                    // lookup otherwise.
                    String col_name = col.GetContent();
                    int col_ordinal = baseColumnCount + i;
                    string val = col.GetLabel();

                    if (null != source)
                    {
                        // An ExtraInfo column gets the FormatExtraInfo text for this item, or the
                        // label value when that text is null, which happens when the source
                        // reports no names.
                        if (StringUtil2.uQ(col_name, "ExtraInfo"))
                        {
                            string extra_info_value = this.FormatExtraInfo(source);
                            row.W(col_ordinal, ((null == extra_info_value) ? val : extra_info_value));
                        }
                        else
                        {
                            // Every other column looks up its name through ResolveText, and uX
                            // combines that result with the label value.
                            row.W(col_ordinal, StringUtil2.uX(source.ResolveText(col_name), val));
                        }
                    }
                    else
                    {
                        row.W(col_ordinal, val);
                    }
                }
			}
		}

        /// <summary>
        /// Returns the input unchanged when includeExtraInfo is false. Otherwise the result ends
        /// with one new node built with ExtraInfo as both names and type code 16, the same code
        /// CreateColumn uses, which FillCustomValues later fills by name.
        /// </summary>
        protected internal XmlNodeBase[] AppendExtraInfo(XmlNodeBase[] columns, bool includeExtraInfo)
        {
            if (!includeExtraInfo)
            {
                return columns;
            }

            ResultList<XmlNodeBase> combination = new ResultList<XmlNodeBase>();
            combination.c(columns);
            XmlNodeBase extraInfo = new XmlNodeBase("ExtraInfo", "ExtraInfo", null as String, 16);
            extraInfo.SetOwner(this.Context);
            combination.Add(extraInfo);

            return combination.Y(typeof(XmlNodeBase)) as XmlNodeBase[];
        }

		// Statically define columns
        protected internal ColumnInfo2 CreatePseudoColumn(int ordinal, string name, int length)
        {
            // Differs from CreateColumn only in the key list IsPseudoColumn, true passed as the
            // last argument.
            ResultList<String> keys = new ResultList<String>(2);
            keys.Add("IsPseudoColumn");
            keys.Add("true");

            // When Context.x is set every name goes through StringUtil2.Cy; otherwise names are
            // used as given.
            ColumnInfo2 c = new ColumnInfo3(ordinal, (this.Context.x ? StringUtil2.Cy("EvdeFen") : "EvdeFen"), (this.Context.x ? StringUtil2.Cy("SAPERP") : "SAPERP"), (this.Context.x ? StringUtil2.Cy(this.RowsetName) : this.RowsetName), (this.Context.x ? StringUtil2.Cy(this.RowsetName) : this.RowsetName), (this.Context.x ? StringUtil2.Cy(name) : name), (this.Context.x ? StringUtil2.Cy(name) : name), 16, 0, length, length, 0,
                                 false, false, false, true, true, false, false, null, null, keys);
            return c;
        }
		
        /// <summary>
        /// Text columns use type code 16, which MapToSqlType turns into 12, and pass length for
        /// both size arguments.
        /// </summary>
        protected internal ColumnInfo2 CreateColumn(int ordinal, string name, int length)
		{
            ColumnInfo2 c = new ColumnInfo3(ordinal, (this.Context.x ? StringUtil2.Cy("EvdeFen") : "EvdeFen"), (this.Context.x ? StringUtil2.Cy("SAPERP") : "SAPERP"), (this.Context.x ? StringUtil2.Cy(this.RowsetName) : this.RowsetName), (this.Context.x ? StringUtil2.Cy(this.RowsetName) : this.RowsetName), (this.Context.x ? StringUtil2.Cy(name) : name), (this.Context.x ? StringUtil2.Cy(name) : name), 16, 0, length, length, 0,
                                 false, false, false, true, true, false, false, null, null, null);
			return c;
		}

        /// <summary>
        /// Type code 11, which MapToSqlType maps to 4, with fixed sizes 4 and 10.
        /// </summary>
        protected internal ColumnInfo2 CreateBooleanColumn(int ordinal, string name)
		{
            ColumnInfo2 c = new ColumnInfo3(ordinal, (this.Context.x ? StringUtil2.Cy("EvdeFen") : "EvdeFen"), (this.Context.x ? StringUtil2.Cy("SAPERP") : "SAPERP"), (this.Context.x ? StringUtil2.Cy(this.RowsetName) : this.RowsetName), (this.Context.x ? StringUtil2.Cy(this.RowsetName) : this.RowsetName), (this.Context.x ? StringUtil2.Cy(name) : name), (this.Context.x ? StringUtil2.Cy(name) : name), 11, 0, 4, 10, 0,
                                 false, false, false, true, true, false, false, null, null, null);
			return c;
		}

        /// <summary>
        /// Type code 10, which MapToSqlType maps to 5, with fixed sizes 2 and 5.
        /// </summary>
        protected internal ColumnInfo2 CreateErrorColumn(int ordinal, string name)
		{
            ColumnInfo2 c = new ColumnInfo3(ordinal, (this.Context.x ? StringUtil2.Cy("EvdeFen") : "EvdeFen"), (this.Context.x ? StringUtil2.Cy("SAPERP") : "SAPERP"), (this.Context.x ? StringUtil2.Cy(this.RowsetName) : this.RowsetName), (this.Context.x ? StringUtil2.Cy(this.RowsetName) : this.RowsetName), (this.Context.x ? StringUtil2.Cy(name) : name), (this.Context.x ? StringUtil2.Cy(name) : name), 10, 0, 2, 5, 0,
                                 false, false, false, true, true, false, false, null, null, null);
			return c;
		}

        /// <summary>
        /// Type code 12, which MapToSqlType maps to -5, with fixed sizes 8 and 19.
        /// </summary>
        protected internal ColumnInfo2 CreateVariantColumn(int ordinal, string name)
        {
            ColumnInfo2 c = new ColumnInfo3(ordinal, (this.Context.x ? StringUtil2.Cy("EvdeFen") : "EvdeFen"), (this.Context.x ? StringUtil2.Cy("SAPERP") : "SAPERP"), (this.Context.x ? StringUtil2.Cy(this.RowsetName) : this.RowsetName), (this.Context.x ? StringUtil2.Cy(this.RowsetName) : this.RowsetName), (this.Context.x ? StringUtil2.Cy(name) : name), (this.Context.x ? StringUtil2.Cy(name) : name), 12, 0, 8, 19, 0,
                                 false, false, false, true, true, false, false, null, null, null);
            return c;
        }

        /// <summary>
        /// The flagged form with isPseudoColumn false, so no key list is attached.
        /// </summary>
        protected internal ColumnInfo2 CreateIntegerColumn(int ordinal, string name)
        {
            ColumnInfo2 c = this.CreateFlaggedIntegerColumn(ordinal, name, false);
            return c;
        }

        /// <summary>
        /// Type code 3, which MapToSqlType maps to -7. With isPseudoColumn true the column carries
        /// the same IsPseudoColumn, true key list as CreatePseudoColumn.
        /// </summary>
        protected internal ColumnInfo2 CreateFlaggedIntegerColumn(int ordinal, string name, bool isPseudoColumn)
        {
            ResultList<String> keys = null;
            if (isPseudoColumn)
            {
                keys = new ResultList<String>();
                keys.Add("IsPseudoColumn");
                keys.Add("true");
            }

            ColumnInfo2 c = new ColumnInfo3(ordinal, (this.Context.x ? StringUtil2.Cy("EvdeFen") : "EvdeFen"), (this.Context.x ? StringUtil2.Cy("SAPERP") : "SAPERP"), (this.Context.x ? StringUtil2.Cy(this.RowsetName) : this.RowsetName), (this.Context.x ? StringUtil2.Cy(this.RowsetName) : this.RowsetName), (this.Context.x ? StringUtil2.Cy(name) : name), (this.Context.x ? StringUtil2.Cy(name) : name), 3, 0, 1, 1, 0,
                                 false, false, false, true, true, false, false, null, null, keys);
			return c;
		}

        /// <summary>
        /// Type code 6, which MapToSqlType maps to 93. It is the only helper that passes 7 as the
        /// last size argument.
        /// </summary>
        protected internal ColumnInfo2 CreateCurrencyColumn(int ordinal, string name)
		{
            ColumnInfo2 c = new ColumnInfo3(ordinal, (this.Context.x ? StringUtil2.Cy("EvdeFen") : "EvdeFen"), (this.Context.x ? StringUtil2.Cy("SAPERP") : "SAPERP"), (this.Context.x ? StringUtil2.Cy(this.RowsetName) : this.RowsetName), (this.Context.x ? StringUtil2.Cy(this.RowsetName) : this.RowsetName), (this.Context.x ? StringUtil2.Cy(name) : name), (this.Context.x ? StringUtil2.Cy(name) : name), 6, 0, 8, 0, 7,
                                 false, false, false, true, true, false, false, null, null, null);
			return c;
		}

        /// <summary>
        /// Maps each column's lower-cased J() value to its position in the array, so a lookup by
        /// that value finds the ordinal that RowValues uses.
        /// </summary>
        protected internal FPS BuildColumnIndex(ColumnInfo2[] columns)
		{
			FPS columns_info = new FPS();
			for (int i = 0;i < columns.Length;++i)
			{
				columns_info.b(columns[i].J().ToLower(), i);
			}

            return columns_info;
		}

        public sealed class LikeFilter
		{
			public string Pattern;
			public string EscapedPattern;
		};

        /// <summary>
        /// The set handed to StringUtil2.UQ together with '\\' in ResolveFilter.
        /// </summary>
        private static char[] LikeSpecialCharacters = new char[] { '%', '_', '^', '[', ']', '\\' };

        /// <summary>
        /// Pattern comes only from an Equal comparison; when there is none, EscapedPattern falls
        /// back to ResolveName, which also accepts Like. Otherwise the pattern goes through UQ with
        /// LikeSpecialCharacters and '\\' and then through go. If go returns true, EscapedPattern
        /// is null; if not, it holds what go wrote into escapedBuf.
        /// </summary>
        protected internal LikeFilter ResolveFilter(ColumnSetNode query, string name, BindParameterList parameters)
        {
            LikeFilter r = new LikeFilter();
            r.Pattern = ResolveNameCandidate(query, name, parameters, true);

            TextBuilder escapedBuf = new TextBuilder();

            if (null == r.Pattern)
            {
                r.EscapedPattern = ResolveName(query, name, parameters);
            }
            else if (StringUtil2.go(StringUtil2.UQ(r.Pattern, LikeSpecialCharacters, '\\'), escapedBuf))
            {
                r.EscapedPattern = null;
            }
            else
            {
                r.EscapedPattern = escapedBuf.ToString();
            }

            return r;
        }
		
        /// <summary>
        /// Accepts Equal and Like comparisons, unlike the exact-only lookup that ResolveFilter
        /// tries first.
        /// </summary>
        protected internal string ResolveName(ColumnSetNode query, string name, BindParameterList parameters)
        {
            string val = ResolveNameCandidate(query, name, parameters, false);
            return val;
        }
		
        /// <summary>
        /// Returns null at once unless every logical condition in the Tf() tree is an And, so
        /// values are only taken from conjunctions.
        /// </summary>
        protected internal string ResolveNameCandidate(ColumnSetNode query, string name, BindParameterList parameters, bool exactOnly)
		{
            if (!AllConditionsUse(query.Tf(), LogicalOperator.And))
            {
                return null;
			}

            // When name matches either t() or F() of an entry in Th(), introducedPat becomes that
            // entry's F() and unifiedPat its t(). The loop stops at the first such entry.
            string introducedPat = name;
            string unifiedPat = name;
            using (ListEnumerator<Expression2> unifications = query.Th().c())
            {
                while (unifications.MoveNext())
                {
                    Expression2 unification = unifications.Current;
                    if (StringHelper.F(name, unification.t()) || StringHelper.F(name, unification.F()))
                    {
                        introducedPat = unification.F();
                        unifiedPat = unification.t();
                        break;
                    }
                }
            }

            // If nothing is found under introducedPat and the two names differ, the other name is
            // tried. With no matching entry both names equal name, so only one lookup runs.
            string patResult = this.FindPatternValue(query, introducedPat, parameters, exactOnly);
            if (null == patResult && !StringHelper.F(introducedPat, unifiedPat))
			{
                return this.FindPatternValue(query, unifiedPat, parameters, exactOnly);
			}

			return patResult;
		}

        /// <summary>
        /// Collects every value ColumnMapRewriter.V returns for name from the Tf() tree, or returns
        /// null when there are none. Variables are replaced by their bound parameter's
        /// FormatInvariant text, and a missing parameter throws a 400 error naming it.
        /// </summary>
        protected internal String[] ResolveParameterValues(ColumnSetNode query, string name, BindParameterList parameters)
        {
            Expression[] pattern_parameters = ColumnMapRewriter.V(query.Tf(), name);
            
            if (null == pattern_parameters || 0 >= pattern_parameters.Length)
            {
                return null;
            }
            
            string[] patterns = new string[pattern_parameters.Length];

            for (int i = 0; i < pattern_parameters.Length; ++i)
            {
                if (ColumnBinding.c(pattern_parameters[i]))
                {
                    VariableExpression variable = (VariableExpression)pattern_parameters[i];
                    BindParameter param = ColumnMapRewriter.U(parameters, variable.GetName());
                    if (null == param)
                    {
                        throw ErrorMessages2.CreateExceptionWithDetail(400, MessageFormatter2.I("Parameter {0} was not found in the parameter collection.", new object[] { variable.GetName() }));
                    }
                    patterns[i] = param.FormatInvariant();
                }
                else
                {
                    SqlValue pattern = pattern_parameters[i].Ta();
                    if (ValueKind.Null == pattern.c())
                    {
                        // schema['value'] is omitted means null for pattern 
                        patterns[i] = null;
                    }

                    patterns[i] = pattern.c(null);
                }
            }

            return patterns;
        }

        /// <summary>
        /// Two cases. If an And-connected part of the tree compares the column, the first such
        /// comparison supplies the values. Otherwise, when every logical condition is an Or, every
        /// comparison must be on this column and each one contributes, so two Equal comparisons
        /// joined by Or give two values. Any other shape, or no values at all, gives null.
        /// </summary>
        protected internal String[] ResolveRestrictionValues(ColumnSetNode query, string name, BindParameterList parameters)
        {
            ResultList<Expression> pattern_parameters = null;

            // ReferencesColumn descends only through And nodes, so a tree with Or at the root goes
            // to the second branch.
            if (this.ReferencesColumn((Expression)query.Tf(), name))
            {
                pattern_parameters = this.FindColumnValues(query.Tf(), name);
            }
            else if (this.AllConditionsUse(query.Tf(), LogicalOperator.Or))
            {
                pattern_parameters = CollectColumnValues(query.Tf(), name);
            }

            if (null == pattern_parameters || 0 >= pattern_parameters.ra())
            {
                return null;
            }

            string[] patterns = new string[pattern_parameters.ra()];
            
            for (int i = 0; i < pattern_parameters.ra(); ++i)
            {
                if (ColumnBinding.c(pattern_parameters.LB(i)))
                {
                    VariableExpression variable = (VariableExpression)pattern_parameters.LB(i);
                    BindParameter param = ColumnMapRewriter.U(parameters, variable.GetName());
                    if (null == param)
                    {
                        throw ErrorMessages2.CreateExceptionWithDetail(400, MessageFormatter2.I("Parameter {0} was not found in the parameter collection.", new object[] { variable.GetName() }));
                    }
                    patterns[i] = param.FormatInvariant();
                }
                else
                {
                    SqlValue pattern = pattern_parameters.LB(i).Ta();
                    if (ValueKind.Null == pattern.c())
                    {
                        // schema['value'] is omitted means null for pattern 
                        patterns[i] = null;
                    }

                    patterns[i] = pattern.c(null);
                }
            }

            return patterns;
        }

		// Returns "true" or "false" for a boolean text, or the fallback when the text is empty
        protected internal String NormalizeBoolean(String value, String fallback)
        {
            if (StringUtil2.CZ(value))
                return fallback;

            return (StringUtil2.uD(value, false) ? "true" : "false");
        }

        /// <summary>
        /// Builds every catalog, schema and table combination. A null or empty list counts as one
        /// null entry, so the result is never empty. For example, 2 catalogs, no schemas and 3
        /// tables give 2 × 1 × 3 = 6 triples, each with a null schema.
        /// </summary>
        protected internal ResultList<String[]> CombineRestrictions(String[] catalogs, String[] schemas, String[] tables)
        {
            if (null == catalogs || catalogs.Length == 0)
                catalogs = new string[1];

            if (null == schemas || schemas.Length == 0)
                schemas = new string[1];

            if (null == tables || tables.Length == 0)
                tables = new string[1];

            ResultList<String[]> r = new ResultList<String[]>();
			for (int i = 0; i < catalogs.Length; ++i)
			{
				for (int j = 0; j < schemas.Length; ++j)
				{
					for (int k = 0; k < tables.Length; ++k)
					{
						r.Add(new string[] { catalogs[i], schemas[j], tables[k] });
					}
				}
			}

            return r;
        }

        /// <summary>
        /// Returns Connection.IsHandledError's verdict for the source's connection; the BuildRows
        /// methods rethrow the caught exception when it is true.
        /// </summary>
        protected internal bool IsIgnorableError(IQuerySource source, System.Exception error)
        {
			ConnectionBase connection = (ConnectionBase)((ConnectionAdapter)source).gn();
            bool throwOut = Connection.IsHandledError(connection, error);
            return throwOut;
        }

		// Maps internal data type codes to ODBC SQL type codes
        protected internal int MapToSqlType(int dataType)
        {
            // Codes 16 and 13 and any code not listed give 12. For example,
            // CreateFlaggedIntegerColumn's code 3 gives -7 and CreateCurrencyColumn's 6 gives 93.
            switch (dataType)
            {
                case 16:
                    return 12;
                case 3:
                    return -7;
                case 14:
                    return -6;
                case 10:
                    return 5;
                case 11:
                    return 4;
                case 12:
                    return -5;
                case 15:
                    return 7;
                case 8:
                    return 8;
                case 21:
                    return 2;
                case 7:
                    return 3;
                case 1:
                    return -3;
                case 17:
                    return 92;
                case 5:
                    return 91;
                case 6:
                    return 93;
                case 9:
                    return -11;
                case 13:
                    return 12;
            }

            return 12;
		}
		
        /// <summary>
        /// Kinds 0 to 2 stay as they are, 4 becomes 3, 5 becomes 4 and 3 becomes 5. Any other
        /// value, including a negative one, gives 0.
        /// </summary>
        protected internal int NormalizeKind(int kind)
        {
            switch (kind)
            {
                case 0:
                    return 0;
                case 1:
                    return 1;
                case 2:
                    return 2;
                case 4:
                    return 3;
                case 5:
                    return 4;
                case 3:
                    return 5;
            }

            return 0;
        }

        /// <summary>
        /// Finds the value compared with name in the Tf() tree through ColumnMapRewriter.W,
        /// allowing only Equal when exactOnly is set and Equal or Like otherwise. A variable is
        /// replaced by its bound parameter's FormatInvariant text and must exist; a literal null or
        /// no match gives null.
        /// </summary>
        private string FindPatternValue(ColumnSetNode query, string name, BindParameterList parameters, bool exactOnly)
        {
            PredicateNode input_pattern = query.Tf();
            String identifier = name;
            ConditionOperator[] operators;
            if (exactOnly)
            {
                operators = new ConditionOperator[] { ConditionOperator.Equal };
            }
            else
            {
                operators = new ConditionOperator[] { ConditionOperator.Equal, ConditionOperator.Like };
            }

            Expression pattern_parameter = ColumnMapRewriter.W(input_pattern, identifier, operators);

            String pattern = null;
            if (null != pattern_parameter)
            {
                if (ColumnBinding.c(pattern_parameter))
                {
                    VariableExpression variable = (VariableExpression)pattern_parameter;
                    BindParameter param = ColumnMapRewriter.U(parameters, variable.GetName());
                    if (null == param)
                    {
                        throw ErrorMessages2.CreateExceptionWithDetail(400, MessageFormatter2.I("Parameter {0} was not found in the parameter collection.", new object[] { variable.GetName() }));
                    }
                    pattern = param.FormatInvariant();
                }
                else
                {
                    SqlValue pat = pattern_parameter.Ta();
                    if (ValueKind.Null == pat.c())
                    {
                        // identifier['value'] is omitted means null for pattern
                        pattern = null;
                    }
                    else
                    {
                        pattern = pat.c(null);
                    }
                }
            }

            return pattern;
        }
        
		// Retrieve the values compared with the named column in an AND condition tree
        private ResultList<Expression> FindColumnValues(PredicateNode root, string name)
        {
            // Walks the tree with a worklist, queuing both sides of every logical condition. The
            // first comparison whose U() is a ColumnReference matching name under uQ, with
            // operator In, Like or Equal, ends the search: In yields each list item, and Like or
            // Equal yields the single N() operand. A comparison with any other operator is passed
            // over, and null means nothing matched.
            ColumnList<Expression> pattern_inputs = new ColumnList<Expression>();
            pattern_inputs.Add(root);

            ResultList<Expression> inputs_outputs = new ResultList<Expression>();
            while (pattern_inputs.U() > 0)
            {
                Expression input = pattern_inputs.E(0);
                if (input is BinaryExpression)
                {
                    BinaryExpression comparison = (BinaryExpression)input;
                    if (comparison.U() is ColumnReference && StringUtil2.uQ(name, ((ColumnReference)comparison.U()).F()))
                    {
                        if (ConditionOperator.In == comparison.G())
                        {
                            Expression[] childInputs = ((ArgumentHolder)comparison.N()).X();
                            for (int i = 0; i < childInputs.Length; ++i)
                            {
                                inputs_outputs.Add(childInputs[i]);
                            }

                            return inputs_outputs;
                        }

                        if (ConditionOperator.Like == comparison.G() || ConditionOperator.Equal == comparison.G())
                        {
                            inputs_outputs.Add(comparison.N());
                            return inputs_outputs;
                        }
                    }
                }
                else if (input is LogicalCondition)
                {
                    LogicalCondition composite = (LogicalCondition)input;
                    pattern_inputs.Add(composite.GetLeft());
                    pattern_inputs.Add(composite.GetRight());
                }
            }

            return null;
        }

        /// <summary>
        /// Unlike FindColumnValues, this accounts for the whole tree. Every comparison has to be on
        /// this column with In, Like or Equal, and every node must be a comparison or a logical
        /// condition; anything else returns null. Values from all comparisons are gathered, with In
        /// adding each list item.
        /// </summary>
        private ResultList<Expression> CollectColumnValues(PredicateNode root, string name)
        {
            ColumnList<Expression> pattern_inputs = new ColumnList<Expression>();
            pattern_inputs.Add(root);

            ResultList<Expression> inputs_outputs = new ResultList<Expression>();
            while (pattern_inputs.U() > 0)
            {
                Expression input = pattern_inputs.E(0);
                if (input is BinaryExpression)
                {
                    BinaryExpression comparison = (BinaryExpression)input;
                    if (comparison.U() is ColumnReference && StringUtil2.uQ(name, ((ColumnReference)comparison.U()).F()))
                    {
                        if (ConditionOperator.In == comparison.G())
                        {
                            Expression[] childInputs = ((ArgumentHolder)comparison.N()).X();
                            for (int i = 0; i < childInputs.Length; ++i)
                            {
                                inputs_outputs.Add(childInputs[i]);
                            }
                        }
                        else if (ConditionOperator.Like == comparison.G() || ConditionOperator.Equal == comparison.G())
                        {
                            inputs_outputs.Add(comparison.N());
                        }
                        else
                        {
                            return null;
                        }
                    }
                    else
                    {
                        return null;
                    }
                }
                else if (input is LogicalCondition)
                {
                    LogicalCondition composite = (LogicalCondition)input;
                    pattern_inputs.Add(composite.GetLeft());
                    pattern_inputs.Add(composite.GetRight());
                }
                else
                {
                    return null;
                }
            }

            return inputs_outputs;
        }
        
		// Test whether every logical condition in the tree uses the given operator
        private bool AllConditionsUse(PredicateNode root, LogicalOperator logicalOperator)
        {
            ColumnList<Expression> pattern_inputs = new ColumnList<Expression>();
            pattern_inputs.Add(root);

            while (pattern_inputs.U() > 0)
            {
                // Only logical conditions are checked and expanded; comparisons and other nodes
                // are passed over, so a tree with no logical condition passes.
                Expression input = pattern_inputs.E(0);
                if (input is LogicalCondition)
                {
                    LogicalCondition composite = (LogicalCondition)input;                    
                    if (logicalOperator != composite.GetKind())
                    {
                        return false;
                    }

                    pattern_inputs.Add(composite.GetLeft());
                    pattern_inputs.Add(composite.GetRight());
                }
            }

            return true;
        }

        /// <summary>
        /// Recurses only through And conditions, so an Or above a comparison hides it. A comparison
        /// counts when either operand, U() or N(), is a ColumnReference whose F() passes uQ against
        /// name.
        /// </summary>
        private bool ReferencesColumn(Expression node, String name)
        {
            bool returnValue = false;

            if (node is LogicalCondition)
            {
                LogicalCondition composite = (LogicalCondition)node;
                if (composite.GetKind() == LogicalOperator.And)
                {
                    returnValue = this.ReferencesColumn(composite.GetLeft(), name);
                    if (!returnValue)
                        returnValue = this.ReferencesColumn(composite.GetRight(), name);
                }
            }
            else if (node is BinaryExpression)
            {
                BinaryExpression composite = (BinaryExpression)node;
                if (composite.U() is ColumnReference && StringUtil2.uQ(name, ((ColumnReference)composite.U()).F()))
                {
                    returnValue = true;
                }
                else if (composite.N() is ColumnReference && StringUtil2.uQ(name, ((ColumnReference)composite.N()).F()))
                {
                    returnValue = true;
                }
                else
                {
                    returnValue = false;
                }
            }

            return returnValue;
        }

        /// <summary>
        /// Returns null when the source has no names. Otherwise the text is assembled through Md
        /// calls: '{', then for each name ks(name), ':' and ks(ResolveText(name)) with ',' between
        /// entries, then '}'.
        /// </summary>
        private string FormatExtraInfo(ITextResolver source)
        {
            string[] keys = source.ResolveNames();
            if (null == keys || 0 >= keys.Length)
                return null;

            if (null == this.extraInfoBuilder)
                this.extraInfoBuilder = new TextBuilder();
            else
                this.extraInfoBuilder.k(0);

            this.extraInfoBuilder.Md("{");
			for (int i = 0; i < keys.Length; ++i)
			{
				if (i > 0)
				{
                    this.extraInfoBuilder.Md(",");
				}

                this.extraInfoBuilder.Md(StringUtil2.ks(keys[i], true)).Md(":").Md(StringUtil2.ks(source.ResolveText(keys[i]), true));
			}

            this.extraInfoBuilder.Md("}");
            return this.extraInfoBuilder.ToString();
        }
	}
}
