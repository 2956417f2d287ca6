/*
 * Expands select-list function calls that cannot stay as written into the columns and supported
 * expressions found inside them, optionally dropping repeated columns. The constructor reads the
 * statement's sK() table and copies its ColumnNode and FunctionNode select items. In the Select
 * stage, Rewrite tests each item with ExpressionHelper.v and IsSupported. ExtractColumns walks
 * each rejected call recursively and passes found operands through QueryRewriter.L against the
 * copied select items. ColumnMatcher supplies the equality test that ExpressionHelper.L uses for
 * duplicate removal.
 */
namespace DataProviderSettings
{
	internal sealed class FunctionCallRewriter : FilterRewriterBase
	{
		private readonly ITypeResolver resolver;
		private readonly TableIdentifier table;
		private readonly ParsedStatement statement;

		/// <summary>
		/// Filled once by CollectColumns in the constructor as a new list, so select items added to
		/// the statement later are not seen.
		/// </summary>
		private ColumnList<CommandNode> columns;
		private readonly bool removeDuplicates;

		/// <summary>
		/// A single matcher is reused for every item, so SetColumn is called right before each
		/// ExpressionHelper.L lookup.
		/// </summary>
		private readonly ColumnMatcher<CommandNode> matcher = new ColumnMatcher<CommandNode>();

		public FunctionCallRewriter(ITypeResolver resolver, ParsedStatement statement, bool removeDuplicates)
		{
			this.resolver = resolver;
			this.statement = statement;
			this.table = this.statement.GetStatement().sK();
			this.removeDuplicates = removeDuplicates;
			this.CollectColumns();
		}

		public FunctionCallRewriter(ITypeResolver resolver, ParsedStatement statement) : this(resolver, statement, true)
		{
		}

		private void CollectColumns()
		{
			this.columns = new ColumnList<CommandNode>();
			using (var enumerator = this.statement.GetStatement().se().M())
			{
				while (enumerator.MoveNext())
				{
					CommandNode column = enumerator.get_Current();
					if (column is ColumnNode)
					{
						this.columns.Add(column);
					}
					else
					{
						if (column is FunctionNode)
						{
							this.columns.Add(column);
						}
					}
				}
			}
		}

		/// <summary>
		/// Decides recursively whether an expression can stay as written. Columns, FunctionNodes
		/// and ValueExpressions pass, and composite expressions pass only when every operand does.
		/// A FunctionCall passes only when the resolver's CanResolve accepts it against this.table,
		/// and types not tested here also pass. The tests are ordered, so a node matching an
		/// earlier type test never reaches a later one.
		/// </summary>
		private bool IsSupported(EntityLink node, ITypeResolver resolver)
		{
			bool result;
			if (node is ColumnNode)
			{
				result = true;
			}
			else
			{
				if (node is FunctionNode)
				{
					result = true;
				}
				else
				{
					if (node is ValueExpression)
					{
						result = true;
					}
					else
					{
						if (node is ExpressionReference)
						{
							ExpressionReference reference = (ExpressionReference)node;
							// The operand of an ExpressionReference must be a BinaryExpression;
							// any other operand makes this cast throw InvalidCastException.
							BinaryExpression binary = (BinaryExpression)reference.GetOperandValue();
							result = (this.IsSupported(binary.GetLeft(), resolver) && this.IsSupported(binary.GetRight(), resolver));
						}
						else
						{
							if (node is LogicalExpression)
							{
								LogicalExpression logical = (LogicalExpression)node;
								result = (this.IsSupported(logical.T(), resolver) && this.IsSupported(logical.y(), resolver));
							}
							else
							{
								if (node is IAliasNode)
								{
									IAliasNode alias = (IAliasNode)node;
									result = this.IsSupported(alias.G(), resolver);
								}
								else
								{
									// global::BinaryExpression is a different type from the
									// namespace's BinaryExpression and exposes its operands
									// through L() and y().
									if (node is global::BinaryExpression)
									{
										result = (this.IsSupported(((global::BinaryExpression)node).L(), resolver) && this.IsSupported(((global::BinaryExpression)node).y(), resolver));
									}
									else
									{
										if (!(node is FunctionCall))
										{
											result = true;
										}
										else
										{
											FunctionCall call = (FunctionCall)node;
											bool flag = resolver.CanResolve(this.table, call);
											if (!flag)
											{
												result = false;
											}
											else
											{
												result = true;
											}
										}
									}
								}
							}
						}
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Items stay as they are unless they are a FunctionCall for which ExpressionHelper.v(L())
		/// is false and IsSupported is false. Only such items are replaced by their ExtractColumns
		/// output. With removeDuplicates, any item or extracted column that ColumnMatcher matches
		/// to something already in list is skipped.
		/// </summary>
		protected override ColumnList<H> Rewrite<H>(ColumnList<H> items)
		{
			ColumnList<H> result;
			if (this.avv != ExecutionStage.Select)
			{
				result = items;
			}
			else
			{
				if (!(this.avx.L() || this.avx.T().V == ExecutionStage.None))
				{
					result = items;
				}
				else
				{
					ColumnList<H> list = new ColumnList<H>();
					bool expanded = false;
					ColumnList<CommandNode> duplicates = new ColumnList<CommandNode>();
					using (var enumerator = items.M())
					{
						while (enumerator.MoveNext())
						{
							H h = enumerator.get_Current();
							// keep turns true at the first test that passes, so later tests are
							// skipped; it stays false only for a rejected FunctionCall.
							bool keep = false;
							bool flag3 = h is FunctionCall;
							if (!flag3)
							{
								keep = true;
							}
							flag3 = (keep || !(h is FunctionCall) || !ExpressionHelper.v(((CommandNode)(object)h).L()));
							if (!flag3)
							{
								keep = true;
							}
							flag3 = (keep || !this.IsSupported((EntityLink)(object)h, this.resolver));
							if (!flag3)
							{
								keep = true;
							}
							flag3 = !keep;
							if (!flag3)
							{
								flag3 = !this.removeDuplicates;
								if (!flag3)
								{
									// duplicates is cleared before each lookup and the item is
									// added only if it is still empty afterwards. The check
									// therefore covers everything already in list, including
									// columns extracted from earlier items.
									this.matcher.SetColumn((CommandNode)(object)h);
									duplicates.Clear();
									ExpressionHelper.L<CommandNode>((ColumnList<CommandNode>)(object)list, duplicates, this.matcher);
									flag3 = (0 == duplicates.W());
									if (flag3)
									{
										list.Add(h);
									}
								}
								else
								{
									list.Add(h);
								}
							}
							else
							{
								ColumnList<CommandNode> extracted = this.ExtractColumns((EntityLink)(object)h, this.columns, this.resolver);
								using (var inner = extracted.M())
								{
									while (inner.MoveNext())
									{
										CommandNode column = inner.get_Current();
										flag3 = !this.removeDuplicates;
										if (!flag3)
										{
											this.matcher.SetColumn(column);
											duplicates.Clear();
											ExpressionHelper.L<CommandNode>((ColumnList<CommandNode>)(object)list, duplicates, this.matcher);
											flag3 = (0 == duplicates.W());
											if (flag3)
											{
												list.Add((H)(object)column);
											}
										}
										else
										{
											list.Add((H)(object)column);
										}
									}
								}
								// When no item is expanded, the original items are returned, so
								// duplicate drops among kept items take effect only if some call
								// was expanded.
								expanded = true;
							}
						}
					}
					bool flag = expanded;
					if (flag)
					{
						result = list;
					}
					else
					{
						result = items;
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Returns, left to right, the parts of a rejected expression that can be kept. A supported
		/// CommandNode comes back whole, and a FunctionCall yields its arguments' results
		/// concatenated. Binary, logical and alias nodes yield their operands' results, each passed
		/// through QueryRewriter.L with the select items, and nodes of no tested type yield an
		/// empty list.
		/// </summary>
		private ColumnList<CommandNode> ExtractColumns(EntityLink node, ColumnList<CommandNode> columns, ITypeResolver resolver)
		{
			ColumnList<CommandNode> list = new ColumnList<CommandNode>();
			bool flag = node is CommandNode && this.IsSupported(node, resolver);
			ColumnList<CommandNode> result;
			if (flag)
			{
				list.Add((CommandNode)node);
				result = list;
			}
			else
			{
				// Results from a call's arguments are added as returned, without the
				// QueryRewriter.L step applied to operand results below.
				flag = (node is FunctionCall);
				if (flag)
				{
					FunctionCall call = (FunctionCall)node;
					using (var arguments = call.L().M())
					{
						while (arguments.MoveNext())
						{
							ColumnList<CommandNode> extracted = this.ExtractColumns(arguments.get_Current(), columns, resolver);
							using (var enumerator = extracted.M())
							{
								while (enumerator.MoveNext())
								{
									list.Add(enumerator.get_Current());
								}
							}
						}
					}
					result = list;
				}
				else
				{
					flag = (node is ExpressionReference);
					if (flag)
					{
						// An ExpressionReference is unwrapped first, so its operand goes through
						// the BinaryExpression test that follows.
						node = ((ExpressionReference)node).GetOperandValue();
					}
					flag = (node is BinaryExpression);
					if (flag)
					{
						BinaryExpression binary = (BinaryExpression)node;
						ColumnList<CommandNode> leftColumns = this.ExtractColumns(binary.GetLeft(), columns, resolver);
						using (var enumerator = leftColumns.M())
						{
							while (enumerator.MoveNext())
							{
								list.Add(QueryRewriter.L(enumerator.get_Current(), columns));
							}
						}
						EntityLink right = binary.GetRight();
						ColumnList<CommandNode> rightColumns = this.ExtractColumns(right, columns, resolver);
						using (var enumerator = rightColumns.M())
						{
							while (enumerator.MoveNext())
							{
								// Left-hand and right-hand columns pass through QueryRewriter.L
								// against the select columns.
								list.Add(QueryRewriter.L(enumerator.get_Current(), columns));
							}
						}
						result = list;
					}
					else
					{
						flag = (node is ColumnNode);
						if (flag)
						{
							list.Add(QueryRewriter.L((CommandNode)((ColumnNode)node), columns));
							result = list;
						}
						else
						{
							flag = (node is global::BinaryExpression);
							if (flag)
							{
								ColumnList<CommandNode> extracted = this.ExtractColumns(((global::BinaryExpression)node).L(), columns, resolver);
								using (var enumerator = extracted.M())
								{
									while (enumerator.MoveNext())
									{
										list.Add(QueryRewriter.L(enumerator.get_Current(), columns));
									}
								}
								extracted = this.ExtractColumns(((global::BinaryExpression)node).y(), columns, resolver);
								using (var enumerator = extracted.M())
								{
									while (enumerator.MoveNext())
									{
										list.Add(QueryRewriter.L(enumerator.get_Current(), columns));
									}
								}
								result = list;
							}
							else
							{
								flag = (node is LogicalExpression);
								if (flag)
								{
									ColumnList<CommandNode> extracted = this.ExtractColumns(((LogicalExpression)node).T(), columns, resolver);
									using (var enumerator = extracted.M())
									{
										while (enumerator.MoveNext())
										{
											list.Add(QueryRewriter.L(enumerator.get_Current(), columns));
										}
									}
									extracted = this.ExtractColumns(((LogicalExpression)node).y(), columns, resolver);
									using (var enumerator = extracted.M())
									{
										while (enumerator.MoveNext())
										{
											list.Add(QueryRewriter.L(enumerator.get_Current(), columns));
										}
									}
									result = list;
								}
								else
								{
									flag = (node is IAliasNode);
									if (flag)
									{
										ColumnList<CommandNode> extracted = this.ExtractColumns(((IAliasNode)node).G(), columns, resolver);
										using (var enumerator = extracted.M())
										{
											while (enumerator.MoveNext())
											{
												list.Add(QueryRewriter.L(enumerator.get_Current(), columns));
											}
										}
										result = list;
									}
									else
									{
										result = list;
									}
								}
							}
						}
					}
				}
			}
			return result;
		}

		private sealed class ColumnMatcher<T> : IValidator<T> where T : CommandNode
		{
			private CommandNode column;

			public void SetColumn(CommandNode column)
			{
				this.column = column;
			}

			/// <summary>
			/// Returns 0 when b matches the stored column, else -1. For a match, b must be a
			/// ColumnNode whose y() and L() equal the column's under KeywordHelper.nF. In addition,
			/// both HC() values must be null, or both set with equal b() and v(). A null b or an
			/// unset column gives -1.
			/// </summary>
			public int UH(T b)
			{
				int result = (b != null && !(null == this.column)) ? ((!(b is ColumnNode)) ? -1 : ((!KeywordHelper.nF(this.column.y(), b.y())) ? -1 : ((!KeywordHelper.nF(this.column.L(), b.L())) ? -1 : ((this.column.HC() == null && b.HC() == null) ? 0 : ((this.column.HC() != null && b.HC() != null && KeywordHelper.nF(this.column.HC().b(), b.HC().b()) && KeywordHelper.nF(this.column.HC().v(), b.HC().v())) ? 0 : -1))))) : -1;
				return result;
			}
		}
	}
}
