/*
 * Runs an UPDATE by first reading the keys of the rows it would touch and then writing those rows,
 * either through a temporary table and one UPDATE ... (SELECT ...) statement, or through one
 * parameterized UPDATE per row. PrepareForExecution validates the target and the SET columns and
 * sets mode, and ResolveBatchStrategy returns 0, 1 or 2 and sets hasComputedValues when a SET
 * value is a NamedExpression or RoutineReference. CreateStatement branches on mode and that flag:
 * 0 goes to ExecuteSingleRow, 1 loads the key rows into a temp table, and 2 updates row by row.
 * The key rows come from SelectKeyRows or SelectRowsWithValues, whose reader CreateStatement
 * closes in its finally block, and the bulk paths can hand a lone row to the per-row executors.
 */
using System;
using System.Collections.Generic;
using System.Web;

using QueryRewriting;

namespace QueryRewriting
{
	internal class UpdateCommand2 : InsertCommand2
	{
		/// <summary>
		/// Only ResolveBatchStrategy sets this, and only to true. CreateStatement reads it to
		/// choose SelectRowsWithValues and the value-aware executors over the key-only ones, so
		/// that method must run before CreateStatement for the flag to matter.
		/// </summary>
		private bool hasComputedValues;
		/// <summary>
		/// Lazy cache for GetKeyColumns. It is null until the first call that gets a non-null
		/// result from the reader service, and is then reused for the life of this command.
		/// </summary>
		private ColumnCollection<NamedReference> keyColumns;
		/// <summary>
		/// Name of a column string property. ResolveBatchStrategy adds each column whose value for
		/// it passes StringUtil.nw to the extra names that IsKeyOnlyFilter allows in the WHERE
		/// clause.
		/// </summary>
		public static string IsValidInWhereSetting = "IsValidInWhere";
		/// <summary>
		/// Pairs the SELECT that reads target keys with the parameters to run it. ready stays false
		/// unless SetReady(true) is called, which ResolveKeyPlan does only for the generic
		/// primary-key plan, and SelectKeyRows re-checks key columns only for a ready plan.
		/// </summary>
		protected internal sealed class CommandPlan
		{
			private QueryDefinition command;
			private CommandParameters parameters;
			private bool ready;
			public CommandPlan(QueryDefinition a, CommandParameters b)
			{
				command = a;
				parameters = b;
			}
			public QueryDefinition GetCommand()
			{
				QueryDefinition a = command;
				return a;
			}
			public CommandParameters GetParameters()
			{
				CommandParameters a = parameters;
				return a;
			}
			public bool IsReady()
			{
				bool a = ready;
				return a;
			}
			public void SetReady(bool a)
			{
				ready = a;
			}
		}
		/// <summary>
		/// Result of SelectKeyRows: the open reader over the matched key rows plus the descriptors
		/// that identify each row in the later UPDATE. Nothing here closes the reader;
		/// CreateStatement does.
		/// </summary>
		internal sealed class TargetInfo
		{
			private ColumnDescriptor[] columns;
			private DataReaderWrapper target;
			public TargetInfo(DataReaderWrapper a, ColumnDescriptor[] b)
			{
				target = a;
				columns = b;
			}
			public ColumnDescriptor[] GetColumns()
			{
				ColumnDescriptor[] a = columns;
				return a;
			}
			public DataReaderWrapper GetTarget()
			{
				DataReaderWrapper a = target;
				return a;
			}
		}
		public UpdateCommand2()
		{
			// batchSetting names the connection property that ExecuteBulkUpdate compares with
			// "BULK" when only one row was read.
			batchSetting = ConnectionFlag.UpdateBatchMode;
		}
		public override DataReaderWrapper CreateStatement()
		{
			DataReaderWrapper a;
			// Mode 0 skips key reading entirely.
			if (0 == mode)
			{
				return ExecuteSingleRow();
			}
			// a stays null until a key-reading query returns a reader, so the finally block calls
			// pK only on a reader that was actually opened, whether the update path returns or
			// throws.
			a = null;
			try
			{
				// Computed SET values must be read back per row together with the keys, so the
				// value-aware reader and executors are used.
				if (hasComputedValues)
				{
					a = SelectRowsWithValues();
					if (1 == mode)
					{
						return ExecuteBulkUpdateWithValues(a);
					}
					else
					{
						return ExecuteParameterUpdates(a, null);
					}
				}
				else
				{
					// SelectKeyRows also supplies the descriptors that the bulk and per-row paths
					// use for the key columns.
					UpdateCommand2.TargetInfo b = SelectKeyRows();
					a = b.GetTarget();
					if (1 == mode)
					{
						return ExecuteBulkUpdate(a, b.GetColumns());
					}
					else
					{
						return ExecuteRowUpdates(a, null, b.GetColumns());
					}
				}
			}
			finally
			{
				if (null != a)
				{
					a.pK();
				}
			}
		}
		public override void CheckCapabilities()
		{
			base.CheckCapabilities();
			// In passthrough mode with a query block present, the UPDATE read-only restriction is
			// checked after the base checks.
			if (PassthroughEnabled && null != CurrentQuery.dB())
			{
				CheckReadOnlyRestriction(TraceOptions.FlagFour, "UPDATE");
			}
		}
		public override void PrepareForExecution()
		{
			string[] a;
			bool b;
			// Passthrough queries skip every rewrite and validation step below, and mode is left
			// as it was.
			if (this.ActiveConnection.IsQueryPassthrough())
			{
				return;
			}
			this.BindParameters();
			// When the base rewrite reports a change, Target is refreshed from the rewritten
			// object name.
			if (RewriteQuery())
			{
				Target = GetObjectName();
			}
			// k() on the connection properties gates both this target validation and the column
			// validation below; ValidateTarget also needs UseParameterCache.
			if ((!this.ActiveConnection.GetConnectionProperties().k()) && UseParameterCache)
			{
				base.ValidateTarget();
			}
			// If the connection has no UpdateColumnValidation value, only the "ReadOnly" check
			// runs; an empty array turns column validation off.
			a = this.ActiveConnection.GetStringArrayOrDefault(ConnectionFlag.UpdateColumnValidation, new string[] {"ReadOnly"});
			if ((!this.ActiveConnection.GetConnectionProperties().k()) && a != null &&
				a.Length > 0)
			{
				// GetColumnMap runs before ColumnMap is passed on, because ValidateUpdatedColumns
				// does nothing when the map is null.
				GetColumnMap();
				ValidateUpdatedColumns(this.ActiveConnection, CurrentQuery.dB(), ColumnMap, a);
			}
			ApplyColumnMap();
			// With AllowNonKeyColumnInWhereClause set to false, the WHERE clause is rewritten
			// against the column map and mode is not recomputed. Otherwise mode comes from
			// ResolveBatchMode.
			b = this.ActiveConnection.GetBoolSetting("AllowNonKeyColumnInWhereClause", true);
			if (!b)
			{
				GetColumnMap();
				// The query is replaced only when Visit returns true.
				if (new WhereClauseRewriter(ColumnMap, GetObjectName(), true).Visit(CurrentQuery))
				{
					ReplaceQuery(CurrentQuery);
				}
			}
			else
			{
				mode = ResolveBatchMode();
			}
		}
		public override bool RewriteQuery()
		{
			return base.RewriteQuery();
		}
		public override void ApplyColumnSelection(QueryDefinition a)
		{	
			base.ApplyColumnSelection(a);
		}
		protected internal override bool IsBatchManaged()
		{
			// True exactly when CurrentQuery.dB().B() exists. GetBatchTable returns that source's
			// identifier under the same condition and null otherwise.
			return (null != CurrentQuery && null != CurrentQuery.dB() && null != CurrentQuery.dB().B());
		}
		protected internal override MappingSpec GetBatchTable()
		{
			if (null != CurrentQuery && null != CurrentQuery.dB() && null != CurrentQuery.dB().B())
			{
				SourceItem a = CurrentQuery.dB().B();
				return a.GetIdentifier();
			}
			else
			{
				return null;
			}
		}
		protected internal override bool UsesBulkInsert()
		{
			// True when StringUtil.nk holds for "General" and the BulkMode property, or when
			// StringUtil.nU holds for the keyword list of the query's j() and "BULK_UPDATE".
			return ((StringUtil.nk("General", this.ActiveConnection.GetPropertyValue(ConnectionFlag.BulkMode))) 
				|| (StringUtil.nU(this.ActiveConnection.GetBulkOperationKeywords(CurrentQuery.j()), "BULK_UPDATE")));
		}
		protected internal override string BuildInsertSelect(ColumnCollection<NamedReference> a, ColumnDescriptor[] b, MappingSpec d)
		{
			// Builds the set-based UPDATE that copies rows from temp table d. The column list is
			// the SET columns rendered by m.bI, followed by each key column in brackets: its base
			// name, or its native type name when StringUtil.uu holds for the base name.
			CodeContext m = CodeContext.N();
			string y = m.bI(a);
			TextBuilder z = new TextBuilder(y);
			foreach(ColumnDescriptor ab in b)
			{
				z.ZT(", [").ZT((!StringUtil.uu(ab.GetBaseColumnName()))? ab.GetBaseColumnName():ab.GetNativeTypeName()).ZT("]");
			}
			y = z.ToString();
			z.C(0);
			string ad = m.bf(Target);
			// The same column list appears in the target list and in the SELECT, so the values
			// line up by position. Example: if bI renders "a, b" and the key is Id, the result is
			// UPDATE target (a, b, [Id]) (SELECT a, b, [Id] FROM temp).
			z.ZT("UPDATE ").ZT(ad).ZT(" (").ZT(y).ZT(") (SELECT ").ZT(y)
				.ZT(" FROM ").ZT(m.bf(d)).ZT(")");
			string ah = z.ToString();
			return ah;
		}
		protected internal override int ResolveBatchStrategy(QueryContext a, DbObject b)
		{
			// Returns 0, 1 or 2, the values CreateStatement tests on mode. A missing target name
			// means 0.
			if( (Target == null) || StringUtil.uu(Target.M()) )
			{
				return 0;
			}
			else if( this.ActiveConnection.GetBoolProperty( ConnectionFlag.RestrictInOperator , false) )
			{
				if( this.ActiveConnection.IsKeywordEnabled("in")
					|| !this.ContainsInPredicate( b.GetRelation() ) )
				{
					return 0;
				}
			}

			EvaluationContext d = this.ActiveConnection.GetEncryptionHandler().QR(new IOptions(CurrentQuery, this.Timeout, null, null) );
			// If np() on the encryption handler's result is ResultCode.None, the statement stays
			// on path 0.
			if(ResultCode.None == d.np())
			{
				return 0;
			}

			QueryBlock m = CurrentQuery.dB();
			if(m != null)
			{
				ColumnCollection<NamedReference> y = m.GetDefinitionColumns();
				if(y != null)
				{
					// SET columns are scanned in order. A computed value sets hasComputedValues
					// and continues, and a ColumnReference returns 0 at once, so the flag can
					// already be true when 0 is returned. Other node kinds are ignored.
					for(int z = 0; z < y.j(); z++)
					{
						NamedReference ab = y.N(z);
						SchemaNode ad = ab.GetReferencedNode();
						if((ad is NamedExpression)
							|| (ad is RoutineReference))
						{
							hasComputedValues = true;
							continue;
						}
						if(ad is ColumnReference)
						{
							return 0;
						}
					}
				}
			}

			ColumnCollection<NamedReference> ah = GetKeyColumns();
			ColumnCollection<NamedReference> ak = new ColumnCollection<NamedReference>();
			ColumnDescriptor[] am = BuildColumnDefinitions(a);
			// Columns flagged IsValidInWhere are added as extra names that the WHERE clause may
			// use without forcing key lookups.
			foreach(ColumnDescriptor ao in am)
			{
				string aq = ao.GetNativeTypeName();
				if(StringUtil.nw(ao.GetStringProperty(IsValidInWhereSetting), false))
				{
					var c = new NamedExpression(aq, aq);
					ak.Add( c );
				}
			}
			TableRef ar = b.GetRelation();
			// A WHERE made only of ANDed equalities on key or allowed columns needs no key lookup,
			// so the parent columns are validated and 0 is returned. Computed values always skip
			// this shortcut.
			if(!hasComputedValues
				&& this.IsKeyOnlyFilter(ar, ah, ak) )
			{
				GetColumnMap();
				ValidateParentColumns(CurrentQuery.dB(), ColumnMap);
				return 0;
			}

			// A BulkMode that StringUtil.nk matches with "General" returns 2 here. UsesBulkInsert
			// would also be true for it, so that setting never reaches the return of 1.
			if (StringUtil.nk("General", this.ActiveConnection.GetPropertyValue(ConnectionFlag.BulkMode)))
			{
				return 2;
			}

			if (UsesBulkInsert())
			{
				return 1;
			}

			return 2;
		}
		protected internal override int GetCachedBatchMode()
		{
			// A cached value of 0 means not yet parsed. If ParseColumnFlags itself returns 0, it
			// is called again on every later call.
			if( 0== cachedBatchMode )
			{
				cachedBatchMode = QueryHelper.ParseColumnFlags(this.ActiveConnection, 2);
			}

			return cachedBatchMode;
		}
		protected internal virtual ColumnCollection<NamedReference> GetKeyColumns()
		{
			// If Ka returns null, the cache stays null and the service is asked again on the next
			// call.
			if( keyColumns == null)
			{
				TableColumnReaderBase a = (TableColumnReaderBase)Context.GetRegisteredService(typeof(TableColumnReaderBase));
				keyColumns = a.Ka(Context, this.GetStatementBuilder(), this.GetQuery().j());
			}
			return keyColumns;
		}
		/// <summary>
		/// Renders the UPDATE for the current query block with SET columns a. ExecuteRowUpdates
		/// appends " WHERE " and per-row key predicates to this text.
		/// </summary>
		protected internal virtual string BuildKeyFilter(ColumnCollection<NamedReference> a)
		{
			QueryBlock b = this.GetQuery().dB();
			CodeContext d = CodeContext.N();
			d.bn(b);
			d.bQ(a);
			d.by(null);
			string m = d.v();
			return m;
		}
		protected internal virtual string BuildPrimaryKeyFilter(ColumnCollection<NamedReference> a)
		{
			// With no key columns no row can be identified, so the operation is refused.
			if(a.j() == 0)
			{
				throw CacheErrorFactory.W(ErrorCode.InvalidOperation, "This update, delete or upsert operation requires a primary key.");
			}

			// Builds a SELECT of columns a over the statement's dependencies, or over Target when
			// there are none, and keeps the statement's own relation from GetRelation, so it
			// returns the keys of the rows the UPDATE matches.
			TableRef b = this.GetQuery().j().GetRelation();
			SelectStatement2 d = new SelectStatement2(null);
			d.ApplyColumns(a);
			QueryBlock m = CurrentQuery.dB();
			if(m != null && m.GetDependencies() != null &&
				m.GetDependencies().j() > 0)
			{
				d.bg(m.GetDependencies());
			}
			else
			{
				d.SetIdentifier(Target);
			}
			if(b != null)
			{
				d.AddRelation(b);
			}
			CodeContext y = CodeContext.N();
			y.bU(d);
			string z = y.v();
			return z;
		}
		private bool ContainsInPredicate(SchemaNode a)
		{
			// Both sides of a logical expression are searched whatever its operator. Only a
			// ComparisonExpression with ComparisonOp.In counts, and any other node, including
			// null, gives false.
			if(a is LogicalExpression)
			{
				LogicalExpression b = (LogicalExpression)a;
				if(this.ContainsInPredicate(b.o()))
				{
					return true;
				}
				if(this.ContainsInPredicate(b.s()))
				{
					return true;
				}
			}
			else if(a is ComparisonExpression)
			{
				ComparisonExpression d = (ComparisonExpression)a;
				if(d.W() == ComparisonOp.In)
				{
					return true;
				}
			}
			return false;
		}
		private UpdateCommand2.TargetInfo SelectKeyRows()
		{
			// Runs the chosen key plan and returns its reader.
			ColumnCollection<NamedReference> a = GetKeyColumns();
			UpdateCommand2.CommandPlan b = ResolveKeyPlan(a);
			DataReaderWrapper d = this.ExecuteParameterized(b.GetCommand(), b.GetParameters());
			ColumnMapping m = null;
			// For the generic plan, every key name must pass both y.q and y.Xt against the
			// statement's column definitions. If one fails, the IsSigned descriptors replace the
			// reader's own columns as the row identity.
			if(b.IsReady())
			{
				ColumnMapping y = new ColumnMapping(BuildColumnDefinitions(this.GetStatementBuilder()));
				bool z = true;
				foreach(NamedReference ab in a)
				{
					if( !y.q(ab.GetName()) || !y.Xt(ab.GetName()) )
					{
						z = false;
						break;
					}
				}
				if(!z)
				{
					m = new ColumnMapping();
					var ao = y.q();
					foreach(ColumnDescriptor ad in ao)
					{
						if(ad.IsSigned())
						{
							m.F(ad);
						}
					}
				}
			}

			// When no substitute set was built, or m.N() holds for it, the reader's d.pd()
			// descriptors are used instead.
			if( m == null || m.N() )
			{
				return new UpdateCommand2.TargetInfo(d, d.pd());
			}
			return new UpdateCommand2.TargetInfo(d, m.F());
		}
		private DataReaderWrapper SelectRowsWithValues()
		{
			// Builds the SELECT list in a fixed order: the computed SET expressions first, then
			// each IsSigned column qualified with its owning table. ExecuteParameterUpdates relies
			// on this order, reading the leading values as SET parameters and the rest as key
			// values.
			var a = new ColumnCollection<NamedReference>();
			ColumnCollection<NamedReference> b = CurrentQuery.j().GetDefinitionColumns();

			for (int d = 0; d < b.j(); d++)
			{
				SchemaNode m = b.N(d).GetReferencedNode();
				if (m is NamedExpression)
				{
					a.Add((NamedExpression)m);
				}
				else if (m is RoutineReference)
				{
					a.Add((RoutineReference)m);
				}
			}

			ColumnDescriptor[] y = BuildColumnDefinitions(this.GetStatementBuilder());
			foreach(ColumnDescriptor z in y)
			{
				string ab = z.GetNativeTypeName();
				if(z.IsSigned())
				{
					MappingSpec ad = FindTableFor(z);
					// A key column whose table is found neither among the dependencies nor under
					// Target aborts the update.
					if(null == ad)
					{
						throw CacheErrorFactory.W(ErrorCode.InvalidOperation, "The table [{0}] does not exist.", z.GetSchemaName());
					}
					a.Add(new NamedExpression(ad, ab, ab));
				}
			}
			string ah = this.BuildPrimaryKeyFilter(a);
			DataReaderWrapper ak = this.ExecuteParameterized(QueryDefinition.i(ah), this.Parameters);
			return ak;
		}
		private MappingSpec FindTableFor(ColumnDescriptor a)
		{
			// Dependencies are searched in order and the first match wins. With no dependencies,
			// only Target is searched. A null result means no table matched.
			ColumnCollection<MappingSpec> b = CurrentQuery.dB().GetDependencies();
			if( b != null && b.j() > 0 )
			{
				for(int d = 0 ; d < b.j() ; d ++)
				{
					MappingSpec m = this.FindTable( b.N(d) , a );
					if(null != m)
					{
						return m;
					}
				}
			}
			else
			{
				return this.FindTable( Target , a );
			}

			return null;
		}
		/// <summary>
		/// Depth-first search. A node matches when StringUtil.nk holds for its M() and the column's
		/// schema name. Otherwise the binding's E() is searched before the o() child, and null a
		/// returns null.
		/// </summary>
		private MappingSpec FindTable(MappingSpec a, ColumnDescriptor b)
		{
			if(null == a)
			{
				return null;
			}
			else if(StringUtil.nk(a.M(), b.GetSchemaName()))
			{
				return a;
			}
			else
			{
				Binding m = a.q();
				if(m != null && m.E() != null)
				{
					MappingSpec d = this.FindTable(m.E(), b);
					if(d != null)
					{
						return d;
					}
				}
				if(a.o() != null)
				{
					MappingSpec d = this.FindTable(a.o(), b);
					if(d != null)
					{
						return d;
					}
				}
			}

			return null;
		}
		protected internal virtual UpdateCommand2.CommandPlan ResolveKeyPlan(ColumnCollection<NamedReference> a)
		{
			// Picks how to read keys. An IN list or IN subquery on the single key column, or
			// ANDed/ORed key equalities that cover every key, get a dedicated plan. Everything
			// else falls through to the generic primary-key SELECT, which is the only plan marked
			// ready.
			TableRef b = CurrentQuery.j().GetRelation();
			if(null != b)
			{
				if(b is ComparisonExpression 
					&& ((ComparisonExpression)b).D() is NamedExpression
					&& ((ComparisonExpression)b).W() == ComparisonOp.In)
				{
					ComparisonExpression d = (ComparisonExpression)b;
					NamedExpression m = (NamedExpression)d.D();
					// This case needs exactly one key column named on the left of the IN. Example:
					// key Id with WHERE Id IN (1, 2) turns the list into a VALUES table. Other
					// shapes, such as two key columns, drop to the generic plan.
					if(a.j() == 1
						&& StringUtil.nk(m.GetName(), a.N(0).GetName()))
					{
						string y = a.N(0).GetName();
						SchemaNode z = d.L();
						if(z is ArrayExpression)
						{
							ColumnCollection<SchemaNode> ab = new ColumnCollection<SchemaNode>();
							SchemaNode[] ad = ((ArrayExpression)z).GetItems();
							foreach(SchemaNode ah in ad)
							{
								ab.Add(ah);
							}
							return CreateValuesPlan(a, ab);
						}
						else if(z is ColumnReference)
						{
							return CreateSubqueryPlan((ColumnReference)z, y);
						}
					}
				}
				else if(b is ComparisonExpression && ((ComparisonExpression)b).W() == ComparisonOp.Equal
					|| b is LogicalExpression)
				{
					// CollectKeyValues returns null unless every tuple has a value for every key
					// column, and null sends the statement to the generic plan.
					ColumnCollection<SchemaNode> ab = CollectKeyValues(b, a);
					if(null != ab)
					{
						return CreateValuesPlan(a, ab);
					}
				}
			}

			string ak = this.BuildPrimaryKeyFilter(a);

			UpdateCommand2.CommandPlan am = new UpdateCommand2.CommandPlan(QueryDefinition.i(ak), this.Parameters);
			am.SetReady(true);
			return am;
		}
		private UpdateCommand2.CommandPlan CreateValuesPlan(ColumnCollection<NamedReference> a, ColumnCollection<SchemaNode> b)
		{
			// Wraps the key tuples b in a derived table named VALUES_DERIVED_TABLE whose columns
			// are the key names, then selects the keys from it, so the key reader gets one row per
			// tuple without reading the target. The statement's Parameters are passed with it.
			SelectStatement2 d = new SelectStatement2(null);
			ColumnCollection<SchemaNode> m = new ColumnCollection<SchemaNode>();
			foreach(NamedReference y in a)
			{
				m.Add(new NamedExpression(y.GetName()));
			}
			ValuesTable z = new ValuesTable("VALUES_DERIVED_TABLE", Target.v(), b, m);
			MappingSpec ab = MappingSpec.j(Target.j(), Target.L(), "VALUES_DERIVED_TABLE").B(Target.v())
				.P(null).j(null).u(null).F(z).v();
			d.SetIdentifier(ab);
			d.ApplyColumns(a);
			CodeContext ad = CodeContext.N();
			ad.bU(d);
			UpdateCommand2.CommandPlan ah = new UpdateCommand2.CommandPlan(QueryDefinition.i(ad.v()), this.Parameters);
			return ah;
		}
		private UpdateCommand2.CommandPlan CreateSubqueryPlan(ColumnReference a, string b)
		{
			SourceItem d = a.i();
			ColumnCollection<NamedReference> m = a.i().GetDefinitionColumns();
			// The subquery needs at least one column, and only the first is used, aliased to key
			// name b.
			if(m == null || m.j() == 0)
			{
				throw CacheErrorFactory.W(ErrorCode.InvalidOperation, "There should be at least one column for the IN criteria.");
			}
			SelectStatement2 y = new SelectStatement2(null);
			var z = new ColumnCollection<NamedReference>();
			z.Add(new NamedExpression(m.N(0).GetAlias(), b));
			y.ApplyColumns(z);
			MappingSpec ab = MappingSpec.G(d).t(Target.M()).N();
			y.SetIdentifier(ab);
			CommandParameters ad = new CommandParameters();
			ColumnCollection<RowMatch> ah = ((DbObject)d).GetExpressions();
			if(ah != null)
			{
				// Only expressions for which ak.C() holds are bound, looked up in the statement's
				// parameters by ak.q(). An unbound one throws unless the context's
				// AllowUserVariables is on, in which case it is skipped.
				foreach(RowMatch ak in ah)
				{
					if( ! ak.C() )
					{
						continue;
					}
					DbParameter2 am = DataTypeConverter.x(this.Parameters, ak.q());
					if(null == am)
					{
						if(! Context.GetBoolSetting("AllowUserVariables", false))
						{
							throw CacheErrorFactory.W(ErrorCode.InvalidOperation, "Unable to bind the parameter: {0}.", ak.q());
						}
						continue;
					}
					ad.Add(am);
				}
			}
			UpdateCommand2.CommandPlan ao = new UpdateCommand2.CommandPlan(QueryDefinition.i(CodeContext.N().bH(y)), ad);
			return ao;
		}
		private static void ValidateParentColumns(DbObject a, LookupTable<string, ColumnMapping> b)
		{
			// Applies only to a QueryBlock without a B() source or a DeleteStatement3 without a
			// source. It throws BH.i(405) when there is no relation, when no mapped column passes
			// XJ, or when such a column's r() name fails y.q.
			if(a == null || b == null)
			{
				return ;
			}
			bool d = (a is QueryBlock && ((QueryBlock)a).B() != null);
			bool m = (a is DeleteStatement3 && ((DeleteStatement3)a).GetSource() != null);
			if(!d && !m)
			{
				if(a is QueryBlock || a is DeleteStatement3)
				{
					ColumnMapping y = b.t(a.GetKeyword().ToLower());
					if(null != a.GetRelation())
					{
						int z = 0;
						bool ab = true;
						for(int ad = 0 ; ad < y.j() ; ad ++)
						{
							if(y.XJ(ad))
							{
								z++;
								string ah = y.r(ad);
								if( ! y.q(ah))
								{
									ab = false;
									break;
								}
							}
						}
						if(z == 0 || !ab)
						{
							throw BH.i(405);
						}
					}
					else
					{
						throw BH.i(405);
					}
				}
			}
		}

		private static void ValidateUpdatedColumns(DataConnection a, QueryBlock b, LookupTable<string, ColumnMapping> d, string[] m)
		{
			// Each name in m enables one check: ReadOnly, Nullable, NotExists or IsUpdateable, and
			// other names are ignored. Query blocks with a B() source, and tables missing from the
			// map under their lower-cased keyword, are not checked.
			if(b == null || d == null)
			{
				return ;
			}
			if(b.B() != null)
			{
				return ;
			}
			ColumnMapping y = d.t(b.GetKeyword().ToLower());
			if(null != y)
			{
				bool z = (StringUtil.ns(m, "ReadOnly") > -1);
				bool ab = (StringUtil.ns(m, "Nullable") > -1);
				bool ad = (StringUtil.ns(m, "NotExists") > -1);
				bool ah = (StringUtil.ns(m, "IsUpdateable") > -1);

				foreach(NamedReference ak in b.GetDefinitionColumns())
				{
					bool am = y.q(ak.GetName());

					// Read-only columns are refused unless the connection's
					// allowreadonlycolumnsinupdate setting is true.
					if(z && am && y.XP(ak.GetName())
						&& ! a.GetBoolSetting("allowreadonlycolumnsinupdate", false))
					{
						throw CacheErrorFactory.W(ErrorCode.InvalidOperation, "Column [{0}] could not be updated. This column is read-only.", ak.GetName());
					}
					// For columns failing y.XX, a value is refused only when it is a ConstNode,
					// RoutineReference or RowMatch whose SQL value equals LiteralValue.k(). Other
					// node kinds pass.
					if (ab && am && !y.XX(ak.GetName()))
					{
						SchemaNode ao = ak.GetReferencedNode();
						if (ao is ConstNode && ak.GetReferencedNode().GetSqlValue() == LiteralValue.k())
						{
							throw CacheErrorFactory.W(ErrorCode.InvalidOperation, "Column [{0}] could not be updated. This column can`t be null.", ak.GetName());
						}
						if (ao is RoutineReference && ak.GetReferencedNode().HasValue() && ak.GetReferencedNode().GetSqlValue() == LiteralValue.k())
						{
							throw CacheErrorFactory.W(ErrorCode.InvalidOperation, "Column [{0}] could not be updated. This column can`t be null.", ak.GetName());
						}
						if(ao is RowMatch && ak.GetReferencedNode().HasValue() && ak.GetReferencedNode().GetSqlValue() == LiteralValue.k())
						{
							throw CacheErrorFactory.W(ErrorCode.InvalidOperation, "Column [{0}] could not be updated. This column can`t be null.", ak.GetName());
						}
					}
					// NotExists refuses any SET column that the map does not contain.
					if(ad && ! am)
					{
						throw CacheErrorFactory.W(ErrorCode.InvalidOperation, "Column [{0}] could not be updated. This column doesn't exist.", ak.GetName());
					}

					// IsUpdateable refuses a column only when the property is present and
					// StringUtil.nw gives false for it. A column without the property may be
					// updated.
					if(ah && am)
					{
						ColumnDescriptor aq = y.B(ak.GetName());
						string ar = aq.GetStringProperty("IsUpdateable");
						if(!StringUtil.uu(ar) && ! StringUtil.nw(ar, false))
						{
							throw CacheErrorFactory.W(ErrorCode.InvalidOperation, "Column [{0}] could not be {1}. This column is not {2}.", ak.GetName(), "updated", "Updatable");
						}
					}

				}
			}
		}

		private static bool UsesOnlyOperator(SchemaNode a, LogicalOperator b)
		{
			// Every LogicalExpression in the tree must use operator b. Non-logical nodes,
			// including null, count as true, so a lone comparison passes.
			if(a is LogicalExpression)
			{
				LogicalExpression d = (LogicalExpression)a;
				if(d.F() != b)
				{
					return false;
				}
				if( ! UsesOnlyOperator(d.o(), b))
				{
					return false;
				}
				if( ! UsesOnlyOperator(d.s(), b))
				{
					return false;
				}
			}
			return true;
		}

		private static bool UsesOnlyComparison(SchemaNode a, ComparisonOp b)
		{
			// Descends through logical nodes of any operator. Every ComparisonExpression found
			// must use op b, and other node kinds are ignored.
			if(a is LogicalExpression)
			{
				LogicalExpression d = (LogicalExpression)a;
				if( ! UsesOnlyComparison(d.o(), b) || ! UsesOnlyComparison(d.s(), b))
				{
					return false;
				}
			}
			else if(a is ComparisonExpression)
			{
				ComparisonExpression m = (ComparisonExpression)a;
				if(m.W() != b)
				{
					return false;
				}
			}
			return true;
		}

		private static ColumnCollection<SchemaNode> CollectKeyValues(TableRef a, ColumnCollection<NamedReference> b)
		{
			// Returns one ArrayExpression per OR branch, each holding one value per key column in
			// key order, or null if any tuple is short or has an empty slot. Example: keys (A, B)
			// with WHERE A=x AND B=y, where x and y are RowMatch nodes, give one tuple [x, y];
			// WHERE A=x alone leaves B's slot null and returns null.
			ColumnCollection<SchemaNode> d = new ColumnCollection<SchemaNode>();
			if(CollectKeyMatches(a, b, d))
			{
				bool zero = true;
				foreach(SchemaNode y in d)
				{
					SchemaNode[] z = ((ArrayExpression)y).GetItems();
					if(z.Length != b.j())
					{
						zero = false;
						break;
					}
					foreach(SchemaNode ab in z)
					{
						if(null == ab)
						{
							zero = false;
							break;
						}
					}
					if(!zero)
					{
						break;
					}
				}
				if(zero)
				{
					return d;
				}
			}
			return null;
		}
		private static bool CollectKeyMatches(TableRef a, ColumnCollection<NamedReference> b, ColumnCollection<SchemaNode> d)
		{
			// Fills d recursively. Null inputs, other comparison operators, and logical nodes that
			// are neither AND nor OR all return false.
			if(null != a&& null != d )
			{
				if(a is ComparisonExpression)
				{
					ComparisonExpression m = (ComparisonExpression)a;
					if(ComparisonOp.Equal == m.W())
					{
						NamedReference y = null;
						SchemaNode z = null;
                        // The column may be on either side of the equality. Any pairing other than
                        // NamedExpression with RowMatch makes the whole WHERE ineligible.
                        if (m.D() is NamedExpression
                            && m.L() is RowMatch)
                        {
                            y = (NamedReference)m.D();
                            z = m.L();
                        }
                        else if (m.L() is NamedExpression
                            && m.D() is RowMatch)
                        {
                            y = (NamedReference)m.L();
                            z = m.D();
                        }
                        else {
                            return false;
                        }

						// The value goes into the key's slot of the last tuple, and the first
						// tuple is created if d is empty. A key set twice in one tuple returns
						// false, and so does a column that is not a key, because the loop ends
						// without a match.
						for(int ab = 0 ; ab < b.j() ; ab ++)
						{
							if(StringUtil.nk(b.N(ab).GetName(), y.GetName()))
							{
								if(0 == d.j())
								{
									d.Add(new ArrayExpression(new SchemaNode[b.j()]));
								}
								SchemaNode[] ad = ((ArrayExpression)d.N(d.j() - 1)).GetItems();
								if(null != ad[ab])
								{
									return false;
								}
								ad[ab] = z;
								
								return true;
							}
						}	
					}
				}
				else if(a is LogicalExpression)
				{
					// Under AND, both sides must be AND nodes or comparisons, and both fill the
					// same current tuple.
					if(LogicalOperator.And == ((LogicalExpression)a).F())
					{
						SchemaNode ab = ((LogicalExpression)a).o();
						bool d1 = false;
						if(ab is LogicalExpression && LogicalOperator.And == ((LogicalExpression)ab).F())
						{
							d1 = true;
						}
						else if(ab is ComparisonExpression)
						{
							d1 = true;
						}
						bool d2 = false;
						SchemaNode m = ((LogicalExpression)a).s();
						if(m is LogicalExpression && LogicalOperator.And == ((LogicalExpression)m).F())
						{
							d2 = true;
						}
						else if(m is ComparisonExpression)
						{
							d2 = true;
						}
						if(d1 && d2)
						{
							return CollectKeyMatches((TableRef)ab, b, d) && CollectKeyMatches((TableRef)m, b, d);
						}
						else
						{
							return false;
						}	
					}
					else if(LogicalOperator.Or == ((LogicalExpression)a).F())
					{
						SchemaNode y = ((LogicalExpression)a).o();
						
						// Under OR, each qualifying side appends a fresh tuple before recursing,
						// so its equalities fill that tuple. A side that is neither an AND node
						// nor a comparison leaves its flag false, and the whole OR fails.
						bool d1 = false;
						if(y is LogicalExpression && LogicalOperator.And == ((LogicalExpression)y).F())
						{
							d.Add( new ArrayExpression (new SchemaNode[b.j()]) );
							d1 =  CollectKeyMatches((TableRef)y, b, d);
						}
						else if (y is ComparisonExpression)
						{
							d.Add( new ArrayExpression (new SchemaNode[b.j()]) );
							d1 =  CollectKeyMatches((TableRef)y, b, d);
						}
				

						bool d2 = false;
						SchemaNode z = ((LogicalExpression)a).s();
						
						if(z is LogicalExpression && LogicalOperator.And == ((LogicalExpression)z).F())
						{
							d.Add( new ArrayExpression (new SchemaNode[b.j()]) );
							d2 = CollectKeyMatches((TableRef)z, b, d);
						}
						else if(z is ComparisonExpression)
						{
							d.Add( new ArrayExpression (new SchemaNode[b.j()]) );
							d2 = CollectKeyMatches((TableRef)z, b, d);
						}

						return d1 && d2;
					}
				}
			}

			return false;
		}
		private bool IsKeyOnlyFilter(TableRef a, ColumnCollection<NamedReference> b, ColumnCollection<NamedReference> d)
		{
			// True when the WHERE is only ANDed equalities, every key column appears among the
			// names from QvY.j(a), and each of those names is a key or an allowed extra column
			// from d. All names are compared in lower case.
			if(!UsesOnlyOperator(a, LogicalOperator.And)) 
			{ 
				return false;
			}
			if(!UsesOnlyComparison(a, ComparisonOp.Equal)) 
			{ 
				return false;
			}
			// With no key columns, any pure equality filter is accepted.
			if(b.j() == 0)
			{
				return true;
			}

			var m = new LookupTable<string, NamedReference>();
			
			foreach(NamedReference y in b)
			{
				m.j(y.GetName().ToLower(), y);
			}
			
			foreach(NamedReference y in d)
			{
				m.j(y.GetName().ToLower(), y);
			}

			ValueList<NamedReference> z = QvY.j(a);

			// A filter from which QvY.j yields no names is not treated as key-only.
			if(z == null || z.lK() == 0)
			{
				return false;
			}

			var ab = new LookupTable<string, NamedReference>();
			foreach(NamedReference y in z)
			{
				string ad = y.GetName();
				ab.j(ad.ToLower(), y);
			}
			foreach(NamedReference ah in b) 
			{
				if(!ab.ContainsKey(ah.GetName().ToLower()))
				{
					return false;
				}
			}

			var ak = ab.Jn();
			while(ak.cb())
			{
				string am = (string)ak.cI();
				if(!m.ContainsKey(am))
				{
					return false;
				}
			}
			return true;
		}
		private ColumnDescriptor[] SelectTableColumns(ColumnCollection<NamedReference> a, ColumnDescriptor[] b)
		{
			ValueList<ColumnDescriptor> d = new ValueList<ColumnDescriptor>();
			ValueList<ColumnDescriptor> m = new ValueList<ColumnDescriptor>();
			System.Collections.Generic.HashSet<string> y = new System.Collections.Generic.HashSet<string>();
			ColumnCollection<NamedReference> z = new ColumnCollection<NamedReference>();
			// Collects key columns in m and SET-named columns in d, then joins them with d.N(m)
			// for the temp table's layout. Key names come from the registered reader service for
			// the operation type, Ka for Update and Km for Delete, and are compared after
			// StringUtil.Gn.
			if (this.GetQuery().Y() == OperationType.Update)
			{
				TableColumnReaderBase ab = (TableColumnReaderBase)Context.GetRegisteredService(typeof(TableColumnReaderBase));
				if (ab != null)
				{
					ColumnCollection<NamedReference> ad = ab.Ka(Context, this.GetStatementBuilder(), this.GetQuery().j());
					if (ad != null)
					{
						z = ad;
					}
				}
			}
			else if (this.GetQuery().Y() == OperationType.Delete)
			{
				ColumnReaderBase ah = (ColumnReaderBase)Context.GetRegisteredService(typeof(ColumnReaderBase));
				if (ah != null)
				{
					ColumnCollection<NamedReference> ad = ah.Km(Context, this.GetStatementBuilder(), this.GetQuery().j());
					if (ad != null)
					{
						z = ad;
					}
				}
			}
			if (z.j() > 0)
			{
				foreach (NamedReference ak in z)
				{
					y.Add(StringUtil.Gn(ak.GetName()));
				}
			}
			foreach (ColumnDescriptor am in b)
			{
				// When the service supplies no key names, descriptors for which IsSigned holds are
				// treated as keys. A non-key column is kept only if StringSlice.F holds for it and
				// some SET name.
				if (y.Count == 0 ? am.IsSigned() : y.Contains(StringUtil.Gn(am.GetNativeTypeName())))
				{
					m.Add(am);
				}
				else if (a != null)
				{
					foreach (NamedReference ak in a)
					{
						string ao = ak.GetName();
						if (StringSlice.F(ao, am.GetNativeTypeName()))
						{
							d.Add(am);
							break;
						}
					}
				}
			}
			d.N(m);
			ColumnDescriptor[] aq = (ColumnDescriptor[])d.D(typeof(ColumnDescriptor));
			return aq;
		}
		private void BuildValueRow(ColumnCollection<NamedReference> a, ColumnDescriptor[] b, ColumnEncodings d, StringList2 m)
		{
			// Prepares the row template for ExecuteBulkUpdate. m gets one rendered value per SET
			// column: the ApplyEmptyValueRule result for a null literal, "NULL" when there is no
			// value type, and FormatDateValue output otherwise. d.u receives consecutive
			// positions, first for each lower-cased SET name and then for each key column.
			int y = 0;
			if(a != null)
			{
				ValueParser2 z = this.ActiveConnection.GetImportTool();
				foreach(NamedReference ab in a)
				{
					SchemaNode ad = ab.GetReferencedNode();
					// A subquery value cannot be copied into the temp table, so it is refused.
					if(ad is ColumnReference)
					{
						throw CacheErrorFactory.W(ErrorCode.NotSupported, "SubQuery is not supported in a Update statement.");
					}
					LiteralValue ah = ab.GetValueType();
					if(ah != null)
					{
						if(LiteralKind.Null == ah.r())
						{
							m.Add(QueryHelper.ApplyEmptyValueRule(null, GetCachedBatchMode()));
						}
						else
						{
							m.Add(z.FormatDateValue(ah.N()));
						}
					}
					else
					{
						m.Add("NULL");
					}
					d.u(ab.GetName().ToLower(), y++);
				}
			}
			if(b != null)
			{
				foreach(ColumnDescriptor ak in b)
				{
					// Key positions start after the SET columns. Example: SET a=1, b=NULL with key
					// Id gives a 0, b 1 and Id 2, and each row's reader values are appended after
					// the SET literals.
					d.u((!StringUtil.uu(ak.GetBaseColumnName()))? ak.GetBaseColumnName():ak.GetNativeTypeName(), y++);
				}
			}
		}
		private void BuildValueSlots(ColumnCollection<NamedReference> a, ColumnDescriptor[] b, ColumnEncodings d, StringList2 m)
		{
			// Variant for ExecuteBulkUpdateWithValues. Only literal SET values are written in
			// place with m.r at their index, and computed SET columns are left unwritten so that
			// row values can fill those slots. Key columns get positions after the SET columns,
			// named by native type name rather than base name.
			int y = 0;
			if(a != null)
			{
				ValueParser2 z = this.ActiveConnection.GetImportTool();
				for(int ab = 0; ab < a.j(); ab++)
				{
					NamedReference ad = a.N(ab);
					d.u(ad.GetName().ToLower(), y++);
					if(! (ad.GetReferencedNode() is NamedExpression 
						|| ad.GetReferencedNode() is RoutineReference))
					{
						if(ad.GetReferencedNode() is ColumnReference)
						{
							throw CacheErrorFactory.W(ErrorCode.NotSupported, "SubQuery is not supported in a Update statement.");
						}
						LiteralValue ah = ad.GetValueType();
						if(ah != null)
						{
							if(LiteralKind.Null == ah.r())
							{
								m.r(ab, QueryHelper.ApplyEmptyValueRule(null, GetCachedBatchMode()));
							}
							else
							{
								m.r(ab, z.FormatDateValue(ah.N()));
							}
						}
						else
						{
							m.r(ab, "NULL");
						}
					}
				}
			}
			if(b != null)
			{
				foreach(ColumnDescriptor ak in b)
				{
					d.u(ak.GetNativeTypeName(), y++);
				}
			}
		}
		
		private ColumnCollection<NamedReference> RemoveKeyColumns(ColumnCollection<NamedReference> a, ColumnDescriptor[] b)
		{
			// Keeps the SET columns whose names match no IsSigned descriptor's base name under
			// StringSlice.F, and returns null when none are left. Callers compare counts before
			// and after this call to detect an attempt to set a key column.
			if(a == null)
			{
				return null;
			}

			ColumnCollection<NamedReference> d = new ColumnCollection<NamedReference>();
			foreach(NamedReference m in a)
			{
				string y = m.GetName();
				bool z = false;
				foreach(ColumnDescriptor ab in b)
				{
					z = ab.IsSigned() && StringSlice.F(y, ab.GetBaseColumnName());
					if(z)
					{
						break;
					}
				}
				if(!z)
				{
					d.Add(m);
				}
			}
			
			return d.j() != 0 ? d : null;
		}
		private DataReaderWrapper ExecuteBulkUpdate(DataReaderWrapper a, ColumnDescriptor[] b)
		{
			// Copies each key row, prefixed by the SET literals, into a temp table, then updates
			// the target from it in one statement.
			BulkRowsTable d = this.ActiveConnection.GetRowSetter();
			MappingSpec m = null;
			try
			{
                var modifiedColumns = a.pd();
				ColumnCollection<NamedReference> y = this.GetQuery().j().GetDefinitionColumns();
				// Unless AllowKeyColumnUpdate is on, an UPDATE that sets a key column is refused.
				// Example: SET Id=5, Name='x' with key Id leaves 1 of 2 columns, so the counts
				// differ and it throws.
				if(! this.ActiveConnection.GetBoolProperty(ConnectionFlag.AllowKeyColumnUpdate, false))
				{
					int z = y.j();
                    y = RemoveKeyColumns(y, modifiedColumns);
					if(this.GetQuery().Y() == OperationType.Update && (null == y || z != y.j()))
					{
						throw CacheErrorFactory.W(ErrorCode.NotSupported, "Unable to update the key column, the data source does not allow it to be updated.");
					}
				}
				ColumnDescriptor[] ab = SelectTableColumns(y, this.ActiveConnection.GetColumnsWithKeys(Target.j(), Target.L(), Target.M()));
				m = GetTempTable();
				MappingSpec ad = SqlHelpers.CreateTempCopy(m);
				d.CreateTable(m, ab);
				ValueParser2 ah = this.ActiveConnection.GetImportTool();
				ColumnEncodings ak = new ColumnEncodings();
				StringList2 am = new StringList2();
                BuildValueRow(y, modifiedColumns, ak, am);
				ValueList<object> ao = new ValueList<object>();
				int aq = 0;
				// Each row clones the template, keeping the shared SET literals, and appends the
				// reader's values in reader column order. The raw values are also kept in ao.
				while(a.pV())
				{
					ao.Clear();
					IStringList ar = StatementFactory.t();
					ar.HR(true);
					StringList2 at = (StringList2)am.Clone();
					for(int au = 0 ; au < a.pO() ; au ++)
					{
						object ax = a.ln(au);
						ao.Add(ax);
						string ay = ah.FormatDateValue(ax);
						at.Add(ay);
					}
					ar.Hw(ak);
					ar.HI(at);
					d.InsertRows(m, ar);
					aq++;
				}

				// If no row matched, an empty result is returned without any UPDATE.
				if(aq == 0)
				{
					return new ResultSetBuilder(this.ActiveConnection, null).WithRowLimit(0).GetCurrent();
				}

				bool bb = StringUtil.nk(this.ActiveConnection.GetPropertyValue(batchSetting), "BULK");
				// For exactly one row, unless the batch setting is "BULK", the temp table is
				// dropped and the row is updated directly. Its values collected in ao are passed
				// on so that ExecuteRowUpdates handles that row first.
				if(1 == aq && !bb)
				{
					d.DropTable(m);
					return ExecuteRowUpdates(a, ao, b);
				}
				
				return ExecuteBatch(QueryDefinition.i(BuildInsertSelect(y, modifiedColumns, ad)), null);
			}
			finally
			{
				// The temp table is dropped and d.Empty is called on every exit, including the
				// one-row fallback and exceptions.
				if(null != m)
				{
					d.DropTable(m);
				}
				d.Empty();
			}
		}
		private DataReaderWrapper ExecuteBulkUpdateWithValues(DataReaderWrapper a)
		{
			BulkRowsTable b = this.ActiveConnection.GetRowSetter();
			MappingSpec d = null;
			try
			{
				// Key descriptors come from the target's full column list here, not from the
				// reader, because this reader also carries computed values.
				ColumnDescriptor[] m = this.ActiveConnection.GetColumnsWithKeys(Target.j(), Target.L(), Target.M());
				ColumnDescriptor[] modifiedColumns = GetKeyDescriptors(m);
				ColumnCollection<NamedReference> y = this.GetQuery().j().GetDefinitionColumns();
				if(! this.ActiveConnection.GetBoolProperty(ConnectionFlag.AllowKeyColumnUpdate, false))
				{
					int z = y.j();
                    y = RemoveKeyColumns(y, modifiedColumns);
					if(this.GetQuery().Y() == OperationType.Update
						&& (null == y
						|| z != y.j()))
					{
						throw CacheErrorFactory.W(ErrorCode.NotSupported, "Unable to update the key column, the data source does not allow it to be updated.");
					}
				}
				ColumnDescriptor[] ab = SelectTableColumns(y, m);

				d = GetTempTable();
				MappingSpec ad = SqlHelpers.CreateTempCopy(d);
				b.CreateTable(d, ab);
				ValueParser2 ah = this.ActiveConnection.GetImportTool();
				ColumnEncodings ak = new ColumnEncodings();
				StringList2 am = new StringList2();
				// am.N receives the SET count plus the key count, matching the positions that
				// BuildValueSlots assigns.
				am.N((y == null ? 0 : y.j()) + modifiedColumns.Length);
                BuildValueSlots(y, modifiedColumns, ak, am);
				ValueList<object> ao = new ValueList<object>();
				int aq = 0;
				
				while(a.pV())
				{
					ao.Clear();
					IStringList ar = StatementFactory.t();
					ar.HR(true);
					StringList2 at = (StringList2)am.Clone();
					int au = 0, ax = 0;
					object ay;
					// Reader values fill the template left to right, skipping slots that already
					// hold a literal. Example: with computed a, literal b and key Id, the reader
					// row (v1, 7) goes into slot 0, skips b's slot 1, and goes into slot 2.
					for( ; ax < a.pO() ; ax ++)
					{
						ay = a.ln(ax);
						ao.Add(ay);
						string ba = ah.FormatDateValue(ay);
						object bb = at.o(au);
						while(!(bb == null))
						{
							++au;
							bb = at.o(au);
						}
						at.r(au, QueryHelper.ApplyEmptyValueRule(ba, GetCachedBatchMode()));
						++au;
					}
					ar.Hw(ak);
					ar.HI(at);
					b.InsertRows(d, ar);
					aq++;
				}

				if( aq == 0)
				{
					return new ResultSetBuilder(this.ActiveConnection, null).WithRowLimit(0).GetCurrent();
				}

				// A single row always falls back to ExecuteParameterUpdates here, whatever the
				// batch setting.
				if(1 == aq)
				{
					b.DropTable(d);
					return ExecuteParameterUpdates(a, ao);
				}
				
				return ExecuteBatch(QueryDefinition.i(BuildInsertSelect(y, modifiedColumns, ad)), null);
			}
			finally
			{
				if(null != d)
				{
					b.DropTable(d);
				}
				b.Empty();
			}
		}
		private ColumnDescriptor[] GetKeyDescriptors(ColumnDescriptor[] a)
		{
			// Keeps only the descriptors for which IsSigned holds, in their original order.
			ColumnMapping b = new ColumnMapping();
			for(int d = 0 ; d < a.Length ; d ++)
			{
				ColumnDescriptor m = a[d];
				if(m.IsSigned())
				{
					b.F(m);
				}
			}
			ColumnDescriptor[] y = (ColumnDescriptor[])b.F();
			return y;
		}
		private DataReaderWrapper ExecuteRowUpdates(DataReaderWrapper a, ValueList<object> b, ColumnDescriptor[] d)
		{
			// Issues one UPDATE per key row. Per-row failures do not stop the loop, each outcome
			// is saved to BulkRowsTable.ResultTableName, and the first error is rethrown after
			// every row has run.
			ColumnDescriptor[] m = a.pd();
			ColumnCollection<NamedReference> y = this.GetQuery().j().GetDefinitionColumns();
			bool z = this.ActiveConnection.GetBoolProperty(ConnectionFlag.AllowKeyColumnUpdate, false);
			if(! z)
			{
				int ab = y.j();
				y = RemoveKeyColumns(y, m);
				if(this.GetQuery().Y() == OperationType.Update && (null == y || ab != y.j()))
				{
					throw CacheErrorFactory.W(ErrorCode.InvalidOperation, "Unable to update the key column, the data source does not allow it to be updated.");
				}
			}
			string ad = BuildKeyFilter(y);
			int ah = 0;
			CommandParameters ak = this.Parameters;
			ValueList<object[]> am = new ValueList<object[]>();
			// A row already read by the bulk path is processed first.
			if(b != null && b.lK() > 0)
			{
				am.Add(b.A());
			}
			while(a.pV())
			{
				object[] aq = new object[m.Length];
				for(int ar = 0 ; ar < m.Length ; ar ++)
				{
					aq[ar] = a.ln(ar);
				}
				am.Add(aq);
			}
			this.SetBatchParameters(d);
			System.Exception at = null;
			for(int au = 0 ; au < am.lK() ; au ++)
			{
				TextBuilder ax = new TextBuilder(ad).ZT(" WHERE ");
				CommandParameters ay = new CommandParameters();
				// Key parameters are numbered after the statement's own. With 2 existing
				// parameters, the first non-null key value becomes @3.
				int ba = ak.j() + 1;
				foreach(DbParameter2 bb in ak)
				{
					ay.Add(bb);
				}
				string bc = "";
				// Key columns are qualified by Target's v() name when it is non-empty, otherwise
				// by its M() name.
				if(!StringUtil.uu(Target.v()))
				{
					bc = "[" + jsD.h(Target.v(), "[", "]") + "].";
				}
				else if(! StringUtil.uu(Target.M()))
				{
					bc = "[" + jsD.h(Target.M(), "[", "]") + "].";
				}
				object[] bd = am.RX(au);
				for(int bf = 0 ; bf < a.pO() ; bf ++)
				{
					object bg = bd[bf];
					if(bf > 0)
					{
						ax.ZT(" AND ");
					}
					ax.ZT(bc);
					ax.ZT("[").ZT(jsD.h((!StringUtil.uu(m[bf].GetBaseColumnName()))? m[bf].GetBaseColumnName():m[bf].GetNativeTypeName(), "[", "]")).ZT("]");
					// A null key becomes IS NULL because an equality with a NULL parameter would
					// not match.
					if(bg == null)
					{
						ax.ZT(" IS NULL");
					}
					else
					{
						string bh = (ba++).ToString();
						DbParameter2 bi = new DbParameter2(bh, m[bf].GetColumnSize(), bg);
						ay.Add(bi);
						ax.ZT("=").ZT("@" + bh);
					}
				}
				string be = ax.ToString();
				int bk = 0;
				DataReaderWrapper result = null;
				System.Exception rowError = null;
				try
				{
					result = this.ExecuteParameterized(QueryDefinition.i(be), ay);
					bk = result.pU();
					// Negative affected counts add 0 to the total.
					ah += (bk < 0)?0:bk;
				}
				catch(System.Exception bm)
				{
					rowError = bm;
					if(at == null)
					{
						at = bm;
					}
				}
				finally
				{
					if(result != null)
					{
						result.pK();
					}
				}
				BulkRowsTable bn = this.ActiveConnection.GetRowSetter();
				StringList2 bo = new StringList2();
				// Record layout: a success flag, two error fields and an empty slot, then the
				// affected count. On success it is followed by the descriptor cache values for
				// each requested column.
				if(rowError == null)
				{
					bo.Add("true");
					bo.Add(null);
					bo.Add(null);
					bo.Add(null);
					bo.Add(StringUtil.Gs(bk));
				}
				else
				{
					bo.Add("false");
					bo.Add((rowError is CodedException)?ExceptionFactory.fL((CodedException)rowError):null);
					bo.Add(ExceptionFactory.L((EvdeFen.Sql.ErrorRecord)null, rowError));
					bo.Add(null);
					bo.Add(StringUtil.Gs(bk));
				}
				
				// Extra values are added only when the row succeeded, changed at least one row,
				// and columns were requested.
				if(rowError == null && bk > 0 && d != null && d.Length > 0)
				{
					ValueList<IStringList> bp = this.ActiveConnection.GetDescriptorCache().u();
					if(bp != null && bp.lK() > 0)
					{
						for(int bq = 0 ; bq < d.Length ; bq ++)
						{
							string br = bp.RX(0).Hg(d[bq].GetNativeTypeName());
							bo.Add(br);
						}
					}
				}
				bn.SaveRecord(BulkRowsTable.ResultTableName, bo);
			}
			this.ActiveConnection.GetDescriptorCache().C(true);
			if(at != null)
			{
				throw at;
			}
			
			// ah, the summed affected count, is passed to WithRowLimit.
			return new ResultSetBuilder(this.ActiveConnection, null).WithRowLimit(ah).GetCurrent();
		}
		private DataReaderWrapper ExecuteParameterUpdates(DataReaderWrapper a, ValueList<object> b)
		{
			// Rewrites each computed SET value as a numbered parameter and renders one UPDATE
			// against Target. Each row then binds its leading values to those parameters and its
			// remaining key values as WHERE equalities, following the column order of
			// SelectRowsWithValues.
			ColumnDescriptor[]  d = this.ActiveConnection.GetColumnsWithKeys(Target.j(), Target.L(), Target.M());
			ColumnDescriptor[] m = GetKeyDescriptors(d);
			ColumnCollection<NamedReference> y = this.GetQuery().j().GetDefinitionColumns();
			bool z = this.ActiveConnection.GetBoolProperty(ConnectionFlag.AllowKeyColumnUpdate, false);
			if(! z)
			{
				int ab = y.j();
				y = RemoveKeyColumns(y, m);
				if(this.GetQuery().Y() == OperationType.Update && (null == y || ab != y.j()))
				{
					throw CacheErrorFactory.W(ErrorCode.InvalidOperation, "Unable to update the key column, the data source does not allow it to be updated.");
				}
			}

			ColumnMapping ad = new ColumnMapping(d);
			ColumnMapping ah = new ColumnMapping();
			CommandParameters ak = this.Parameters;
			// SET parameters are numbered after the statement's existing ones. With 2 existing
			// parameters and computed SET a, b, they become @3 and @4.
			int am = ak.j() + 1;
			ColumnCollection<NamedReference> ao = new ColumnCollection<NamedReference>();
			for(int aq = 0 ; y != null && aq < y.j() ; aq ++)
			{
				NamedReference ar = y.N(aq);
				if(ar.GetReferencedNode() is NamedExpression || ar.GetReferencedNode() is RoutineReference)
				{
					RowMatch at = new RowMatch("@" + am, null);
					am ++;
					NamedExpression au = new NamedExpression(ar.GetOwner(), ar.GetName(), ar.GetAlias(), at, ar.IsDelimited());
					ao.Add(au);
					// ah collects descriptors in value order, computed SET columns first and then
					// key descriptors, so the same index into a row finds the matching descriptor.
					// A computed column missing from the target aborts before any SQL runs.
					int ax = ad.M(ar.GetName(), ar.GetName());
					if(ax == -1)
					{
						throw CacheErrorFactory.W(ErrorCode.InvalidOperation, "The column [{0}] does not exist.", ar.GetName());
					}
					ah.F(ad.o(ax));
				}
				else
				{
					ao.Add(ar);
				}
			}
			CodeContext ay = CodeContext.N();
			QueryBlock ba = new QueryBlock(null);
			ba.SetIdentifier(Target);
			ba.ApplyColumns(ao);
			string bb = ay.bH(ba);
			for(int bc = 0 ; bc < m.Length ; bc ++)
			{
				ah.F(m[bc]);
			}
			int bf = 0;
			ValueList<object[]> bg = new ValueList<object[]>();
			if(b != null && b.lK() > 0)
			{
				bg.Add(b.A());
			}
			while(a.pV())
			{
				object[] bi = new object[a.pd().Length];
				for(int bj = 0 ; bj < a.pd().Length ; bj ++)
				{
					bi[bj] = a.ln(bj);
				}
				bg.Add(bi);
			}

			for(int bk = 0; bk < bg.lK(); bk++)
			{
				TextBuilder bl = new TextBuilder(bb).ZT(" WHERE ");
				CommandParameters bm = new CommandParameters();
				// Numbering restarts at the same value for every row, so the SET values bind to
				// the names already in the rendered text. bo is the count of computed columns.
				int bn = ak.j() + 1;
				int bo = am - ak.j() - 1;
				foreach(DbParameter2 bp in ak)
				{
					bm.Add(bp);
				}
				object[] bq = bg.RX(bk);
				for(int br = 0 ; br < bo ; br ++)
				{
					object bs = bq[br];
					string bt = (bn++).ToString();
					DbParameter2 bu = new DbParameter2(bt, ah.o(br).GetColumnSize(), bs);
					bm.Add(bu);
				}
				for(int bv = bo ; bv < a.pO() ; bv ++)
				{
					object bw = bq[bv];
					if(bv > bo)
					{
						bl.ZT(" AND ");
					}
					// Key predicates use the schema name as a prefix when present and IS NULL for
					// null values, with numbering continuing after the SET parameters.
					if(! StringUtil.uu(ah.o(bv).GetSchemaName()))
					{
						bl.ZT("[").ZT(jsD.h(ah.o(bv).GetSchemaName(), "[", "]")).ZT("]" + ".");
					}
					bl.ZT("[").ZT(jsD.h(ah.o(bv).GetNativeTypeName(), "[", "]")).ZT("]");
					if(bw == null)
					{
						bl.ZT(" IS NULL");
					}
					else
					{
						string bx = (bn ++).ToString();
						DbParameter2 by = new DbParameter2(bx, ah.o(bv).GetColumnSize(), bw);
						bm.Add(by);
						bl.ZT("=").ZT("@" + bx);
					}
				}
				string bz = bl.ToString();
				DataReaderWrapper cu = null;
				try
				{
					cu = this.ExecuteParameterized(QueryDefinition.i(bz), bm);
					// Affected counts are summed as returned. Unlike ExecuteRowUpdates, an
					// exception here stops the loop.
					bf += cu.pU();
				}
				finally
				{
					if(cu != null)
					{
						cu.pK();
					}
				}
			}
			return new ResultSetBuilder(this.ActiveConnection, null).WithRowLimit(bf).GetCurrent();
		}
	}
}
