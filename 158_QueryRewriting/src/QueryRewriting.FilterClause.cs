/*
 * Represents one filter condition as SQL text plus a three-state expected value (true, false or
 * unknown), a presence flag, a split flag and an optional ConditionGroup, and combines such
 * clauses. MergeInto builds an AND into a result list, Or returns a single OR clause, and Negate
 * rewrites a clause in place. Each first settles the outcome by truth table when one side's value
 * is known. Then, when both sides are present with groups, it asks for an optimized group and
 * renders its columns as parenthesized text joined by the group's operator, falling back to plain
 * concatenation. MergeInto can expand columns into several clauses and cross-merge them through
 * CrossMerge, which calls MergeInto again.
 */
using System;
namespace QueryRewriting
{
	internal class FilterClause
	{
		/// <summary>
		/// SQL text of the clause; Negate overwrites it in place.
		/// </summary>
		private string condition;
		/// <summary>
		/// Known outcome of the condition: true, false, or null when it is not known in advance.
		/// </summary>
		private bool? expectedValue;
		/// <summary>
		/// When false, Combine renders the clause as 1=1 and Negate only marks it true; merged
		/// results are present only if both inputs were.
		/// </summary>
		private readonly bool present;
		/// <summary>
		/// Set on clauses built by Expand; MergeInto keeps it if either side has it, Or clears it,
		/// and Or without force returns null for two unknown clauses when either is split.
		/// </summary>
		private readonly bool split;
		/// <summary>
		/// Optional structured form of the condition; group merging happens only when both sides
		/// have one.
		/// </summary>
		private ConditionGroup conditionGroup;
		public FilterClause(bool present, string condition, bool? expectedValue, bool split, ConditionGroup group)
		{
			this.present = present;
			this.condition = condition;
			bool hasCondition = !IdentifierUtils.j(this.condition);
			// A condition for which IdentifierUtils.j returns true is stored as 1=1.
			if (!hasCondition)
			{
				this.condition = "1=1";
			}
			this.expectedValue = expectedValue;
			this.split = split;
			conditionGroup = group;
		}
		/// <summary>
		/// Uses 1=1 for an absent side and adds only the outer parentheses; e.g. present a=1 and
		/// absent b=2 with AND give (a=1 AND 1=1).
		/// </summary>
		private static string Combine(FilterClause left, FilterClause right, string joinOperator)
		{
			string result;
			result = string.Concat("(", left.IsPresent() ? left.GetCondition() : "1=1", joinOperator, right.IsPresent() ? right.GetCondition() : "1=1", ")");
			return result;
		}
		public bool? GetExpectedValue()
		{
			bool? result;
			result = expectedValue;
			return result;
		}
		public string GetCondition()
		{
			string result;
			result = condition;
			return result;
		}
		public bool IsPresent()
		{
			bool result;
			result = present;
			return result;
		}
		public bool IsNull()
		{
			bool result;
			result = !expectedValue.HasValue;
			return result;
		}
		public bool IsFalse()
		{
			bool result;
			result = expectedValue.HasValue && expectedValue.Equals(false);
			return result;
		}
		public bool IsTrue()
		{
			bool result;
			result = expectedValue.HasValue && expectedValue.Equals(true);
			return result;
		}
		/// <summary>
		/// ANDs this clause with other and appends the outcome to results: usually one clause, this
		/// or other alone when the truth table or IdentifierUtils.C decides, or several clauses
		/// when the merged group expands.
		/// </summary>
		public void MergeInto(FilterClause other, ValueList<FilterClause> results, IExecutionContext context)
		{
			bool? value;
			value = default(bool?);
			bool bothPresent;
			bool anySplit;
			ConditionGroup merged;
			TextBuilder builder;
			ErrorSink sink;
			string separator;
			ValueList<ValueList<ColumnGroup>> expandedLists;
			ValueList<ColumnGroup> singleColumns;
			ColumnGroup column;
			ValueList<ColumnGroup> expanded;
			string columnText;
			ValueList<FilterClause> combined;
			ValueList<ColumnGroup> expandedList;
			string thisCondition;
			string otherCondition;
			string plainCondition;
			bool flag;
			// Truth table for AND: true AND unknown appends the unknown side unchanged, true AND a
			// known value takes that value, and a false on either side gives false; e.g. this true
			// and other false give value false.
			flag = !IsTrue();
			if (!flag)
			{
				flag = !other.IsNull();
				if (!flag)
				{
					results.Add(other);
					return;
				}
				value = other.expectedValue;
			}
			else
			{
				flag = !other.IsTrue();
				if (!flag)
				{
					flag = !IsNull();
					if (!flag)
					{
						results.Add(this);
						return;
					}
					value = expectedValue;
				}
				else
				{
					flag = !IsFalse() && !other.IsFalse();
					if (!flag)
					{
						value = new bool?(false);
					}
				}
			}
			bothPresent = IsPresent() && other.IsPresent();
			anySplit = this.split || other.split;
			merged = null;
			// Group merging is tried only while the outcome is unknown and both sides are present
			// with groups.
			flag = value.HasValue || !bothPresent || conditionGroup == null || other.conditionGroup == null;
			if (!flag)
			{
				merged = ConditionMerger.W(conditionGroup, other.conditionGroup, MergeMode.Optimize, context.GetStatistics());
			}
			builder = null;
			flag = merged == null;
			if (!flag)
			{
				sink = ExecutionModel.GetStatementState(context.GetStatement());
				separator = GetJoinOperator(merged, " AND ");
				expandedLists = null;
				singleColumns = null;
				flag = separator == null;
				if (!flag)
				{
					using (var columns = merged.Values.GetEnumerator())
					{
						while (columns.MoveNext())
						{
							column = columns.Current;
							// A column for which v() returns true makes the whole AND false:
							// rendered text, merged group and expansions are dropped, so the
							// result falls back to Combine text with value false.
							flag = !column.v();
							if (!flag)
							{
								value = new bool?(false);
								builder = null;
								merged = null;
								expandedLists = null;
								sink.WriteTraceMessage(TraceMessage.WhereOptimizedToEmpty, TraceSeverity.Info);
								break;
							}
							expanded = column.G(context);
							// Columns whose G result has lK() above 1 are kept for expansion; the
							// rest are rendered directly and also kept as single columns.
							flag = expanded == null || !(expanded.lK() > 1);
							if (!flag)
							{
								flag = !(expandedLists == null);
								if (!flag)
								{
									expandedLists = new ValueList<ValueList<ColumnGroup>>();
								}
								expandedLists.Add(expanded);
							}
							else
							{
								flag = !(singleColumns == null);
								if (!flag)
								{
									singleColumns = new ValueList<ColumnGroup>();
								}
								columnText = column.B();
								builder = builder == null ? new TextBuilder().ZT("(").ZT(columnText).ZT(")") : builder.ZT(separator).ZT("(").ZT(columnText).ZT(")");
								singleColumns.Add(column);
							}
						}
					}
				}
				// With any expandable column, the rendered text is discarded and the result is a
				// cross product: each expanded list, then each single column, is turned into
				// clauses and merged with everything built so far.
				flag = expandedLists == null || results == null;
				if (!flag)
				{
					combined = new ValueList<FilterClause>();
					using (Enumerator2<ValueList<ColumnGroup>> lists = expandedLists.M())
					{
						while (lists.MoveNext())
						{
							expandedList = lists.get_Current();
							combined = CrossMerge(Expand(expandedList, context), combined, context);
						}
					}
					flag = singleColumns == null;
					if (!flag)
					{
						using (Enumerator2<FilterClause> singles = Expand(singleColumns, context).M()) while (singles.MoveNext())
						{
							ValueList<FilterClause> single = new ValueList<FilterClause>();
							single.Add(singles.get_Current());
							combined = CrossMerge(single, combined, context);
						}
					}
					results.N(combined);
					return;
				}
				// Tracing is skipped for a NullTracer sink, and a message is written only when
				// IdentifierUtils.C returns false for the rendered text and the plain AND form.
				flag = sink is NullTracer || builder == null;
				if (!flag)
				{
					thisCondition = GetCondition();
					otherCondition = other.GetCondition();
					plainCondition = "(" + thisCondition + ") AND (" + otherCondition + ")";
					flag = IdentifierUtils.C(builder.ToString(), plainCondition);
					if (!flag)
					{
						sink.WriteTraceMessage(TraceMessage.WhereCriteriaRearranged.Append(builder.ToString() + TraceMessage.OldCriteriaNote.GetText() + plainCondition + TraceMessage.ClosingBracket.GetText()), TraceSeverity.Info);
					}
				}
			}
			flag = builder == null;
			if (flag)
			{
				// Without rendered text, a pair for which IdentifierUtils.C returns true on their
				// conditions yields this clause alone.
				flag = IdentifierUtils.C(GetCondition(), other.GetCondition());
				if (flag)
				{
					results.Add(this);
					return;
				}
				builder = new TextBuilder(Combine(this, other, " AND "));
			}
			// The new clause carries the merged group, or null if merging was skipped or
			// abandoned.
			results.Add(new FilterClause(bothPresent, builder.ToString(), value, anySplit, merged));
		}
		/// <summary>
		/// Turns each column into a present, split clause with unknown value, text from column.B()
		/// and a group built from column.N() and the column.
		/// </summary>
		private ValueList<FilterClause> Expand(ValueList<ColumnGroup> columns, IExecutionContext context)
		{
			ValueList<FilterClause> clauses;
			clauses = new ValueList<FilterClause>();
			ColumnGroup column;
			string columnText;
			ConditionGroup group;
			FilterClause clause;
			ValueList<FilterClause> result;
			using (Enumerator2<ColumnGroup> items = columns.M()) while (items.MoveNext())
			{
				column = items.get_Current();
				columnText = column.B();
				group = new ConditionGroup(column.N(), column, context);
				clause = new FilterClause(true, columnText, default(bool?), true, group);
				clauses.Add(clause);
			}
			result = clauses;
			return result;
		}
		/// <summary>
		/// When existing.D() is true, additions are appended to existing via N and that list is
		/// returned; otherwise every pair of an existing clause and an addition is ANDed through
		/// MergeInto into a new list.
		/// </summary>
		private ValueList<FilterClause> CrossMerge(ValueList<FilterClause> additions, ValueList<FilterClause> existing, IExecutionContext context)
		{
			ValueList<FilterClause> merged;
			FilterClause addition;
			FilterClause current;
			ValueList<FilterClause> result;
			bool flag;
			flag = !existing.D();
			if (!flag)
			{
				existing.N(additions);
				result = existing;
			}
			else
			{
				merged = new ValueList<FilterClause>();
				using (Enumerator2<FilterClause> additionItems = additions.M()) while (additionItems.MoveNext())
				{
					addition = additionItems.get_Current();
					using (Enumerator2<FilterClause> existingItems = existing.M()) while (existingItems.MoveNext())
					{
						current = existingItems.get_Current();
						current.MergeInto(addition, merged, context);
					}
				}
				result = merged;
			}
			return result;
		}
		/// <summary>
		/// Returns defaultOperator only for a null group; otherwise OR or AND by the group's D()
		/// value, and null for any other operator, which makes callers skip rendering columns.
		/// </summary>
		private string GetJoinOperator(ConditionGroup group, string defaultOperator)
		{
			string result;
			ConditionGroup.GroupOperator groupOperator;
			bool isMissing;
			isMissing = (group == null);
			if (isMissing)
			{
				result = defaultOperator;
			}
			else
			{
				groupOperator = group.D();
				result = groupOperator == ConditionGroup.GroupOperator.Or ? " OR " : groupOperator == ConditionGroup.GroupOperator.And ? " AND " : null;
			}
			return result;
		}
		/// <summary>
		/// Returns the OR as a new clause, one input unchanged when the truth table settles it, or
		/// null when force is false, either side is split and both are unknown.
		/// </summary>
		public FilterClause Or(FilterClause other, bool force, IExecutionContext context)
		{
			bool? value;
			bool bothPresent;
			TextBuilder builder;
			ConditionGroup merged;
			string separator;
			ColumnGroup column;
			string columnText;
			ErrorSink sink;
			string thisCondition;
			string otherCondition;
			string plainCondition;
			FilterClause result;
			bool flag;
			flag = force;
			if (!flag)
			{
				flag = !split && !other.split;
				if (!flag)
				{
					flag = !other.IsNull() || !IsNull();
					if (!flag)
					{
						result = null;
						return result;
					}
				}
			}
			// Truth table for OR: false OR unknown returns the unknown side itself, false OR a
			// known value takes that value, and a true on either side gives true.
			value = default(bool?);
			flag = !IsFalse();
			if (!flag)
			{
				flag = !other.IsNull();
				if (!flag)
				{
					result = other;
					return result;
				}
				value = other.GetExpectedValue();
			}
			else
			{
				flag = !other.IsFalse();
				if (!flag)
				{
					flag = !IsNull();
					if (!flag)
					{
						result = this;
						return result;
					}
					value = this.GetExpectedValue();
				}
				else
				{
					flag = !IsTrue() && !other.IsTrue();
					if (!flag)
					{
						value = new bool?(true);
					}
				}
			}
			bothPresent = IsPresent() && other.IsPresent();
			builder = null;
			merged = null;
			flag = value.HasValue || !bothPresent || conditionGroup == null || other.conditionGroup == null;
			if (!flag)
			{
				merged = ConditionMerger.j(conditionGroup, other.conditionGroup, MergeMode.Optimize, context.GetStatistics());
			}
			flag = merged == null;
			if (!flag)
			{
				separator = GetJoinOperator(merged, " OR ");
				flag = separator == null;
				if (!flag)
				{
					using (var columns = merged.Values.GetEnumerator())
					{
						while (columns.MoveNext())
						{
							column = columns.Current;
							// Columns for which v() returns true are left out of the OR text.
							flag = !column.v();
							if (flag)
							{
								columnText = column.B();
								builder = builder == null ? new TextBuilder().ZT("(").ZT(columnText).ZT(")") : builder.ZT(separator).ZT("(").ZT(columnText).ZT(")");
							}
						}
					}
				}
				// If the operator was usable but no column was rendered, e.g. every column had v()
				// true, the OR is treated as always true.
				flag = separator == null || builder != null;
				if (!flag)
				{
					builder = new TextBuilder("TRUE");
					value = new bool?(true);
				}
				sink = ExecutionModel.GetStatementState(context.GetStatement());
				flag = sink is NullTracer || builder == null;
				if (!flag)
				{
					thisCondition = GetCondition();
					otherCondition = other.GetCondition();
					plainCondition = "(" + thisCondition + ") OR (" + otherCondition + ")";
					flag = IdentifierUtils.C(builder.ToString(), plainCondition);
					if (!flag)
					{
						sink.WriteTraceMessage(TraceMessage.WhereCriteriaRearranged.Append(builder.ToString() + TraceMessage.OldCriteriaNote.GetText() + plainCondition + TraceMessage.ClosingBracket.GetText()), TraceSeverity.Info);
					}
				}
			}
			flag = builder == null;
			if (flag)
			{
				builder = new TextBuilder(Combine(this, other, " OR "));
			}
			// OR results are never marked split.
			result = new FilterClause(bothPresent, builder.ToString(), value, false, merged);
			return result;
		}
		/// <summary>
		/// Negates this clause in place and returns it. The text first becomes NOT (condition); an
		/// absent clause is then only marked true, while a present one has a known value flipped,
		/// keeps an unknown one, and gets its text rebuilt from the group's N result when there is
		/// one.
		/// </summary>
		public FilterClause Negate(IExecutionContext context)
		{
			string negated = condition != null ? "NOT (" + condition + ")" : null;
			condition = negated;
			TextBuilder builder;
			ConditionGroup negatedGroup;
			string separator;
			ColumnGroup column;
			string columnText;
			ErrorSink sink;
			FilterClause result;
			bool flag;
			flag = IsPresent();
			if (!flag)
			{
				expectedValue = new bool?(true);
				result = this;
			}
			else
			{
				flag = !IsTrue();
				if (!flag)
				{
					expectedValue = new bool?(false);
				}
				else
				{
					flag = !IsFalse();
					if (!flag)
					{
						expectedValue = new bool?(true);
					}
				}
				builder = null;
				negatedGroup = conditionGroup == null ? null : conditionGroup.N(MergeMode.Optimize, context.GetStatistics());
				flag = negatedGroup == null;
				if (!flag)
				{
					separator = GetJoinOperator(negatedGroup, " AND ");
					flag = separator == null;
					if (!flag)
					{
						using (var columns = negatedGroup.Values.GetEnumerator())
						{
							while (columns.MoveNext())
							{
								column = columns.Current;
								// A column with v() true, or text for which IdentifierUtils.j
								// returns true, abandons both the rebuilt text and the negated
								// group, leaving the NOT (...) text.
								flag = !column.v();
								if (!flag)
								{
									builder = null;
									negatedGroup = null;
									break;
								}
								columnText = column.B();
								flag = !IdentifierUtils.j(columnText);
								if (!flag)
								{
									builder = null;
									negatedGroup = null;
									break;
								}
								builder = builder == null ? new TextBuilder().ZT("(").ZT(columnText).ZT(")") : builder.ZT(separator).ZT("(").ZT(columnText).ZT(")");
							}
						}
					}
					sink = ExecutionModel.GetStatementState(context.GetStatement());
					flag = sink is NullTracer || builder == null || IdentifierUtils.C(builder.ToString(), negated);
					if (!flag)
					{
						sink.WriteTraceMessage(TraceMessage.WhereCriteriaRearranged.Append(builder.ToString() + TraceMessage.OldCriteriaNote.GetText() + negated + TraceMessage.ClosingBracket.GetText()), TraceSeverity.Info);
					}
				}
				flag = builder == null;
				if (!flag)
				{
					condition = builder.ToString();
				}
				// The group is replaced even when no text was built, so a null from N or an
				// abandoned rebuild leaves the clause without a group.
				conditionGroup = negatedGroup;
				result = this;
			}
			return result;
		}
	}
}
