/*
 * Implements PG as an in-memory table store kept in an nl cache of CFl tables. Catalog and
 * connection calls go to the optional inner provider when one is set, and otherwise return neutral
 * defaults such as true, 0, an empty array or null. fX reads the statement tree and runs a select,
 * insert, create, drop or delete against the cache. Selects return a CYH over a CGz, and all other
 * statements return a count result. The lock object is static, so every instance shares one lock
 * although each has its own cache.
 */
using System;
using System.Threading;

namespace ljo230d
{

	internal class CYx : PG, CYt
	{


		#region Constructors

		public CYx(Dv dataProviderParam, PG innerProviderParam)
		{
			// The cast throws InvalidCastException if the given Dv is not an oC.
			this.dataProvider = (oC) dataProviderParam;
			this.innerProvider = innerProviderParam;
			this.entityCache = new nl();
		}
		#endregion

		#region Variables


		private static readonly object syncRoot = new object();

		private oC dataProvider;
		private PG innerProvider;

		private nl entityCache;
		#endregion

		#region Methods

		/// <summary>
		/// With no inner provider this reports true.
		/// </summary>
		public bool pf()
		{
			bool returnValue;
			if (this.innerProvider != null)
			{
				returnValue = this.innerProvider.pf();
			}
			else
			{
				returnValue = true;
			}
			return returnValue;
		}

		public void pG(bool autoReconnectEntity)
		{
			if (this.innerProvider != null)
			{
				this.innerProvider.pG(autoReconnectEntity);
			}
		}


		public void pv()
		{
			if (this.innerProvider != null)
			{
				this.innerProvider.pv();
			}
		}


		public void pq()
		{
			if (this.innerProvider != null)
			{
				this.innerProvider.pq();
			}
		}


		public void pl()
		{
			if (this.innerProvider != null)
			{
				this.innerProvider.pl();
			}
		}


		public int py()
		{
			int returnValue;
			if (this.innerProvider != null)
			{
				returnValue = this.innerProvider.py();
			}
			else
			{
				returnValue = 0;
			}
			return returnValue;
		}

		public void pj(int commandTimeoutParam)
		{
			if (this.innerProvider != null)
			{
				this.innerProvider.pj(commandTimeoutParam);
			}
		}


		/// <summary>
		/// Unlike most members here, this does not forward to the inner provider.
		/// </summary>
		public void pR()
		{
		}

		public uNC[] pp()
		{
			uNC[] returnValue;
			if (this.innerProvider != null)
			{
				returnValue = this.innerProvider.pp();
			}
			else
			{
				returnValue = new uNC[0];
			}
			return returnValue;
		}

		public uCu[] pn(string tableNameParam)
		{
			uCu[] returnValue;
			if (this.innerProvider != null)
			{
				returnValue = this.innerProvider.pn(tableNameParam);
			}
			else
			{
				returnValue = new uCu[0];
			}
			return returnValue;
		}


		public uCl[] W(string tableNameOrAggregateParam, string extraParseInfoParam, string schemaNameParam, string[] linkedTableParamKeysParam)
		{
			uCl[] returnValue;
			if (this.innerProvider != null)
			{
				returnValue = this.innerProvider.W(tableNameOrAggregateParam, extraParseInfoParam, schemaNameParam, linkedTableParamKeysParam);
			}
			else
			{
				returnValue = new uCl[0];
			}
			return returnValue;
		}

		public uNu[] X(string tableNameOrAggregateParam, string extraParseInfoParam, string schemaNameParam, string tableAliasParam)
		{
			// The alias argument is not used. The fields come from the cached table, or an empty
			// array if it is not cached.
			CFl virEntityParse = this.FindEntity(new Col(tableNameOrAggregateParam, extraParseInfoParam, schemaNameParam), false);
			uNu[] returnValue;
			if (virEntityParse == null)
			{
				returnValue = new uNu[0];
			}
			else
			{
				returnValue = virEntityParse.i();
			}
			return returnValue;
		}


		public uNW[] fq(string tableNameParam, string extraParseInfoParam, string schemaNameParam)
		{
			if (this.innerProvider != null)
			{
				return this.innerProvider.fq(tableNameParam, extraParseInfoParam, schemaNameParam);
			}
			return null;
		}


		public uNP[] M(string schemaNameParam, string tableNameOrAggregateNameParam, string extraParseInfoParam, int linkTableUsageParam)
		{
			if (this.innerProvider != null)
			{
				return this.innerProvider.M(schemaNameParam, tableNameOrAggregateNameParam, extraParseInfoParam, linkTableUsageParam);
			}
			return null;
		}


		public uNa[] fl(string tableNameParam, string extraParseInfoParam, string schemaNameParam)
		{
			if (this.innerProvider != null)
			{
				return this.innerProvider.fl(tableNameParam, extraParseInfoParam, schemaNameParam);
			}
			return new uNa[0];
		}


		public uCm[] fk(string tableNameParam, string extraParseInfoParam, string schemaNameParam)
		{
			if (this.innerProvider != null)
			{
				return this.innerProvider.fk(tableNameParam, extraParseInfoParam, schemaNameParam);
			}
			return new uCm[0];
		}


		public uCS[] fW(string procedureNameParam, string extraParseInfoParam, string schemaNameParam)
		{
			if (this.innerProvider != null)
			{
				return this.innerProvider.fW(procedureNameParam, extraParseInfoParam, schemaNameParam);
			}
			return new uCS[0];
		}

		/// <summary>
		/// The inner provider gets the first chance. If it returns null, or there is none, a DW
		/// over this provider's oC is built.
		/// </summary>
		public DK pD(uCY statement)
		{
			DK returnValue = null;
			if (this.innerProvider != null)
			{
				returnValue = this.innerProvider.pD(statement);
			}
			if (returnValue == null)
			{
				returnValue = new DW(this.dataProvider, statement);
			}
			return returnValue;
		}

		public uNK pb(DK command)
		{
			uNK returnValue;
			if (this.innerProvider != null)
			{
				returnValue = this.innerProvider.pb(command);
			}
			else
			{
				returnValue = null;
			}
			return returnValue;
		}

		public GI fX(DK command, uCN parameters, int mode)
		{
			uCY statement = command.tD();
			CxH statementTree = statement.U();
			// Stays 0 for create, drop and delete, so their count result is 0. InsertRows returns
			// 1, so an insert reports 1.
			int skippedRows = 0;
			GI returnValue;
			// The select branch is checked first. Only one other statement kind is run, in the
			// order insert, create, drop, delete.
			if (statementTree.g() != null)
			{
				returnValue = this.SelectRows(statementTree, parameters);
			}
			else
			{
				if (statementTree.a() != null)
				{
					skippedRows = this.InsertRows(statementTree.a(), parameters);
				}
				else if (statementTree.J() != null)
				{
					this.N(statementTree.J());
				}
				else if (statementTree.T() != null)
				{
					this.e(statementTree.T());
				}
				else if (statementTree.o() != null)
				{
					this.r(statementTree.o());
				}
				returnValue = this.CreateCountResult(skippedRows);
			}
			return returnValue;
		}

		public void pC()
		{
		}

		public void pE()
		{
		}

		public void pt()
		{
		}

		public PG fZ()
		{
			PG returnValue = this.innerProvider;
			return returnValue;
		}

		public void pu(DK command)
		{
		}

		/// <summary>
		/// Empties the cache, which drops every table and its rows.
		/// </summary>
		public void V()
		{
			this.entityCache.s();
		}

		public ICF[] P(Col tableName)
		{
			CFl virEntityParse = this.FindEntity(tableName, false);
			ICF[] returnValue;
			if (virEntityParse != null)
			{
				Car<ICF> virEntityList = virEntityParse.a();
				returnValue = virEntityList.o();
			}
			else
			{
				returnValue = new ICF[0];
			}
			return returnValue;
		}

		public int s(CFl virEntityParseParam, CQa<CQx> whereSearchConditionsParam, IIv returnFieldsParam, int mode)
		{
			int returnValue = this.G(virEntityParseParam, whereSearchConditionsParam, null, returnFieldsParam, mode);
			return returnValue;
		}


		/// <summary>
		/// If the table has no IIQ yet, one is built from the conditions and order fields. If it
		/// already has one and mode is 0, the conditions are added again without order fields. The
		/// collection is then wrapped in an ICl with the given field values and appended as a row.
		/// The result is always 1.
		/// </summary>
		public int G(CFl virEntityParseParam, CQa<CQx> whereSearchConditionsParam, Car<string> orderFieldsParam, IIv returnFieldsParam, int mode)
		{
			IIQ virEntityCollection = virEntityParseParam.B();
			if (virEntityCollection == null)
			{
				virEntityCollection = this.BuildCollection(virEntityParseParam, whereSearchConditionsParam, orderFieldsParam);
			}
			else if (mode == 0)
			{
				int num = whereSearchConditionsParam.B();
				int i = 0;
				while (i < num)
				{
					CQx condition = whereSearchConditionsParam.Q(i);
					virEntityParseParam.B(condition);
					i++;
				}
			}
			ICF virEntityEx = new ICl(new uzx(string.Empty, new ICS(false, virEntityCollection, returnFieldsParam, null)), true);
			virEntityParseParam.a(virEntityEx);
			int returnValue = 1;
			return returnValue;
		}

		public CFl ly(Col tableName)
		{
			CFl returnValue = this.FindEntity(tableName, false);
			return returnValue;
		}

		public CFl V(Col tableName, bool createIfNotExistsParam)
		{
			CFl returnValue = this.FindEntity(tableName, createIfNotExistsParam);
			return returnValue;
		}

		public bool K(CFl virEntityParseParam)
		{
			// Removes the given table, matched as Car.Remove matches it, without taking the lock.
			bool returnValue = this.entityCache.e(virEntityParseParam);
			return returnValue;
		}

		public void e(Ctr dropStatement)
		{
			bool lockTaken = false;
			try
			{
				// The ref lockTaken overload means the finally block releases the lock only if it
				// was acquired.
				Monitor.Enter(syncRoot, ref lockTaken);
				Col treeTableNameParam = dropStatement.Wn();
				if (this.entityCache.T(treeTableNameParam))
				{
					this.entityCache.V(treeTableNameParam);
				}
			}
			finally
			{
				if (lockTaken)
				{
					Monitor.Exit(syncRoot);
				}
			}
		}

		public void r(CtJ deleteStatement)
		{
			bool lockTaken = false;
			try
			{
				Monitor.Enter(syncRoot, ref lockTaken);
				Col treeTableNameParam = deleteStatement.Wn();
				if (this.entityCache.T(treeTableNameParam))
				{
					// Calls F() on the cached table, which stays registered in the cache.
					CFl virEntityParse = this.entityCache.c(treeTableNameParam);
					if (virEntityParse != null)
					{
						virEntityParse.F();
					}
				}
			}
			finally
			{
				if (lockTaken)
				{
					Monitor.Exit(syncRoot);
				}
			}
		}

		public void N(Ctl createTableStatement)
		{
			Col treeTableNameParam = createTableStatement.Wn();
			// Creating an existing table throws unless J() is set on the statement, and in that
			// case the existing table is kept and nothing is added.
			if (this.entityCache.T(treeTableNameParam))
			{
				if (!createTableStatement.J())
				{
					throw CNC.P("ExecuteException", "The table [{0}] already exists.", new object[]
					{
						treeTableNameParam.U()
					});
				}
				return;
			}
			// Columns get original positions 0, 1, 2 and so on in declaration order. A
			// three-column table therefore uses positions 0 to 2.
			Car<uNu> virFieldList = new Car<uNu>();
			int fieldriginalPosition = 0;
			using (CQE<CQo> columnEnumerator = createTableStatement.L().K())
			{
				while (columnEnumerator.MoveNext())
				{
					CQo columnExpression = columnEnumerator.Current;
					uNu virFieldEx = Clo.D(null, null, treeTableNameParam.U(), columnExpression.K, columnExpression.x, fieldriginalPosition++, columnExpression.d(), columnExpression.g, false, columnExpression.f ? "true" : "false", "", "", columnExpression.Q, false, "false", false);
					virFieldList.Add(virFieldEx);
				}
			}
			// The new table starts with its field list and no rows.
			this.AddEntity(new CFl(treeTableNameParam, virFieldList));
		}

		private void AddEntity(CFl virEntityParse)
		{
			bool lockTaken = false;
			try
			{
				Monitor.Enter(syncRoot, ref lockTaken);
				this.entityCache.a(virEntityParse);
			}
			finally
			{
				if (lockTaken)
				{
					Monitor.Exit(syncRoot);
				}
			}
		}

		private GI SelectRows(CxH statementTree, uCN parameters)
		{
			CoN selectStatement = statementTree.g();
			string schemaInfo = selectStatement.x();
			// If the table is missing, the select sees an empty list and an empty field array, so
			// it returns no rows instead of throwing.
			Car<ICF> virEntityList = new Car<ICF>();
			uNu[] virFieldArray = null;
			bool lockTaken = false;
			try
			{
				// Only the cache lookup and the reads of rows and fields are done under the lock.
				// Filtering and plan building run after it is released.
				Monitor.Enter(syncRoot, ref lockTaken);
				CFl virEntityParse = this.FindEntity(selectStatement.Wn(), false);
				if (virEntityParse != null)
				{
					virEntityList = virEntityParse.a();
					virFieldArray = virEntityParse.i();
				}
			}
			finally
			{
				if (lockTaken)
				{
					Monitor.Exit(syncRoot);
				}
			}
			if (virFieldArray == null)
			{
				virFieldArray = new uNu[0];
			}
			virEntityList = this.FilterEntities(virEntityList, selectStatement.Wb(), parameters);
			uav<string, WW> tableParserList = new uav<string, WW>();
			// The WW for the table's fields is registered under the lower-cased schema text from
			// the select, and the optimizer and the CGz both use it.
			tableParserList.K(schemaInfo.ToLower(), new WW(virFieldArray));
			// HG.s receives the whole tree, and the CGz is built from the select part of the
			// optimized tree.
			CxH treeSelectOptimized = HG.s(statementTree, tableParserList, null);
			CGz entitySchemaType = new CGz(this.dataProvider, treeSelectOptimized.g(), virEntityList);
			entitySchemaType.s(IGz.c);
			entitySchemaType.lM(tableParserList);
			return new CYH(entitySchemaType);
		}

		private int InsertRows(CtH insertStatement, uCN parameters)
		{
			// An insert creates the table if it is missing, with a null field list.
			CFl virEntityParse = this.FindEntity(insertStatement.Wn(), true);
			CQa<CQx> whereSearchConditionList = insertStatement.WD();
			int searchConditionCount = whereSearchConditionList.B();
			// The insert's conditions are registered on the table before their values are bound.
			for (int i = 0; i < searchConditionCount; i++)
			{
				virEntityParse.B(whereSearchConditionList.Q(i));
			}
			int ordinalParametersConsumed = 0;
			IIv virEntityFieldStatus = new IIv(virEntityParse.U());
			virEntityFieldStatus.P(virEntityParse.U());
			// Each condition is a column = value pair. Its column is resolved through N() to a
			// field position.
			for (int index = 0; index < searchConditionCount; index++)
			{
				CQx condition = whereSearchConditionList.Q(index);
				int fieldPosition = virEntityParse.N(condition.L());
				string value;
				int maximumParameterId = parameters == null ? 0 : parameters.B();
				// Parameter markers consume parameters in order. For example, two markers take
				// parameters 0 and 1. If a third marker arrives with only two parameters, or a
				// null parameter is met, Fa is thrown.
				if (((CoB) condition.Xp()).N())
				{
					if (ordinalParametersConsumed >= maximumParameterId)
					{
						throw new Fa("EvdeFenStatement", CNC.P("Unable to bind the parameter: {0}.", new object[]
						{
							((CoB) condition.Xp()).F()
						}));
					}
					uNz parameter = parameters.Q(ordinalParametersConsumed++);
					if (parameter == null)
					{
						throw new Fa("EvdeFenStatement", CNC.P("Unable to bind the parameter: {0}.", new object[]
						{
							((CoB) condition.Xp()).F()
						}));
					}
					value = CoH.N(parameter.r(), null, this.dataProvider.EI(), System.Globalization.CultureInfo.CurrentCulture);
				}
				else
				{
					CoH literal = condition.o();
					if (CoK.NameOrValue == literal.x())
					{
						value = null;
					}
					else
					{
						value = literal.N(null);
					}
				}
				virEntityFieldStatus.e(fieldPosition, value ?? IGz.c);
			}
			// Mode 0 makes G register the conditions again when the table already has a
			// collection.
			this.s(virEntityParse, insertStatement.WD(), virEntityFieldStatus, 0);
			int returnValue = 1;
			return returnValue;
		}

		/// <summary>
		/// Takes no lock of its own. SelectRows calls it under the lock, but InsertRows, X, P, ly
		/// and V do not. A table added here has no fields.
		/// </summary>
		private CFl FindEntity(Col tableName, bool createIfMissing)
		{
			if (this.entityCache.T(tableName))
			{
				return this.entityCache.c(tableName);
			}
			if (!createIfMissing)
			{
				return null;
			}
			CFl virEntityParse = new CFl(tableName, null);
			this.entityCache.a(virEntityParse);
			return virEntityParse;
		}

		private GI CreateCountResult(int rowCount)
		{
			// Builds a CGK with a null second argument and sets the count through e before N()
			// produces the result.
			GI returnValue = new CGK(this.dataProvider, null).e(rowCount).N();
			return returnValue;
		}

		private Car<ICF> FilterEntities(Car<ICF> entities, CQz condition, uCN parameters)
		{
			Car<ICF> virEntityList = new Car<ICF>();
			using (IIx<ICF> enumerator = entities.x())
			{
				while (enumerator.MoveNext())
				{
					ICF virEntity = enumerator.Current;
					if (this.MatchesCondition(virEntity, condition, parameters))
					{
						virEntityList.Add(virEntity);
					}
				}
			}
			Car<ICF> returnValue = virEntityList;
			return returnValue;
		}

		/// <summary>
		/// And requires both sides and Or requires either. Any other CtN connective, or a node that
		/// is neither a CtN nor a Ctu, counts as a match. The comparison's g() operator is not
		/// read: ImN.r decides on the two strings.
		/// </summary>
		private bool MatchesCondition(ICF entity, CQt condition, uCN parameters)
		{
			bool returnValue;
			if (condition is CtN)
			{
				if (((CtN) condition).g() == Cxm.And)
				{
					returnValue = (this.MatchesCondition(entity, ((CtN) condition).L(), parameters) && this.MatchesCondition(entity, ((CtN) condition).r(), parameters));
				}
				else if (((CtN) condition).g() == Cxm.Or)
				{
					returnValue = (this.MatchesCondition(entity, ((CtN) condition).L(), parameters) || this.MatchesCondition(entity, ((CtN) condition).r(), parameters));
				}
				else
				{
					returnValue = true;
				}
			}
			else if (condition is Ctu)
			{
				Ctu comparison = (Ctu) condition;
				// A CtE on either side of a comparison is rejected with an exception.
				if (comparison.P() is CtE || comparison.K() is CtE)
				{
					throw CNC.P(string.Empty, "This query expression is not supported.", new object[0]);
				}
				string text;
				try
				{
					// A bound parameter takes precedence over the literal on the right side. Any
					// exception while getting the value leaves it null.
					uNz parameter = Hl.d(parameters, comparison.d());
					if (parameter != null)
					{
						text = CoH.N(parameter.r(), null, this.dataProvider.EI(), System.Globalization.CultureInfo.CurrentCulture);
					}
					else
					{
						text = ((comparison.K() == null) ? null : comparison.K().Xy().N(null));
					}
				}
				catch (Exception)
				{
					text = null;
				}
				string fieldName = vE.pz(comparison.N(), true);
				string fieldValue = null;
				try
				{
					// An Fa thrown while reading the field, for example for an unknown column,
					// leaves the value null instead of failing the row.
					fieldValue = entity.OC(fieldName);
				}
				catch (Fa)
				{
				}
				if (text != null)
				{
					returnValue = ImN.r(text, fieldValue);
				}
				else
				{
					// With no comparison value, a row matches only when its field value is null.
					returnValue = (fieldValue == null);
				}
			}
			else
			{
				returnValue = true;
			}
			return returnValue;
		}

		/// <summary>
		/// Registers every condition on the table and sets the order fields before asking for the
		/// collection. The table's B() is expected to return the collection built from them.
		/// </summary>
		private IIQ BuildCollection(CFl virEntityParseParam, CQa<CQx> whereSearchConditionsParam, Car<string> orderFieldsParam)
		{
			using (CQE<CQx> enumerator = whereSearchConditionsParam.K())
			{
				while (enumerator.MoveNext())
				{
					CQx condition = enumerator.Current;
					virEntityParseParam.B(condition);
				}
			}
			virEntityParseParam.i(orderFieldsParam);
			IIQ returnValue = virEntityParseParam.B();
			return returnValue;
		}
		#endregion


		/// <summary>
		/// Keeps cached tables in insertion order. Every lookup makes two passes: first all three
		/// name parts must match through NamesMatch, then only U() is compared. A name that differs
		/// in the other parts can therefore still find a table on the second pass.
		/// </summary>
		internal sealed class nl
		{
			private Car<CFl> entities = new Car<CFl>();

			public bool T(Col treeTableNameParam)
			{
				// A null name never matches.
				if (treeTableNameParam == null)
				{
					return false;
				}
				using (IIx<CFl> enumerator = this.entities.x())
				{
					while (enumerator.MoveNext())
					{
						CFl virEntityParse = enumerator.Current;
						if (this.NamesMatch(virEntityParse.N(), treeTableNameParam))
						{
							return true;
						}
					}
				}
				using (IIx<CFl> enumerator2 = this.entities.x())
				{
					while (enumerator2.MoveNext())
					{
						CFl virEntityParse2 = enumerator2.Current;
						if (vE.pb(virEntityParse2.N().U(), treeTableNameParam.U()))
						{
							return true;
						}
					}
				}
				return false;
			}

			public CFl c(Col treeTableNameParam)
			{
				if (treeTableNameParam == null)
				{
					return null;
				}
				using (IIx<CFl> enumerator = this.entities.x())
				{
					while (enumerator.MoveNext())
					{
						CFl virEntityParse = enumerator.Current;
						if (this.NamesMatch(virEntityParse.N(), treeTableNameParam))
						{
							return virEntityParse;
						}
					}
				}
				using (IIx<CFl> enumerator2 = this.entities.x())
				{
					while (enumerator2.MoveNext())
					{
						CFl virEntityParse2 = enumerator2.Current;
						if (vE.pb(virEntityParse2.N().U(), treeTableNameParam.U()))
						{
							return virEntityParse2;
						}
					}
				}
				return null;
			}

			public void a(CFl virEntityParse)
			{
				this.entities.Add(virEntityParse);
			}

			public bool e(CFl virEntityParse)
			{
				bool returnValue = this.entities.Remove(virEntityParse);
				return returnValue;
			}

			public void V(Col treeTableNameParam)
			{
				if (treeTableNameParam == null)
				{
					return;
				}
				// Removes only the first table found by the same two-pass rule as T and c. If
				// nothing matches, nothing happens.
				int index = -1;
				for (int i = 0; i < this.entities.WM(); i++)
				{
					if (this.NamesMatch(this.entities.lO(i).N(), treeTableNameParam))
					{
						index = i;
						break;
					}
				}
				if (index == -1)
				{
					for (int i = 0; i < this.entities.WM(); i++)
					{
						if (vE.pb(this.entities.lO(i).N().U(), treeTableNameParam.U()))
						{
							index = i;
							break;
						}
					}
				}
				if (index == -1)
				{
					return;
				}
				this.entities.RemoveAt(index);
			}

			public void s()
			{
				this.entities.Clear();
			}


			/// <summary>
			/// All three name parts, e(), g() and U(), must satisfy vE.pb.
			/// </summary>
			private bool NamesMatch(Col first, Col second)
			{
				return vE.pb(first.e(), second.e()) && vE.pb(first.g(), second.g()) && vE.pb(first.U(), second.U());
			}
		}
	}
}
