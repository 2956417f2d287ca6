/*
 * Rewrites a SELECT query so picklist columns are read through ToLabel, unless
 * SkipPickListTranslation names them. VisitNode caches metadata for the query's root table in a
 * case-insensitive map and starts the rewrite. RewriteSelect and RewriteTableRef add metadata for
 * other tables, and RewriteFunction wraps qualifying columns, including those inside function
 * arguments. Literals and ParentReferenceCriteria are left as they are.
 */
namespace SalesforceConnector
{
	internal class PickListLabelRewriter : ExpressionRewriter
	{
		private readonly ConnectionHandle _connection;
		private readonly string[] _exceptions;
		private EventEntity _objectName;
		private readonly CaseInsensitiveMap _tableMetadataLookup = new CaseInsensitiveMap();

		public PickListLabelRewriter(ConnectionSettings connection)
		{
			_connection = (ConnectionHandle)connection;

			// A missing setting becomes an empty string; entries are Table.Column or bare column
			// names, separated by commas.
			string exceptions = DataUtils.AL(_connection.wP("SkipPickListTranslation"), "");
			_exceptions = DataUtils.Sc(exceptions, ",");
		}

		public override bool VisitNode(OrderSource request)
		{
			bool result;
			// Other statement kinds return false and are not rewritten.
			if (request.G() == OperationKind.Select)
			{
				_objectName = GetFirstKnownTable(request.d());

				_tableMetadataLookup.SetByTable(_objectName, QueryMetadata.V((ConnectionSettings)_connection, _objectName));
				H(request.d());
				result = KI(request.d());
			}
			else
			{
				result = false;
			}
			return result;
		}

		protected override Expression RewriteExpression(Expression node)
		{
			Expression result;
			if (node is ParentReferenceCriteria)
			{
				result = node;
			}
			else
			{
				result = base.RewriteExpression(node);
			}
			return result;
		}

		protected override Literal RewriteLiteral(Literal node)
		{
			return node;
		}

		protected override JoinEntry RewriteSelect(JoinEntry node)
		{
			// Loads the metadata of the select's table before its columns are rewritten.
			RewriteTableRef(node.L());
			return (base.RewriteSelect(node));
		}

		protected override EventEntity RewriteTableRef(EventEntity node)
		{
			// Metadata is fetched once per table name, ignoring case.
			if (!_tableMetadataLookup.ContainsTable(node))
			{
				_tableMetadataLookup.SetByTable(node, QueryMetadata.V((ConnectionSettings)_connection, node));
			}
			return (base.RewriteTableRef(node));
		}

		protected override ColumnEntry RewriteFunction(ColumnEntry node)
		{
			ColumnEntry result;
			if (node is AllDayEventField)
			{
				result = VisitPicklistArgumentArrayClause((AllDayEventField)node);
			}
			else if (node is FunctionExpression)
			{
				result = VisitPicklistCompoundOperator((FunctionExpression)node);
			}
			else {
				result = node;
			}
			return result;
		}

		private ColumnEntry VisitPicklistArgumentArrayClause(AllDayEventField node)
		{
			// An unqualified column falls back to the root table's name.
			string tableName = DataUtils.AL(node.G(), _objectName.L());

			ColumnEntry translation;
			if (SalesforceDataLoader.IsPicklistField(_tableMetadataLookup.Find(tableName), tableName, node.n()) && !IsException(tableName, node.n()))
			{
				BatchList<Expression> columns = new BatchList<Expression>();
				columns.Add(node);
				translation = new FunctionExpression("ToLabel", node.X(), columns);
			}
			else
			{
				translation = node;
			}
			return translation;
		}

		private ColumnEntry VisitPicklistCompoundOperator(FunctionExpression node)
		{
			// A function already named ToLabel is left alone, so a column is never wrapped twice;
			// other functions have their column arguments rewritten in place.
			if (!DataUtils.AM(node.n(), "ToLabel"))
			{
				BatchList<Expression> arguments = node.C();

				for (int i = 0; i < arguments.L(); i++)
				{
					Expression argument = arguments.O(i);
					if (argument is ColumnEntry)
					{
						arguments.k(i, (Expression)RewriteFunction((ColumnEntry)argument));
					}
				}
			}
			return node;
		}

		private EventEntity GetFirstKnownTable(ObjectReference query)
		{
			EventEntity table = query.hh();

			EventEntity tableName = QueryHelpers.GetRootTable(table);
			return tableName;
		}

		private bool IsException(string table, string column)
		{
			bool result;
			foreach (string item in _exceptions)
			{
				// An entry such as Lead.Status exempts that column of one table, while a bare
				// Status exempts it in every table.
				if (DataUtils.AM(item, table + "." + column) || DataUtils.AM(item, column))
				{
					result = true;
					return result;
				}
			}
			result = false;
			return result;
		}
	}
}
