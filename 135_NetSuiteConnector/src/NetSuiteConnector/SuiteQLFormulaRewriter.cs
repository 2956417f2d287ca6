/*
 * Rewrites a parsed SQL formula tree into SuiteQL form through the FormulaRewriterBase hooks
 * RewriteFormula, RewriteColumn and RewriteCondition, which call one another as the walk descends.
 * Function calls are checked against SuiteQLOptions.FunctionNames, isnull becomes nvl, and CASE
 * conditions become explicit comparisons. A scope stack records whether the walk is inside COUNT,
 * another function or a dZX node, and that changes how kdd nodes and column names are emitted.
 * Column references are qualified with their source table, and date-typed values are wrapped in
 * TO_CHAR, TO_DATE or TO_TIMESTAMP_TZ. SetSourceColumns and SetReplacementFormula supply
 * parameters and the COUNT replacement before RunWrapped starts the walk.
 */
namespace NetSuiteConnector {
	using System;
	internal class SuiteQLFormulaRewriter : FormulaRewriterBase {

		/// <summary>
		/// Parameter names don't match the fields they fill, so the mapping is by position:
		/// otherConnections turns on script-id mode, and a null schemaModel skips the column
		/// refresh in RewriteFormula.
		/// </summary>
		public SuiteQLFormulaRewriter(ColumnCatalog dataSource, ColumnCollection dataConnection, bool otherConnections, LookupTable<string, string> connParams, ConfigSource schemaModel) {
			this.columnCatalog = dataSource;
			this.columns = dataConnection;
			this.useScriptIds = otherConnections;
			this.connectionProperties = connParams;
			this.configSource = schemaModel;
		}

		/// <summary>
		/// Three static tables keyed by column type code 5 or 6: .NET patterns for formatting
		/// literals, the matching SuiteQL masks, and the SuiteQL function that converts a literal
		/// back.
		/// </summary>
		private static ConnectionStringDictionary DotNetDateFormats;
		private static ConnectionStringDictionary SuiteQlDateFormats;
		private static ConnectionStringDictionary DateConversionFunctions;
		private ConfigSource configSource;
		private readonly ColumnCatalog columnCatalog;
		private readonly ColumnCollection columns;
		/// <summary>
		/// When true, table names are swapped for catalog script ids, column names go through the
		/// InternalIdField metadata, and tableNameMap records the reverse mapping that FindColumn
		/// uses.
		/// </summary>
		private readonly bool useScriptIds;
		private readonly LookupTable<string, string> connectionProperties;
		/// <summary>
		/// When non-null, a kdd node met directly in COUNT scope is replaced by a column built from
		/// this formula's A().
		/// </summary>
		private Formula replacementFormula;

		/// <summary>
		/// Type 5 pairs the yyyy-MM-dd pattern with TO_DATE, and type 6 pairs a pattern with time
		/// and zone offset with TO_TIMESTAMP_TZ; no other type code has entries.
		/// </summary>
		static SuiteQLFormulaRewriter() {
			SuiteQLFormulaRewriter.DotNetDateFormats = new ConnectionStringDictionary();
			SuiteQLFormulaRewriter.DotNetDateFormats.J(5, "yyyy-MM-dd");
			SuiteQLFormulaRewriter.DotNetDateFormats.J(6, "yyyy-MM-dd HH:mm:ss zzz");
			SuiteQLFormulaRewriter.SuiteQlDateFormats = new ConnectionStringDictionary();
			SuiteQLFormulaRewriter.SuiteQlDateFormats.J(5, "YYYY-MM-DD");
			SuiteQLFormulaRewriter.SuiteQlDateFormats.J(6, "YYYY-MM-DD HH24:MI:SS TZH:TZM");
			SuiteQLFormulaRewriter.DateConversionFunctions = new ConnectionStringDictionary();
			SuiteQLFormulaRewriter.DateConversionFunctions.J(5, "TO_DATE");
			SuiteQLFormulaRewriter.DateConversionFunctions.J(6, "TO_TIMESTAMP_TZ");
		}

		/// <summary>
		/// Must be called before the walk if parameter literals are to be resolved; otherwise
		/// ResolveValue finds no match and falls back to the literal itself.
		/// </summary>
		public void SetSourceColumns(ParameterCache a) {
			sourceColumns = a;
		}

		public void SetReplacementFormula(Formula a) {
			replacementFormula = a;
		}

		/// <summary>
		/// Scope codes for scopeStack: DefaultScope for ordinary function calls, CountScope inside
		/// COUNT, and NullScope inside a dZX node.
		/// </summary>
		internal int DefaultScope = 0;
		internal int CountScope = 1;
		internal int NullScope = 2;
		/// <summary>
		/// Each function or dZX rewrite calls d with its scope before the base rewrite and J after
		/// it; kdd handling reads y() and column handling reads V() from this stack.
		/// </summary>
		private IntStack<int> scopeStack = new IntStack<int>();
		/// <summary>
		/// Keyed by script id and holding metadata.J() of that catalog entry; FindColumn retries
		/// with this value when the first lookup returns a negative index.
		/// </summary>
		private ConnectionStringDictionary tableNameMap = new ConnectionStringDictionary();
		internal ExpressionList<FunctionCall> pendingFunctions = new ExpressionList<FunctionCall>();
		/// <summary>
		/// StatementMetadata registries seen while rewriting qualified columns, kept without
		/// duplicates and scanned when the current registry cannot resolve a qualifier.
		/// </summary>
		private ItemList<StatementMetadata> visitedSources = new ItemList<StatementMetadata>();
		/// <summary>
		/// Parameter descriptors from SetSourceColumns; ResolveValue compares their y() values with
		/// a literal's after removing any leading @.
		/// </summary>
		private ParameterCache sourceColumns = new ParameterCache();

		/// <summary>
		/// Any exception from the base walk, including the ConnectorException2 errors thrown by the
		/// hooks below, is rethrown as a ConnectorException2 with code 500 and text from
		/// StringUtil.kl.
		/// </summary>
		public override bool RunWrapped(SqlParser a)
		{
			try
			{
				return base.RunWrapped(a);
			}
			catch (Exception exception)
			{
				throw new ConnectorException2("500", StringUtil.kl(exception));
			}
		}

		/// <summary>
		/// Dispatches on node kind: FunctionCall and dZX nodes may be rebuilt and are then handed
		/// to the base with a scope set, kdd and ColumnReference nodes are handled here, and every
		/// other node goes straight to the base rewrite.
		/// </summary>
		protected override Formula RewriteFormula(Formula formula)
		{
			Formula result;
			if (formula is FunctionCall || formula is dZX)
			{
				Formula rewritten = formula;
				int scope = this.DefaultScope;
				if (formula is FunctionCall)
				{
					// Any function whose A() value fails the XF check against
					// SuiteQLOptions.FunctionNames stops the rewrite with a FormulaException,
					// before any other case is tried.
					if (formula is FunctionCall && !StringUtil.XF(SuiteQLOptions.FunctionNames, formula.A(), true))
					{
						throw new ConnectorException2("FormulaException", "Unsupported formula [" + formula.A() + "].");
					}
					if (StringUtil.yW(formula.A(), "isnull"))
					{
						// The replacement keeps y(), the w() arguments, Q() and O() from the
						// original call, so only the function name changes.
						rewritten = new FunctionCall("nvl", formula.y(), ((FunctionCall) formula).w(), formula.Q(), ((FunctionCall) formula).O());
					}
					else
					{
						if (StringUtil.yW(formula.A(), "count"))
						{
							// COUNT only changes the scope, which lets kdd nodes found directly
							// beneath it be replaced with replacementFormula.
							scope = this.CountScope;
						}
						else
						{
							if (StringUtil.yW(formula.A(), "case"))
							{
								ExpressionList<SearchFilter> arguments = ((FunctionCall) formula).w();
								ExpressionList<SearchFilter> newArguments = new ExpressionList<SearchFilter>();
								// Only a CASE whose first argument slot is null is rebuilt; with
								// no arguments or a non-null first slot the original node is kept.
								// Odd slots are treated as conditions and even slots are copied
								// unchanged.
								int count = arguments.H();
								if (count > 0)
								{
									if (arguments.C(0) == null)
									{
										int i = 0;
										while (i < count)
										{
											if (i % 2 != 0)
											{
												// A bare column in an odd slot becomes column = 'T',
												// except in the last slot, so [null, c, 'x'] gives
												// [null, c = 'T', 'x'], while with four slots a
												// column in slot 3 is copied as is.
												if (arguments.C(i) is ColumnReference && i + 1 != count)
												{
													ReferenceValue literal = new ReferenceValue(ValueKind.String, "T");
													newArguments.Add(new FilterComparison(arguments.C(i), ComparisonOperator.Equal, literal));
												}
												else
                                                {
                                                    if (arguments.C(i) is CompoundFilterNode)
                                                    {
                                                        // Compound and unary conditions go through
                                                        // RewriteFormula again so their own columns get the
                                                        // same treatment, and the result is cast back to the
                                                        // node's type.
                                                        CompoundFilterNode compound = (CompoundFilterNode) RewriteFormula(arguments.C(i));
                                                        newArguments.Add(compound);
                                                    }
                                                    else
                                                    {
                                                        if (arguments.C(i) is UnaryExpression)
                                                        {
                                                            UnaryExpression unary = (UnaryExpression) RewriteFormula(arguments.C(i));
                                                            newArguments.Add(unary);
                                                        }
                                                        else
                                                        {
                                                            if (arguments.C(i) is ReferenceValue)
                                                            {
                                                                ReferenceValue value = (ReferenceValue) arguments.C(i);
                                                                // A literal whose s() is 3 is resolved, possibly
                                                                // from a parameter, and its p(false) result picks
                                                                // the constant text 0=0 or 0=1 in place of the
                                                                // literal.
                                                                if (value != null && value.s() == 3)
                                                                {
                                                                    bool flag = ResolveValue((ReferenceValue) RewriteFormula(arguments.C(i))).p(false);
                                                                    ReferenceValue literal;
                                                                    if (flag)
                                                                    {
                                                                        literal = new ReferenceValue(ValueKind.Number, "0=0");
                                                                    }
                                                                    else
                                                                    {
                                                                        literal = new ReferenceValue(ValueKind.Number, "0=1");
                                                                    }
                                                                    newArguments.Add(literal);
                                                                }
                                                                else
                                                                {
                                                                    newArguments.Add(arguments.C(i));
                                                                }
                                                            }
                                                            else
                                                            {
                                                                newArguments.Add(arguments.C(i));
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                newArguments.Add(arguments.C(i));
                                            }
                                            i++;
                                        }
                                        // The rebuilt call is always named CASE in upper case and
                                        // drops Q() from the original.
                                        rewritten = new FunctionCall("CASE", formula.y(), newArguments, ((FunctionCall) formula).O());
                                    }
                                }
                            }
                        }
                    }
                }
                else
                {
                    // dZX nodes are not rebuilt, only rewritten by the base under NullScope.
                    scope = this.NullScope;
                }
                // Setting the scope around the base rewrite lets nodes nested inside this call
                // read the scope of their nearest enclosing function.
                this.scopeStack.d(scope);
                Formula rewrittenResult = base.RewriteFormula(rewritten);
                this.scopeStack.J();
                result = rewrittenResult;
            }
            else
            {
                if (formula is kdd)
                {
                    // A kdd node in COUNT scope is replaced only when a replacement formula is
                    // set; every other kdd node falls through to the base rewrite.
                    if (this.scopeStack.y() == this.CountScope && this.replacementFormula != null)
                    {
                        result = new ColumnReference(this.replacementFormula.A());
                        return result;
                    }
                }
                else
                {
                    if (formula is ColumnReference)
                    {
                        // The source comes from the reference's u(); when gm returns null,
                        // SourceRegistry.tg() is used instead, and lookupColumn is qualified with
                        // that table so FindColumn can locate the definition.
                        ColumnDescriptor source = SourceRegistry.gm(formula.u());
                        ColumnReference lookupColumn;
                        if (source != null)
                        {
                            lookupColumn = new ColumnReference(ColumnDescriptor.G(source.O()).G(source.b()).O(), formula.A(), formula.y());
                        }
                        else
                        {
                            lookupColumn = new ColumnReference(ColumnDescriptor.G(SourceRegistry.tg().O()).G(SourceRegistry.tg().b()).O(), formula.A(), formula.y());
                        }
                        // Outside script-id mode, and only with a config source, the column
                        // collection is refreshed through TypeMapper.Q before every lookup.
                        if (this.configSource != null && !this.useScriptIds)
                        {
                            this.columns.jL(TypeMapper.Q(this.configSource, SourceRegistry.C()));
                        }
                        // FindColumn throws a SqlException, not null, when neither the written nor
                        // the mapped table name holds the column.
                        ColumnDefinition2 column = FindColumn(lookupColumn);
                        string text = formula.A();
                        if (this.useScriptIds)
                        {
                            // In script-id mode the column's InternalIdField metadata value is
                            // combined with A() through yh to give the name that is emitted.
                            text = StringUtil.yh(column.go(MetadataCatalogReader.InternalIdField), formula.A());
                        }
                        Formula result2 = formula;
                        // Only for the SuiteQL dialect and type 5 or 6 columns is the column
                        // wrapped in TO_CHAR with a mask, so the value is returned as text in a
                        // known layout.
                        if (this.azx == SqlDialect.SuiteQL && IsDateColumn(column))
                        {
                            ExpressionList<SearchFilter> arguments = new ExpressionList<SearchFilter>();
                            string tableAlias = source != null ? source.O() : SourceRegistry.tg().O();
                            arguments.Add(new ColumnReference(ColumnDescriptor.J(null, null, tableAlias).G(source != null ? source.b() : SourceRegistry.tg().b()).O(), text));
                            // The mask defaults to SuiteQlDateFormats for the type; a
                            // SuiteQLDatetimeFormat property for which Ot is false overrides it
                            // for type 6, and SuiteQLDateFormat likewise for type 5.
                            string str = (string) SuiteQlDateFormats.C(column.s());
                            if (!StringUtil.Ot(this.connectionProperties.w("SuiteQLDatetimeFormat")) && column.s() == 6)
                            {
                                str = this.connectionProperties.w("SuiteQLDatetimeFormat");
                            }
                            else
                            {
                                if (!StringUtil.Ot(this.connectionProperties.w("SuiteQLDateFormat")) && column.s() == 5)
                                {
                                    str = this.connectionProperties.w("SuiteQLDateFormat");
                                }
                            }
                            arguments.Add(new ReferenceValue(ValueKind.String, str));
                            // When text differs from y() under yW, y() becomes the first argument
                            // of the TO_CHAR call instead.
                            if (!StringUtil.yW(text, formula.y()))
                            {
                                text = formula.y();
                            }
                            result2 = new FunctionCall("TO_CHAR", text, arguments);
                            // For sources whose ds() is true, the TO_CHAR wrapping is dropped
                            // again in favour of a plain qualified column.
                            result2 = ResolveDerivedColumn(formula, source, result2);
                        }
                        else
                        {
                            // Non-date columns are rebuilt only when the emitted text differs from
                            // A(), which happens in script-id mode.
                            if (!StringUtil.yW(text, formula.A()))
                            {
                                // For the SuiteQL dialect with scopeStack.V() equal to 0, A() is
                                // kept as a third argument next to the new text; in other cases it
                                // is dropped.
                                if (this.azx == SqlDialect.SuiteQL && this.scopeStack.V() == 0)
                                {
                                    result2 = new ColumnReference(ColumnDescriptor.J(null, null, source != null ? source.O() : SourceRegistry.tg().O()).G(source != null ? source.b() : SourceRegistry.tg().b()).O(), text, formula.A());
                                }
                                else
                                {
                                    result2 = new ColumnReference(ColumnDescriptor.J(null, null, source != null ? source.O() : SourceRegistry.tg().O()).G(source != null ? source.b() : SourceRegistry.tg().b()).O(), text);
                                }
                            }
                        }
                        // Reference identity tells whether a branch above produced a new node; if
                        // none did, the column is qualified here from its tF() qualifier or from
                        // tg().
                        if (result2 != formula)
                        {
                            result = result2;
                        }
                        else
                        {
                            string text2 = "";
                            string text3 = "";
                            // text4 holds y() only when Q() is true; when Ot(text4) is true, the
                            // two-argument ColumnReference form is built without it.
                            string text4 = formula.Q() ? formula.y() : "";
                            if (formula.tF() != null)
                            {
                                // The current registry is remembered so later rewrites under
                                // another registry can resolve qualifiers against it.
                                if (!this.visitedSources.Contains(SourceRegistry))
                                {
                                    this.visitedSources.Add(SourceRegistry);
                                }
                                // The qualifier is tried in the current registry first; otherwise
                                // every other visited registry is scanned by the column's u(), the
                                // last match wins, and text2 and text3 stay empty if none matches.
                                if (SourceRegistry.gm(formula.tF().O()) != null)
                                {
                                    text2 = SourceRegistry.gm(formula.tF().O()).O();
                                    text3 = SourceRegistry.gm(formula.tF().O()).b();
                                }
                                else
                                {
                                    StringEnumerator<StatementMetadata> enumerator = this.visitedSources.C();
                                    try
                                    {
                                        while (enumerator.MoveNext())
                                        {
                                            StatementMetadata current = enumerator.Current;
                                            if (SourceRegistry != current && current.gm(formula.u()) != null)
                                            {
                                                text2 = current.gm(formula.u()).O();
                                                text3 = current.gm(formula.u()).b();
                                            }
                                        }
                                    }
                                    finally
                                    {
                                        if (enumerator != null)
                                        {
                                            enumerator.Dispose();
                                        }
                                    }
                                }
                                if (!StringUtil.Ot(text4))
                                {
                                    result = new ColumnReference(ColumnDescriptor.J(null, null, text2).G(text3).O(), formula.A(), text4);
                                }
                                else
                                {
                                    result = new ColumnReference(ColumnDescriptor.J(null, null, text2).G(text3).O(), formula.A());
                                }
                            }
                            else
                            {
                                if (!StringUtil.Ot(text4))
                                {
                                    result = new ColumnReference(ColumnDescriptor.J(null, null, SourceRegistry.tg().O()).G(SourceRegistry.tg().b()).O(), formula.A(), text4);
                                }
                                else
                                {
                                    result = new ColumnReference(ColumnDescriptor.J(null, null, SourceRegistry.tg().O()).G(SourceRegistry.tg().b()).O(), formula.A());
                                }
                            }
                        }
                        return result;
                    }
                }
                result = base.RewriteFormula(formula);
            }
            return result;
        }

        /// <summary>
        /// Returns the converted formula unchanged when source is null or its ds() is false;
        /// otherwise it builds a plain column from formula.tF() with A() and y().
        /// </summary>
        private static Formula ResolveDerivedColumn(Formula formula, ColumnDescriptor source, Formula converted)
        {
            Formula result;
            if (source != null && source.ds())
            {
                result = new ColumnReference(ColumnDescriptor.J(null, null, formula.tF().O()).G(formula.tF().b()).O(), formula.A(), formula.y());
            }
            else
            {
                result = converted;
            }
            return result;
        }

        /// <summary>
        /// In script-id mode, a descriptor whose ds() is false and whose table is in the catalog
        /// with a script id (Ot false) is renamed to that id, copying every other descriptor
        /// property, and the pair goes into tableNameMap for FindColumn.
        /// </summary>
        protected override ColumnDescriptor RewriteColumn(ColumnDescriptor a)
        {
            ColumnDescriptor result;
            if (this.useScriptIds && !a.ds())
            {
                if (this.columnCatalog.jj(a.O()))
                {
                    RecordMetadata metadata = this.columnCatalog.d(a.O());
                    string text = metadata.go(TableCatalogExtractor.ScriptIdKey);
                    if (!StringUtil.Ot(text))
                    {
                        this.tableNameMap.J(text, metadata.J());
                        ColumnDescriptor renamed = ColumnDescriptor.J(null, null, text).G(a.b()).V(a.V()).O(a.i()).Q(a.N()).H(a.A()).i(a.dU()).Z(a.dd()).O();
                        // Descriptors where dL, dm or dO is true also pass through the base
                        // rewrite; otherwise the renamed descriptor is returned as it is.
                        if (a.dL() || a.dm() || a.dO())
                        {
                            result = base.RewriteColumn(renamed);
                            return result;
                        }
                        result = renamed;
                        return result;
                    }
                }
            }
            // All other descriptors are rebuilt with J(null, null, O()) and the same chain of
            // copied properties, then sent to the base rewrite.
            result = base.RewriteColumn(ColumnDescriptor.J(null, null, a.O()).G(a.b()).V(a.V()).O(a.i()).Q(a.N()).H(a.A()).i(a.dU()).Z(a.dd()).O());
            return result;
        }

        /// <summary>
        /// Handles comparisons, compound nodes and unary nodes; any case that does not return early
        /// falls to base.RewriteCondition at the end.
        /// </summary>
        protected override Expression RewriteCondition(Expression condition)
        {
            Expression result;
            if (condition is FilterComparison)
            {
                FilterComparison comparison = (FilterComparison) condition;
                ColumnReference column = null;
                DefaultValueSource value = null;
                // The column and the value may be on either side; s() is checked before d() for
                // each, so when both sides qualify, s() wins.
                if (comparison.s() is ColumnReference)
                {
                    column = (ColumnReference) comparison.s();
                }
                else
                {
                    if (comparison.d() is ColumnReference)
                    {
                        column = (ColumnReference) comparison.d();
                    }
                }
                if (comparison.s() is ReferenceValue)
                {
                    value = this.ResolveValue((ReferenceValue) comparison.s());
                }
                else
                {
                    if (comparison.d() is ReferenceValue)
                    {
                        value = this.ResolveValue((ReferenceValue) comparison.d());
                    }
                }
                // Only a comparison of a column with a value whose J() isn't ValueKind.Null is
                // retyped here; all others go to the base.
                if (column != null && value != null && value.J() != ValueKind.Null)
                {
                    column = (ColumnReference) base.RewriteFormula(column);
                    ColumnDefinition2 definition = this.FindColumn(column);
                    // The column is qualified with the table that SourceRegistry.gm gives for its
                    // definition's G().
                    ColumnReference qualified = new ColumnReference(ColumnDescriptor.J(null, null, this.SourceRegistry.gm(definition.G()).O()).G(this.SourceRegistry.gm(definition.G()).b()).O(), column.A());
                    // For type 3 columns, yV maps the value text to 'T' or 'F', and Is or IsNot
                    // become Equal or NotEqual; a null text skips this and falls to the base
                    // rewrite.
                    if (definition.s() == 3)
                    {
                        string text = value.u(null);
                        if (text != null)
                        {
                            string text2 = StringUtil.yV(text, false) ? "T" : "F";
                            ReferenceValue literal = new ReferenceValue(ValueKind.String, text2);
                            ComparisonOperator operatorType = comparison.J();
                            if (operatorType == ComparisonOperator.Is)
                            {
                                operatorType = ComparisonOperator.Equal;
                            }
                            if (operatorType == ComparisonOperator.IsNot)
                            {
                                operatorType = ComparisonOperator.NotEqual;
                            }
                            result = new FilterComparison(qualified, operatorType, literal);
                            return result;
                        }
                    }
                    else
                    {
                        if (definition != null && this.IsDateColumn(definition))
                        {
                            // The value is parsed with DateTimeValue.d, reformatted, and wrapped
                            // in the type's conversion function with the SuiteQL mask, for example
                            // TO_DATE(value as yyyy-MM-dd, 'YYYY-MM-DD') for type 5.
                            DateTimeValue date = DateTimeValue.d(value.u(""), false, true);
                            ExpressionList<SearchFilter> arguments = new ExpressionList<SearchFilter>();
                            string str = (string) SuiteQlDateFormats.C(definition.s());
                            // A custom datetime mask formats the literal with the fixed pattern
                            // yyyy-MM-dd HH:mm:ss, which has no zone part, while a custom date
                            // mask keeps the yyyy-MM-dd pattern from DotNetDateFormats.
                            if (!StringUtil.Ot(this.connectionProperties.w("SuiteQLDatetimeFormat")) && definition.s() == 6)
                            {
                                str = this.connectionProperties.w("SuiteQLDatetimeFormat");
                                arguments.Add(new ReferenceValue(ValueKind.Date, date.Wo("yyyy-MM-dd HH:mm:ss")));
                            }
                            else
                            {
                                if (!StringUtil.Ot(this.connectionProperties.w("SuiteQLDateFormat")) && definition.s() == 5)
                                {
                                    str = this.connectionProperties.w("SuiteQLDateFormat");
                                    arguments.Add(new ReferenceValue(ValueKind.Date, date.Wo((string) DotNetDateFormats.C(definition.s()))));
                                }
                                else
                                {
                                    arguments.Add(new ReferenceValue(ValueKind.Date, date.Wo((string) DotNetDateFormats.C(definition.s()))));
                                }
                            }
                            arguments.Add(new ReferenceValue(ValueKind.String, str));
                            string conversionFunction = (string) DateConversionFunctions.C(definition.s());
                            // For type 6 only, a SuiteQLDatetimeFormula property for which Ot is
                            // false replaces TO_TIMESTAMP_TZ as the conversion function.
                            if (!StringUtil.Ot(this.connectionProperties.w("SuiteQLDatetimeFormula")) && definition.s() == 6)
                            {
                                conversionFunction = this.connectionProperties.w("SuiteQLDatetimeFormula");
                            }
                            Formula conversion = new FunctionCall(conversionFunction, arguments);
                            result = new FilterComparison(qualified, comparison.J(), conversion);
                            return result;
                        }
                        else
                        {
                            // Type codes accepted by IsIntegerType get a numeric literal from yU,
                            // with -1 passed as its second argument; a ConnectorException2 from yU
                            // becomes an Invalid column data type error.
                            if (definition != null && this.IsIntegerType(definition.s()))
                            {
                                int num = -1;
                                try
                                {
                                    num = StringUtil.yU(value.u(null), -1);
                                }
                                catch (ConnectorException2)
                                {
                                    throw MessageFormatter.s("", "Invalid column data type [{0}].", new object[]
                                    {
                                        ValueKind.String
                                    });
                                }
                                ReferenceValue literal = new ReferenceValue(ValueKind.Number, StringUtil.OS(num));
                                result = new FilterComparison(qualified, comparison.J(), literal);
                            }
                            else
                            {
                                // Any other column type gets the value text as a string literal
                                // with the original operator kept.
                                ReferenceValue literal = new ReferenceValue(ValueKind.String, value.u(null));
                                result = new FilterComparison(qualified, comparison.J(), literal);
                            }
                        }
                        return result;
                    }
                }
            }
            else
            {
                // Both sides of a compound node go through RewriteFormula; a null side drops out,
                // and the other side is returned alone if it is an Expression, else null.
                if (condition is CompoundFilterNode)
                {
                    CompoundFilterNode compound = (CompoundFilterNode) condition;
                    Formula left = this.RewriteFormula(compound.f());
                    Formula right = this.RewriteFormula(compound.M());
                    if (left == null)
                    {
                        if (right is Expression)
                        {
                            result = (Expression) right;
                            return result;
                        }
                        result = null;
                        return result;
                    }
                    else
                    {
                        if (right == null)
                        {
                            if (left is Expression)
                            {
                                result = (Expression) left;
                                return result;
                            }
                            result = null;
                            return result;
                        }
                        else
                        {
                            // The node is rebuilt only when a side changed; bare columns then
                            // become column = 'T' comparisons, so a AND c gives a AND c = 'T'. An
                            // unchanged node falls to the base rewrite.
                            if (left != compound.f() || right != compound.M())
                            {
                                if (left is ColumnReference)
                                {
                                    ColumnReference column = (ColumnReference) left;
                                    ColumnDefinition2 definition = this.FindColumn(column);
                                    ReferenceValue literal = new ReferenceValue(ValueKind.String, "T");
                                    left = new FilterComparison(new ColumnReference(ColumnDescriptor.J(null, null, this.SourceRegistry.gm(definition.G()).O()).G(this.SourceRegistry.gm(definition.G()).b()).O(), column.A()), ComparisonOperator.Equal, literal);
                                }
                                if (right is ColumnReference)
                                {
                                    ColumnReference column = (ColumnReference) right;
                                    ColumnDefinition2 definition = this.FindColumn(column);
                                    ReferenceValue literal = new ReferenceValue(ValueKind.String, "T");
                                    right = new FilterComparison(new ColumnReference(ColumnDescriptor.J(null, null, this.SourceRegistry.gm(definition.G()).O()).G(this.SourceRegistry.gm(definition.G()).b()).O(), column.A()), ComparisonOperator.Equal, literal);
                                }
                                result = new CompoundFilterNode(left, compound.r(), right);
                                return result;
                            }
                        }
                    }
                }
                else
                {
                    if (condition is UnaryExpression)
                    {
                        UnaryExpression unary = (UnaryExpression) condition;
                        // Unary nodes follow the same pattern: a null operand drops the whole
                        // node, and a changed bare-column operand becomes column = 'T' under the
                        // unary node.
                        Formula operand = this.RewriteFormula(unary.J());
                        if (operand == null)
                        {
                            result = null;
                            return result;
                        }
                        if (operand != unary.J())
                        {
                            if (operand is ColumnReference)
                            {
                                ColumnReference column = (ColumnReference) operand;
                                ColumnDefinition2 definition = this.FindColumn(column);
                                ReferenceValue literal = new ReferenceValue(ValueKind.String, "T");
                                operand = new FilterComparison(new ColumnReference(ColumnDescriptor.J(null, null, this.SourceRegistry.gm(definition.G()).O()).G(this.SourceRegistry.gm(definition.G()).b()).O(), column.A()), ComparisonOperator.Equal, literal);
                            }
                            result = new UnaryExpression(operand);
                            return result;
                        }
                    }
                }
            }
            result = base.RewriteCondition(condition);
            return result;
        }

        private DefaultValueSource ResolveValue(ReferenceValue literal)
        {
            DefaultValueSource result;
            if (literal.V())
            {
                ColumnEnumerator<ParameterDescriptor> enumerator = this.sourceColumns.K();
                try
                {
                    while (enumerator.MoveNext())
                    {
                        ParameterDescriptor current = enumerator.Current;
                        if (StringUtil.yW(this.StripParameterPrefix(literal.y()), this.StripParameterPrefix(current.y())))
                        {
                            result = new DefaultValueSource(current.e(), current.N(), null);
                            return result;
                        }
                    }
                }
                finally
                {
                    if (enumerator != null)
                    {
                        enumerator.Dispose();
                    }
                }
            }
            result = literal.tn();
            return result;
        }

        private string StripParameterPrefix(string text)
        {
            return StringUtil.XX(text, "@", false) ? TextSlicer.cD(text, 1) : text;
        }

        private ColumnDefinition2 FindColumn(ColumnReference column)
        {
            // The table name comes from SourceRegistry.O for the column's u(); if the index is
            // negative, the lookup is retried with the name tableNameMap holds for that table.
            string text = this.SourceRegistry.O(column.u());
            int num = this.columns.A(text, null, column.A(), null);
            if (num < 0)
            {
                num = this.columns.A((string) this.tableNameMap.C(text), null, column.A(), null);
            }
            ColumnDefinition2 result;
            // Any index of -1 or below throws a SqlException naming both the column and the table.
            if (num <= -1)
            {
                throw new ConnectorException2("SqlException", MessageFormatter.C("Invalid column name '{0}' for table '{1}'.", new object[]
                {
                    column.A(),
                    text
                }));
            }
            result = this.columns.O(num);
            return result;
        }

        /// <summary>
        /// Type codes 5 and 6 are exactly the keys of the three date tables above, so their lookups
        /// never miss for a column this accepts.
        /// </summary>
        private bool IsDateColumn(ColumnDefinition2 column)
        {
            return column != null && (column.s() == 6 || column.s() == 5);
        }

        private bool IsIntegerType(int i)
        {
            return i == 11 || i == 12 || i == 8 || i == 21;
        }
    }
}
