/*
 * Splits one select statement into several column slices and joins them back together. A
 * SliceNode, or the KeyedSliceNode variant carrying key-column lists, wraps the statement in the
 * plan. CreateSliceQuery has a subclass read the node's parameters and partition the statement's
 * output columns into named groups. It then builds one nested copy of the statement per group and
 * chains the copies with inner joins on key columns collected from every table the statement
 * names. SingleKeySliceRewriter cuts the columns into fixed-size chunks, while
 * MultiKeySliceRewriter groups them by the node's key-column lists and puts leftover columns in a
 * last group.
 */
using System;
using System.Collections.Generic;
using EvdeFen.Sql;

namespace QueryRewriting
{
	/// <summary>
	/// Node with ordered children and no parameters of its own: SetParameters is ignored and
	/// GetParameters returns a fresh empty collection on each call.
	/// </summary>
	internal abstract class CompositeNode : SourceItem
	{
		private ValueList<SourceItem> children = new ValueList<SourceItem>();

		protected CompositeNode() : base(null)
		{
		}

		public void AddChild(SourceItem statement)
		{
			children.Add(statement);
		}

		public ValueList<SourceItem> GetChildren()
		{
			ValueList<SourceItem> result = children;
			return result;
		}

		public override void SetParameters(ColumnCollection<OrderItem> elements)
		{
		}

		public override ColumnCollection<OrderItem> GetParameters()
		{
			ColumnCollection<OrderItem> result = new ColumnCollection<OrderItem>();
			return result;
		}

		/// <summary>
		/// Forwards the visitor to each child's VisitChildren, not to the child itself.
		/// </summary>
		public override void VisitChildren(ISchemaVisitor element)
		{
			foreach (SourceItem current in children)
			{
				current.VisitChildren(element);
			}
		}
	}

	internal class SequenceNode : CompositeNode
	{
		/// <summary>
		/// Deep-clones the children first, then copies the base state with CopyFrom.
		/// </summary>
		public override object Clone()
		{
			SequenceNode result = new SequenceNode();
			foreach (SourceItem current in GetChildren())
			{
				result.AddChild((SourceItem)current.Clone());
			}

			result.CopyFrom(this);
			return result;
		}
	}

	internal class SliceNode : CompositeNode
	{
		private int sliceSize;

		public SliceNode(int technique)
		{
			this.sliceSize = technique;
		}

		public override object Clone()
		{
			SliceNode result = new SliceNode(this.sliceSize);
			foreach (SourceItem current in GetChildren())
			{
				result.AddChild((SourceItem)current.Clone());
			}

			result.CopyFrom(this);
			return result;
		}

		public int GetSliceSize()
		{
			int result = this.sliceSize;
			return result;
		}
	}

	internal class KeyedSliceNode : SliceNode
	{
		private string[][] keyColumns;
		private MappingSpec sourceTable;

		/// <summary>
		/// Always uses a slice size of 1. The key-column arrays and source table are stored as
		/// given, and Clone shares them rather than copying them.
		/// </summary>
		public KeyedSliceNode(string[][] conditions, MappingSpec tableFactor) : base(1)
		{
			keyColumns = conditions;
			this.sourceTable = tableFactor;
		}

		public override object Clone()
		{
			KeyedSliceNode result = new KeyedSliceNode(keyColumns, this.sourceTable);
			foreach (SourceItem current in GetChildren())
			{
				result.AddChild((SourceItem)current.Clone());
			}

			result.CopyFrom(this);
			return result;
		}

		public MappingSpec GetSourceQuery()
		{
			MappingSpec result = this.sourceTable;
			return result;
		}

		public string[][] GetKeyColumns()
		{
			string[][] result = keyColumns;
			return result;
		}
	}

	internal abstract class SliceRewriter : QueryPlanRewriter
	{
		private DatabaseSession session;

		public SliceRewriter(ISessionChannel statementComponents, TypeResolver model, DatabaseSession executionStatisticsHandler) : base(statementComponents, model)
		{
			this.session = executionStatisticsHandler;
		}

		protected string GenerateAlias(int a)
		{
			// Builds a unique name from the VST_ prefix with the index appended, used as the alias
			// of that slice's derived table.
			string result = StatementMocker.NextUniqueName("VST_") + a;
			return result;
		}

		/// <summary>
		/// Walks a table factor and its chain of joins and nested tables. For each column the
		/// metadata flags with IsSigned(), it appends a key reference named by GetNativeTypeName().
		/// A base table with no such column aborts the rewrite with an error. Non-base factors add
		/// no keys themselves, but their joins and nested tables are still walked.
		/// </summary>
		private void CollectPrimaryKeys(MappingSpec tableFactor, ColumnCollection<NamedReference> output)
		{
			if (IdentifierUtils.IsBaseTable(tableFactor))
			{
				ColumnDescriptor[] columns = this.session.GetMetadata().GetColumns(tableFactor.GetCatalog(), tableFactor.GetSchema(), tableFactor.GetTableName());
				bool found = false;
				foreach (ColumnDescriptor column in columns)
				{
					if (column.IsSigned())
					{
						output.Add(new NamedExpression(tableFactor, column.GetNativeTypeName()));
						found = true;
					}
				}

				if (!found)
				{
					throw ExceptionFactory.Create(new ErrorRecord("Primary key not found in '" + tableFactor.GetTableName() + "' in order to calculate a self-join query."));
				}
			}

			if (tableFactor.HasJoin())
			{
				this.CollectPrimaryKeys(tableFactor.GetJoin().GetTable(), output);
			}

			if (tableFactor.HasNestedTable())
			{
				this.CollectPrimaryKeys(tableFactor.GetNestedTable(), output);
			}
		}

		private ColumnCollection<NamedReference> CollectAllPrimaryKeys(ColumnCollection<MappingSpec> tableFactors, ColumnCollection<NamedReference> primaryKeys)
		{
			foreach (MappingSpec current in tableFactors)
			{
				this.CollectPrimaryKeys(current, primaryKeys);
			}

			ColumnCollection<NamedReference> result = primaryKeys;
			return result;
		}

		/// <summary>
		/// Returns one reference per entry of primaryKeys, in the same order, pointing at that key
		/// inside the slice named alias, so two slices' results line up index by index for the
		/// join. A key already in the slice's columns (same name, and same owner alias or no owner
		/// on both) is reused. Otherwise the key is added to those columns, under its own name when
		/// finder is true or a fresh VSPK name when it is false, and a non-finder addition is also
		/// registered as an additional column of the outer query.
		/// </summary>
		private ColumnCollection<NamedReference> MapKeyColumns(ColumnCollection<NamedReference> primaryKeys, string alias, ColumnCollection<NamedReference> previousPrimaryKey, ColumnCollection<NamedReference> additionalColumns, bool finder)
		{
			LookupTable<MappingSpec, MappingSpec> t1TFLookup = new LookupTable<MappingSpec, MappingSpec>();
			ColumnCollection<NamedReference> result = new ColumnCollection<NamedReference>();
			foreach (NamedReference a1 in primaryKeys)
			{
				MappingSpec a1ClusteredIndex = a1.GetOwner();
				// One alias-only table factor is created per distinct owner, so keys from the same
				// table share it.
				MappingSpec a1TF = t1TFLookup.Get(a1ClusteredIndex);
				if (a1TF == null)
				{
					a1TF = MappingSpec.ForAlias(alias).Create();
					t1TFLookup.Put(a1ClusteredIndex, a1TF);
				}

				NamedReference a2 = null;
				foreach (NamedReference a2ExisitngAdditionalColumn in previousPrimaryKey)
				{
					if (!(a2ExisitngAdditionalColumn is NamedExpression))
					{
						continue;
					}

					if (!IdentifierUtils.NamesEqual(a2ExisitngAdditionalColumn.GetName(), a1.GetName()))
					{
						continue;
					}

					MappingSpec a2ClusteredIndex = a2ExisitngAdditionalColumn.GetOwner();
					MappingSpec a2TF = a1.GetOwner();
					if (a2ClusteredIndex != null && a2TF != null && IdentifierUtils.NamesEqual(a2ClusteredIndex.GetAlias(), a2TF.GetAlias()))
					{
						a2 = a2ExisitngAdditionalColumn;
						break;
					}

					if (a2ClusteredIndex == null && a2TF == null)
					{
						a2 = a2ExisitngAdditionalColumn;
						break;
					}
				}

				if (a2 == null)
				{
					a2 = new NamedExpression(a1ClusteredIndex, a1.GetName(), finder ? a1.GetName() : StatementMocker.NextUniqueName("VSPK"));
					previousPrimaryKey.Add(a2);
					if (!finder)
					{
						additionalColumns.Add(a2);
					}
				}

				NamedExpression a1AdditionalColumn = new NamedExpression(a1TF, a2.GetAlias());
				result.Add(a1AdditionalColumn);
			}

			return result;
		}

		protected override SourceItem CreateSliceQuery(ISessionChannel statementComponents)
		{
			DbObject originalTechnique = statementComponents.GetPlan().GetCurrentNode().GetSource();
			if (!(originalTechnique is SliceNode))
			{
				return null;
			}

			SliceNode technique = (SliceNode)originalTechnique;
			ValueList<SourceItem> statements = technique.GetChildren();
			// Only a slice node wrapping exactly one select statement is rewritten; anything else
			// returns null.
			if (statements == null || statements.Size() != 1 || !(statements.GetAt(0) is SelectStatement2))
			{
				return null;
			}

			this.ApplySliceParameters(technique);
			SelectStatement2 originalStatement = (SelectStatement2)statements.GetAt(0);
			// When hash joins are allowed, each slice drops its own LIMIT and only the original
			// limit is applied to the outer query. Otherwise each slice keeps the statement's
			// limit, and a limit the channel reports for this statement, if there is one, also
			// wraps each slice and takes precedence for the outer query.
			bool defaultMode = this.session.GetPlannerOptions().IsHashJoinAllowed();
			SchemaNode hint = defaultMode ? null : statementComponents.GetLimit(originalStatement.GetIdentifier());
			SchemaNode limit = originalStatement.GetLimitClause();
			ValueList<ColumnCollection<NamedReference>> slicedProjection = new ValueList<ColumnCollection<NamedReference>>();
			ValueList<string> slicedAliases = new ValueList<string>();
			this.CollectSliceGroups(originalStatement, slicedProjection, slicedAliases);
			// A single group means there is nothing to split, so a trace message is written and
			// null returned.
			if (slicedProjection.Size() == 1)
			{
				ErrorSink sink = ExecutionModel.GetStatementState((ISqlContext)statementComponents);
				sink.WriteTraceMessage(TraceMessage.CreateBold("Slicing is not required"), TraceSeverity.Information);
				return null;
			}

			ColumnCollection<NamedReference> previousPrimaryKey = this.CollectAllPrimaryKeys(originalStatement.CollectNames(), new ColumnCollection<NamedReference>());
			MappingSpec storageDirectlyFedFactor = null;
			ColumnCollection<NamedReference> identityCriteria = null;
			// Outer query shell with a placeholder computed-column projection; its source is set
			// to the finished join chain at the end.
			SelectStatement2 sourceStatement = new SelectStatement2(originalStatement.GetContext());
			ColumnCollection<NamedReference> dummyCriterion = new ColumnCollection<NamedReference>();
			dummyCriterion.Add(new ComputedColumn());
			sourceStatement.ApplyColumns(dummyCriterion);
			NestedSelectNode nestedQuery = new NestedSelectNode(sourceStatement, false, NestedSelectNode.NestingMode.None);
			bool isFirst = true;
			// Groups are visited from last to first, so the last kept group is the innermost table
			// and each earlier one is joined onto the chain built so far. For example, groups G0,
			// G1, G2 yield G0 joined to (G1 joined to G2).
			for (int partIndex = slicedProjection.Size() - 1; partIndex >= 0; partIndex--)
			{
				ColumnCollection<NamedReference> partColumns = slicedProjection.GetAt(partIndex);
				bool hasDifference = false;
				// A group whose columns all match a collected key by owner name and column name
				// adds nothing new and is skipped, and so is an empty group.
				for (int columnIndex = 0; columnIndex < partColumns.Size() && !hasDifference; columnIndex++)
				{
					NamedReference partColumn = partColumns.GetAt(columnIndex);
					bool isKey = false;
					foreach (NamedReference prev in previousPrimaryKey)
					{
						bool identicalName = IdentifierUtils.NamesEqual(partColumn.GetOwnerName(), prev.GetOwnerName()) && IdentifierUtils.NamesEqual(partColumn.GetName(), prev.GetName());
						if (identicalName)
						{
							isKey = true;
							break;
						}
					}
					hasDifference = !isKey;
				}

				if (!hasDifference)
				{
					continue;
				}

				string alias = slicedAliases.GetAt(partIndex);
				SelectStatement2 part = (SelectStatement2)originalStatement.Clone();
				if (defaultMode)
				{
					part.SetLimitClause(null);
				}

				part = new NestedSelectNode(part, false, NestedSelectNode.NestingMode.None);
				part.ApplyColumns(partColumns);
				if (hint != null)
				{
					part = StatementMocker.WrapQuery(part, "NESTED_QUERY", hint);
				}

				// The first kept group only seeds the chain. It is mapped with finder true, so its
				// key columns keep their own names.
				if (isFirst)
				{
					identityCriteria = this.MapKeyColumns(previousPrimaryKey, alias, partColumns, nestedQuery.GetAdditionalColumns(), true);
					storageDirectlyFedFactor = MappingSpec.FromQuery((SourceItem)part).WithAlias(alias).Build();
					isFirst = false;
					continue;
				}

				ColumnCollection<NamedReference> names = this.MapKeyColumns(previousPrimaryKey, alias, partColumns, nestedQuery.GetAdditionalColumns(), false);
				TableRef condition = null;
				// Pairs this slice's key references with those of the slice added just before,
				// index by index. With keys k0, k1 and k2 the condition is k2 AND (k1 AND k0).
				for (int joinCriteriaIndex = 0; joinCriteriaIndex < identityCriteria.Size(); joinCriteriaIndex++)
				{
					NamedReference name1 = identityCriteria.GetAt(joinCriteriaIndex);
					NamedReference name2 = names.GetAt(joinCriteriaIndex);
					ComparisonExpression criterion = new ComparisonExpression((SchemaNode)name2, ComparisonOp.Equal, (SchemaNode)name1);
					if (joinCriteriaIndex == 0)
					{
						condition = criterion;
						if (identityCriteria.Size() == 1)
						{
							break;
						}
					}
					else
					{
						condition = new LogicalExpression(criterion, LogicalOperator.And, condition);
					}
				}

				Binding joinCondition = new Binding(JoinKind.Inner, storageDirectlyFedFactor, condition);
				storageDirectlyFedFactor = MappingSpec.ForTable(null, null, "NESTED_QUERY").SetAlias(alias).WithJoin(joinCondition).WithCondition(null).WithQuery(part).WithFilter(null).WithOrder(null).WithLimit(null).Create();

				// The next slice joins against this slice's key references.
				identityCriteria = names;
			}

			nestedQuery.SetIdentifier(storageDirectlyFedFactor);
			if (hint != null)
			{
				nestedQuery.SetLimitClause((SchemaNode)hint.Clone());
			}
			else if (limit != null)
			{
				nestedQuery.SetLimitClause((SchemaNode)limit.Clone());
			}

			return nestedQuery;
		}

		/// <summary>
		/// Always plans with hasSeekValue false, whatever the caller passes.
		/// </summary>
		protected override ChannelFactory CreatePlan(IConnectionFactory currentStatementAccessor, ISessionChannel statementComponents, bool hasSeekValue)
		{
			ChannelFactory result = base.CreatePlan(currentStatementAccessor, statementComponents, false);
			return result;
		}

		/// <summary>
		/// Acts only when hash joins are disallowed: every table joined in the current nested
		/// select is registered on that node.
		/// </summary>
		protected override void AddSortKeys(ISessionChannel statementComponents, PlannerOptions intermediateFactorySink)
		{
			if (!intermediateFactorySink.IsHashJoinAllowed() && statementComponents.GetPlan() != null && statementComponents.GetPlan().GetCurrentNode() != null)
			{
				SourceItem statement = statementComponents.GetPlan().GetCurrentNode().GetStatement();
				if (statement is NestedSelectNode)
				{
					foreach (Binding condition in statement.GetJoinBindings())
					{
						((NestedSelectNode)statement).AddJoinedTable(condition.GetTable());
					}
				}
			}
		}

		protected abstract void ApplySliceParameters(SliceNode a);

		protected abstract void CollectSliceGroups(SelectStatement2 a, ValueList<ColumnCollection<NamedReference>> b, ValueList<string> d);
	}

	internal sealed class SingleKeySliceRewriter : SliceRewriter
	{
		private int sliceSize;

		public SingleKeySliceRewriter(ISessionChannel statementComponents, TypeResolver model, DatabaseSession executionStatisticsHandler) : base(statementComponents, model, executionStatisticsHandler)
		{
		}

		protected override void ApplySliceParameters(SliceNode a)
		{
			this.sliceSize = a.GetSliceSize();
		}

		/// <summary>
		/// Cuts the definition columns, in order, into groups of sliceSize. For example, five
		/// columns with sliceSize 2 give [c0, c1], [c2, c3], [c4], with alias suffixes 0, 2 and 4
		/// because the suffix is a column index. Stopping at the last column avoids an empty
		/// trailing group, and a sliceSize below 1 leaves everything in one group.
		/// </summary>
		protected override void CollectSliceGroups(SelectStatement2 a, ValueList<ColumnCollection<NamedReference>> b, ValueList<string> d)
		{
			ColumnCollection<NamedReference> x = a.GetDefinitionColumns();
			ColumnCollection<NamedReference> usages = new ColumnCollection<NamedReference>();
			b.Add(usages);
			string n = this.GenerateAlias(0);
			d.Add(n);
			int r = 0;
			foreach (NamedReference current in x)
			{
				usages.Add(current);
				if (r + 1 == x.Size())
				{
					break;
				}

				if (usages.Size() == this.sliceSize)
				{
					usages = new ColumnCollection<NamedReference>();
					b.Add(usages);
					n = this.GenerateAlias(r + 1);
					d.Add(n);
				}

				r++;
			}
		}
	}

	internal sealed class MultiKeySliceRewriter : SliceRewriter
	{
		private string[][] keyColumns;
		private MappingSpec sourceTable;

		public MultiKeySliceRewriter(ISessionChannel statementComponents, TypeResolver model, DatabaseSession executionStatisticsHandler) : base(statementComponents, model, executionStatisticsHandler)
		{
		}

		/// <summary>
		/// Takes the key-column lists and source table from a KeyedSliceNode; a plain SliceNode
		/// leaves the fields as they were. Validation throws if either field is still unset or the
		/// list is empty.
		/// </summary>
		protected override void ApplySliceParameters(SliceNode a)
		{
			if (a is KeyedSliceNode)
			{
				KeyedSliceNode h = (KeyedSliceNode)a;
				this.keyColumns = h.GetKeyColumns();
				this.sourceTable = h.GetSourceQuery();
			}

			bool isValid = this.keyColumns != null && this.keyColumns.Length != 0 && this.sourceTable != null;
			if (!isValid)
			{
				throw ExceptionFactory.Create(new ErrorRecord("Incorrect slicing parameters."));
			}
		}

		/// <summary>
		/// Each key-column list becomes one group: the definition columns owned by the source
		/// table's alias whose names appear in that list. Lists that match nothing are dropped, and
		/// any columns left over form a last group. For example, lists [a, b] and [c] over t.a,
		/// t.b, t.c, t.d and u.e with source alias t give [t.a, t.b], [t.c], [t.d, u.e].
		/// </summary>
		protected override void CollectSliceGroups(SelectStatement2 a, ValueList<ColumnCollection<NamedReference>> b, ValueList<string> d)
		{
			ColumnCollection<NamedReference> x = a.GetDefinitionColumns();
			HashSet<NamedReference> usedColumns = new HashSet<NamedReference>();
			foreach (string[] condition in this.keyColumns)
			{
				if (condition == null)
				{
					throw ExceptionFactory.Create(new ErrorRecord("Incorrect slicing parameters."));
				}

				ColumnCollection<NamedReference> conditionColumns = new ColumnCollection<NamedReference>();
				foreach (NamedReference current in x)
				{
					// Columns with no owner never join a key group and end up in the leftover
					// group.
					if (current.GetOwner() == null)
					{
						continue;
					}

					foreach (string s in condition)
					{
						if (IdentifierUtils.NamesEqual(current.GetName(), s) && IdentifierUtils.NamesEqual(current.GetOwner().GetAlias(), this.sourceTable.GetAlias()))
						{
							usedColumns.Add(current);
							conditionColumns.Add(current);
						}
					}
				}

				if (conditionColumns.IsEmpty())
				{
					continue;
				}

				b.Add(conditionColumns);
				// The alias suffix is the group's index in b.
				string n = this.GenerateAlias(b.Size() - 1);
				d.Add(n);
			}

			if (usedColumns.Count != x.Size())
			{
				ColumnCollection<NamedReference> conditionColumns = new ColumnCollection<NamedReference>();
				foreach (NamedReference current in x)
				{
					if (!usedColumns.Contains(current))
					{
						conditionColumns.Add(current);
					}
				}

				b.Add(conditionColumns);
				string n = this.GenerateAlias(b.Size() - 1);
				d.Add(n);
			}
		}
	}
}
