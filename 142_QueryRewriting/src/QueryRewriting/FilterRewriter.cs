/*
 * Splits a select whose column list mixes supported function calls with plain columns, so that a
 * derived subquery computes only the functions and the outer select reads their results from it.
 * The constructor loads the connection's supported function names into a static array and builds
 * parser options from its parser option strings. RewriteRequest runs the nested
 * FunctionColumnRewriter on the request's node. Only when that changed the tree does it run
 * CommandDefinition.Rewrite on the node with the connection and options. Control always passes to
 * the base rewriter afterwards, rewritten or not.
 */
using System;

namespace QueryRewriting
{
	internal class FilterRewriter : RequestRewriterBase
	{
		// Fields
		private static string[] functionNames = null;

		private readonly IConnectionOptions options;

		private readonly ProviderConnection connection;

		// Constructors
		public FilterRewriter(ProviderConnection connection, IDataAccess dataAccess) : base(connection, dataAccess)
		{
			this.connection = connection;
			// The array is static, so each construction replaces the list that every instance and
			// the nested rewriter match against.
			FilterRewriter.functionNames = ((ConnectionSettings)(connection)).GetStringArray (ConnectionFeature.SupportedFunctions);
			string[] optionValues;

			optionValues = ((ConnectionSettings)(connection)).GetStringArray (ConnectionFeature.ParserOptions);
			options = IConnectionOptions.Create(optionValues);
		}

		// Methods
		public override ExecutionResult RewriteRequest(QueryRequest2 request)
		{
			ExecutionResult result;
			// A null request or node skips the rewrite, and && short-circuiting means
			// CommandDefinition.Rewrite runs only when RewriteFunctionColumns reports a change.
			if ( request != null && request.GetNode() != null && new FilterRewriter.FunctionColumnRewriter().RewriteFunctionColumns(request.GetNode()) )
			{
				CommandDefinition.Rewrite ( request.GetNode(),  connection,  options );
			}
			result = base.RewriteRequest(request);
			return result;
		}

		/// <summary>
		/// Handles only QueryRequest3 nodes and returns true only when it moved function columns
		/// into a subquery; every other path leaves the query untouched.
		/// </summary>
		private sealed class FunctionColumnRewriter : NodeRewriter
		{
			// Methods
			public override bool RewriteFunctionColumns(INode node)
			{
				if ( node is QueryRequest3 )
				{
					QueryRequest3 query;
					ItemList<IItem> functions, columns;
					ItemList2<IItem> originalColumns;
					IItem column;
					QueryRequest3 subQuery;
					ColumnSpec2 subQuerySpec;
					int index;
					int count;
					IItem function;
					ItemList<IItem> orderedColumns;
					IItem candidate;
					query = ((QueryRequest3)node);
					if ( !( query.GetColumns() != null && query.GetColumns().Count() != 0 ) )
					{
						return false;
					}
					functions = new ItemList<IItem>();
					columns = query.GetColumns();
					// A snapshot of the original column order, used at the end to put the
					// rewritten columns back in the same positions.
					originalColumns = new ItemList2<IItem>((System.Collections.Generic.IEnumerable<IItem>)(columns));
					ItemEnumerator<IItem> columnEnumerator = columns.Enumerate();
					try
					{
						while ( columnEnumerator.MoveNext() )
						{
							column = columnEnumerator.Current;
							// The name is lower-cased and matched without regard to case against
							// the supported list; plain columns and unlisted functions stay in the
							// outer select.
							if ( column is FunctionCall && ConnectionStringParser.ContainsIgnoreCase (FilterRewriter.functionNames, column.GetName().ToLower() ) )
							{
								functions.Add(column);
							}
						}
					}
					finally
					{
						if ( !( columnEnumerator == null ) )
						{
							((System.IDisposable)(columnEnumerator)).Dispose();
						}
					}
					// Proceeds only on a real mix with no GROUP BY; for example [name, count(x)]
					// gives one function out of two columns and continues, while all-functions,
					// no-functions or grouped queries return false.
					if ( !( functions.Count() != 0 && functions.Count() != columns.Count() && !( query.GetGroupBy().Count() > 0 ) ) )
					{
						return false;
					}
					// The subquery reuses the outer source, table and criteria, so the functions
					// are computed over the same filtered rows.
					subQuery = new QueryRequest3(query.GetSource());
					subQuery.SetTable(query.GetTable());
					subQuery.SetColumns(functions);
					subQuery.SetCriteria(query.GetCriteria());
					subQuerySpec = ColumnSpec2.FromQuery(subQuery).WithAlias("EVDEFEN_FUNCTIONS").Build();
					query.GetFromItems().Add(subQuerySpec);
					index = 0;
					count = columns.Count();
					while ( index < count )
					{
						column = columns.Get(index);
						if ( column is ColumnRef )
						{
							// Unqualified column references are given the query's own table, since
							// the FROM list now holds the subquery as well.
							columns.Set(index, new ColumnRef( ( column.GetTable() == ( null ) ) ? ( query.GetTable() ) : ( column.GetTable() ), ( column.GetName() ) ));
						}

						index++;
					}
					ItemEnumerator<IItem> functionEnumerator = functions.Enumerate();
					try
					{
						while ( functionEnumerator.MoveNext() )
						{
							function = functionEnumerator.Current;
							// Each function leaves the list and is replaced at the end by a
							// reference to the subquery column carrying its alias.
							columns.Remove(function);
							columns.Add(new ColumnRef(subQuerySpec, function.GetAlias() ));
						}

					}
					finally
					{
						if ( !( functionEnumerator == null ) )
						{
							((System.IDisposable)(functionEnumerator)).Dispose();
						}
					}

					// Rebuilds the order by alias, taking the first current column whose alias
					// equals the original's; e.g. original [count(x) AS c, name] becomes [name,
					// ref c] above and is restored here to [ref c, name].
					orderedColumns = new ItemList<IItem>();
					FilterEnumerator<IItem> originalEnumerator = originalColumns.Enumerate();
					try
					{
						while ( originalEnumerator.MoveNext() )
						{
							IItem original;
							original = originalEnumerator.Current;
							ItemEnumerator<IItem> candidates = columns.Enumerate();
							try
							{
								while ( candidates.MoveNext() )
								{
									candidate = candidates.Current;
									if ( candidate.GetAlias().Equals(original.GetAlias()) )
									{
										orderedColumns.Add(candidate);
										break;
									}
								}
							}
							finally
							{
								if ( !( candidates == null ) )
								{
									((System.IDisposable)(candidates)).Dispose();
								}
							}
						}
					}
					finally
					{
						if ( !( originalEnumerator == null ) )
						{
							((System.IDisposable)(originalEnumerator)).Dispose();
						}
					}
					query.SetColumns(orderedColumns);
					return true;
				}
				return false;
			}
		}
	}
}
