/*
 * Rewrites select statements before execution so that tables with declared relations get an extra
 * condition drawn from a related table, a connection property or fixed values. uI calls
 * InjectRelations, which gathers every select node through SelectCollector and runs ApplyRelations
 * for each select's table and joins. ApplyRelations records the select's Equal and IN comparisons
 * in conditions, gets relations from the CreateRelations hook, drops those whose column the query
 * already restricts, classifies the rest and hands each to FilterInjector. FilterInjector builds a
 * small SELECT text, parses it and ANDs its condition into the matching WHERE. conditions and
 * relationLimits are shared across the statement and reset afterwards.
 */
using System;

namespace eg220n {
internal partial class RelationalDataSource : cqX {
	/// <summary>
	/// The constructor casts the provider to cqP, so any other provider type fails there with
	/// InvalidCastException.
	/// </summary>
	protected internal cqP connection;

	public RelationalDataSource(cnP provider, cSc source) :base(provider, source) {
		connection = (cqP) provider;
	}

	/// <summary>
	/// Collected comparisons of the current select. Each is keyed by ConditionKey when the column
	/// is qualified, or by the lower-cased bare column otherwise.
	/// </summary>
	protected internal bhw<string, aSh> conditions = new bhw<string, aSh>();
	/// <summary>
	/// Per-table cap on injected relations, keyed by the lower-cased table name. A table missing
	/// from this map gets a cap of 1.
	/// </summary>
	protected internal bhw<string, int> relationLimits = new bhw<string, int>();
	/// <summary>
	/// When true, CollectConditions ignores non-AND logical nodes entirely, so a column compared
	/// only inside an OR does not count as restricted.
	/// </summary>
	public bool andConditionsOnly = false;

	/// <summary>
	/// Injection is skipped when clS.K returns true for this connection and command. Otherwise it
	/// works on the statement from command.mC() before base.uI runs.
	/// </summary>
	public override chI uI(cnu command, EGw behavior, int options) {
		chI result;
		EGI statement = command.mC();
		bool needsRelations = !clS.K(connection, command);
		if (needsRelations) {
			InjectRelations(statement);
		}
		result = base.uI(command, behavior, options);
		return result;
	}

	public virtual void InjectRelations(EGI statement) {
		// Non-select statements pass through untouched.
		bool isSelect = statement.M().M() == EqR.Select;
		if (isSelect) {
			SelectCollector collector = new SelectCollector(statement.M());
			EDh<ERR> selects = collector.Collect();
			bZl<ERR> selectIterator = selects.R();
			try {
				while (selectIterator.MoveNext()) {
					ERR select = selectIterator.Current;
					// Reset for each select, so a comparison in one select never suppresses a
					// relation in another.
					conditions = new bhw<string, aSh>();
					// ERV nodes and selects without a table are skipped. The main table and each
					// join are handled unless a() marks them, and all of them share the conditions
					// collected for this select.
					bool hasTable = !(select is ERV) && select.XG() != null;
					if (hasTable) {
						bool isSubQuery = select.XG().a();
						if (!isSubQuery) {
							ApplyRelations(select, select.XG().x(), select.XG().i());
						}
						EIS<Eoo> joins = select.PP().Q();
						try {
							while (joins.MoveNext()) {
								Eoo join = joins.Current;
								bool joinIsSubQuery = join.R().a();
								if (!joinIsSubQuery) {
									ApplyRelations(select, join.R().x(), join.R().i());
								}
							}
						} finally {
							bool noJoins = joins == null;
							if (!noJoins) {
								((System.IDisposable) joins).Dispose();
							}
						}
					}
				}
			} finally {
				bool noSelects = selectIterator == null;
				if (!noSelects) {
					((System.IDisposable) selectIterator).Dispose();
				}
			}
			// Both maps are cleared once the statement is done, so nothing carries into the next
			// command.
			conditions = new bhw<string, aSh>();
			relationLimits = new bhw<string, int>();
		}
	}

	/// <summary>
	/// Order matters: conditions must be collected before LimitRelations checks them, and each Kind
	/// must be set before FilterInjector reads it. Only the first Values or SubQuery relation is
	/// kept, every SelfFilter and Property relation is kept, and None is dropped. For example,
	/// [Values A, SubQuery B, Property C] leaves A and C.
	/// </summary>
	public virtual void ApplyRelations(ERR select, string tableName, string alias) {
		bool hasWhere = select.Pk() != null;
		if (hasWhere) {
			this.CollectConditions(select.Pk(), alias);
		}
		EDh<RelationInfo> relations = GetRelations(tableName, alias);
		bool hasRelations = relations != null && relations.Xb() > 0;
		if (hasRelations) {
			relations = LimitRelations(tableName, alias, relations);
			int listCount = 0;
			EDh<RelationInfo> selected = new EDh<RelationInfo>();
			bZl<RelationInfo> iterator = relations.R();
			try {
				while (iterator.MoveNext()) {
					RelationInfo relation = iterator.Current;

					RelationKind kind = GetKind(relation, connection);
					relation.Kind = kind;
					bool isList = kind == RelationKind.Values || kind == RelationKind.SubQuery;
					if (isList) {
						bool first = listCount == 0;
						if (first) {
							selected.Add(relation);
						}
						listCount++;
					} else {
						bool usable = kind != RelationKind.None;
						if (usable) {
							selected.Add(relation);
						}
					}
				}
			} finally {
				bool noIterator = iterator == null;
				if (!noIterator) {
					((System.IDisposable) iterator).Dispose();
				}
			}
			iterator = selected.R();
			try {
				while (iterator.MoveNext()) {
					RelationInfo relation = iterator.Current;

					// A relation with FilterColumns gets a WHERE clause built from the query's own
					// comparisons on those columns, which BuildCondition later substitutes as {4}.
					// If no comparison matches, Filter keeps its previous value.
					bool hasFilterColumns = relation.FilterColumns.Length > 0;
					if (hasFilterColumns) {
						string[] filterColumns = relation.FilterColumns;
						string filter = this.BuildFilter(select.Pk(), filterColumns, relation.ColumnMap());
						bool noFilter = cwn.sH(filter);
						if (!noFilter) {
							relation.Filter = "WHERE " + filter;
						}
					}
					// A new injector is created per relation, and each adds its own AND term.
					new FilterInjector(connection, tableName, alias, relation).Apply(select);
				}
			} finally {
				bool noIterator = iterator == null;
				if (!noIterator) {
					((System.IDisposable) iterator).Dispose();
				}
			}
		}
	}

	/// <summary>
	/// Keeps only comparisons between one of the given columns and an EqJ literal, in either order,
	/// and combines them through AND nodes only; OR and other nodes give empty text. With columns
	/// [Name], Name = 'a' AND Other = 'b' yields only the text for Name = 'a', unparenthesized
	/// because the other side is empty. A null expression yields empty text.
	/// </summary>
	private string BuildFilter(EID expression, string[] columns, bhw<string, string> columnMap) {
		string filter;
		aKa builder = new aKa();
		bool isAnd = expression is EIl && ((EIl) expression).c() == Eou.And;
		if (isAnd) {
			EIl logical = (EIl) expression;
			// The recursive calls pass the column map on, so it is applied to comparisons at every
			// depth of the expression.
			string left = this.BuildFilter(logical.N(), columns, columnMap);
			string right = this.BuildFilter(logical.Y(), columns, columnMap);
			bool oneSided = cwn.sH(left) || cwn.sH(right);
			if (!oneSided) {
				builder.Ey("(").Ey(left).Ey(" ").Ey(logical.c()).Ey(" ").Ey(right).Ey(")");
			} else {
				bool noLeft = cwn.sH(left);
				if (!noLeft) {
					builder.Ey(left);
				} else {
					builder.Ey(right);
				}
			}
		} else {
			bool isComparison = expression is EIu;
			if (isComparison) {
				EIu comparison = (EIu) expression;
				foreach (string column in columns) {
					bool leftIsColumn = comparison.e() is Eow && cwn.@is(((Eow) comparison.e()).K(), column);
					if (leftIsColumn) {
						bool rightIsLiteral = comparison.s() is EqJ;
						if (rightIsLiteral) {
							// The literal is quote-escaped, and the column name goes through the
							// relation's column map.
							builder.Ey(this.MapColumn(((Eow) comparison.e()).K(), columnMap)).Ey(" ").Ey(comparison.M()).Ey(" '").Ey(EscapeLiteral(((EqJ) comparison.s()).M())).Ey("'");
						}
					} else {
						bool rightIsColumn = comparison.s() is Eow && cwn.@is(((Eow) comparison.s()).K(), column);
						if (rightIsColumn) {
							bool leftIsLiteral = comparison.e() is EqJ;
							if (leftIsLiteral) {
								builder.Ey("'").Ey(EscapeLiteral(((EqJ) comparison.e()).M())).Ey("' ").Ey(comparison.M()).Ey(" ").Ey(this.MapColumn(((Eow) comparison.s()).K(), columnMap));
							}
						}
					}
				}
			}
		}
		filter = builder.ToString();
		return filter;
	}

	/// <summary>
	/// Overload with no column map, so column names are written unchanged.
	/// </summary>
	private string BuildFilter(EID expression, string[] columns) {
		string filter = "";
		filter = this.BuildFilter(expression, columns, null);
		return filter;
	}

	/// <summary>
	/// Doubles single quotes so the value stays one SQL string literal: it's becomes it''s. Null
	/// stays null.
	/// </summary>
	private static string EscapeLiteral(object value) {
		string text = value == null ? null : value.ToString();
		return text == null ? null : text.Replace("'", "''");
	}

	/// <summary>
	/// Doubles braces so that a brace inside a value is not mixed up with the {0} to {4}
	/// placeholders of the condition text.
	/// </summary>
	private static string EscapeBraces(string value) {
		return value == null ? null : value.Replace("{", "{{").Replace("}", "}}");
	}

	/// <summary>
	/// Returns the name as given when the map is null, when g() is 0, or when the name is not a
	/// key.
	/// </summary>
	private string MapColumn(string column, bhw<string, string> columnMap) {
		string mapped;
		bool noMap = columnMap == null || columnMap.g() == 0;
		if (noMap) {
			mapped = column;
		} else {
			mapped = columnMap.ContainsKey(column) ? columnMap.D(column) : column;
		}
		return mapped;
	}

	/// <summary>
	/// Records comparisons whose operator IsSupportedOperator accepts, with a column on one side
	/// and a value with a non-null Pl() on the other. It walks AND nodes, other logical nodes
	/// unless andConditionsOnly is set, and EIy wrappers. It returns false on every path, and its
	/// callers ignore the result.
	/// </summary>
	public virtual bool CollectConditions(EID expression, string alias) {
		bool isLogical = expression is EIl;
		if (isLogical) {
			EIl logical = (EIl) expression;
			bool skip = this.andConditionsOnly && !(logical.c() == Eou.And);
			if (!skip) {
				this.CollectConditions(logical.N(), alias);
				this.CollectConditions(logical.Y(), alias);
			}
		} else {
			bool isWrapped = expression is EIy;
			if (isWrapped) {
				bool wrapped = this.CollectConditions(((EIy) expression).V(), alias);
				return wrapped;
			}
			bool isComparison = expression is EIu;
			if (isComparison) {
				EIu comparison = (EIu) expression;
				Enc op = comparison.j();
				bool supported = this.IsSupportedOperator(op);
				if (supported) {
					Eow column = null;
					EID value = null;
					bool leftIsColumn = comparison.e() is Eow;
					if (leftIsColumn) {
						column = (Eow) comparison.e();
						value = comparison.s();
					} else {
						bool rightIsColumn = comparison.s() is Eow;
						if (rightIsColumn) {
							column = (Eow) comparison.s();
							value = comparison.e();
						}
					}
					bool incomplete = column == null || value == null || value.Pl() == null;
					if (!incomplete) {
						ERZ table = column.PC();
						aSh condition = new aSh();
						condition.p(column.K());
						condition.f(value.Pl().i((string) null));
						condition.c(table);
						condition.w(op);
						// A qualified column is keyed together with an alias or name taken from
						// its table. An unqualified one is keyed by its lower-cased name, which
						// HasCondition tries as a fallback.
						bool hasTable = table != null;
						if (hasTable) {
							alias = cwn.ir(cwn.ir(table.i(), table.x()), alias);
							conditions.K(this.ConditionKey(alias, condition.j()), condition);
						} else {
							conditions.K(condition.j().ToLower(), condition);
						}
					}
				}
			}
		}
		bool result = false;
		return result;
	}

	/// <summary>
	/// Virtual, so a subclass may count further operators as restricting a column.
	/// </summary>
	public virtual bool IsSupportedOperator(Enc op) {
		bool supported = op == Enc.Equal || op == Enc.In;
		return supported;
	}

	/// <summary>
	/// An empty alias gives just the column, while alias e and column calendarid give e.calendarid;
	/// both forms pass through cwn.sM.
	/// </summary>
	protected internal virtual string ConditionKey(string alias, string column) {
		column = cwn.ir(column, "");
		string key = cwn.sM(cwn.sH(alias) ? column : alias + "." + column);
		return key;
	}

	/// <summary>
	/// Tries the alias-qualified key first, then the bare column. A hit counts only when its f() is
	/// null or its i() matches this alias.
	/// </summary>
	protected internal bool HasCondition(string alias, string column) {
		bool found;
		column = cwn.ir(column, "").ToLower();
		aSh condition = conditions.D(this.ConditionKey(alias, column));
		bool missing = condition == null;
		if (missing) {
			condition = conditions.D(column);
		}
		missing = condition == null;
		if (missing) {
			found = false;
		} else {
			found = condition.f() == null || cwn.@is(condition.f().i(), alias);
		}
		return found;
	}

	/// <summary>
	/// Hook that receives the alias; the default ignores it.
	/// </summary>
	public virtual EDh<RelationInfo> GetRelations(string tableName, string alias) {
		EDh<RelationInfo> relations;
		relations = this.CreateRelations(tableName);
		return relations;
	}

	/// <summary>
	/// The default null means there are no relations, so ApplyRelations only collects conditions.
	/// Subclasses override this hook.
	/// </summary>
	public virtual EDh<RelationInfo> CreateRelations(string tableName) {
		EDh<RelationInfo> relations = null;
		return relations;
	}

	/// <summary>
	/// Checked in this order: a missing ReferencedTable gives SelfFilter, and a PropertyName with a
	/// connection value from Jb gives Property. Any Values give Values, a ReferencedColumn gives
	/// SubQuery, and anything else gives None.
	/// </summary>
	private static RelationKind GetKind(RelationInfo relation, cqP conn) {
		RelationKind kind;
		bool noTable = cwn.sH(relation.ReferencedTable);
		if (noTable) {
			kind = RelationKind.SelfFilter;
		} else {
			bool hasProperty = relation.PropertyName != null && !cwn.sH(conn.Jb(relation.PropertyName));
			if (hasProperty) {
				kind = RelationKind.Property;
			} else {
				bool hasValues = relation.Values != null && relation.Values.Length > 0;
				if (hasValues) {
					kind = RelationKind.Values;
				} else {
					bool hasColumn = !cwn.sH(relation.ReferencedColumn);
					if (hasColumn) {
						kind = RelationKind.SubQuery;
					} else {
						kind = RelationKind.None;
					}
				}
			}
		}
		return kind;
	}

	/// <summary>
	/// The first pass counts relations whose column the query already restricts; these count toward
	/// the cap but are never returned. The second pass adds unrestricted relations while the count
	/// is under the cap. With the default cap of 1, WHERE CalendarId = 'x' leaves nothing to
	/// inject, while a query without that comparison gets the CalendarId relation.
	/// </summary>
	private EDh<RelationInfo> LimitRelations(string tableName, string alias, EDh<RelationInfo> relations) {
		EDh<RelationInfo> limited = new EDh<RelationInfo>();
		int count = 0;
		int limit = this.relationLimits.ContainsKey(tableName.ToLower()) ? this.relationLimits.D(tableName.ToLower()) : 1;
		bZl<RelationInfo> iterator = relations.R();
		try {
			while (iterator.MoveNext()) {
				RelationInfo relation = iterator.Current;

				bool filtered = this.HasCondition(alias, relation.Column);
				if (filtered) {
					count++;
				}
			}
		} finally {
			bool noIterator = iterator == null;
			if (!noIterator) {
				((System.IDisposable) iterator).Dispose();
			}
		}
		iterator = relations.R();
		try {
			while (iterator.MoveNext()) {
				RelationInfo relation = iterator.Current;

				bool filtered = this.HasCondition(alias, relation.Column);
				bool take = !filtered && count < limit;
				if (take) {
					limited.Add(relation);
					count++;
				}
			}
		} finally {
			bool noIterator = iterator == null;
			if (!noIterator) {
				((System.IDisposable) iterator).Dispose();
			}
		}
		EDh<RelationInfo> result = limited;
		return result;
	}

	/// <summary>
	/// Visitor that ANDs one relation's condition into the WHERE of the node that names the
	/// relation's table and alias, at most once per node.
	/// </summary>
	private sealed class FilterInjector : chX {

	private readonly string tableName;
	private readonly cqP connection;
	private readonly string alias;
	private readonly RelationInfo relation;
	/// <summary>
	/// Set when a visited table is marked by a(); the next JJ call is then skipped.
	/// </summary>
	private bool skipNext = false;
	private EDh<ERZ> tables = new EDh<ERZ>();
	/// <summary>
	/// Inner selects of the IN conditions this injector added. Visiting them is refused, so the
	/// added subquery is not itself rewritten.
	/// </summary>
	private readonly EDh<EnZ> injected = new EDh<EnZ>();
	private bool applied;
		public FilterInjector(cqP conn, string table, string tableAlias, RelationInfo info) {
			this.connection = conn;
			this.tableName = table;
			this.alias = tableAlias;
			this.relation = info;
		}

		/// <summary>
		/// Any exception from the walk is rethrown as cXD.
		/// </summary>
		public void Apply(EnZ node) {
			try {
				this.JJ(node);
			} catch (System.Exception ex) {
				throw new cXD("", cwn.aF(ex));
			}
		}

		protected override bool JJ(EnZ node) {
			bool result;
			bool skip = this.skipNext;
			if (skip) {
				this.skipNext = false;
				result = false;
			} else {
				// Reset for each node, so a match is judged only against the tables recorded since
				// then.
				this.applied = false;
				this.tables = new EDh<ERZ>();
				bool alreadyInjected = this.injected.Contains(node);
				if (alreadyInjected) {
					result = false;
				} else {
					result = base.JJ(node);
				}
			}
			return result;
		}

		protected override ERZ JI(ERZ table) {
			this.skipNext = table.a();
			bool keep = !this.skipNext;
			if (keep) {
				this.tables.Add(table);
			}
			ERZ result = base.JI(table);
			return result;
		}

		/// <summary>
		/// Acts only in the Where clause, once per node, and only when a recorded table matches.
		/// WHERE Summary = 'x' becomes Summary = 'x' AND the built term, and a missing WHERE
		/// becomes the built term alone.
		/// </summary>
		protected override EIq JI(EIq condition) {
			EIq result;
			bool skip = this.dup != EnK.Where || this.applied;
			if (!skip) {
				bool matches = this.ReferencesTable();
				if (matches) {
					this.applied = true;
					EIq extra = this.BuildCondition();
					bool isIn = extra is EIV;
					if (isIn) {
						this.injected.Add(((EIV) extra).e());
					}
					condition = condition == null ? extra : new EIl(condition, Eou.And, extra);
				}
			}
			result = base.JI(condition);
			return result;
		}

		/// <summary>
		/// The table name and alias must both match the ones given to the injector.
		/// </summary>
		private bool ReferencesTable() {
			bool found = false;
			bZl<ERZ> iterator = this.tables.R();
			try {
				while (iterator.MoveNext()) {
					ERZ table = iterator.Current;

					found |= cwn.@is(table.x(), this.tableName) && cwn.@is(table.i(), this.alias);
				}
			} finally {
				bool noIterator = iterator == null;
				if (!noIterator) {
					((System.IDisposable) iterator).Dispose();
				}
			}
			bool result = found;
			return result;
		}

		/// <summary>
		/// The template depends on Kind, with {0} from the alias or table, {1} Column, {2}
		/// ReferencedTable, {3} ReferencedColumn and {4} from Filter. For the CalendarId relation
		/// to Calendars.Id, a SubQuery, the text reads IN (SELECT [Calendars].[Id] FROM [Calendars]
		/// ...). The text is parsed, its aliases are resolved and schemas attached, and the parsed
		/// select's Pk() is returned.
		/// </summary>
		private EIq BuildCondition() {
			string text;
			aKa builder = new aKa();
			bool noAlias = cwn.sH(this.alias);
			string source = noAlias ? "[" + this.tableName + "]" : "[" + this.tableName + "] AS [" + this.alias + "]";
			bool isSelfFilter = this.relation.Kind == RelationKind.SelfFilter;
			if (isSelfFilter) {
				builder.Ey("Select * From ").Ey(source).Ey(" {4}");
			} else {
				bool isProperty = this.relation.Kind == RelationKind.Property;
				if (isProperty) {
					builder.Ey("Select * From ").Ey(source).Ey(" WHERE [{0}].[{1}] = '").Ey(EscapeBraces(EscapeLiteral(this.connection.Jb(this.relation.PropertyName)))).Ey("'");
				} else {
					bool isValues = this.relation.Kind == RelationKind.Values;
					if (isValues) {
						builder.Ey("Select * From ").Ey(source).Ey(" WHERE [{0}].[{1}] IN (");
						for (int index = 0; index < this.relation.Values.Length; index++) {
							string separator = index == 0 ? "" : ",";
							builder.Ey(separator).Ey("'").Ey(EscapeBraces(EscapeLiteral(this.relation.Values[index]))).Ey("'");
						}
						builder.Ey(")");
					} else {
						bool isSubQuery = this.relation.Kind == RelationKind.SubQuery;
						if (isSubQuery) {
							builder.Ey("Select * From ").Ey(source).Ey(" WHERE [{0}].[{1}] IN (SELECT [{2}].[{3}] FROM [{2}] {4})");
						}
					}
				}
			}
			text = builder.ToString();
			string query = cwn.by(text, new string[] {
				cwn.ir(this.alias, this.tableName),
				this.relation.Column,
				this.relation.ReferencedTable,
				this.relation.ReferencedColumn,
				cwn.ir(this.relation.Filter, "")
			});
			ERD statement = ERD.M(query);
			statement.Q(EnD.M(new string[] {
				"ResolveTableAlias"
			}), new cya(this.connection));
			new clD(this.connection).JJ(statement);
			this.ResolveSchemas(statement);
			EIq result = statement.a().Pk();
			return result;
		}

		/// <summary>
		/// Follows the source chain from FI() through CW() to the first Ehq and reads columns for
		/// every table in the parsed statement, keyed by table name, then stops. Lookup errors are
		/// swallowed, and clf runs with whatever was gathered, possibly nothing.
		/// </summary>
		private void ResolveSchemas(ERD statement) {
			cSc source = this.connection.FI();
			bhw<string, cVG> schemas = new bhw<string, cVG>();
			while (source != null) {
				bool isSchemaSource = source is Ehq;
				if (isSchemaSource) {
					try {
						Ehq schemaSource = new Ehq(this.connection, (Ehs) null);
						EIT<ERZ> tableList = EqT.i(statement.R());
						EIS<ERZ> iterator = tableList.Q();
						try {
							while (iterator.MoveNext()) {
								ERZ table = iterator.Current;
								Eyh[] columns = schemaSource.uy(table.e(), table.V(), table.x());
								bool hasColumns = columns != null;
								if (hasColumns) {
									schemas.K(table.x(), new cVG(columns));
								}
							}
						} finally {
							bool noIterator = iterator == null;
							if (!noIterator) {
								((System.IDisposable) iterator).Dispose();
							}
						}
					} catch (System.Exception) {
					}
					break;
				}
				source = source.CW();
			}
			new clf(this.connection, schemas).JJ(statement);
		}
	}
	/// <summary>
	/// Records every ERR node reached during the walk, nested ones included, in visit order.
	/// Exceptions are rethrown as cXD.
	/// </summary>
	private sealed class SelectCollector : chX {
	private readonly ERD statement;
	private readonly EDh<ERR> selects = new EDh<ERR>();
		public SelectCollector(ERD root) {
			this.statement = root;
		}

		protected override bool JJ(EnZ node) {
			bool result;
			bool isSelect = node is ERR;
			if (isSelect) {
				this.selects.Add((ERR) node);
			}
			result = base.JJ(node);
			return result;
		}

		public EDh<ERR> Collect() {
			try {
				this.JJ(this.statement);
			} catch (System.Exception ex) {
				throw new cXD("", cwn.aF(ex));
			}
			EDh<ERR> result = this.selects;
			return result;
		}
	}

	/// <summary>
	/// One relation from Column on the queried table to ReferencedColumn on ReferencedTable.
	/// ApplyRelations fills in Kind. Empty FilterColumns means no filter is built, and the short
	/// constructor leaves PropertyName and Filter null.
	/// </summary>
	public sealed class RelationInfo {
		public string Column;
		public string ReferencedTable;
		public string ReferencedColumn;
		public string PropertyName;
		public string Filter;
		public string[] Values;
		public string[] FilterColumns = new string[] {};
		private bhw<string, string> columnMap = new bhw<string, string>();
		public RelationKind Kind;

		public RelationInfo(string column, string referencedTable, string referencedColumn) : this(column, referencedTable, referencedColumn, (string) null, (string) null) {
		}

		public RelationInfo(string column, string referencedTable, string referencedColumn, string propertyName, string filter) {
			this.Column = column;
			this.ReferencedTable = referencedTable;
			this.ReferencedColumn = referencedColumn;
			this.PropertyName = propertyName;
			this.Filter = filter;
		}

		public bhw<string, string> ColumnMap() {
			bhw<string, string> map = this.columnMap;
			return map;
		}
	}
}
}
