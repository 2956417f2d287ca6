/*
 * Turns a parsed SQL statement into MongoDB query text, one fragment at a time: TranslateCommand
 * hands each placeholder key (such as MONGODB_SELECT or MONGODB_AGGREGATE) to BuildFragment, which
 * returns a filter, projection, $group stage, sort document, $set update, insert document or name.
 * An empty or null fragment is sent on to the base translator instead. Each BuildFragment call
 * first stores the statement's parameter values and column metadata in fields, and every helper
 * reads them from there. Two results depend on earlier calls: MONGODB_AGGREGATE_COUNT reports the
 * count left by the last MONGODB_AGGREGATE, and LAST_INSERT_ID reports the _id generated by the
 * last insert.
 */
using System;
using Microsoft.Win32;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Linq;
using System.Data.Common;
using System.Data.Odbc;
using System.Globalization;

namespace App.CertificateSelection
{
	/// <summary>
	/// Create the mongodb query.
	/// </summary>
	internal class MongoSqlTranslator : BaseTranslator
	{
		/// <summary>
		/// Placeholder keys that BuildFragment tests against the incoming command text, one branch
		/// per key.
		/// </summary>
		private static string SelectKey = "MONGODB_SELECT";
		private static string SelectFieldsKey = "MONGODB_SELECT_FIELDS";
		private static string SelectAliasKey = "MONGODB_SELECT_ALIAS";
		private static string InsertKey = "MONGODB_INSERT";
		private static string InsertGenerateIdKey = "MONGODB_INSERT_GENERATE_ID";
		private static string LastInsertIdKey = "LAST_INSERT_ID";
		private static string UpdateKey = "MONGODB_UPDATE";
		private static string UpdateFieldsKey = "MONGODB_UPDATE_FIELDS";
		private static string DeleteKey = "MONGODB_DELETE";
		private static string UseAggregateKey = "MONGODB_USE_AGGREGATE";
		private static string AggregateKey = "MONGODB_AGGREGATE";
		private static string AggregateCountKey = "MONGODB_AGGREGATE_COUNT";
		private static string OrderByKey = "MONGODB_ORDERBY";
		private static string CreateTableKey = "MONGODB_CREATE_TABLE";
		private static string CreateTableNameKey = "MONGODB_CREATE_TABLENAME";
		private static string DropTableNameKey = "MONGODB_DROP_TABLENAME";
		private static string CountDistinctKeysKey = "MONGODB_COUNT_DISTINCT_KEYS";
		private static string CountDistinctColumnNamesKey = "MONGODB_COUNT_DISTINCT_COLUMN_NAMES";
		private static string DistinctQueryKey = "MONGODB_DISTINCT_QUERY";
		private static string QueryTableKey = "MONGODB_QUERY_TABLE";
		private static string HavingKey = "MONGODB_HAVING";

		private static string SelectJsonExtractKey = "MONGODB_SELECT_JSON_EXTRACT";
		/// <summary>
		/// Characters that LikeToRegex puts a backslash in front of so that they match literally
		/// inside the generated regular expression.
		/// </summary>
		private static readonly string RegexSpecialChars = "^$[].-+*?/(){}|";  // the special symbols list of mongodb
		/// <summary>
		/// Set to zero and then increased by the MONGODB_AGGREGATE branch, once per accumulator it
		/// emits, and returned by MONGODB_AGGREGATE_COUNT. It keeps its last value until the next
		/// aggregate translation.
		/// </summary>
		private int aggregateCount = 0;
		/// <summary>
		/// Replaced at the start of every BuildFragment call and passed to TypeMapper.R whenever a
		/// literal in the statement is turned into a value.
		/// </summary>
		private ResultList<ColumnType> parameterValues;
		/// <summary>
		/// Set by BuildInsertDocument when it generates an _id, and set to null by every other
		/// insert. GetLastInsertId reads it.
		/// </summary>
		private BsonObjectId lastInsertId;
		/// <summary>
		/// The table's column descriptions, replaced on every BuildFragment call. Each helper scans
		/// them for a ColumnName and reads its type and path attributes.
		/// </summary>
		private ResultList<OperationParams> columnMetadata;
		/// <summary>
		/// The only keys HasStrictKey accepts. Any other key raises an exception rather than
		/// returning false.
		/// </summary>
		private static string[] StrictKeys = new string[] { "$date", "$binary", "$oid", "$numberLong" };
		private static string TableListSuffix = ".list";

		public MongoSqlTranslator()
		{
		}

		public override ResultList<string> GetColumnNames()
		{
			ResultList<string> list = base.GetColumnNames();
			return list;
		}

		/// <summary>
		/// An empty or null fragment is handed to the base translator. This includes the deliberate
		/// empty projection for DOCUMENT(*), a statement with no sort, and an insert with no
		/// generated id.
		/// </summary>
		public override string TranslateCommand(string sql, ParseContext args)
		{
			string result = BuildFragment(sql, args);
			if (result == null || result.Length <= 0)
			{
				result = base.TranslateCommand(sql, args);
			}
			return result;
		}

		public static object SyncRoot = new object();

		/// <summary>
		/// Compares exact text, so callers lower-case the name first. count_distinct is accepted as
		/// an aggregate alongside the five standard functions.
		/// </summary>
		private bool IsAggregateFunction(string name)
		{
			if (name.Equals("count_distinct") || name.Equals("count") || name.Equals("sum") || name.Equals("avg") || name.Equals("max") || name.Equals("min"))
			{
				return true;
			}
			else
			{
				return false;
			}
		}

		/// <summary>
		/// Chooses a branch by the placeholder key in sql and returns text for that fragment, or ""
		/// when the branch produces nothing.
		/// </summary>
		private string BuildFragment(string sql, ParseContext args)
		{
			// These must be stored before any helper runs, because BuildCondition,
			// BuildInsertDocument and the others read the fields rather than taking arguments.
			parameterValues = args.K;
			columnMetadata = args.R;
			ParsedStatement result = args.s;
			if (StringUtil.n(sql, SelectKey)) // MONGODB_SELECT
			{
				if (result.H() != null)
				{
					return BuildCondition(result.H().L);
				}
			}
			else if (StringUtil.n(sql, UseAggregateKey)) // MONGODB_USE_AGGREGATE
			{
				// Concatenating a bool yields "True" or "False", which the caller receives as
				// text.
				return "" + IsGroupQuery(result.H());
			}
			else if (StringUtil.n(sql, HavingKey)) // MONGODB_HAVING
			{
				if (result.H() != null && result.H().S != null)
				{
					return BuildCondition(result.H().S);
				}
			}
			else if (StringUtil.n(sql, SelectJsonExtractKey))
			{
				return "" + HasJsonExtract(result.H());
			}
			else if (StringUtil.n(sql, MongoSqlTranslator.CountDistinctKeysKey))
			{
				return BuildDistinctColumns((GroupByClause)result.H(), true);
			}
			else if (StringUtil.n(sql, MongoSqlTranslator.CountDistinctColumnNamesKey))
			{
				return BuildDistinctColumns((GroupByClause)result.H(), false);
			}
			else if (StringUtil.n(sql, MongoSqlTranslator.AggregateCountKey))
			{
				return "" + aggregateCount;
			}
			else if (StringUtil.n(sql, MongoSqlTranslator.DistinctQueryKey))
			{
				// For SELECT items of kind Column when the clause's N flag is set. Columns a and b
				// give {_id: {a:"$a",b:"$b"}, a: {$first: "$a"}, b: {$first: "$b"}}, so the rows
				// are grouped on the whole tuple and each field is copied back out.
				PathBuilder json = new PathBuilder();
				PathBuilder suffix = new PathBuilder();
				if (result.H() != null)
				{
					if (result.H().N)
					{
						foreach (SelectItem param in result.H().bhq)
						{
							if (param.Y != ItemKind.Column)
							{
								continue;
							}
							if (json.A() > 0)
							{
								json.rT(",");
							}
							String name = param.q;
							json.rT(name).rT(":\"$").rT(name).rT("\"");

							suffix.rT(", ").rT(name).rT(": {$first: \"$").rT(name).rT("\"}");
						}
					}
				}
				if (json.A() > 0 && suffix.A() > 0)
				{
					return "{_id: {" + json + "}" + suffix + "}";
				}
				return "";
			}
			else if (StringUtil.n(sql, MongoSqlTranslator.AggregateKey))
			{
				// Reset here so that MONGODB_AGGREGATE_COUNT, when requested after this key,
				// counts only this statement's accumulators.
				aggregateCount = 0;
				ResultList<SelectItem> inners = result.H().bhq;
				ResultList dims = new ResultList();
				PathBuilder phases = new PathBuilder();
				string suffix = "";
				PathBuilder alias = new PathBuilder();
				int index = 0;
				// Function items that are aggregates, or a cast wrapped around one, become
				// accumulators in phases. Every other item gets a $first alias, and the
				// non-constant ones are also recorded in dims as grouping columns.
				while (index < inners.X())
				{
					SelectItem inner = inners.F(index);
					if (inner is ColumnInfo)
					{
						String name = ((ColumnInfo)inner).q.ToLower();
						ColumnInfo expression = null;
						if (IsAggregateFunction(name))
						{
							expression = (ColumnInfo)inner;
						}
						else if (StringUtil.n(name, "cast"))
						{
							// For cast(...) the aggregate is its first parameter. A cast around
							// anything else is left out of the accumulators.
							expression = (ColumnInfo)((ColumnInfo)inner).P.j(0);
							if (!IsAggregateFunction(expression.q.ToLower()))
							{
								expression = null;
							}
						}
						if (expression != null)
						{ //count,sum,avg,max,min
							Object var = expression.P.j(0);
							if (var is SelectItem param)
							{
								// The accumulator is named by TypeMapper.k and reads the field
								// named by the argument's q, for example sum(salary) gives a $sum
								// over "$salary".
								String part = BuildAggregate(expression.q, param.q, TypeMapper.k(expression));
								phases.rT(", ").rT(part);
								aggregateCount++;
							}
							else
							{
								throw new MongoBsonException("The " + inner.q + " function can only be applied on columns that are aggregated.");
							}
						}
					}
					else
					{
						if (inner.Y != ItemKind.Constant)
						{
							dims.Add(inner);
						}
						alias.rT(", ").rT(inner.q).rT(": ").rT("{$first:\"$").rT(inner.q).rT("\"}");
					}
					++index;
				}
				// HAVING may name aggregates that the SELECT list does not, so their accumulators
				// are added too. A leaf result comes back without a leading comma, which is why
				// one is added here.
				if (result.H() != null)
				{
					Expression pathM = result.H().S;
					if (pathM != null)
					{
						String having = this.BuildHavingAggregates(pathM, dims, alias);
						if (!MongoHelper.PX(having) && !having.StartsWith(","))
						{
							having = ", " + having;
						}
						phases.rT(having);
					}
				}
				ResultList<SortItem> elements = result.H().bhs;
				// Without GROUP BY the whole collection forms one group (_id: null). Because of
				// that, plain columns in the SELECT list are rejected.
				if (elements.X() == 0)
				{
					if (dims.U() != 0)
					{
						throw new MongoBsonException("The specified column must exist in the group.");
					}
					suffix = "_id: null";
				}
				else
				{
					// group by [column1, column2], create aggregate expression
					index = 0;
					// Each GROUP BY column must appear in the column metadata or in the SELECT
					// list. The group key field is named after the matching select item, and
					// otherwise after the column itself.
					while (index < elements.X())
					{
						SortItem element = elements.F(index);
						String col = element.R;
						bool tag = false;
						var props = columnMetadata.F();
						try
						{
							while (props.MoveNext())
							{
								OperationParams inner1 = props.get_Current();
								String name = inner1.gc("ColumnName");
								if (MongoHelper.PX(name) || !name.Equals(col))
								{
									continue;
								}
								tag = true;
								break;
							}
						}
						finally
						{
							if (props != null)
							{
								props.Dispose();
							}
						}
						String alia = col;
						int i = 0;
						while (i < inners.X())
						{
							SelectItem inner = inners.F(i);
							if (col.Equals(inner.q) || col.Equals(inner.X))
							{
								tag = true;
								if (inner is ColumnInfo)
								{
									alia = TypeMapper.k((ColumnInfo)inner);
								}
								else
								{
									alia = inner.X;
								}
								break;
							}
							++i;
						}

						if (!tag)
						{
							throw new MongoBsonException("The column " + col + " does not exist in the data source.");
						}

						// The key value is upper-cased, so values that differ only in case fall
						// into the same group. For example, dept gives dept: {$toUpper: "$dept"}.
						String seg = alia + ": {$toUpper: \"$" + col + "\"}";
						if (index != 0)
						{
							suffix += ", ";
						}
						suffix += seg;
						++index;
					}
					// For example, GROUP BY dept with SUM(salary) returns {$group: {_id: {dept:
					// {$toUpper: "$dept"}}, <k>: {$sum: "$salary"}, dept: {$first:"$dept"}}},
					// where <k> is the name from TypeMapper.k. Both phases and alias already start
					// with a comma.
					suffix = "_id: {" + suffix + "}";
				}
				//first phase, group key.
				return "{$group: {" + suffix + phases + alias + "}}";
			}
			else if (StringUtil.n(sql, MongoSqlTranslator.OrderByKey))
			{
				// Builds a sort document in which 1 means ascending and -1 means descending.
				ResultList<OrderBySpec> seq = result.H().i;
				bool isGroupby = this.IsGroupQuery(result.H());
				string sort = "";
				ResultList<SelectItem> inners = result.H().bhq;
				for (int y = 0; y < seq.X(); ++y)
				{
					OrderBySpec escribir = seq.F(y);
					string order = "-1";
					if (escribir.w == SortDirection.Ascending)
					{
						order = "1";
					}

					// with the group by operation, add "_id." prefix.
					if (isGroupby)
					{
						bool tag = false;
						for (int xd = 0; xd < inners.X(); ++xd)
						{
							SelectItem inner = inners.F(xd);
							if (inner.Y == ItemKind.Constant)
							{
								continue;
							}
							if (escribir.e.Equals(inner.X) || escribir.e.Equals(inner.q))
							{
								if (y != 0)
								{
									sort += ", ";
								}
								if (inner is ColumnInfo)
								{
									sort += TypeMapper.k((ColumnInfo)inner) + ": " + order;
								}
								else
								{
									sort += "\"_id." + inner.X + "\": " + order;
								}
								tag = true;
								break;
							}
						}

						if (tag)
						{
							continue;
						}

						// The sort column is not in the SELECT list, so it is accepted only if the
						// table has a column of that name, and it is then addressed under _id.
						var props = columnMetadata.F();
						try
						{
							while (props.MoveNext())
							{
								OperationParams inner1 = props.get_Current();
								String name = inner1.gc("ColumnName");
								if (MongoHelper.PX(name) || !name.Equals(escribir.e))
								{
									continue;
								}
								tag = true;
								if (y != 0)
								{
									sort += ", ";
								}
								sort += "\"_id." + escribir.e + "\": " + order;
								break;
							}
						}
						finally
						{
							if (props != null)
							{
								props.Dispose();
							}
						}
						if (!tag)
						{
							throw new MongoBsonException("The column " + escribir.e + " does not match the columns in the SELECT statement.");
						}
						continue;
					}

					// without group by
					if (y != 0)
					{
						sort += ", ";
					}
					// Without grouping the field is used directly. For example, ORDER BY a DESC, b
					// gives {a: -1, b: 1}.
					sort += escribir.e + ": " + order;
				}
				// When there are no sort keys the result stays empty, and TranslateCommand then
				// falls back to the base translator.
				if (!MongoHelper.PX(sort))
				{
					sort = "{" + sort + "}";
				}
				return "" + sort;
			}
			else if (StringUtil.n(sql, MongoSqlTranslator.SelectFieldsKey))
			{
				if (result.H() != null)
				{
					// Builds a projection such as {name: 1, _id: 0}. _id is excluded unless the
					// query selected it by name.
					string projection = "{";
					ResultList<SelectItem> inners = result.H().bhq;
					bool hasId = false;
					int cot = 0;
					for (int x = 0; x < inners.X(); ++x)
					{
						SelectItem inner = inners.F(x);
						String[] fields = new String[] { inner.q };
						if (inner.Y == ItemKind.Constant)
						{
							continue;
						}
						if (inner is ColumnInfo)
						{
							String name = inner.q;
							// DOCUMENT(*) returns an empty projection, and with it the whole
							// document, as soon as it is met. Any other argument throws.
							if (name != null && StringUtil.n(name, "DOCUMENT"))
							{
								ResultList parameters = ((ColumnInfo)inner).P;
								if (parameters == null || parameters.U() <= 0)
								{
									throw new MongoBsonException("The parameter of the DOCUMENT function is missing.");
								}
								SelectItem param = (SelectItem)parameters.j(0);
								if (param == null || !"*".Equals(param.q))
								{
									throw new MongoBsonException("Invalid parameter '" + (param == null ? "" : param.q) + "' for DOCUMENT function. It supports the '*' only.");
								}
								return "";
							}
							fields = ParameterHelper.p((ColumnInfo)inner);
						}

						for (int i = 0; i < fields.Length; ++i)
						{
							// index by alias
							String alias = fields[i];
							// A bare * anywhere in the list returns "*" at once, and everything
							// projected before it is dropped.
							if (alias.Equals("*"))
							{
								return "*"; // SELECT *
							}
							if (alias.Equals("_id"))
							{
								hasId = true;
							}
							if (cot++ > 0)
							{
								projection += ", ";
							}
							bool tag = false;
							var props = columnMetadata.F();
							try
							{
								while (props.MoveNext())
								{
									OperationParams inner1 = props.get_Current();
									String name = inner1.gc("ColumnName");
									String path = inner1.gc("rootelement");
									// An alias matches either a ColumnName or a rootelement. The
									// projected field is the rootelement when present, and
									// otherwise the name taken from the column's bson path.
									tag = (!MongoHelper.PX(name) && name.Equals(alias));
									if (!tag)
									{
										tag = (!MongoHelper.PX(path) && path.Equals(alias));
									}
									if (tag)
									{
										if (path != null)
										{
											alias = path;
										}
										else
										{
											String bson_path = inner1.gc("other:bsonpath");
											if (!MongoHelper.PX(bson_path))
											{
												alias = MongoOperationBase.GetDatabaseName(bson_path);
											}
										}
										break;
									}
								}
							}
							finally
							{
								if (props != null)
								{
									props.Dispose();
								}
							}
							if (!tag)
							{
								throw new MongoBsonException("The column " + inner.q + " does not exist in the columns for this table.");
							}
							projection += alias + ": 1";
						}
					}
					if (!hasId)
					{
						projection += ", _id: 0}";
					}
					else
					{
						projection += "}";
					}
					return projection;
				}
			}
			else if (StringUtil.n(sql, MongoSqlTranslator.SelectAliasKey))
			{
				// Collects q=X pairs, joined by commas, for select items whose X and q do not
				// match under StringUtil.n.
				String result3 = "";
				if (result.H() != null)
				{
					ResultList<SelectItem> inners = result.H().bhq;
					for (int y = 0; y < inners.X(); ++y)
					{
						SelectItem inner = inners.F(y);
						String value = inner.X;
						if (StringUtil.n(value, inner.q))
						{
							continue;
						}

						if (y > 0)
						{
							result3 += ",";
						}
						result3 += inner.q + "=" + value;
					}
					return "" + result3;
				}
			}
			else if (StringUtil.n(sql, MongoSqlTranslator.QueryTableKey))
			{
				// Strips a leading catalog and then a schema prefix. With catalog db and schema
				// sales, "db.sales.orders" becomes "orders".
				SortItem from = result.r.r;
				if (from != null && from.R != null)
				{
					if (!from.K)
					{
						String tableName = from.R;
						String catalog = args.S.ly();
						if (tableName.StartsWith(catalog + "."))
						{
							tableName = StringUtil.B(tableName, catalog.Length + 1, tableName.Length);
						}

						String schema = args.S.lJ();
						if (schema != null && tableName.StartsWith(schema + "."))
						{
							tableName = StringUtil.B(tableName, schema.Length + 1, tableName.Length);
						}

						return "" + tableName;
					}
				}
				return "";
			}
			else if (StringUtil.n(sql, MongoSqlTranslator.InsertKey))
			{
				if (result.o() == null)
				{
					throw new MongoBsonException("The INSERT statement is null or empty.");
				}
				// The last argument, false, means no _id is generated. The
				// MONGODB_INSERT_GENERATE_ID branch below passes true.
				return BuildInsertDocument(result.o().bhq, result.o().bhr, false);
			}
			else if (StringUtil.n(sql, InsertGenerateIdKey))
			{
				if (result.o() == null)
				{
					throw new MongoBsonException("The INSERT statement is null or empty.");
				}
				return BuildInsertDocument(result.o().bhq, result.o().bhr, true);
			}
			else if (StringUtil.n(sql, LastInsertIdKey))
			{
				return GetLastInsertId();
			}
			else if (StringUtil.n(sql, UpdateKey))
			{
				if (result.A() == null)
				{
					throw new MongoBsonException("The UPDATE statement is null or empty.");
				}
				// An UPDATE without WHERE becomes the empty filter {}, which matches every
				// document.
				string condition = BuildCondition(result.A().L);
				if (MongoHelper.PX(condition))
				{
					condition = "{}";
				}
				return "" + condition;
			}
			else if (StringUtil.n(sql, UpdateFieldsKey))
			{
				// Builds {$set: {field: value, ...}}. A pseudo-column short-circuits and returns
				// that item's parameter value in place of the whole update.
				PathBuilder set = new PathBuilder();
				set.rT("{$set: {");
				ResultList<SelectItem> inners = result.A().bhq;
				int index = 0;
				while (index < inners.X())
				{
					SelectItem inner = inners.F(index);
					if (IsPseudoColumn(inner.q))
					{
						return GetParameterValue(inner);
					}
					bool hit = false;
					var props = columnMetadata.F();
					try
					{
						while (props.MoveNext())
						{
							OperationParams inner1 = props.get_Current();
							String name = inner1.gc("ColumnName");
							String type = inner1.gc("DataSourceDataType");
							if (type == null)
							{
								type = inner1.gc("other:DataSourceDataType");
							}
							String path = inner1.gc("other:bsonpath");
							String columnsbonpath = inner1.gc("columnbsonpath");
							if (MongoHelper.PX(name) || !name.Equals(inner.q))
							{
								continue;
							}
							hit = true;
							// The field name is chosen in this order: the bson path, then
							// columnbsonpath, then the column name with underscores read as dots,
							// so address_city becomes "address.city". _id is kept as it is.
							if (MongoHelper.PX(path))
							{
								if (!name.Equals("_id"))
								{
									if (MongoHelper.PX(columnsbonpath))
									{
										name = "\"" + name.Replace("_", ".") + "\"";
									}
									else
									{
										name = "\"" + columnsbonpath + "\"";
									}
								}
							}
							else
							{
								path = MongoOperationBase.GetFieldPath(path);
								name = "\"" + path + "\"";
							}

							// The literal is passed to TypeMapper.R. If that returns an object,
							// its U replaces the text, or the value becomes null when U is null.
							String val = null;
							if (inner.a.h != ValueKind.Null)
							{
								val = inner.a.R;
								ColumnType v1 = TypeMapper.R(parameterValues, val);
								if (v1 != null)
								{
									if (v1.U != null)
									{
										val = "" + v1.U;
									}
									else
									{
										val = null;
									}
								}
							}
							String seg = FormatValue(val, type, inner.a.K, false);
							// The separator depends on the position of the SET item, so no comma
							// is written before the first field.
							seg = (index == 0 ? "" : ", ") + name + ": " + seg;
							set.rT(seg);
						}
					}
					finally
					{
						if (props != null)
						{
							props.Dispose();
						}
					}

					if (!hit)
					{
						throw new MongoBsonException("The column " + inner.q + " does not exist in the table " + result.o().bhr + ".");
					}
					++index;
				}
				set.rT("}}");
				return "" + set;
			}
			else if (StringUtil.n(sql, DeleteKey))
			{
				if (result.W() == null)
				{
					throw new MongoBsonException("The DELETE statement is null or empty.");
				}
				return "" + BuildCondition(result.W().L);
			}
			else if (StringUtil.n(sql, CreateTableKey))
			{
				if (result.C() == null)
				{
					throw new MongoBsonException("The CREATE statement is null or empty.");
				}

				// Builds a sample document for CREATE TABLE, one field per column filled by
				// GetSampleValue. Columns id INT and name STRING give {id: NumberInt(1), name:
				// "This is sample data."}.
				PathBuilder create = new PathBuilder();
				create.rT("{");
				try
				{
					CreateTableStatement item = result.C();
					ResultList<ColumnDefinition> items = item.j;
					for (int i = 0; i < items.X(); ++i)
					{
						ColumnDefinition sentence = items.F(i);
						String column = sentence.J;
						String type = sentence.W();
						String val = GetSampleValue(type);
						if (i > 0)
						{
							create.rT(", ");
						}
						create.rT(column + ": " + val);
					}
					create.rT("}");
					return "" + create;
				}
				catch (Exception ex)
				{
					throw new MongoBsonException("Create table exception: " + MongoHelper.rU(ex));
				}
			}
			else if (StringUtil.n(sql, CreateTableNameKey))
			{
				if (result.C() != null)
				{
					try
					{
						CreateTableStatement create = result.C();
						return "" + create.bhr;
					}
					catch (Exception ex)
					{
						throw new MongoBsonException("Create table exception: " + MongoHelper.rU(ex));
					}
				}
			}
			else if (StringUtil.n(sql, DropTableNameKey))
			{
				if (result.l() != null)
				{
					return "" + result.l().bhr;
				}
			}
			return "";
		}

		/// <summary>
		/// Returns the literal's text, replaced by U from TypeMapper.R when that yields an object.
		/// A null U, or a NULL literal, gives null.
		/// </summary>
		private string GetParameterValue(SelectItem param)
		{
				String val = null;
				if (param.a.h != ValueKind.Null)
				{
					val = param.a.R;
					ColumnType v1 = TypeMapper.R(parameterValues, val);
					if (v1 != null)
					{
						if (v1.U != null)
						{
							val = "" + v1.U;
						}
						else
						{
							val = null;
						}
					}
				}
				return val;
		}
		/// <summary>
		/// Turns a WHERE or HAVING tree into a filter document by recursion. A AND B becomes {$and:
		/// [A, B]}, and a NULL side becomes an empty slot.
		/// </summary>
		private string BuildCondition(Expression exp)
		{
			if (exp == null)
			{
				return "";
			}
			if (exp is LogicalExpression)
			{
				String en = "";
				String rn = "";
				LogicalExpression e = (LogicalExpression)exp;
				String position = GetLogicOperator(e.t);
				Expression E_ = e.T;
				if (E_ != null)
				{
					en = BuildCondition(E_);
				}
				Expression RN = e.x;
				if (RN != null)
				{
					rn = BuildCondition(RN);
				}
				return "{" + position + ": [" + en + ", " + rn + "]}";
			}
			else
			{
				ComparisonExpression compare = (ComparisonExpression)exp;
				// Looks up the compared column in the metadata to find its data type and storage
				// path. If there is no match, the type stays "" and the raw name is used as the
				// key.
				String column = compare.k.R;
				String type = "";
				String pth = null;
				var props = columnMetadata.F();
				try
				{
					while (props.MoveNext())
					{
						OperationParams inner1 = props.get_Current();
						if (!inner1.gc("columnname").Equals(column))
						{
							continue;
						}

						type = inner1.gc("DataSourceDataType");
						if (type == null)
						{
							type = inner1.gc("other:DataSourceDataType");
						}
						String path = inner1.gc("other:bsonpath");
						if (!MongoHelper.PX(path))
						{
							path = MongoOperationBase.GetFieldPath(path);
							column = "\"" + path + "\"";
						}
						pth = inner1.gc("columnbsonpath");
						break;
					}
				}
				finally
				{
					if (props != null)
					{
						props.Dispose();
					}
				}

				// When the PX test holds for the column, an aggregate on the left side is
				// addressed by its TypeMapper.k name, as in a HAVING clause. Otherwise a non-empty
				// columnbsonpath replaces the name.
				if (MongoHelper.PX(column))
				{
					if (compare.T != null)
					{
						String expName = compare.T.q.ToLower();
						if (IsAggregateFunction(expName))
						{
							column = TypeMapper.k(compare.T);
						}
					}
				}
				else
				{
					if (!MongoHelper.PX(pth))
					{
						column = pth;
					}
				}

				String op = compare.bic;
				// Only LIKE turns on strict mode, which makes FormatValue build a regular
				// expression for string columns.
				bool isStrict = StringUtil.n(op, "like");
				String[] equal = GetComparisonOperators(compare.bic);
				String value = "";

				// For an IN list, each item is formatted on its own and then joined into [v1,v2].
				// A NULL item becomes the bare word null.
				if (compare.d is ValueList)
				{
					ValueList data = (ValueList)compare.d;
					PathBuilder par = new PathBuilder();
					for (int i = 0; i < data.e(); ++i)
					{
						SortItem item = data.s(i);
						if (item.h == ValueKind.Null)
						{
							value = "null";
						}
						else
						{
							value = item.R.Trim();
							ColumnType v1 = TypeMapper.R(parameterValues, value);
							if (v1 != null)
							{
								if (v1.U != null)
								{
									value = "" + v1.U;
								}
								else
								{
									value = null;
								}
							}
							value = FormatValue(value, type, item.K, false);
						}

						if (par.A() > 0)
						{
							par.rT(",");
						}
						par.rT(value);
					}
					value = "[" + par + "]";
				}
				else
				{
					if (compare.d.h == ValueKind.Null)
					{
						value = "null";
					}
					else
					{
						value = compare.d.R;
						// String literals keep their surrounding spaces, while other literals are
						// trimmed before they are formatted.
						if (compare.d.h != ValueKind.String)
						{
							value = value.Trim();
						}
						ColumnType v1 = TypeMapper.R(parameterValues, value);
						if (v1 != null)
						{
							if (v1.U == null)
							{
								value = null;
							}
							else
							{
								value = "" + v1.U;
							}
						}
						value = FormatValue(value, type, compare.d.K, isStrict);
					}
				}
				// Operators are wrapped from the innermost outward. NOT IN gives {$not: {$in:
				// [..]}}, and "=" adds no wrapper, so a = 1 becomes {"a": 1}.
				for (int i = equal.Length - 1; i >= 0; --i)
				{
					if (!equal[i].Equals(""))
					{
						value = "{" + equal[i] + ": " + value + "}";
					}
				}
				// Paths taken from the metadata are already quoted. All other keys get quotes
				// here.
				if (column.StartsWith("\"") && column.EndsWith("\""))
				{
					return "{" + column + ": " + value + "}";
				}
				return "{\"" + column + "\": " + value + "}";
			}
		}

		/// <summary>
		/// Maps an SQL comparison to MongoDB operators, outermost first. IS NULL becomes a plain
		/// null match, IS NOT NULL becomes $ne null, and anything unlisted throws.
		/// </summary>
		private string[] GetComparisonOperators(string e)
		{
			if (e.Equals("=") || StringUtil.n(e, "like"))
			{
				return new string[] { "" };
			}
			if (e.Equals("!="))
			{
				return new string[] { "$ne" };
			}
			else if (e.Equals("<>"))
			{
				return new string[] { "$ne" };
			}
			else if (e.Equals(">"))
			{
				return new string[] { "$gt" };
			}
			else if (e.Equals("<"))
			{
				return new string[] { "$lt" };
			}
			else if (e.Equals(">="))
			{
				return new string[] { "$gte" };
			}
			else if (e.Equals("<="))
			{
				return new string[] { "$lte" };
			}
			else if (StringUtil.n(e, "in"))
			{
				return new string[] { "$in" };
			}
			else if (StringUtil.n(e, "not in"))
			{
				return new string[] { "$not", "$in" };
			}
			else if (StringUtil.n(e, "is"))
			{
				return new string[] { "" };
			}
			else if (StringUtil.n(e, "is not"))
			{
				return new string[] { "$ne" };
			}
			throw new MongoBsonException("The comparison operator '" + e + "' is not supported for MongoDB.");
		}

		/// <summary>
		/// Only AND and OR are supported; any other operator throws.
		/// </summary>
		private string GetLogicOperator(LogicOperator e)
		{
			switch (e)
			{
				case LogicOperator.And:
					return "$and";
				case LogicOperator.Or:
					return "$or";
				default:
					break;
			}
			throw new MongoBsonException("Logic operator '" + e + "' is not supported for MongoDB.");
		}

		/// <summary>
		/// Renders one value as MongoDB shell text according to the column's data source type. Null
		/// always gives null. With no type, only string literals are quoted.
		/// </summary>
		private string FormatValue(String value, String type, bool isString, bool isStrict)
		{
			if (value == null)
				return "null";
			if (MongoHelper.PX(type))
			{
				if (isString)
				{
					return "\"" + EscapeString(value) + "\"";
				}
				else
				{
					return value;
				}
			}

			if (type.StartsWith("bson"))
			{
				// Accepts either a bare 24-character value or strict {"$oid": ...}. Other lengths
				// fall through to the general checks below.
				if (type.Equals("bson:ObjectId"))
				{
					if (HasStrictKey(value, "$oid"))
					{
						value = ExtractStrictValue(value, new String[] { "$oid" }, "{0}");
					}
					if (value.Length == 24)
					{
						return "ObjectId(\"" + EscapeString(value) + "\")";
					}
				}
				else if (type.Equals("bson:Binary"))
				{
					if (value.StartsWith("BinData("))
					{
						return value;
					}
					else if (HasStrictKey(value, "$binary"))
					{
						// Strict {"$binary": d, "$type": t} is rewritten as BinData(t,"d"). A
						// value already written as BinData( is passed through unchanged.
						return ExtractStrictValue(value, new String[] { "$binary", "$type" }, "BinData({1},\"{0}\")");
					}
					throw new MongoBsonException(
							"The data source data type is binary, so the format must resemble BinData(2, \"dGVzdA==\") or {\"$binary\" : \"dGVzdA==\", \"$type\": 2}");
				}
				else if (type.Equals("bson:Null"))
				{
					return "null";
				}
			}
			if (StringUtil.n(type, "int"))
			{
				// The value is checked as a number first, so non-numeric input throws instead of
				// producing broken shell text.
				return "NumberInt(" + RequireNumber(value) + ")";
			}
			else if (StringUtil.n(type, "long"))
			{
				if (HasStrictKey(value, "$numberLong"))
				{
					value = ExtractStrictValue(value, new String[] { "$numberLong" }, "{0}");
					return "NumberLong(" + RequireNumber(value) + ")";
				}
				else
				{
					return "NumberLong(" + RequireNumber(value) + ")";
				}
			}
			else if (StringUtil.n(type, "double"))
			{
				return "" + RequireNumber(value);
			}
			else if (StringUtil.n(type, "boolean"))
			{
				if (MongoHelper.s(value, false))
				{
					return "true";
				}
				else
				{
					return "false";
				}
			}
			else if (StringUtil.n(type, "datetime"))
			{
				if (HasStrictKey(value, "$date"))
				{
					value = ExtractStrictValue(value, new String[] { "$date" }, "{0}");
				}
				// Dates are written in UTC ISO form with milliseconds, for example
				// ISODate("2000-01-01T00:00:00.000Z").
				DateTimeFormatter date = DateTimeFormatter.l(value);
				value = date.e("yyyy-MM-dd'T'HH:mm:ss.fff'Z'", false);
				return "ISODate(\"" + value + "\")";
			}
			else if (StringUtil.n(type, "string"))
			{
				if (isStrict)
				{
					return LikeToRegex(value);
				}
			}
			else
			{
				value = value.Trim();
			}
			// Text in brackets is passed through as an array literal. Any other value is escaped
			// and quoted.
			if (value.StartsWith("[") && value.EndsWith("]"))
			{
				return value;
			}
			return "\"" + EscapeString(value) + "\"";
		}

		private static String EscapeString(String value)
		{
			// Backslashes are doubled first so the backslashes added before quotes are not doubled
			// again. a"b\c becomes a\"b\\c.
			return value.Replace("\\", "\\\\").Replace("\"", "\\\"");
		}

		private static String RequireNumber(String value)
		{
			double number;
			// Parsing uses the invariant culture, so "1.5" passes and "1,5" fails. The original
			// trimmed text is returned rather than a reformatted number, so " 1e3 " becomes "1e3".
			if (value == null || !double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out number))
			{
				throw new MongoBsonException("The value '" + value + "' is not a valid number.");
			}
			return value.Trim();
		}

		public bool HasStrictKey(String target, String key)
		{
			JsonPathQuery jsonNavigator = new JsonPathQuery();
			if (MongoHelper.PX(target) || MongoHelper.PX(key))
			{
				return false;
			}
			// The JSON path $.<key> is looked up in target. A lookup that throws, for example on
			// text that is not JSON, counts as absent.
			String[] pth = new String[] { target, "$." + key };
			bool tag = false;
			String[] strings = StrictKeys;
			foreach (String var in strings)
			{
				if (StringUtil.n(var, key))
				{
					tag = true;
				}
			}
			if (!tag)
			{
				throw new MongoBsonException("Strict mode syntax error: key [ " + key + " ] is not supported, supported keys: " + string.Join(", ", StrictKeys));
			}
			try
			{
				return !MongoHelper.PX(jsonNavigator.aw(pth));
			}
			catch (Exception)
			{
				return false;
			}
		}

		/// <summary>
		/// Reads $.&lt;key&gt; for each key in order and places the results into format. {0} is the
		/// first key and {1} the second, as the BinData format uses.
		/// </summary>
		public String ExtractStrictValue(String target, String[] key, String format)
		{
			JsonPathQuery jsonNavigator = new JsonPathQuery();
			String[] res = null;
			if (MongoHelper.PX(target) || (key == null || key.Length == 0))
			{
				throw new MongoBsonException("Parse with strict mode error: inputStream or keys should not be empty.");
			}
			try
			{
				res = new String[key.Length];
				String[] pth = new String[] { target, "$." + key[0] };

				for (int i = 0; i < key.Length; ++i)
				{
					pth[1] = "$." + key[i];
					res[i] = jsonNavigator.aw(pth);
				}

				return MongoHelper.BP(format, res);
			}
			catch (OperationException)
			{
				throw new MongoBsonException("Invalid value of strict mode: inputStream: " + target + ", keys: " + string.Join(", ", key));
			}
		}

		/// <summary>
		/// Converts a LIKE pattern into an anchored, case-insensitive, multiline regex. a_b%
		/// becomes /^a.b.*$/im.
		/// </summary>
		private String LikeToRegex(String val)
		{
			// convert an sql match expression to a regular expression
			PathBuilder regex = new PathBuilder();
			regex.rT("/^");

			bool isBackslash = false;
			for (int i = 0; i < val.Length; ++i)
			{
				char chr = val[i];
				// A backslash is not written itself. It makes the next % or _ literal, so 50\%
				// becomes /^50%$/im, and a doubled backslash writes one backslash.
				if (chr == '\\')
				{
					isBackslash = !isBackslash;
					if (!isBackslash)
					{
						regex.rT(chr);
					}
				}
				else if (RegexSpecialChars.IndexOf(chr) > -1)
				{
					//The probably special chars need to add a backslash
					regex.rT("\\");
					regex.rT(chr);
				}
				else if (chr == '%' && !isBackslash)
				{
					regex.rT(".*");
				}
				else if (chr == '_' && !isBackslash)
				{
					regex.rT(".");
				}
				else
				{
					regex.rT(chr);
				}
				// The escape lasts for exactly one following character.
				if (chr != '\\')
				{
					isBackslash = false;
				}
			}
			regex.rT("$/im");
			return regex.ToString();
		}

		/// <summary>
		/// Lists the arguments of COUNT_DISTINCT, separated by commas and skipping *. When unique
		/// is set it gives the accumulator names from TypeMapper.k. Otherwise it gives the metadata
		/// column name matching the argument as resolved by exp.U.
		/// </summary>
		private String BuildDistinctColumns(GroupByClause exp, bool unique)
		{
			ResultList<SelectItem> inners = exp.bhq;
			PathBuilder path = new PathBuilder();
			for (int index = 0; index < inners.X(); ++index)
			{
				SelectItem inner = inners.F(index);
				if (inner is ColumnInfo)
				{
					ColumnInfo count = (ColumnInfo)inner;
					String name = count.q;
					if (name != null && StringUtil.n(name, "COUNT_DISTINCT"))
					{
						if (count.P != null && count.P.U() > 0)
						{
							Object argument = count.P.j(0);
							if (argument is SelectItem && !((SelectItem)argument).q.Equals("*"))
							{
								String col;
								if (unique)
								{
									col = TypeMapper.k((ColumnInfo)inner);
								}
								else
								{
									col = exp.U(null, ((SelectItem)argument).q);
									var props = columnMetadata.F();
									try
									{
										while (props.MoveNext())
										{
											OperationParams inner1 = props.get_Current();
											String name1 = inner1.gc("ColumnName");
											if (MongoHelper.PX(name1) || !StringUtil.n(name1, col))
											{
												continue;
											}
											col = name1;
											break;
										}
									}
									finally
									{
										if (props != null)
										{
											props.Dispose();
										}
									}
								}

								if (path.A() > 0)
								{
									path.rT(",");
								}
								path.rT(col);
							}
						}
					}
				}
			}
			return "" + path;
		}

		/// <summary>
		/// Returns one $group accumulator entry "name: {...}", or "" for a function it does not
		/// handle.
		/// </summary>
		private String BuildAggregate(String valueOfFunction, String equalRef, String column)
		{
			if (StringUtil.n(valueOfFunction, "count") || StringUtil.n(valueOfFunction, "count_distinct"))
			{
				// in mongodb, count("columnName") is completely different from standard sql
				if (equalRef.Equals("*"))
				{
					return column + ": {$sum: 1}";
				}
				else
				{
					// Counts only documents in which the field is present and not null: $ifNull
					// turns a missing field into null, and $cond adds 1 or 0.
					return column + ": {$sum:{$cond:[{$ne:[{$ifNull:[\"$" + equalRef + "\",null]},null]},1,0]}}";
				}
			}
			else if (StringUtil.n(valueOfFunction, "sum"))
			{
				return column + ": {$sum: \"$" + equalRef + "\"}";
			}
			else if (StringUtil.n(valueOfFunction, "avg"))
			{
				return column + ": {$avg: \"$" + equalRef + "\"}";
			}
			else if (StringUtil.n(valueOfFunction, "max"))
			{
				return column + ": {$max: \"$" + equalRef + "\"}";
			}
			else if (StringUtil.n(valueOfFunction, "min"))
			{
				return column + ": {$min: \"$" + equalRef + "\"}";
			}
			return "";
		}

		/// <summary>
		/// True as soon as any SELECT function item is JSON_EXTRACT, checked in the same way as the
		/// other function names.
		/// </summary>
		private bool HasJsonExtract(SelectClause exp)
		{
			ResultList<SelectItem> inners = exp.bhq;
			for (int index = 0; index < inners.X(); ++index)
			{
				SelectItem inner = inners.F(index);
				if (inner is ColumnInfo)
				{
					ColumnInfo param = (ColumnInfo)inner;
					String name = param.q;
					if (name != null && StringUtil.n(name, "JSON_EXTRACT"))
					{
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Grouping is needed when the SELECT list has an aggregate, when GROUP BY has items, or
		/// when HAVING compares an aggregate.
		/// </summary>
		private bool IsGroupQuery(SelectClause clar)
		{
			if (clar == null)
				return false;
			bool expetTag = false;
			ResultList<SelectItem> inners = clar.bhq;
			var props = inners.F();
			try
			{
				while (props.MoveNext())
				{
					SelectItem inner1 = props.get_Current();
					if (inner1 is ColumnInfo)
					{
						String name = ((ColumnInfo)inner1).q.ToLower();
						if (IsAggregateFunction(name))
						{
							expetTag = true;
							break;
						}
					}
				}
			}
			finally
			{
				if (props != null)
				{
					props.Dispose();
				}
			}

			bool inTag = false;
			ResultList<SortItem> elements = clar.bhs;
			if (elements != null && elements.X() > 0)
			{
				inTag = true;
			}

			bool pathTag = CountAggregates(clar.S) > 0;

			return expetTag || inTag || pathTag;
		}

		/// <summary>
		/// Counts comparison leaves whose left operand is an aggregate name. For SUM(x) &gt; 1 AND
		/// y = 2 it returns 1.
		/// </summary>
		private int CountAggregates(Expression exp)
		{
			int i = 0;
			if (exp != null)
			{
				if (exp is LogicalExpression)
				{
					Expression ls = ((LogicalExpression)exp).T;
					if (ls != null)
					{
						i += CountAggregates(ls);
					}
					Expression rs = ((LogicalExpression)exp).x;
					if (rs != null)
					{
						i += CountAggregates(rs);
					}
				}
				else
				{
					ComparisonExpression compare = (ComparisonExpression)exp;
					String name = compare.k.R.ToLower();
					if (IsAggregateFunction(name))
					{
						i++;
					}
				}
			}
			return i;
		}

		/// <summary>
		/// Returns accumulators for the aggregates in HAVING, each side prefixed with ", ". As a
		/// side effect, it adds a $first alias for each plain column that is not already a grouping
		/// column.
		/// </summary>
		private String BuildHavingAggregates(Expression exp, ResultList referenceColumns, PathBuilder aliases)
		{
			if (exp == null)
			{
				return "";
			}
			if (exp is LogicalExpression)
			{
				String lp = "";
				String rp = "";
				Expression L_ = ((LogicalExpression)exp).T;
				if (L_ != null)
				{
					lp = BuildHavingAggregates(L_, referenceColumns, aliases);
				}
				if (!MongoHelper.PX(lp))
				{
					lp = ", " + lp;
				}
				Expression R_ = ((LogicalExpression)exp).x;
				if (R_ != null)
				{
					rp = BuildHavingAggregates(R_, referenceColumns, aliases); ;
				}
				if (!MongoHelper.PX(rp))
				{
					rp = ", " + rp;
				}
				return lp + rp;
			}
			ColumnInfo expression = ((ComparisonExpression)exp).T;
			if (expression != null)
			{
				String name = expression.q.ToLower();
				if (IsAggregateFunction(name))
				{
					var val = (SelectItem)expression.P.j(0);
					String patch = BuildAggregate(name, val.q, TypeMapper.k(expression));
					return patch;
				}
			}
			else
			{
				SortItem compare = ((ComparisonExpression)exp).k;
				if (compare.h == ValueKind.Column)
				{
					bool tag = false;
					for (int i = 0; i < referenceColumns.U(); ++i)
					{
						var item = (SelectItem)referenceColumns.j(i);
						if (compare.R.Equals(item.q))
						{
							tag = true;
							break;
						}
					}
					if (!tag)
					{
						aliases.rT(", ").rT(compare.R).rT(": ").rT("{$first:\"$")
								.rT(compare.R).rT("\"}");
					}
				}
			}
			return "";
		}

		/// <summary>
		/// Gives one sample literal per column type. The long sample is above the 32-bit maximum of
		/// 2147483647, so it is stored as a 64-bit number.
		/// </summary>
		private String GetSampleValue(String type)
		{
			if (StringUtil.n(type, "bool"))
			{
				return "false";
			}
			else if (StringUtil.n(type, "int"))
			{
				return "NumberInt(1)";
			}
			else if (StringUtil.n(type, "long"))
			{
				return "NumberLong(2147483650)";
			}
			else if (StringUtil.n(type, "double"))
			{
				return "1.01";
			}
			else if (StringUtil.n(type, "decimal"))
			{
				return "1.01";
			}
			else if (StringUtil.n(type, "datetime"))
			{
				return "ISODate(\"2000-01-01T00:00:00.000Z\")";
			}
			else if (StringUtil.n(type, "string"))
			{
				return "\"This is sample data.\"";
			}
			return "";
		}

		/// <summary>
		/// Places each value at a nested path, so address.city and address.zip share one "address"
		/// object. It then adds a generated _id when asked and none was supplied, and writes the
		/// JSON.
		/// </summary>
		private string BuildInsertDocument(ResultList<SelectItem> seq, string owner, bool flag)
		{
			ElementDictionary mappingsToPath = new ElementDictionary();
			for (int i = 0; i < seq.X(); ++i)
			{
				bool ponder = false;
				SelectItem item = seq.F(i);
				// A pseudo-column ends the build at once and returns its parameter value in place
				// of a document.
				if (IsPseudoColumn(item.q))
				{
					return GetParameterValue(item);
				}
				var props = columnMetadata.F();
				try
				{
					while (props.MoveNext())
					{
						OperationParams inner1 = props.get_Current();
						String name = inner1.gc("ColumnName");
						String type = inner1.gc("DataSourceDataType");
						if (type == null)
						{
							type = inner1.gc("other:DataSourceDataType");
						}
						String path = inner1.gc("other:bsonpath");
						String columnsbonpath = inner1.gc("columnbsonpath");
						if (MongoHelper.PX(name) || !name.Equals(item.q))
						{
							continue;
						}
						{

							String val = null;
							if (item.a.h != ValueKind.Null)
							{
								val = item.a.R;
								ColumnType v1 = TypeMapper.R(parameterValues, val);
								if (v1 != null)
								{
									if (v1.U != null)
									{
										val = "" + v1.U;
									}
									else
									{
										val = null;
									}
								}
							}

							String seg = FormatValue(val, type, item.a.K, false);
							if (MongoHelper.PX(path))
							{
								if (!MongoHelper.PX(columnsbonpath))
								{
									name = columnsbonpath;
								}
							}
							else
							{
								name = MongoOperationBase.BuildPath(path, ".");
							}
							String[] slices = null;
							// _id is never split on dots. Every other name becomes path segments.
							if (name.Equals("_id"))
							{
								slices = new string[] { name };
							}
							else
							{
								slices = MongoHelper.BM(name, ".");
							}
							PutPath(slices, mappingsToPath, seg);
							ponder = true;
							break;
						}
					}
				}
				finally
				{
					if (props != null)
					{
						props.Dispose();
					}
				}
				if (!ponder)
				{
					throw new MongoBsonException("The column " + item.q + " does not exist in the table " + owner + ".");
				}
			}
			PathBuilder walker = new PathBuilder();
			walker.rT("{");
			// Only a generated _id is stored for LAST_INSERT_ID. In every other case lastInsertId
			// is set to null, so GetLastInsertId returns null.
			if (flag && !mappingsToPath.ContainsKey("_id"))
			{
				lastInsertId = BsonObjectId.Generate();
				mappingsToPath.C("_id", lastInsertId + "");
			}
			else
			{
				lastInsertId = null;
			}
			WriteMappings(mappingsToPath, walker);
			walker.rT("}");
			return "" + walker;
		}

		private String GetLastInsertId()
		{
			if (lastInsertId != null)
			{
				return "" + lastInsertId;
			}
			return null;
		}

		/// <summary>
		/// Walks or creates one nested dictionary per path segment and stores the value at the last
		/// segment. An existing entry for an inner segment is cast to a dictionary.
		/// </summary>
		private static void PutPath(String[] path, ElementDictionary mappings, String value)
		{
			String var = path[0];
			if (path.Length > 1)
			{
				String[] strings = new String[path.Length - 1];
				ArrayUtil.u(path, 1, strings, 0, strings.Length);
				ElementDictionary connectContainer;
				if (mappings.ContainsKey(path[0]))
				{
					connectContainer = (ElementDictionary)mappings.k(var);
				}
				else
				{
					connectContainer = new ElementDictionary();
					mappings.C(var, connectContainer);
				}
				PutPath(strings, connectContainer, value);
			}
			else
			{
				if (mappings.ContainsKey(path[0]))
				{
					Object valuesContainer = mappings.k(path[0]);
					valuesContainer = value;
				}
				else // discrete
				{
					mappings.C(var, value);
				}
			}
		}

		/// <summary>
		/// Writes object members as "key": value. Numeric keys are collected by index and written
		/// afterwards in order from 0 to the highest index, separated by commas, so the caller's [
		/// ] holds them as array items.
		/// </summary>
		private static void WriteMappings(ElementDictionary mappings, PathBuilder buffer)
		{
			KeyEnumerator keys = mappings.R();
			ElementDictionary indexes = new ElementDictionary();
			int maxIndex = -1;
			while (keys.gD())
			{
				PathBuilder child = null;
				String key = (String)keys.gv();
				bool tag = MongoOperationBase.IsArrayIndex(key);
				Object value = mappings.k(key);
				if (tag)
				{
					int position = int.Parse(key);
					maxIndex = (position > maxIndex) ? position : maxIndex;
					child = new PathBuilder();
				}
				else
				{
					child = buffer;
					child.rT("\"" + key + "\": ");
				}
				if (value is ElementDictionary)
				{
					// A nested container with any numeric key is written as an array, and
					// otherwise as an object.
					bool discrete = HasArrayIndexes((ElementDictionary)value);
					if (discrete)
					{
						child.rT("[");
					}
					else
					{
						child.rT("{");
					}
					WriteMappings((ElementDictionary)value, child);
					if (discrete)
					{
						child.rT("]");
					}
					else
					{
						child.rT("}");
					}
				}
				else
				{
					child.rT(value);
				}
				if (tag)
				{
					indexes.C(int.Parse(key), child.ToString());
				}
				if (keys.gD() && !tag)
				{
					child.rT(",");
				}
			}
			if (indexes.V() > 0)
			{
				// indexing array item [0..)
				for (int i = 0; i <= maxIndex; ++i)
				{
					if (indexes.ContainsKey(i))
					{
						buffer.rT(indexes.k(i));
					}
					if (i < maxIndex)
					{
						buffer.rT(",");
					}
				}
			}
		}

		private static bool HasArrayIndexes(ElementDictionary container)
		{
			KeyEnumerator keys = container.R();
			while (keys.gD())
			{
				String key = (String)keys.gv();
				if (MongoOperationBase.IsArrayIndex(key))
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Pseudo-columns are listed in the PseudoColumns connection option, separated by commas,
		/// and must match the SQL name exactly.
		/// </summary>
		private static bool IsPseudoColumn(String name)
		{
			String s = ProviderConfig.ConnectionOptions.n("PseudoColumns");
			String[] strings = MongoHelper.BM(s, ",");
			for (int i = 0; i < strings.Length; ++i)
			{
				String var = strings[i];
				if (var.Equals(name))
				{
					return true;
				}
			}
			return false;
		}
	}
}
