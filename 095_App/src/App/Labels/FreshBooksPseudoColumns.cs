/*
 * Translates a query filter into the two request fields a FreshBooks call reads. FBQuery becomes
 * one XML element per filter condition. FBMethod becomes "get" or "list", depending on whether
 * building FBQuery met a key column. TranslateQuery resolves these two and falls back to the base
 * translation for anything else. Because FBMethod reads the flag that FBQuery sets, FBQuery must
 * be translated first on the same instance.
 */
using System;
using System.Data.Common;
using System.Security;
using System.Web.Services;
using System.Xml.Serialization;
using System.Windows.Forms;
using System.Xml.XPath;
using EvdeFen.ADOSchema;
using EvdeFen.Cloud;

namespace App.Labels
{
	internal class FreshBooksPseudoColumns : QueryTranslatorBase
	{
		public override ItemList<string> GetPseudoColumns()
		{
			ItemList<string> columns = base.GetPseudoColumns();
			columns.Add(QueryColumn);
			columns.Add(MethodColumn);
			return columns;
		}

		public override string TranslateQuery(string column, QueryContext context)
		{
			string value = ResolvePseudoColumn(column, context);
			// ResolvePseudoColumn gives "" for every other column, so those columns all reach the
			// base translation.
			if (value == null || value.Length == 0)
			{
				value = base.TranslateQuery(column, context);
			}
			return value;
		}

		private string ResolvePseudoColumn(string column, QueryContext context)
		{
			ItemList<AttributeBag> columns = context.o;
			string result;
			if (StringHelper.d(column, QueryColumn))
			{
				TextBuilder builder = new TextBuilder();
				// Clearing the flag here stops a key filter from an earlier query from turning a
				// later query into a "get".
				hasKeyFilter = false;
				if (!(context.g == null || context.g.T() == null || context.g.T().bct == null))
				{
					AppendFilter(context.g.T().bct, builder, context.q, columns, ((QueryOwner)context.g.T()).f);
				}
				result = builder.ToString();
			}
			else if (StringHelper.d(column, MethodColumn))
			{
				result = hasKeyFilter ? "get" : "list";
			}
			else
			{
				result = "";
			}
			return result;
		}

		private void AppendFilter(FilterNode filter, TextBuilder builder, ItemList<KeyValueEntry> parameters, ItemList<AttributeBag> columns, ItemList<ColumnInfo> columnInfos)
		{
			if (filter is CompositeFilter)
			{
				CompositeFilter composite = (CompositeFilter)filter;
				switch (composite.D)
				{
				case LogicalOperator.And:
					AppendFilter(composite.q, builder, parameters, columns, columnInfos);
					AppendFilter(composite.d, builder, parameters, columns, columnInfos);
					break;
				case LogicalOperator.Or:
					// An Or anywhere in the tree throws, so only conditions joined by And produce
					// elements; any other operator value adds nothing.
					throw new ConnectorException("FreshBooksQueryItem", "The Or operator is not supported for FreshBooks.");
				}
			}
			else
			{
				SimpleFilter condition = (SimpleFilter)filter;
				string name = condition.q.v;
				string op = condition.x.ToLower();
				string dataType = null;
				bool searchable = false;
				bool isKey = false;
				using (ItemEnumerator<AttributeBag> enumerator = columns.q())
				{
					while (enumerator.MoveNext())
					{
						AttributeBag column = enumerator.Current;
						// The first matching column supplies the data type, the key flag and the
						// internal name. Key columns pass even when they are not searchable. If no
						// column matches, the raw name is used and the value is written as a plain
						// element.
						if (column.GetAttr("columnName") != null && bfr.fE(column.GetAttr("ColumnName"), name))
						{
							dataType = column.GetAttr("datatype");
							isKey = AttributeHelpers.V(column.GetAttr("IsKey"), false);
							searchable = AttributeHelpers.V(column.GetAttr("other:searchable"), false);
							if (isKey)
							{
								hasKeyFilter = true;
							}
							name = column.GetAttr("other:internalname");
							if (!isKey && !searchable)
							{
								throw new ConnectorException("FreshBooksQueryItem", column.GetAttr("columnName") + " is not searchable.");
							}
							break;
						}
					}
				}
				object value = condition.b.v;
				// When condition.b.T() holds and parameters exist, the value found by
				// ParameterLookup.R replaces the literal; a missing entry or a null value keeps
				// condition.b.v.
				if (condition.b.T() && parameters != null)
				{
					KeyValueEntry parameter = ParameterLookup.R(parameters, condition.b.v);
					if (parameter != null && parameter.Value != null)
					{
						value = parameter.Value.ToString();
					}
				}
				// Date-time filters become bounds: for internal name "date", ">=" gives a
				// date_from element and "<" gives date_to; "=" throws.
				if (StringHelper.d(dataType, "datetime"))
				{
					string suffix;
					if (op.Equals("<") || op.Equals("<="))
					{
						suffix = "to";
					}
					else if (op.Equals(">") || op.Equals(">="))
					{
						suffix = "from";
					}
					else
					{
						throw new ConnectorException("FreshBooksQueryItem", "Unsupported operator for a date-and-time value.");
					}
					builder.ot("<" + name + "_" + suffix + ">");
					builder.ot(SecurityElement.Escape(AttributeHelpers.cV((string)value, "yyyy-MM-dd HH:mm:ss")));
					builder.ot("</" + name + "_" + suffix + ">\r\n");
				}
				else
				{
					// For other types the operator is ignored, so "=", "<" and any other operator
					// all give the same element.
					builder.ot("<" + name + ">");
					builder.ot(SecurityElement.Escape((string)value));
					builder.ot("</" + name + ">\r\n");
				}
			}
		}

		/// <summary>
		/// Set while FBQuery is built and read when FBMethod is resolved.
		/// </summary>
		private bool hasKeyFilter = false;
		private static string QueryColumn = "FBQuery";
		private static string MethodColumn = "FBMethod";
	}
}
