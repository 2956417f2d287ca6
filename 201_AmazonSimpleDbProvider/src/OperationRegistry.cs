using System;

namespace AmazonSimpleDbProvider
{
	/// <summary>
	/// Registers the operations used by the SimpleDB provider
	/// (SELECT * FROM SYSTABLES, SELECT * FROM SYSTABLECOLUMNS, Delete,
	/// Create Table,  Insert, Update).
	/// </summary>
	internal class OperationRegistry
	{

		/// <summary>
		/// Runs once per AppDomain. It installs the query formatter factory and maps each operation
		/// key to the type that handles it.
		/// </summary>
		static OperationRegistry()
		{
			ServiceRegistry.f(new QueryFormatterFactory());
			operationTypes.V("MELMETRO.SIMPLEDBADOOPS.SYSTABLES", typeof(ListDomainsOperation));
			operationTypes.V("MELMETRO.SIMPLEDBADOOPS.SYSTABLECOLUMNS", typeof(ListTableColumnsOperation));
			// Each key is bound to the type given here, so a lookup by key returns exactly this
			// type whatever the key's name suggests.
			operationTypes.V("MELMETRO.SIMPLEDBADOOPS.CREATETABLE", typeof(DeleteTableOperation));
			operationTypes.V("MELMETRO.SIMPLEDBADOOPS.DELETETABLE", typeof(DropTableOperation));
			operationTypes.V("MELMETRO.SIMPLEDBADOOPS.EXECUTESELECT", typeof(ExecuteSelectOperation));
			operationTypes.V("MELMETRO.SIMPLEDBADOOPS.EXECUTEINSERT", typeof(UpdateItemOperation));
			operationTypes.V("MELMETRO.SIMPLEDBADOOPS.EXECUTEDELETE", typeof(DeleteItemOperation));
			operationTypes.V("MELMETRO.SIMPLEDBADOOPS.EXECUTEUPDATE", typeof(ExecuteUpdateOperation));
		}

		public static bool isInitialized = false;
		public static bool isLoaded = false;
		public static ConfigurationSettings settings = new ConfigurationSettings();
		public static string[] cachedColumns = null;
		public static string[] cachedNames = null;
		public static LookupTable<string, Type> operationTypes = new LookupTable<string, Type>();
		public static LookupTable<string, Type> legacyOperationTypes = null;
	}

	/// <summary>
	/// Implements the meta data handler.
	/// </summary>
	internal class QueryFormatterProxy : IQueryFormatter
	{
		/// <summary>
		/// Returns the list of potential stored procedures, including the name for the SimpleDB custom query.
		/// </summary>
		/// <returns>List of all stored procedures.</returns>
		public override ItemList<string> GetFields()
		{
			return builder.GetFields();
		}

		/// <summary>
		/// Refines the procedure based upon the inputs.  This is used when a table name is provided in
		/// the AmazonQuery pseudocolumn.
		/// </summary>
		/// <param name="b">name of the stored procedure</param>
		/// <param name="c">All inputs, outputs, generated types, and the full </param>
		/// <returns></returns>
		public override string Format(string b, IQueryContext c)
		{
			// Formatting is delegated to SelectQueryBuilder.
			string d = builder.Format(b, c);
			return d;
		}

		private SelectQueryBuilder builder = new SelectQueryBuilder();
	}

	/// <summary>
	/// Builds the SimpleDB select statement for the custom query procedure.
	/// </summary>
	internal class SelectQueryBuilder : QueryFormatterBase
	{
		/// <summary>
		/// Only a procedure with this name, compared through StringHelper.E, is rewritten into a
		/// SimpleDB select. All other names fall through to the base formatter.
		/// </summary>
		private static string queryProcedureName = "AmazonQuery";

		/// <summary>
		/// Adds the name for SimpleDB custom query to the list of potential stored procedures.
		/// </summary>
		/// <returns>List of all stored procedures.</returns>
		public override ItemList<string> GetFields()
		{
			ItemList<string> _l_list = base.GetFields();
			_l_list.Add(queryProcedureName);
			return _l_list;
		}

		/// <summary>
		/// Refines the procedure based upon the inputs.  This is used when a table name is provided in
		/// the AmazonQuery pseudocolumn.
		/// </summary>
		/// <param name="str">name of the stored procedure</param>
		/// <param name="io">All inputs, outputs, generated types, and the full </param>
		/// <returns></returns>
		public override string Format(string str, IQueryContext io)
		{
			// An empty result means no rewrite was possible, and the base class formats the
			// procedure instead.
			string str_sp_actual = getSP_underSQL(str, io);

			if ((str_sp_actual == null) || (str_sp_actual.Length <= 0))
			{
				str_sp_actual = base.Format(str, io);
			}

			return str_sp_actual;
		}

		/// <summary>
		///
		/// Given the parameters, will see if it can refine the stored procedure name
		/// based on the procedure and the parameters provided.
		///
		/// </summary>
		/// <param name="str">stored procedure name</param>
		/// <param name="io">Inputs, outputs, tables &amp; projections.</param>
		/// <returns></returns>
		private string getSP_underSQL(string str, IQueryContext io)
		{
			// Any exception in this method, including the "SELECT statement was not specified"
			// error, is passed on to the caller. A name other than the query procedure gives "".
			try
			{
				ItemList<IQueryState> lJso_outputs = io.R;

				if (StringHelper.E(str, queryProcedureName))
				{
					/* Need to determine general procedure needed. */

					if ((io.r == null) || (io.r.T() == null))
					{
						throw DynamoDbMessages.CreateError("QueryItemException", "SELECT statement was not specified.", new object[0]);
					}

					StringBuilderWrapper _lJsbQuery = new StringBuilderWrapper();
					StringBuilderWrapper _lJsbWhat = new StringBuilderWrapper();
					StringBuilderWrapper _lJsbOutput = new StringBuilderWrapper();
					StringBuilderWrapper _lJsbWhere = new StringBuilderWrapper();

					_lJsbQuery.le("SELECT ");
					if (io.r.T().bcg != null)
					{
						// Duplicate column names are collapsed so each appears only once in the
						// select list.
						jIw _lAlWhat = new jIw();

						{
							jIX<dY> _lJe_iterator_select_helper = io.r.T().bcg.r();
							while (_lJe_iterator_select_helper.MoveNext())
							{
								dY column = _lJe_iterator_select_helper.Current;

								if (_lAlWhat.Contains(column.o))
								{
									continue;
								}

								_lAlWhat.Add(column.o);
							}
						}

						foreach (object _lWhat in _lAlWhat)
						{
							string _lStr = (string)_lWhat;
							string _lStrWhat = _lStr;

							{
								// Each column name is replaced by its output's internalName when
								// one matches. The first match wins.
								jIX<IQueryState> lJe_iterator_helper = lJso_outputs.r();
								while (lJe_iterator_helper.MoveNext())
								{
									IQueryState _lJso = lJe_iterator_helper.Current;
									if ((_lJso.lQ("ColumnName") != null)
										&& (jba.x(_lJso.lQ("ColumnName"), _lStr)))
									{
										string _lInternalName = _lJso.lQ("internalName");
										if (_lInternalName != null)
										{
											_lStrWhat = _lInternalName;
										}
										break;
									}
								}
							}

							if (_lJsbOutput.a() != 0)
							{
								_lJsbOutput.le(",");
							}

							// Named columns are backquoted, but "*" must stay bare.
							if (!_lStrWhat.Equals("*"))
							{
								_lJsbOutput.le("`" + _lStrWhat + "`");
							}
							else
							{
								_lJsbOutput.le("*");
							}
						}
					}
					_lJsbQuery.le(_lJsbOutput);
					// The FROM name is backquoted without escaping any embedded backquotes.
					_lJsbQuery.le(" FROM `" + io.r.T().bci + "` ");

					if (io.r.T().H != null)
					{
						SelectQueryBuilder.BuildWhereClause(io.r.T().H, _lJsbWhere, io.v, lJso_outputs, io.r.T().bcg);
					}

					string _lStrWhere = _lJsbWhere.ToString();

					// The built clause is one fully parenthesized expression. The outer pair of
					// parentheses is stripped before WHERE is added. For example, "((`a` = 1) AND
					// (`b` = 2))" becomes "(`a` = 1) AND (`b` = 2)".
					if (_lStrWhere.Length > 2)
					{
						_lJsbQuery.le(" WHERE ");
						_lStrWhere = StringHelper.h(_lStrWhere, 1, _lStrWhere.Length - 1);
						_lJsbQuery.le(_lStrWhere);
					}

					if (io.r.y.M != null)
					{
						ItemList<dU> _lOse = io.r.y.M;

						if (_lOse.J() > 0)
						{
							_lJsbWhat.le("order by");
						}

						// The counter places ", " before every sort key except the first.
						int _lInt = 0;
						{
							jIX<dU> _lIe = _lOse.r();
							while (_lIe.MoveNext())
							{
								dU _lS = _lIe.Current;

								if (_lInt++ != 0)
								{
									_lJsbWhat.le(", ");
								}

								// A direction value of 0 sorts ascending, and anything else sorts
								// descending.
								_lJsbWhat.le(RequestHelper.GG("`{0}` {1}", _lS.A, ((_lS.W == 0) ? "asc" : "desc")));
							}
						}
					}

					_lJsbQuery.le(_lJsbWhat);

					// A LIMIT is added only for a positive row count.
					if (io.r.T().bco > 0)
					{
						_lJsbQuery.le(RequestHelper.GG(" LIMIT {0}", "" + io.r.T().bco));
					}

					return _lJsbQuery.ToString();
				}
			}
			catch (Exception)
			{
				throw;
			}

			return "";
		}

		/// <summary>
		///
		/// Construct a SimpleDB Query WHERE clause based upon the WHERE
		/// conditions (sdtne).
		///
		/// </summary>
		/// <param name="rs">family of classes that can create the Simple
		/// DB WHERE clause.</param>
		/// <param name="where">helper class to build the SQL.  In fact, it's really just a string
		/// builder.</param>
		/// <param name="io">inputs associated with the procedure call.</param>
		/// <param name="outputs">outputs from the underlying system.</param>
		/// <param name="tables">All the tables from the query.</param>
		private static void BuildWhereClause(dI rs, StringBuilderWrapper where, ItemList<Xd> io, ItemList<IQueryState> outputs, ItemList<dY> tables)
		{
			// Binary nodes recurse into both sides, and every level is wrapped in parentheses. An
			// operator other than AND or OR adds no keyword.
			if (rs is dT)
			{
				dT bt_q = (dT)rs;

				where.le("(");
				BuildWhereClause(bt_q.b, where, io, outputs, tables);
				where.le(" ");
				switch (bt_q.f)
				{
					case dL.AND:
						where.le("AND ");
						break;

					case dL.OR:
						where.le("OR ");
						break;
				}
				BuildWhereClause(bt_q.g, where, io, outputs, tables);
				where.le(")");
			}
			else
			{
				dm bt_eq = (dm)rs;
				string _lStrCname = bt_eq.c.bdd;

				{
					// The column name is mapped in two stages: first through the table list, then
					// through the outputs' internalName. The last matching table entry wins.
					jIX<dY> _lJe_iterator_helper = tables.r();
					while (_lJe_iterator_helper.MoveNext())
					{
						dY _lJe = _lJe_iterator_helper.Current;

						if (_lJe.i.Equals(_lStrCname))
						{
							_lStrCname = _lJe.o;
						}
					}
				}

				string _lColTrue = _lStrCname;

				{
					jIX<IQueryState> _lJe_iterator_helper = outputs.r();
					while (_lJe_iterator_helper.MoveNext())
					{
						IQueryState _lJso = _lJe_iterator_helper.Current;

						if ((_lJso.lQ("ColumnName") != null)
							&& (jba.x(_lJso.lQ("ColumnName"), _lStrCname)))
						{
							string _lInternalName = _lJso.lQ("internalName");
							if (_lInternalName != null)
							{
								_lColTrue = _lInternalName;
							}
							break;
						}
					}
				}

				where.le("(`");
				where.le(_lColTrue);

				where.le("` ");
				// "<>" is written as "!="; every other operator is written upper-cased.
				if (bt_eq.v.Equals("<>"))
				{
					where.le("!=").le(" ");
				}
				else
				{
					where.le(bt_eq.v.ToUpper()).le(" ");
				}

				qK lU = bt_eq.bcz;

				// When the operand names a parameter and that parameter has a value, the operand
				// is replaced by the value as a string literal.
				if (bt_eq.bcz.C()
					&& (io != null))
				{
					Xd _lRa = XL.g(io, bt_eq.bcz.bdd);
					if ((_lRa != null) && (_lRa.P != null))
					{
						qT t = qT.String;
						lU = new qK(_lRa.P.ToString(), t);
					}
				}

				// An operand that still refers to a name is written raw. Literals are rendered
				// through qY.P.
				if (lU.C())
				{
					where.le(lU.bdd);
				}
				else
				{
					where.le(qY.P(lU));
				}

				where.le(")");
			}
		}
	}
}
