/*
 * Turns a parsed statement into trees of ChainLink nodes and records every column reference it
 * resolves in a per-planner ProjectionIndex keyed by source and column name. CollectSources fixes
 * the order: it first walks the joined-source chain and applies each join condition, then
 * registers columns of the vv() items and the vP() condition. After that it folds ORDER BY into
 * GROUP BY where possible, applies the group.V() condition with select-list substitution, and
 * finally passes options to the schema. VisitChild later merges this planner's references into the
 * planner returned by Af(), checks grouping rules over the collected columns, and hands them and
 * the dfs flag to the schema. Subquery definitions are planned by fresh parentless planners that
 * share the same model and context.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace QueryEngine
{
	/// <summary>
	/// Column references gathered while building terms stay in projection until ClearItems runs;
	/// nested planners for correlated definitions are created with a null parent.
	/// </summary>
	internal class SelectPlanner : CompositeNode<IConnectionContext>
	{
		// Fields
		private ExecModelBase model;

		/// <summary>
		/// Supplies the row schema used when an unqualified column could belong to several sources,
		/// and is handed to nested planners and to schema.wu.
		/// </summary>
		private ExpressionContext context;

		/// <summary>
		/// References registered by this planner, keyed case-insensitively; a child planner's
		/// VisitChild merges its own references into this index when this planner is returned by
		/// its Af().
		/// </summary>
		private SelectPlanner.ProjectionIndex projection = new SelectPlanner.ProjectionIndex();

		/// <summary>
		/// Result of ResolveGrouping, passed to schema.ww in VisitChild: true when an ORDER BY
		/// column is IsUnique or an ORDER BY term has no equivalent GROUP BY term.
		/// </summary>
		private bool dfs = false;

		// Methods
		internal SelectPlanner(IConnectionContext connection, ExecModelBase model, ColumnSpec spec, CompositeNode<IConnectionContext> parent, ExpressionContext context)
			: base(connection, spec, parent)
		{
			this.ClearChildren();
			this.model = model;
			this.context = context;
		}

		/// <summary>
		/// Matches name against eleven AggregateNames entries via StringUtil2.d; BuildNodeTerm
		/// upper-cases the name before calling, and passes null when the term has no name.
		/// </summary>
		public static bool IsAggregateFunction(string name)
		{
			bool result = (StringUtil2.d(name, AggregateNames.M) || StringUtil2.d(name, AggregateNames.P) || StringUtil2.d(name, AggregateNames.A) || StringUtil2.d(name, AggregateNames.G) || StringUtil2.d(name, AggregateNames.D) || StringUtil2.d(name, AggregateNames.l) || StringUtil2.d(name, AggregateNames.h) || StringUtil2.d(name, AggregateNames.C) || StringUtil2.d(name, AggregateNames.y) || StringUtil2.d(name, AggregateNames.O) || StringUtil2.d(name, AggregateNames.I));
			return result;
		}

		/// <summary>
		/// Only these two names are recognized; BuildNodeTerm passes an upper-cased name, so
		/// whether these mixed-case literals match depends on how StringUtil2.d compares.
		/// </summary>
		public static bool IsWindowFunction(string name)
		{
			bool result = (StringUtil2.d(name, "TumblingWindow") || StringUtil2.d(name, "HoppingWindow"));
			return result;
		}

		public static void ThrowAmbiguousColumn(string name, IQueryClause source)
		{
			// The "for" suffix is added only when source and its S() are both non-null; e.g. name
			// id with a null source gives the message "Ambiguous column name 'id' " with a
			// trailing space.
			throw new Exception("Ambiguous column name '" + name + "' " + ((source == null || source.S() == null) ? "" : (" for '" + source.S() + "'")));
		}

		private static void ThrowStarNotAllowed(IAttributeNode column)
		{
			// Climbs from the column's parent to the topmost node so the message names the clause
			// by that root's key.
			IElementNode node = (column == null) ? null : column.GetParent();
			if (node != null)
			{
				while (node.GetParent() != null)
				{
					node = node.GetParent();
				}
			}
			throw new Exception("* cannot be put into clause " + node.GetKey());
		}

		private static void ThrowUnknownColumn(IAttributeNode column, Exception innerException)
		{
			// Uses ".." as the alias when column is null; the clause is named only when the column
			// has a parent to climb from.
			string alias = (column == null) ? ".." : column.GetAlias();
			IElementNode node = (column == null) ? null : column.GetParent();
			if (node != null)
			{
				while (node.GetParent() != null)
				{
					node = node.GetParent();
				}
				throw new Exception("Unknown column name '" + alias + "'in " + node.GetKey(), innerException);
			}
			throw new Exception("Unknown column name '" + alias + "'", innerException);
		}

		private static void ThrowNotInGroupBy(string expression, string clause)
		{
			TextBuilder builder = new TextBuilder();
			// For expression a.x and clause HAVING the message reads "Column or expression 'a.x'
			// is invalid in the HAVING clause because ...".
			builder.Ys("Column or expression '").Ys(expression).Ys("' is invalid in the ").Ys(clause).Ys(" clause because it is not contained in either an aggregate function or the GROUP BY clause.");
			throw new Exception(builder.ToString());
		}

		/// <summary>
		/// Reconciles the parent planner's references with this planner's. Parent star columns are
		/// replaced by one non-required column per own entry, and named parent columns receive the
		/// matching own non-required columns through Accept. Every required own column is then
		/// added to the parent index. When there is no parent planner parentIndex is null and
		/// nothing happens.
		/// </summary>
		private void MergeParentColumns(SelectPlanner.ProjectionIndex parentIndex, SelectPlanner.ProjectionIndex ownIndex, int depth)
		{
			if (parentIndex != null)
			{
				// Parent columns are copied into a separate list first because the loop below
				// removes from and adds to parentIndex, which would otherwise change the
				// collection being enumerated.
				Off<IAttributeNode> parentColumns = new Off<IAttributeNode>();
				foreach (SelectPlanner.ProjectionIndex.ColumnEntry entry in parentIndex.Values)
				{
					ItemEnumerator<IAttributeNode> enumerator = entry.GetColumns().d();
					try
					{
						while (enumerator.MoveNext())
						{
							parentColumns.Add(enumerator.Current);
						}
					}
					finally
					{
						if (enumerator != null)
						{
							((IDisposable)enumerator).Dispose();
						}
					}
				}
				ItemEnumerator<IAttributeNode> columnEnumerator = parentColumns.d();
				try
				{
					while (columnEnumerator.MoveNext())
					{
						IAttributeNode column = columnEnumerator.Current;
						string alias = column.GetAlias();
						// The lookup key is this GetOrdering().a() text, a dot, and the alias.
						string sourceName = column.GetOrdering().a();
						if (alias.Equals("*"))
						{
							// Expanded columns are numbered from the star's own ordinal, which
							// AttachColumn stored through SetLength; a star at 9999 over three own
							// entries yields 9999, 10000 and 10001.
							int ordinal = column.GetLength();
							foreach (SelectPlanner.ProjectionIndex.ColumnEntry entry in ownIndex.Values)
							{
								// An own entry holding more than one non-required column makes the
								// star ambiguous.
								if (entry.HasDuplicateColumns())
								{
									SelectPlanner.ThrowAmbiguousColumn(column.GetAlias(), column.GetOrdering());
								}
								parentIndex.RemoveColumnReference(column);
								ItemEnumerator<IAttributeNode> childEnumerator = entry.GetColumns().d();
								try
								{
									while (childEnumerator.MoveNext())
									{
										IAttributeNode child = childEnumerator.Current;
										// Only the first non-required column of each entry is
										// added, using that column's GetBindIndex as the depth.
										if (!child.IsRequired())
										{
											parentIndex.AddColumnReference(child.GetBindIndex(), ordinal++, child);
											break;
										}
									}
								}
								finally
								{
									if (childEnumerator != null)
									{
										((IDisposable)childEnumerator).Dispose();
									}
								}
							}
						}
						else
						{
							// A named parent column with no matching own entry is left as it is.
							string key = sourceName + "." + alias;
							if (ownIndex.ContainsKey(key))
							{
								SelectPlanner.ProjectionIndex.ColumnEntry entry = ownIndex.fu(key);
								if (entry.HasDuplicateColumns())
								{
									SelectPlanner.ThrowAmbiguousColumn(column.GetAlias(), column.GetOrdering());
								}
								ItemEnumerator<IAttributeNode> childEnumerator = entry.GetColumns().d();
								try
								{
									while (childEnumerator.MoveNext())
									{
										IAttributeNode child = childEnumerator.Current;
										if (child.IsRequired())
										{
											continue;
										}
										// Each non-required column of the matching own entry is
										// handed to the parent column's Accept.
										column.Accept(child);
									}
								}
								finally
								{
									if (childEnumerator != null)
									{
										((IDisposable)childEnumerator).Dispose();
									}
								}
							}
						}
					}
				}
				finally
				{
					if (columnEnumerator != null)
					{
						((IDisposable)columnEnumerator).Dispose();
					}
				}
				// Required own columns are always pushed up; because they are required, GetOrdinal
				// gives them int.MaxValue whatever ordinal is passed.
				foreach (SelectPlanner.ProjectionIndex.ColumnEntry entry in ownIndex.Values)
				{
					ItemEnumerator<IAttributeNode> childEnumerator = entry.GetColumns().d();
					try
					{
						while (childEnumerator.MoveNext())
						{
							IAttributeNode child = childEnumerator.Current;
							if (!child.IsRequired())
							{
								continue;
							}
							parentIndex.AddColumnReference(child.GetBindIndex(), -1, child);
						}
					}
					finally
					{
						if (childEnumerator != null)
						{
							((IDisposable)childEnumerator).Dispose();
						}
					}
				}
			}
		}

		/// <summary>
		/// The column's source must already be resolved; ordinal -1 lets a non-required column
		/// receive the next generated ordinal.
		/// </summary>
		private void RegisterColumn(IAttributeNode column)
		{
			Check.y(column.GetOrdering() != null);
			this.projection.AddColumnReference(this.GetDepth(), -1, column);
		}

		/// <summary>
		/// Binds an unqualified column to a source and then registers it. With no sources in scope
		/// the column is unknown. With one source, or a pseudo column, the first source is used.
		/// With several sources a star is cloned once per leaf source, and any other name falls
		/// back to the context row schema, failing as ambiguous when there is none.
		/// </summary>
		protected void ExpandColumnReference(IAttributeNode column, Off<IQueryClause> sources)
		{
			Check.y(column != null);
			Check.y(column.HasExpression() || !StringUtil2.y(column.GetAlias()));
			IQueryClause source = column.GetOrdering();
			if (source == null)
			{
				string alias = column.GetAlias();
				if (sources.S() == 0)
				{
					SelectPlanner.ThrowUnknownColumn(column, null);
				}
				if (sources.S() > 1 && !column.IsPseudoColumn())
				{
					// For two sources with one leaf each, two clones are registered, each bound to
					// its leaf; the early return means the original star itself is never
					// registered.
					if (TextUtil.e(alias, "*"))
					{
						ItemEnumerator<IQueryClause> sourceEnumerator = sources.d();
						try
						{
							while (sourceEnumerator.MoveNext())
							{
								Off<IQueryClause> leaves = SelectPlanner.GetLeafSources(sourceEnumerator.Current);
								ItemEnumerator<IQueryClause> leafEnumerator = leaves.d();
								try
								{
									while (leafEnumerator.MoveNext())
									{
										IAttributeNode copy = column.Clone();
										copy.SetOrdering(leafEnumerator.Current);
										this.RegisterColumn(copy);
									}
								}
								finally
								{
									if (leafEnumerator != null)
									{
										((IDisposable)leafEnumerator).Dispose();
									}
								}
							}
						}
						finally
						{
							if (sourceEnumerator != null)
							{
								((IDisposable)sourceEnumerator).Dispose();
							}
						}
						return;
					}
					// Several sources and a plain name: the row schema decides, so the column is
					// not searched for in each source.
					source = this.context.GetRowSchema();
					if (source == null)
					{
						SelectPlanner.ThrowAmbiguousColumn(alias, null);
					}
					column.SetOrdering(source);
				}
				else
				{
					// Single source or pseudo column: the first source in scope is bound.
					source = sources.PQ(0);
					column.SetOrdering(source);
				}
			}
			// Columns that already carry a source skip resolution and are registered unchanged.
			this.RegisterColumn(column);
		}

		/// <summary>
		/// When OD() holds, the source reached through F().C() is collected first, so its leaves
		/// come before this one's. The method then descends through i() while it is non-null and
		/// adds the innermost source; a source with no i() is added whether or not r() is set.
		/// </summary>
		private static void CollectLeafSources(Off<IQueryClause> result, IQueryClause source)
		{
			if (source.OD())
			{
				SelectPlanner.CollectLeafSources(result, source.F().C());
			}
			IQueryClause inner = source.i();
			ColumnDef definition = source.r();
			if (inner == null && definition == null)
			{
				result.Add(source);
			}
			else if (inner != null)
			{
				SelectPlanner.CollectLeafSources(result, inner);
			}
			else
			{
				result.Add(source);
			}
		}

		/// <summary>
		/// Starts from the i() chain when present, otherwise from the source itself, then appends
		/// the C() of each ExpressionTail reached from M() through L(), keeping their order.
		/// </summary>
		public static Off<IQueryClause> GetLeafSources(IQueryClause source)
		{
			Off<IQueryClause> result = new Off<IQueryClause>();
			if (source.i() != null)
			{
				SelectPlanner.CollectLeafSources(result, source.i());
			}
			else
			{
				result.Add(source);
			}
			for (ExpressionTail tail = source.M(); tail != null; tail = tail.L())
			{
				result.Add(tail.C());
			}
			return result;
		}

		/// <summary>
		/// Builds the link for a node term. A named group term is classified by its upper-cased
		/// name: aggregate, window, DISTINCT, DistinctNode.V, or otherwise a function looked up
		/// through a converter. Its arguments are then built as its children. Any other node is
		/// built from its vm() term or, as a ColumnExpr, wrapped in an ONy link; anything else
		/// throws.
		/// </summary>
		private ChainLink BuildNodeTerm(INode node, IElementNode parent, bool isGrouped, Off<IQueryClause> sources)
		{
			ChainLink result;
			if (node is IGroupTerm)
			{
				IGroupTerm term = (IGroupTerm)node;
				ChainLink link = null;
				string name = term.C();
				if (name != null)
				{
					name = name.ToUpper();
				}
				bool detached = false;
				if (SelectPlanner.IsAggregateFunction(name))
				{
					// An aggregate whose parent is flagged IsUnique is rejected as an aggregate
					// inside an aggregate.
					if (parent != null && parent.IsUnique())
					{
						throw new Exception("Cannot perform an aggregate function on an expression containing an aggregate");
					}
					link = new AggregateWrapper(term, parent);
				}
				else if (SelectPlanner.IsWindowFunction(name))
				{
					link = ScalarFunctionNode.y(term, parent);
					// The window link provides a replacement term through k(), and the arguments
					// below are read from that replacement, not from the original term.
					term = ((ScalarFunctionNode)link).k();
				}
				else if (StringUtil2.d(name, "DISTINCT"))
				{
					link = new DistinctFunctionNode(term, parent);
				}
				else if (StringUtil2.d(name, DistinctNode.V))
				{
					link = new DistinctNode(name, parent);
				}
				else
				{
					IConnectionContext connection = this.GetOwner();
					// Other functions are looked up through a provider created for this planner's
					// source; the converter's IsNullable() selects the branch whose error message
					// mentions a server-side function.
					IValueConverter converter = connection.CreateProvider(this.GetSource()).cu(term);
					Check.y(converter != null);
					if (converter != null && converter.IsNullable())
					{
						// Arguments are built here with no parent only to find the named sources
						// they reference; more than one key is rejected. Because of the early
						// return, these argument links are never linked under the returned node.
						AliasMap<string, IQueryClause> serverSources = new AliasMap<string, IQueryClause>();
						IReferenceEnumerator<ITerm> argumentEnumerator = term.o().S();
						try
						{
							while (argumentEnumerator.MoveNext())
							{
								ChainLink argument = this.BuildTerm(argumentEnumerator.Current, term.S(), null, null, isGrouped, sources);
								this.CollectServerSources(argument, serverSources);
							}
						}
						finally
						{
							if (argumentEnumerator != null)
							{
								((IDisposable)argumentEnumerator).Dispose();
							}
						}
						if (serverSources.j() > 1)
						{
							throw new Exception("Statement clause with server-side function is not supported: " + ErrorFormatter2.B().QQ(term));
						}
						// Takes the first source in the map, or null when no argument referenced a
						// named source.
						IQueryClause serverSource = null;
						foreach (IQueryClause item in serverSources.C())
						{
							serverSource = item;
							break;
						}
						return new DistinctAggregateNode(term, parent, serverSource);
					}
					// Under a DistinctNode, or a parent with any of the four flags, the function
					// becomes a chained filter bound to the converter; otherwise a CountNode is
					// used and its arguments are built with no parent.
					bool chained = parent != null && (parent is DistinctNode || parent.IsUnique() || parent.IsRequired() || parent.IsNullableFlag() || parent.IsAutoIncrement());
					if (chained)
					{
						link = new BoundChainedFilter(term, name, parent, converter);
					}
					else
					{
						link = new CountNode(name, parent);
						detached = true;
					}
				}
				// Arguments are built and linked in order; for a detached CountNode they are built
				// with a null parent but still linked under it.
				IReferenceEnumerator<ITerm> enumerator = term.o().S();
				try
				{
					while (enumerator.MoveNext())
					{
						ChainLink argument = this.BuildTerm(enumerator.Current, term.S(), detached ? null : link, null, isGrouped, sources);
						link.Link(null, argument);
					}
				}
				finally
				{
					if (enumerator != null)
					{
						((IDisposable)enumerator).Dispose();
					}
				}
				result = link;
			}
			else
			{
				ITerm inner = node.vm();
				if (inner != null)
				{
					// The node's S() becomes the alias of the wrapped term.
					result = this.BuildTerm(inner, node.S(), parent, null, isGrouped, sources);
				}
				else if (node is ColumnExpr)
				{
					result = new ONy(node, parent, node.vl());
				}
				else
				{
					throw new Exception("Not supported clause: " + node.C());
				}
			}
			return result;
		}

		/// <summary>
		/// Walks dependencies depth-first. For each attribute node whose source has a name other
		/// than ColumnBase.PlaceholderMarker, it records that source under the upper-cased name, so
		/// names differing only in case share a key.
		/// </summary>
		private void CollectServerSources(IElementNode node, AliasMap<string, IQueryClause> sources)
		{
			if (node.GetDependencies() != null)
			{
				ItemEnumerator<ChainLink> enumerator = node.GetDependencies().d();
				try
				{
					while (enumerator.MoveNext())
					{
						this.CollectServerSources(enumerator.Current, sources);
					}
				}
				finally
				{
					if (enumerator != null)
					{
						((IDisposable)enumerator).Dispose();
					}
				}
			}
			if (node is IAttributeNode)
			{
				IQueryClause source = ((IAttributeNode)node).GetOrdering();
				if (source != null)
				{
					string name = source.p();
					if (name != null && !TextUtil.e(name, ColumnBase.PlaceholderMarker))
					{
						sources.j(name.ToUpper(), source);
					}
				}
			}
		}

		/// <summary>
		/// Builds a condition tree. Pair terms become a BinaryNode with two operands, span terms a
		/// LogicalNode, wrapped terms a CaseNode with one child, and field expressions a FilterNode
		/// over the columns of the nested definition that refer to outer sources.
		/// </summary>
		private ChainLink BuildCondition(OrderSpec condition, string alias, IElementNode parent, IReferenceCondition reference, bool isGrouped, Off<IQueryClause> sources)
		{
			ChainLink result;
			if (condition is IPairTerm)
			{
				BinaryNode binary = new BinaryNode((IPairTerm)condition, parent, reference, isGrouped);
				binary.p(this.BuildTerm(((IPairTerm)condition).n(), null, binary, null, isGrouped, sources));
				binary.e(this.BuildTerm(((IPairTerm)condition).r(), null, binary, null, isGrouped, sources));
				result = binary;
			}
			else if (condition is ISpanTerm)
			{
				LogicalNode logical = new LogicalNode((ISpanTerm)condition, parent, reference, isGrouped);
				ITerm left = ((ISpanTerm)condition).G();
				ITerm right = ((ISpanTerm)condition).H();
				// A span missing one side gets a boolean true literal on that side, so left X with
				// no right is built as X with true. When both sides are null they stay null, and
				// BuildTerm substitutes its default marker.
				if (left == null && right != null)
				{
					left = new ParameterMarker(LiteralKind.Boolean, "true");
				}
				if (right == null && left != null)
				{
					right = new ParameterMarker(LiteralKind.Boolean, "true");
				}
				ChainLink leftLink = this.BuildTerm(left, null, logical, null, isGrouped, sources);
				ChainLink rightLink = this.BuildTerm(right, null, logical, null, isGrouped, sources);
				logical.p(leftLink);
				logical.e(rightLink);
				result = logical;
			}
			else if (condition is IWrapTerm)
			{
				CaseNode wrapper = new CaseNode((IWrapTerm)condition, parent, reference, isGrouped);
				wrapper.Link(null, this.BuildTerm(((IWrapTerm)condition).p(), null, wrapper, reference, isGrouped, sources));
				result = wrapper;
			}
			else if (condition is IFieldExpression)
			{
				ColumnDef definition = ((IFieldExpression)condition).d();
				Off<IAttributeNode> columns = this.ResolveCorrelatedColumns(definition, sources);
				ExprWrapper expression = new ExprWrapper(definition);
				FilterNode filter = new FilterNode(columns, expression, alias, parent, isGrouped, this.model, this.GetOwner());
				result = filter;
			}
			else
			{
				throw new Exception("Expression is not supported by condition clause: " + condition.ToString());
			}
			return result;
		}

		/// <summary>
		/// Plans the definition with a fresh parentless planner into a new schema. It then collects
		/// the columns that schema reports for each outer source name, skipping an outer source
		/// whose lower-cased name and a() text both match a source in the definition's own chain.
		/// </summary>
		private Off<IAttributeNode> ResolveCorrelatedColumns(ColumnDef definition, Off<IQueryClause> sources)
		{
			SelectPlanner planner = new SelectPlanner(this.GetOwner(), this.model, definition, null, this.context);
			ISchemaTable schema = new OutputOptionsImpl();
			((CompositeNode<IConnectionContext>)planner).Finish(schema);
			schema.wu(this.context, null);
			AliasMap<string, IQueryClause> ownSources = new AliasMap<string, IQueryClause>();
			// Walks the definition's own source chain through each F().C() and indexes named
			// sources by lower-cased name.
			IQueryClause source = definition.vK();
			while (source != null)
			{
				string name = source.p();
				if (!StringUtil2.y(name))
				{
					ownSources.j(source.p().ToLower(), source);
				}
				IReferenceCondition join = source.F();
				source = (join == null) ? null : join.C();
			}
			Off<IAttributeNode> columns = new Off<IAttributeNode>();
			ItemEnumerator<IQueryClause> enumerator = sources.d();
			try
			{
				while (enumerator.MoveNext())
				{
					IQueryClause current = enumerator.Current;
					string name = current.p();
					if (!StringUtil2.y(name))
					{
						name = name.ToLower();
					}
					if (ownSources.ContainsKey(name))
					{
						IQueryClause own = ownSources.U(name);
						if (StringUtil2.d(current.a(), own.a()))
						{
							continue;
						}
					}
					// The schema is queried with the outer source's p() as given, not with the
					// lower-cased name.
					Off<IAttributeNode> found = schema.Pm(current.p());
					ItemEnumerator<IAttributeNode> foundEnumerator = found.d();
					try
					{
						while (foundEnumerator.MoveNext())
						{
							columns.Add(foundEnumerator.Current);
						}
					}
					finally
					{
						if (foundEnumerator != null)
						{
							((IDisposable)foundEnumerator).Dispose();
						}
					}
				}
			}
			finally
			{
				if (enumerator != null)
				{
					((IDisposable)enumerator).Dispose();
				}
			}
			return columns;
		}

		/// <summary>
		/// Dispatches a term to the builder for its kind. A null term becomes a default
		/// ParameterMarker, so a missing operand is built as a literal rather than throwing. INode
		/// is tested before OrderSpec, so a term implementing both goes to BuildNodeTerm.
		/// </summary>
		private ChainLink BuildTerm(ITerm term, string alias, IElementNode parent, IReferenceCondition reference, bool isGrouped, Off<IQueryClause> sources)
		{
			if (term == null)
			{
				term = new ParameterMarker(ColumnSchema.p());
			}
			ChainLink result;
			if (term is INode)
			{
				result = this.BuildNodeTerm((INode)term, parent, isGrouped, sources);
			}
			else if (term is OrderSpec)
			{
				result = this.BuildCondition((OrderSpec)term, alias, parent, reference, isGrouped, sources);
			}
			else if (term is ParameterMarker)
			{
				result = new ONO((ParameterMarker)term, parent, alias);
			}
			else
			{
				// An ExprWrapper over an IReferenceGroup under a LogicalNode whose W() holds
				// becomes an InListFilter when the definition's vv() has one item, otherwise an
				// ArrayRecordSet sized by that count. In any other position it is checked for
				// correlation: no outer columns gives a SingleValueMatcher, and some give a
				// CorrelatedNode. An ExprWrapper over any other definition falls through to the
				// IArrayTerm test.
				if (term is ExprWrapper)
				{
					ColumnDef definition = ((ExprWrapper)term).S();
					if (definition is IReferenceGroup)
					{
						if (parent != null && parent is LogicalNode && ((LogicalNode)parent).W())
						{
							int count = ((IReferenceGroup)definition).vv().H();
							if (count == 1)
							{
								return new InListFilter((ExprWrapper)term, alias, parent, isGrouped, this.model, this.GetOwner());
							}
							return new ArrayRecordSet((ExprWrapper)term, alias, parent, isGrouped, this.model, this.GetOwner(), count);
						}
						Off<IAttributeNode> columns = this.ResolveCorrelatedColumns(definition, sources);
						if (columns == null || columns.S() == 0)
						{
							return new SingleValueMatcher((ExprWrapper)term, alias, parent, isGrouped, this.model, this.GetOwner());
						}
						CorrelatedNode correlated = new CorrelatedNode(parent != null, columns, (ExprWrapper)term, alias, parent, isGrouped, this.model, this.GetOwner());
						return correlated;
					}
				}
				if (term is IArrayTerm)
				{
					result = this.BuildArrayTerm((IArrayTerm)term, alias, parent, reference, isGrouped, sources);
				}
				else
				{
					throw new Exception("Expression is not supported: " + term.ToString());
				}
			}
			return result;
		}

		/// <summary>
		/// Each element is built with the InTargetsFilter as its parent and linked under it in
		/// order; an empty array yields a filter with no children.
		/// </summary>
		private ChainLink BuildArrayTerm(IArrayTerm array, string alias, IElementNode parent, IReferenceCondition reference, bool isGrouped, Off<IQueryClause> sources)
		{
			ITerm[] items = array.C();
			InTargetsFilter targets = new InTargetsFilter(parent);
			for (int i = 0; i < items.Length; i++)
			{
				ITerm item = items[i];
				targets.Link(null, this.BuildTerm(item, alias, targets, reference, isGrouped, sources));
			}
			return targets;
		}

		/// <summary>
		/// Collects the attribute leaves of a link tree, children first, leaving out FilterNode.
		/// When selectItems is given, a column whose name is an ordinal or matches a select item is
		/// replaced by a freshly built copy of that item, linked in its place under its parent, and
		/// the replacement's columns are collected instead.
		/// </summary>
		protected Off<IAttributeNode> ResolveOrderByColumns(IElementNode node, IReferenceList<INode> selectItems, IReferenceCondition reference, bool isGrouped, Off<IQueryClause> sources)
		{
			Off<IAttributeNode> result = new Off<IAttributeNode>();
			if (node == null)
			{
				return result;
			}
			Off<ChainLink> dependencies = node.GetDependencies();
			if (dependencies != null)
			{
				// Children are copied to an array because substitution below relinks nodes under
				// this node while it is being walked.
				ChainLink[] children = (ChainLink[])dependencies.a(typeof(ChainLink));
				for (int i = 0; i < children.Length; i++)
				{
					ChainLink child = children[i];
					result.t(this.ResolveOrderByColumns(child, selectItems, reference, isGrouped, sources));
				}
			}
			if (node is IAttributeNode && !(node is FilterNode))
			{
				IAttributeNode column = (IAttributeNode)node;
				int index = -1;
				// IsAutoIncrement columns, which ValidateGrouping treats as ORDER BY, may name a
				// position: with three select items "2" becomes index 1, while "0" or "4" throw.
				if (column.IsAutoIncrement())
				{
					index = this.ParseOrdinal(column.GetColumnName());
					if (index >= 0)
					{
						if (index == 0 || index > selectItems.H())
						{
							throw new Exception(string.Concat(new object[]
							{
								"The ORDER BY position number ",
								index,
								" is out of range of the number of items in the select list."
							}));
						}
						index--;
					}
				}
				// Name lookup in the select list applies to all three flags; ValidateGrouping
				// treats IsNullableFlag as GROUP BY and IsKey as HAVING.
				if (index < 0 && (column.IsAutoIncrement() || column.IsNullableFlag() || column.IsKey()))
				{
					index = this.FindSelectIndex(column, selectItems);
				}
				if (index >= 0)
				{
					INode item = selectItems.r(index);
					IElementNode owner = node.GetParent();
					ChainLink replacement = this.BuildTerm(item, item.S(), owner, reference, isGrouped, sources);
					if (owner != null)
					{
						owner.Link(column, replacement);
					}
					// The recursion passes null selectItems, so the substituted item's own columns
					// are not substituted again.
					return this.ResolveOrderByColumns(replacement, null, reference, isGrouped, sources);
				}
				result.Add(column);
			}
			return result;
		}

		private IQueryClause ComposeSource(ColumnSpec spec, IQueryClause source)
		{
			IQueryClause result = this.ComposeWindowChain(spec, source);
			return result;
		}

		private void ApplyGrouping(ColumnSpec spec, Off<IQueryClause> sources)
		{
			this.dfs = this.ResolveGrouping(this.GetGroupByItems(spec), this.GetOrderingItems(spec), sources, this.GetSelectItems(spec));
		}

		private IReferenceList<ITerm> GetGroupByItems(ColumnSpec spec)
		{
			IReferenceList<ITerm> result = this.ReadGroupByList(spec);
			return result;
		}

		private IReferenceList<IOrderItem> GetOrderingItems(ColumnSpec spec)
		{
			IReferenceList<IOrderItem> result = this.ReadOrderingItems(spec);
			return result;
		}

		private IReferenceList<INode> GetSelectItems(ColumnSpec spec)
		{
			IReferenceList<INode> result = this.ReadSourceItems(spec);
			return result;
		}

		private void ApplySelect(ColumnSpec spec, Off<IQueryClause> sources)
		{
			this.ApplySelectColumns(spec, sources);
		}

		private void ApplyOptions(ColumnSpec spec, ISchemaTable schema)
		{
			this.ApplyGroupingOptions(spec, schema);
		}

		private void ExpandSources(Off<IQueryClause> sources)
		{
			if (sources.S() > 0)
			{
				this.ExpandSourceChain(sources);
			}
		}

		private void ApplyFrom(ColumnSpec spec, Off<IQueryClause> sources)
		{
			this.ApplyFromSources(spec.vv(), sources);
		}

		/// <summary>
		/// Returns the zero-based position of the item whose S() equals the column name. If the
		/// column's source has a name, an item with the same non-empty source name returns at once
		/// and one with a different source name is skipped. Items without a source name are
		/// candidates, and a second candidate throws. For column t.a against a u-sourced a and then
		/// an unsourced a, the result is 1.
		/// </summary>
		private int FindSelectIndex(IAttributeNode column, IReferenceList<INode> selectItems)
		{
			if (selectItems == null)
			{
				return -1;
			}
			string name = column.GetColumnName();
			IQueryClause source = column.GetOrdering();
			string sourceName = (source == null) ? null : source.p();
			int index = -1;
			int match = -1;
			IReferenceEnumerator<INode> enumerator = selectItems.S();
			try
			{
				while (enumerator.MoveNext())
				{
					INode item = enumerator.Current;
					index++;
					if (StringUtil2.d(name, item.S()))
					{
						if (sourceName != null)
						{
							IQueryClause itemSource = item.vl();
							if (itemSource != null)
							{
								string itemSourceName = itemSource.p();
								if (!StringUtil2.y(itemSourceName))
								{
									if (StringUtil2.d(itemSourceName, sourceName))
									{
										return index;
									}
									continue;
								}
							}
						}
						if (match >= 0)
						{
							SelectPlanner.ThrowAmbiguousColumn(name, source);
						}
						match = index;
					}
				}
			}
			finally
			{
				if (enumerator != null)
				{
					((IDisposable)enumerator).Dispose();
				}
			}
			return match;
		}

		/// <summary>
		/// Builds ORDER BY and GROUP BY terms under CorrelationContext roots, substitutes
		/// select-list references and registers their columns. Returns false when both lists are
		/// empty. Otherwise it tries to fold each ORDER BY term into an equivalent GROUP BY term
		/// and returns whether ordering must stay separate.
		/// </summary>
		private bool ResolveGrouping(IReferenceList<ITerm> groupItems, IReferenceList<IOrderItem> orderItems, Off<IQueryClause> sources, IReferenceList<INode> selectItems)
		{
			if ((groupItems == null || groupItems.H() == 0) && (orderItems == null || orderItems.H() == 0))
			{
				return false;
			}
			Off<IAttributeNode> orderColumns = null;
			CorrelationContext orderContext = null;
			AliasMap<IElementNode, IOrderItem> orderMap = null;
			bool ungrouped = false;
			if (orderItems != null && orderItems.H() > 0)
			{
				orderMap = new AliasMap<IElementNode, IOrderItem>();
				orderContext = new CorrelationContext(null, orderItems);
				orderContext.p(orderMap);
				IReferenceEnumerator<IOrderItem> orderEnumerator = orderItems.S();
				try
				{
					while (orderEnumerator.MoveNext())
					{
						IOrderItem item = orderEnumerator.Current;
						ChainLink link = this.BuildTerm(item.x(), null, orderContext, null, false, sources);
						orderContext.Link(null, link);
						orderMap.j(link, item);
					}
				}
				finally
				{
					if (orderEnumerator != null)
					{
						((IDisposable)orderEnumerator).Dispose();
					}
				}
				// The first pass substitutes select items and registers columns.
				orderColumns = this.ResolveOrderByColumns(orderContext, selectItems, null, false, sources);
				ItemEnumerator<IAttributeNode> enumerator = orderColumns.d();
				try
				{
					while (enumerator.MoveNext())
					{
						this.ExpandColumnReference(enumerator.Current, sources);
					}
				}
				finally
				{
					if (enumerator != null)
					{
						((IDisposable)enumerator).Dispose();
					}
				}
				// The columns are collected again because registration replaced each one in the
				// tree with its ProjectionIndex copy through AttachColumn; the IsUnique check and
				// later removals must see those copies.
				orderColumns = this.ResolveOrderByColumns(orderContext, null, null, false, sources);
				enumerator = orderColumns.d();
				try
				{
					while (enumerator.MoveNext())
					{
						if (enumerator.Current.IsUnique())
						{
							ungrouped = true;
							break;
						}
					}
				}
				finally
				{
					if (enumerator != null)
					{
						((IDisposable)enumerator).Dispose();
					}
				}
			}
			Off<IAttributeNode> groupColumns = null;
			CorrelationContext groupContext = null;
			if (groupItems != null && groupItems.H() > 0)
			{
				// When ORDER BY already forces separate ordering, the group context gets no order
				// items.
				groupContext = new CorrelationContext(groupItems, ungrouped ? null : orderItems);
				IReferenceEnumerator<ITerm> groupEnumerator = groupItems.S();
				try
				{
					while (groupEnumerator.MoveNext())
					{
						ChainLink link = this.BuildTerm(groupEnumerator.Current, null, groupContext, null, false, sources);
						groupContext.Link(null, link);
					}
				}
				finally
				{
					if (groupEnumerator != null)
					{
						((IDisposable)groupEnumerator).Dispose();
					}
				}
				groupColumns = this.ResolveOrderByColumns(groupContext, selectItems, null, false, sources);
				ItemEnumerator<IAttributeNode> enumerator = groupColumns.d();
				try
				{
					while (enumerator.MoveNext())
					{
						this.ExpandColumnReference(enumerator.Current, sources);
					}
				}
				finally
				{
					if (enumerator != null)
					{
						((IDisposable)enumerator).Dispose();
					}
				}
				groupColumns = this.ResolveOrderByColumns(groupContext, null, null, false, sources);
			}
			// Only done when both lists exist and no ORDER BY column is IsUnique.
			if (!ungrouped && orderColumns != null && groupColumns != null)
			{
				Off<ChainLink> orderLinks = orderContext.GetDependencies();
				Off<ChainLink> groupLinks = groupContext.GetDependencies();
				// Order links are scanned from last to first, and the first unmatched one stops
				// the scan. With order [b, a] and group [a], a is folded and then b sets
				// ungrouped; with order [a, b], b fails first and nothing is folded.
				for (int i = orderLinks.S() - 1; i >= 0; i--)
				{
					ChainLink orderLink = orderLinks.PQ(i);
					bool matched = false;
					for (int j = 0; j < groupLinks.S(); j++)
					{
						ChainLink groupLink = groupLinks.PQ(j);
						if (orderLink.IsEquivalentTo(groupLink))
						{
							// A match calls groupContext.M on the group link, drops the order
							// link's columns from the projection and calls orderContext.n on the
							// order link.
							groupContext.M(groupLink);
							ItemEnumerator<IAttributeNode> enumerator = this.ResolveOrderByColumns(orderLink, null, null, false, sources).d();
							try
							{
								while (enumerator.MoveNext())
								{
									this.projection.RemoveColumnReference(enumerator.Current);
								}
							}
							finally
							{
								if (enumerator != null)
								{
									((IDisposable)enumerator).Dispose();
								}
							}
							orderContext.n(orderLink);
							matched = true;
							break;
						}
					}
					if (!matched)
					{
						ungrouped = true;
						break;
					}
				}
			}
			return ungrouped;
		}

		/// <summary>
		/// Accepts digits only. "2" gives 2, while "-1" or "a1" give -1. A value too large for int
		/// makes TryParse yield 0, which the caller rejects as out of range.
		/// </summary>
		private int ParseOrdinal(string text)
		{
			int result;
			if (text == null || !Regex.IsMatch(text, "^\\d+$"))
			{
				result = -1;
			}
			else
			{
				int value = -1;
				int.TryParse(text, out value);
				result = value;
			}
			return result;
		}

		/// <summary>
		/// Builds the condition with no parent, substitutes select items when they are given, and
		/// registers every remaining column; a null condition does nothing.
		/// </summary>
		private void ApplyCondition(OrderSpec condition, Off<IQueryClause> sources, IReferenceCondition reference, bool isGrouped, IReferenceList<INode> selectItems)
		{
			if (condition == null)
			{
				return;
			}
			IElementNode node = this.BuildTerm(condition, null, null, reference, isGrouped, sources);
			Off<IAttributeNode> columns = this.ResolveOrderByColumns(node, selectItems, reference, isGrouped, sources);
			ItemEnumerator<IAttributeNode> enumerator = columns.d();
			try
			{
				while (enumerator.MoveNext())
				{
					this.ExpandColumnReference(enumerator.Current, sources);
				}
			}
			finally
			{
				if (enumerator != null)
				{
					((IDisposable)enumerator).Dispose();
				}
			}
		}

		/// <summary>
		/// Checks grouping rules over every registered column. It rejects star misuse and IsUnique
		/// columns flagged for GROUP BY. It then gathers the topmost chain ancestors of GROUP BY,
		/// ORDER BY and HAVING columns. ORDER BY roots are checked against the GROUP BY roots only
		/// when an IsUnique column or a GROUP BY exists, while HAVING roots are always checked.
		/// </summary>
		private static void ValidateGrouping(GroupedColumnMap<string, IIndexSlot> columns)
		{
			bool hasAggregate = false;
			HashSet<ChainLink> grouped = new HashSet<ChainLink>();
			HashSet<ChainLink> orderLinks = new HashSet<ChainLink>();
			HashSet<ChainLink> havingLinks = new HashSet<ChainLink>();
			foreach (IIndexSlot slot in columns.Values)
			{
				ItemEnumerator<IAttributeNode> enumerator = slot.AsColumnList().d();
				try
				{
					while (enumerator.MoveNext())
					{
						IAttributeNode column = enumerator.Current;
						if (column.IsUnique())
						{
							hasAggregate = true;
						}
						if (StringUtil2.d(column.GetAlias(), "*"))
						{
							// A star flagged required or IsNullableFlag cannot stand in that
							// clause.
							if (column.IsRequired() || column.IsNullableFlag())
							{
								SelectPlanner.ThrowStarNotAllowed(column);
							}
							if (column.IsUnique())
							{
								IElementNode root = column;
								while (root.GetParent() != null)
								{
									root = root.GetParent();
								}
								// A star under an IsUnique root is allowed only when that root,
								// cast to AliasedNode, reports fP().
								if (root.IsUnique() && !((AliasedNode)root).fP())
								{
									SelectPlanner.ThrowStarNotAllowed(column);
								}
							}
						}
						if (column.IsNullableFlag())
						{
							if (column.IsUnique())
							{
								throw new Exception("Cannot use an aggregate in GROUP BY clause");
							}
							SelectPlanner.AddRootNode(column, grouped);
						}
						else if (column.IsAutoIncrement())
						{
							SelectPlanner.AddRootNode(column, orderLinks);
						}
						else if (!column.IsUnique() && !column.HasExpression() && column.IsKey())
						{
							SelectPlanner.AddRootNode(column, havingLinks);
						}
					}
				}
				finally
				{
					if (enumerator != null)
					{
						((IDisposable)enumerator).Dispose();
					}
				}
			}
			if (hasAggregate || grouped.Count > 0)
			{
				SelectPlanner.CheckGrouped(orderLinks, grouped, "ORDER BY");
			}
			SelectPlanner.CheckGrouped(havingLinks, grouped, "HAVING");
		}

		/// <summary>
		/// Climbs while the current node is a ChainLink with a parent, remembering the last such
		/// link. For a column under a BinaryNode whose parent has no parent, the BinaryNode is
		/// added; a column with no parent is added itself.
		/// </summary>
		private static void AddRootNode(IAttributeNode column, HashSet<ChainLink> target)
		{
			ChainLink link = column;
			IElementNode node = link;
			while (node is ChainLink && node.GetParent() != null)
			{
				link = (ChainLink)node;
				node = node.GetParent();
			}
			target.Add(link);
		}

		/// <summary>
		/// Roots flagged IsUnique are skipped; for the others, the first ungrouped part found
		/// throws with its key.
		/// </summary>
		private static void CheckGrouped(HashSet<ChainLink> links, HashSet<ChainLink> grouped, string clause)
		{
			foreach (ChainLink link in links)
			{
				if (!link.IsUnique())
				{
					IElementNode ungrouped = SelectPlanner.FindUngrouped(link, grouped);
					if (ungrouped != null)
					{
						SelectPlanner.ThrowNotInGroupBy(ungrouped.GetKey(), clause);
					}
				}
			}
		}

		/// <summary>
		/// Returns null when the node is equivalent to any grouped link or sits directly under a
		/// GroupingMarker. A node with no dependencies is ungrouped itself. Otherwise it searches
		/// the children and returns the first ungrouped one, so for a+b with only a grouped it
		/// returns b.
		/// </summary>
		private static IElementNode FindUngrouped(IElementNode node, HashSet<ChainLink> grouped)
		{
			foreach (ChainLink link in grouped)
			{
				if (node.IsEquivalentTo(link))
				{
					return null;
				}
			}
			if (node.GetParent() != null && node.GetParent() is GroupingMarker)
			{
				return null;
			}
			Off<ChainLink> children = node.GetDependencies();
			if (children == null)
			{
				return node;
			}
			ItemEnumerator<ChainLink> enumerator = children.d();
			try
			{
				while (enumerator.MoveNext())
				{
					ChainLink child = enumerator.Current;
					// Children flagged HasExpression or IsUnique are not searched.
					if (!child.HasExpression())
					{
						if (child.IsUnique())
						{
							continue;
						}
						IElementNode found = SelectPlanner.FindUngrouped(child, grouped);
						if (found != null)
						{
							return found;
						}
					}
				}
			}
			finally
			{
				if (enumerator != null)
				{
					((IDisposable)enumerator).Dispose();
				}
			}
			return null;
		}

		/// <summary>
		/// Returns the cached map from the projection, rebuilt only after a RemoveColumnReference.
		/// </summary>
		private GroupedColumnMap<string, IIndexSlot> GetGroupedColumns()
		{
			GroupedColumnMap<string, IIndexSlot> result = this.projection.BuildGroupedColumns();
			return result;
		}

		/// <summary>
		/// The order of these steps matters. Joined sources and their conditions come first so
		/// later steps see every source in scope. Grouping needs the select list for position and
		/// name substitution. The group.V() condition runs with isGrouped true.
		/// </summary>
		protected override Off<IQueryClause> CollectSources(ISchemaTable schema, ColumnSpec spec)
		{
			Off<IQueryClause> sources = base.CollectSources(schema, spec);
			this.ExpandSources(sources);
			this.ApplyFrom(spec, sources);
			this.ApplyCondition(spec.vP(), sources, null, false, null);
			this.ApplyGrouping(spec, sources);
			this.ApplySelect(spec, sources);
			this.ApplyOptions(spec, schema);
			Off<IQueryClause> result = sources;
			return result;
		}

		protected override void ClearItems(Off<ChildItem<IConnectionContext>> items)
		{
			base.ClearItems(items);
			// Projection entries hold copies linked into the cleared items, so they are dropped
			// together with them.
			this.projection.Clear();
		}

		protected override void VisitChild(int depth, ISchemaTable schema)
		{
			// Af() null means no parent planner, so nothing is merged; the grouped map is then
			// validated and handed to the schema together with dfs.
			this.MergeParentColumns((this.Af() == null) ? null : ((SelectPlanner)this.Af()).projection, this.projection, depth);
			SelectPlanner.ValidateGrouping(this.GetGroupedColumns());
			schema.ww(this.GetGroupedColumns(), this.dfs);
		}

		protected override IQueryClause ResolveNode(ColumnSpec spec)
		{
			IQueryClause source = base.ResolveNode(spec);
			// ComposeWindowChain may replace the base result with a rebuilt chain of cross joins.
			IQueryClause result = this.ComposeSource(spec, source);
			return result;
		}

		protected virtual void ApplyFromSources(IReferenceList<INode> items, Off<IQueryClause> sources)
		{
			IReferenceEnumerator<INode> itemEnumerator = items.S();
			try
			{
				while (itemEnumerator.MoveNext())
				{
					INode item = itemEnumerator.Current;
					// Each item is built with its S() as alias and no parent; selectItems is null
					// here, so nothing is substituted.
					ChainLink link = this.BuildTerm(item, item.S(), null, null, false, sources);
					Off<IAttributeNode> columns = this.ResolveOrderByColumns(link, null, null, false, sources);
					ItemEnumerator<IAttributeNode> enumerator = columns.d();
					try
					{
						while (enumerator.MoveNext())
						{
							this.ExpandColumnReference(enumerator.Current, sources);
						}
					}
					finally
					{
						if (enumerator != null)
						{
							((IDisposable)enumerator).Dispose();
						}
					}
				}
			}
			finally
			{
				if (itemEnumerator != null)
				{
					((IDisposable)itemEnumerator).Dispose();
				}
			}
		}

		protected virtual IReferenceList<ITerm> ReadGroupByList(ColumnSpec spec)
		{
			// The cast throws InvalidCastException when spec is not an IReferenceGroup; the other
			// virtual readers below make the same assumption.
			IReferenceGroup group = (IReferenceGroup)spec;
			IReferenceList<ITerm> result = group.Pw();
			return result;
		}

		protected virtual IReferenceList<IOrderItem> ReadOrderingItems(ColumnSpec spec)
		{
			IReferenceGroup group = (IReferenceGroup)spec;
			IReferenceList<IOrderItem> result = group.PI();
			return result;
		}

		protected virtual IReferenceList<INode> ReadSourceItems(ColumnSpec spec)
		{
			IReferenceList<INode> result = spec.vv();
			return result;
		}

		protected virtual void ApplySelectColumns(ColumnSpec spec, Off<IQueryClause> sources)
		{
			IReferenceGroup group = (IReferenceGroup)spec;
			// The select list is passed so this condition may refer to select items by position or
			// by name.
			this.ApplyCondition(group.V(), sources, null, true, spec.vv());
		}

		protected virtual void ApplyGroupingOptions(ColumnSpec spec, ISchemaTable schema)
		{
			IReferenceGroup group = (IReferenceGroup)spec;
			schema.fD(group.d());
			schema.fI(group.U());
		}

		/// <summary>
		/// Requires exactly one starting source and follows each F(). Every reached source is added
		/// before its q() condition is applied, so the condition sees it and all earlier ones. If A
		/// leads to B and B to C, sources become [A, B, C], and B's condition is applied with [A,
		/// B] in scope.
		/// </summary>
		protected virtual void ExpandSourceChain(Off<IQueryClause> sources)
		{
			Check.y(sources.S() == 1);
			IQueryClause source = sources.PQ(0);
			IReferenceCondition join = source.F();
			while (join != null)
			{
				source = join.C();
				sources.Add(source);
				this.ApplyCondition(join.q(), sources, join, false, null);
				join = source.F();
			}
		}

		/// <summary>
		/// When the resolved source has no F() and group.k() lists several sources, they are
		/// rebuilt from right to left into a chain. Each item is copied with a new cross condition
		/// pointing at the chain built so far, and only the innermost join carries spec.vP(). For
		/// [A, B, C], B's copy joins C with the condition, A's copy joins B's copy with null, and
		/// A's copy replaces the resolved source.
		/// </summary>
		protected virtual IQueryClause ComposeWindowChain(ColumnSpec spec, IQueryClause source)
		{
			IReferenceGroup group = (IReferenceGroup)spec;
			OrderSpec condition = spec.vP();
			IReferenceList<IQueryClause> sources = group.k();
			if (source.F() == null && sources.H() > 1)
			{
				IQueryClause chain = sources.r(sources.H() - 1);
				for (int i = sources.H() - 2; i >= 0; i--)
				{
					IReferenceCondition join = new IReferenceCondition(FeatureKind2.Cross, chain, condition);
					IQueryClause item = sources.r(i);
					item = new IQueryClause(item.t(), item.L(), item.a(), item.p(), join, null, item.r(), null, item.M());
					chain = item;
					condition = null;
				}
				source = chain;
			}
			return source;
		}

		// Nested Types
		public sealed class ProjectionIndex : GroupedColumnMap<string, SelectPlanner.ProjectionIndex.ColumnEntry>
		{
			/// <summary>
			/// Cache for BuildGroupedColumns; only RemoveColumnReference resets it.
			/// </summary>
			private GroupedColumnMap<string, IIndexSlot> grouped = null;

			/// <summary>
			/// Starts at -1, so generated ordinals are 9999, 19999, 29999, and so on; the gaps
			/// leave room for the consecutive ordinals MergeParentColumns gives a star's expansion.
			/// </summary>
			private int nextOrdinal = -1;

			/// <summary>
			/// Keys compare case-insensitively, so T.Col and t.col share one entry.
			/// </summary>
			public ProjectionIndex()
				: base(new CaseInsensitiveComparer())
			{
			}

			/// <summary>
			/// Links flagged required, IsNullableFlag or IsAutoIncrement get int.MaxValue; others
			/// keep a non-negative ordinal or take the next generated one.
			/// </summary>
			private int GetOrdinal(int ordinal, ChainLink link)
			{
				int result;
				if (link != null && (link.IsRequired() || link.IsNullableFlag() || link.IsAutoIncrement()))
				{
					result = int.MaxValue;
				}
				else
				{
					if (ordinal >= 0)
					{
						result = ordinal;
					}
					else
					{
						this.nextOrdinal += 10000;
						result = this.nextOrdinal;
					}
				}
				return result;
			}

			private string MakeKey(string name, string source)
			{
				string result = source + "." + name;
				return result;
			}

			public void AddColumnReference(int depth, int ordinal, IAttributeNode column)
			{
				// The key is the qualified name, a dot and the column name; the entry stores a
				// copy, which takes the original's place in its parent tree.
				string key = this.MakeKey(column.GetColumnName(), column.GetQualifiedName());
				ColumnEntry entry;
				if (this.ContainsKey(key))
				{
					entry = this.fu(key);
				}
				else
				{
					entry = new ColumnEntry();
					this.wc(key, entry);
				}
				entry.AttachColumn(depth, this.GetOrdinal(ordinal, column), column);
			}

			public void RemoveColumnReference(IAttributeNode column)
			{
				// The entry comes from the column's own binding, not a key lookup, and the
				// assertion requires one; the key is only used to drop an entry left empty.
				ColumnEntry entry = column.GetPositionBinding();
				string key = this.MakeKey(column.GetColumnName(), column.GetQualifiedName());
				Check.L(entry != null, "Associated node is not assigned");
				entry.GetColumns().Remove(column);
				if (entry.GetColumns().S() == 0)
				{
					this.Remove(key);
				}
				this.grouped = null;
			}

			/// <summary>
			/// Groups every registered column by its source's S() text into ColumnBucket slots,
			/// then caches the result.
			/// </summary>
			public GroupedColumnMap<string, IIndexSlot> BuildGroupedColumns()
			{
				GroupedColumnMap<string, IIndexSlot> result;
				if (this.grouped == null)
				{
					GroupedColumnMap<string, IIndexSlot> map = new GroupedColumnMap<string, IIndexSlot>(new CaseInsensitiveComparer());
					foreach (ColumnEntry entry in this.Values)
					{
						ItemEnumerator<IAttributeNode> enumerator = entry.GetColumns().d();
						try
						{
							while (enumerator.MoveNext())
							{
								IAttributeNode column = enumerator.Current;
								string key = column.GetOrdering().S();
								IIndexSlot slot;
								if (map.ContainsKey(key))
								{
									slot = map.fu(key);
								}
								else
								{
									slot = new SelectPlanner.ColumnBucket();
									map.wc(key, slot);
								}
								slot.AddColumn(column);
							}
						}
						finally
						{
							if (enumerator != null)
							{
								((IDisposable)enumerator).Dispose();
							}
						}
					}
					this.grouped = map;
					result = map;
				}
				else
				{
					result = this.grouped;
				}
				return result;
			}

			// Nested Types
			public sealed class ColumnEntry
			{
				private Off<IAttributeNode> columns = new Off<IAttributeNode>();

				/// <summary>
				/// Stores a copy made with depth and this entry, saves ordinal through SetLength
				/// (later read with GetLength), and relinks the copy in place of the original under
				/// its parent.
				/// </summary>
				public void AttachColumn(int depth, int ordinal, IAttributeNode column)
				{
					Check.y(column != null);
					IElementNode parent = column.GetParent();
					IAttributeNode copy = column.CloneWith(depth, this);
					copy.SetLength(ordinal);
					if (parent != null)
					{
						parent.Link(column, copy);
					}
					this.columns.Add(copy);
				}

				/// <summary>
				/// Counts only non-required columns, so two non-required and one required give 2,
				/// which is ambiguous.
				/// </summary>
				public bool HasDuplicateColumns()
				{
					int count = 0;
					ItemEnumerator<IAttributeNode> enumerator = this.columns.d();
					try
					{
						while (enumerator.MoveNext())
						{
							IAttributeNode current = enumerator.Current;
							if (!current.IsRequired())
							{
								count++;
							}
						}
					}
					finally
					{
						if (enumerator != null)
						{
							((IDisposable)enumerator).Dispose();
						}
					}
					bool result = count > 1;
					return result;
				}

				/// <summary>
				/// Returns the live list; RemoveColumnReference removes from it directly.
				/// </summary>
				public Off<IAttributeNode> GetColumns()
				{
					Off<IAttributeNode> result = this.columns;
					return result;
				}
			}
		}

		/// <summary>
		/// Holds one source's columns in the grouped map and is itself the column list;
		/// groupOrdinal stays -1 until SetGroupOrdinal is called.
		/// </summary>
		public sealed class ColumnBucket : Off<IAttributeNode>, IIndexSlot
		{
			private int groupOrdinal;

			public ColumnBucket()
			{
				this.groupOrdinal = -1;
			}

			public int GetGroupOrdinal()
			{
				int result = this.groupOrdinal;
				return result;
			}

			public void SetGroupOrdinal(int ordinal)
			{
				this.groupOrdinal = ordinal;
			}

			public Off<IAttributeNode> AsColumnList()
			{
				Off<IAttributeNode> result = this;
				return result;
			}

			public void AddColumn(IAttributeNode column)
			{
				this.Add(column);
			}
		}
	}
}
