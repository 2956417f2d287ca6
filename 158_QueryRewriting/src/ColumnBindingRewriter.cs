/*
 * Qualifies unowned column names in a select with the alias of the single source that defines each
 * name. Process collects the sources, then runs one ColumnResolutionScope over several parts in
 * this order: the select list, join conditions, relation, groupBy, having and orderBy. It switches
 * the resolver's mode between these steps. The resolver records the first ambiguous or unknown
 * name instead of throwing. Sources for which ww() is true are expanded by running Process
 * recursively on a temporary select.
 */
using System;

namespace QueryRewriting
{
	internal sealed class ColumnBindingRewriter : RewriteStep
	{
		public ColumnBindingRewriter(RewriteStep parent, ValueList<Exception> errors) : base(parent, errors)
		{
		}

		/// <summary>
		/// Builds a throwaway select whose identifier is source.o() and rewrites it with Process
		/// under a new RewriteContext. If the identifier object changed, it returns a new
		/// MappingSpec built around it. Otherwise it returns the original, so callers can detect a
		/// change by reference.
		/// </summary>
		private MappingSpec ExpandDerivedSource(MappingSpec source, QueryContext context)
		{
			if (!source.ww())
			{
				return source;
			}
			SelectStatement2 select = new SelectStatement2(null);
			select.ApplyColumns(new ColumnCollection<NamedReference>());
			select.SetIdentifier(source.o());
			this.Process(select, context, RewriteContext.B(select));
			MappingSpec identifier = select.GetIdentifier();
			if (identifier != source.o())
			{
				return MappingSpec.j(null, null, source.M()).B(source.v()).P(source.q()).j(identifier).u(null).F(null).o(null).L(null).v();
			}
			return source;
		}

		public override void Process(DbObject node, QueryContext context, RewriteContext rewriteContext)
		{
			if (!(node is SourceItem))
			{
				return;
			}
			if (node is BinaryOperatorNode)
			{
				this.Process(((BinaryOperatorNode)((object)node)).A(), context, rewriteContext);
				this.Process(((BinaryOperatorNode)((object)node)).G(), context, rewriteContext);
				return;
			}
			// Nodes for which ExpressionRewriter.B returns true under this rewrite context are
			// left untouched.
			if (ExpressionRewriter.B(node, rewriteContext))
			{
				return;
			}
			RewriteScope scope = new RewriteScope(this, this.Errors, context, rewriteContext);
			scope.Y(node);
			ColumnCollection<MappingSpec> sources = SqlHelpers.CollectQueriesWith(node, ExpressionRewriter.bwh);
			// With no sources there is nothing to qualify names against.
			if (sources.j() == 0)
			{
				return;
			}
			SelectStatement2 select = (SelectStatement2)node;
			ColumnCollection<NamedReference> columns = select.GetDefinitionColumns();
			ColumnCollection<NamedReference> delimitedColumns = new ColumnCollection<NamedReference>();
			ColumnBindingRewriter.ColumnResolutionScope resolver = new ColumnBindingRewriter.ColumnResolutionScope();
			resolver.SetMode(BindingContext.SelectList);
			resolver.SetBinder(context);
			resolver.SetCandidates(sources);
			// count is read once and then adjusted by hand, because the ComputedColumn branch
			// changes the list length while the loop walks it.
			int count = select.GetDefinitionColumns().j();
			int i = 0;
			while (i < count)
			{
				NamedReference column = columns.N(i);
				if (column.IsDelimited())
				{
					delimitedColumns.Add(column);
				}
				if (column.GetOwner() != null)
				{
					i++;
				}
				else if (column is ComputedColumn)
				{
					// A ComputedColumn becomes one ComputedColumn per source, each referencing
					// that source's alias, at positions i to i+added-1. The entry at i+added is
					// then removed. For example, 3 sources at i=1 with count=4 give count 6 and i
					// 4, so the loop resumes after the new entries.
					for (int j = 0; j < sources.j(); j++)
					{
						MappingSpec source = sources.N(j);
						string alias = source.v();
						MappingSpec reference = MappingSpec.P(alias).v();
						columns.i(i + j, new ComputedColumn(reference));
					}
					int added = sources.j();
					columns.RemoveAt(i + added);
					count--;
					i += added;
					count += added;
				}
				else
				{
					// In SelectList mode every unowned NamedExpression is resolved, except a
					// ComputedColumn that sits under a parent.
					NamedReference resolved = (NamedReference)ExpressionRewriter.E(column, null, resolver);
					if (column != resolved)
					{
						columns.N(i, resolved);
					}
					i++;
				}
			}
			// Scope columns are set only after the select list is done. From here on, in GroupBy,
			// Having and OrderBy, a name equal to a delimited select-list alias stays unqualified.
			resolver.SetScopeColumns(delimitedColumns);
			select.ApplyColumns(columns);
			MappingSpec root = select.GetIdentifier();
			if (root.ww())
			{
				root = this.ExpandDerivedSource(root, context);
			}
			// Follows the chain from root through q() and E(), rewriting each join condition and
			// expanding ww() sources. A changed link is swapped into root with
			// ExpressionRewriter.W. The walk continues from the possibly expanded joined source.
			Binding binding = root.q();
			while (binding != null)
			{
				MappingSpec joined = binding.E();
				if (joined.ww())
				{
					joined = this.ExpandDerivedSource(joined, context);
				}
				TableRef condition = (TableRef)ExpressionRewriter.E(binding.Y(), null, resolver);
				if (condition != binding.Y() || joined != binding.E())
				{
					Binding rebound = new Binding(binding.r(), joined, condition, binding.P(), binding.D());
					root = ExpressionRewriter.W(root, binding, rebound);
				}
				binding = joined.q();
			}
			if (root != select.GetIdentifier())
			{
				select.SetIdentifier(root);
			}
			if (select.GetRelation() != null)
			{
				resolver.SetMode(BindingContext.Where);
				select.AddRelation((TableRef)ExpressionRewriter.E(select.GetRelation(), null, resolver));
			}
			ColumnCollection<SchemaNode> groupBy = select.wV();
			if (groupBy != null && groupBy.j() > 0)
			{
				resolver.SetMode(BindingContext.GroupBy);
				for (int k = 0; k < groupBy.j(); k++)
				{
					SchemaNode item = groupBy.N(k);
					SchemaNode resolvedItem = ExpressionRewriter.E(item, null, resolver);
					if (item != resolvedItem)
					{
						groupBy.N(k, resolvedItem);
					}
				}
				select.E(groupBy, select.wK());
			}
			if (select.q() != null)
			{
				resolver.SetMode(BindingContext.Having);
				TableRef having = (TableRef)ExpressionRewriter.E(select.q(), null, resolver);
				select.by(having);
			}
			ColumnCollection<OrderItem> orderBy = select.RH();
			if (orderBy != null && orderBy.j() > 0)
			{
				resolver.SetMode(BindingContext.OrderBy);
				for (int k = 0; k < orderBy.j(); k++)
				{
					OrderItem orderItem = orderBy.N(k);
					SchemaNode expression = orderItem.C();
					SchemaNode resolvedExpression = ExpressionRewriter.E(expression, null, resolver);
					if (expression != resolvedExpression)
					{
						orderBy.N(k, new OrderItem(resolvedExpression, orderItem.u(), orderItem.G(), orderItem.D()));
					}
				}
				select.bU(orderBy);
			}
			// A recorded resolution error is thrown only when IsReadOnly() is true. Otherwise
			// Process returns and the select keeps whatever names were resolved.
			if (!select.IsReadOnly())
			{
				return;
			}
			if (resolver.GetError() != null)
			{
				throw resolver.GetError();
			}
		}

		/// <summary>
		/// Expression visitor that qualifies column names. Callers set the mode, binder and
		/// candidates before use, and add scope columns once the select list is resolved. Only the
		/// first error is kept.
		/// </summary>
		internal sealed class ColumnResolutionScope : ExpressionVisitor
		{
			public void SetMode(BindingContext mode)
			{
				this.mode = mode;
			}

			public void SetBinder(QueryContext binder)
			{
				this.binder = binder;
			}

			public void SetCandidates(ColumnCollection<MappingSpec> candidates)
			{
				this.candidates = candidates;
			}

			public void SetScopeColumns(ColumnCollection<NamedReference> scopeColumns)
			{
				this.scopeColumns = scopeColumns;
			}

			public bool Matches(SchemaNode node, SchemaNode parent)
			{
				// Rejects a ComputedColumn that has a parent, any node that is not a
				// NamedExpression, and any name that already has an owner.
				if (node is ComputedColumn && parent != null)
				{
					return false;
				}
				if (!(node is NamedExpression))
				{
					return false;
				}
				NamedExpression expression = (NamedExpression)node;
				if (expression.GetOwner() != null)
				{
					return false;
				}
				if (this.mode == BindingContext.SelectList || this.mode == BindingContext.Where)
				{
					return true;
				}
				// In GroupBy, Having and OrderBy modes a name is resolved unless it equals the
				// alias of a delimited select-list column under StringUtil.nk. With no scope
				// columns, every name is resolved.
				if (this.scopeColumns == null || this.scopeColumns.j() == 0)
				{
					return true;
				}
				using (ListEnumerator<NamedReference> enumerator = this.scopeColumns.N())
				{
					while (enumerator.MoveNext())
					{
						NamedReference column = enumerator.Current;
						if (StringUtil.nk(column.GetAlias(), expression.GetName()))
						{
							return false;
						}
					}
				}
				return true;
			}

			public SchemaNode Replace(SchemaNode node, SchemaNode parent)
			{
				NamedExpression expression = (NamedExpression)node;
				ColumnCollection<MappingSpec> matches = new ColumnCollection<MappingSpec>();
				for (int i = 0; this.candidates != null && i < this.candidates.j(); i++)
				{
					MappingSpec candidate = this.candidates.N(i);
					MappingSpec match = this.FindSource(candidate, expression, this.binder);
					if (match != null)
					{
						matches.Add(match);
					}
				}
				// Only exactly one matching source qualifies the name. For example, if 'id' is
				// found in two sources, the node comes back unchanged and "Column 'id' is
				// ambiguous." is recorded when no error is stored yet. With no match, an
				// unknown-column error is recorded instead.
				if (matches.j() > 1)
				{
					if (this.error == null)
					{
						this.error = ExceptionFactory.r(new EvdeFen.Sql.ErrorRecord.ErrorRecordBuilder().SetCode(0).SetSource(ErrorCode.Query).SetMessageFormat("Column '{0}' is ambiguous.", new object[]
						{
							expression.GetName()
						}).SetProperty("exception.code", "Column Ambiguous Exception").BuildWithSource());
					}
				}
				else if (matches.j() == 0 && this.error == null)
				{
					this.error = ExceptionFactory.r(new EvdeFen.Sql.ErrorRecord.ErrorRecordBuilder().SetCode(0).SetSource(ErrorCode.Query).SetMessageFormat("Unknown column '{0}'.", new object[]
					{
						expression.GetName()
					}).SetProperty("exception.code", "Column Ambiguous Exception").BuildWithSource());
				}
				if (matches.j() != 1)
				{
					return node;
				}
				return this.Qualify(expression, matches.N(0));
			}

			/// <summary>
			/// Returns source itself when it defines the name, else null. The branches check, in
			/// turn: the definition columns of source.k(), where any ComputedColumn counts; the
			/// sources nested under source.o(), recursively; the names among source.i().r(); and,
			/// for wL() sources, GetNativeTypeName() of each descriptor from context.Kl.
			/// </summary>
			private MappingSpec FindSource(MappingSpec source, NamedExpression expression, QueryContext context)
			{
				MappingSpec result = null;
				if (source.wc())
				{
					ColumnCollection<NamedReference> columns = source.k().GetDefinitionColumns();
					using (ListEnumerator<NamedReference> enumerator = columns.N())
					{
						while (enumerator.MoveNext())
						{
							NamedReference column = enumerator.Current;
							if (column is ComputedColumn || StringUtil.nk(column.GetAlias(), expression.GetName()))
							{
								result = source;
								break;
							}
						}
					}
				}
				else if (source.ww())
				{
					SelectStatement2 select = new SelectStatement2(null);
					select.ApplyColumns(new ColumnCollection<NamedReference>());
					select.SetIdentifier(source.o());
					ColumnCollection<MappingSpec> nestedSources = SqlHelpers.CollectQueriesWith(select, ExpressionRewriter.bwh);
					using (ListEnumerator<MappingSpec> enumerator = nestedSources.N())
					{
						while (enumerator.MoveNext())
						{
							MappingSpec nested = enumerator.Current;
							if (this.FindSource(nested, expression, context) != null)
							{
								result = source;
								break;
							}
						}
					}
				}
				else if (source.wj() && SqlHelpers.IsDerivedValues(source))
				{
					ColumnCollection<SchemaNode> values = source.i().r();
					using (ListEnumerator<SchemaNode> enumerator = values.N())
					{
						while (enumerator.MoveNext())
						{
							SchemaNode value = enumerator.Current;
							if (value is NamedExpression && StringUtil.nk(((NamedExpression)value).GetName(), expression.GetName()))
							{
								result = source;
								break;
							}
						}
					}
				}
				else if (source.wL() && context != null)
				{
					ColumnDescriptor[] descriptors = context.Kl(source.j(), source.L(), source.M());
					for (int i = 0; i < descriptors.Length; i++)
					{
						ColumnDescriptor descriptor = descriptors[i];
						if (StringUtil.nk(descriptor.GetNativeTypeName(), expression.GetName()))
						{
							result = source;
							break;
						}
					}
				}
				return result;
			}

			/// <summary>
			/// Builds a new expression owned by a reference to the source's alias. The original
			/// alias is carried over only for delimited names.
			/// </summary>
			private NamedExpression Qualify(NamedExpression expression, MappingSpec source)
			{
				string alias = source.v();
				MappingSpec reference = MappingSpec.P(alias).v();
				NamedExpression result;
				if (expression.IsDelimited())
				{
					result = new NamedExpression(reference, expression.GetName(), expression.GetAlias());
				}
				else
				{
					result = new NamedExpression(reference, expression.GetName());
				}
				return result;
			}

			public Exception GetError()
			{
				return this.error;
			}

			private BindingContext mode = BindingContext.SelectList;

			private ColumnCollection<MappingSpec> candidates;

			private ColumnCollection<NamedReference> scopeColumns;

			private QueryContext binder;

			private Exception error = null;
		}
	}
}
