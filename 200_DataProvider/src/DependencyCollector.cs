/*
 * Inspects a parsed statement once, from the constructor, and lists what its SELECT contains in
 * References, grouped by ArgumentKind. Collect records non-simple table sources, projections and
 * the Where, GroupBy, Having, OrderBy, Limit and Offset parts under matching keys. Each thing it
 * records first moves the state from Full to Partial through SetState. IsSupportedPredicate can
 * add entries of its own while it judges the WHERE tree. If the target is not a SELECT, nothing is
 * recorded and the state stays Full.
 */
using DataProvider;

namespace DataProvider
{
	internal sealed class DependencyCollector : ICursorState
	{
		/// <summary>
		/// Starts as Full, and SetState never lets Full replace Partial, so a single recorded item
		/// leaves the result Partial.
		/// </summary>
		private PlanKind state = PlanKind.Full;

		/// <summary>
		/// A key with an empty list marks a clause that was flagged without an object being stored.
		/// </summary>
		internal ConnectionProperties<ArgumentKind, RecordList2<object>> References = new ConnectionProperties<ArgumentKind, RecordList2<object>>();

		public DependencyCollector(NamedItem item)
		{
			Collect(item);
		}

		public PlanKind GetState()
		{
			PlanKind result = state;
			return result;
		}

		public NamedItem GetRoot()
		{
			NamedItem result = null;
			return result;
		}

		public RecordList2<object> GetObjects()
		{
			RecordList2<object> result = null;
			return result;
		}

		public ConnectionProperties<object, object> GetLookup()
		{
			ConnectionProperties<object, object> result = null;
			return result;
		}

		public ConnectionProperties<ArgumentKind, RecordList2<object>> GetReferences()
		{
			ConnectionProperties<ArgumentKind, RecordList2<object>> result = References;
			return result;
		}

		private void Collect(NamedItem item)
		{
			ParsedStatement target = item.GetTarget();
			if (item != null && target.AsSelect() != null)
			{
				SelectStatement statement = target.AsSelect();
				// For a DerivedTable, each entry of r() is tested, and only the entries that are
				// not simple tables are recorded.
				if (statement is DerivedTable derived)
				{
					ItemListEnumerator<QualifiedName> tables = derived.r().GetEnumerator();
					try
					{
						QualifiedName table;
						while (tables.MoveNext())
						{
							table = tables.Current;
							if (!IsSimpleTable(table))
							{
								SetState(PlanKind.Partial);
								AddReference(table, ArgumentKind.Table);
							}
						}
					}
					finally
					{
						// Enumerators are disposed in finally so that an exception during the walk
						// still releases them; the same pattern repeats below.
						if (tables != null)
						{
							((System.IDisposable)tables).Dispose();
						}
					}
				}
				else if (!IsSimpleTable(statement.GX()))
				{
					SetState(PlanKind.Partial);
					AddReference(statement.GX(), ArgumentKind.Table);
				}
				// Every projection is recorded without a test, so any SELECT with at least one
				// projection ends Partial.
				ItemList2<Projection> projections = statement.te();
				ItemListEnumerator<Projection> projectionEnumerator = projections.GetEnumerator();
				try
				{
					Projection projection;
					while (projectionEnumerator.MoveNext())
					{
						projection = projectionEnumerator.Current;
						SetState(PlanKind.Partial);
						AddReference(projection, ArgumentKind.Column);
					}
				}
				finally
				{
					if (projectionEnumerator != null)
					{
						((System.IDisposable)projectionEnumerator).Dispose();
					}
				}
				// Only an unsupported predicate is flagged. The null reference just makes sure the
				// Where key exists, alongside any IN comparison that IsSupportedPredicate stored.
				if (statement.Gy() != null && !IsSupportedPredicate(statement.Gy()))
				{
					SetState(PlanKind.Partial);
					AddReference(null, ArgumentKind.Where);
				}
				if (statement.tD() != null)
				{
					ItemListEnumerator<Expression> groupings = statement.tD().GetEnumerator();
					try
					{
						Expression grouping;
						while (groupings.MoveNext())
						{
							grouping = groupings.Current;
							SetState(PlanKind.Partial);
							AddReference(grouping, ArgumentKind.GroupBy);
						}
					}
					finally
					{
						if (groupings != null)
						{
							((System.IDisposable)groupings).Dispose();
						}
					}
				}
				// Having is checked only for DerivedTable statements.
				if (statement is DerivedTable && ((DerivedTable)statement).x() != null)
				{
					SetState(PlanKind.Partial);
					AddReference(null, ArgumentKind.Having);
				}
				if (statement.tu() != null)
				{
					ItemListEnumerator<AliasedExpression> orderings = statement.tu().GetEnumerator();
					try
					{
						AliasedExpression ordering;
						while (orderings.MoveNext())
						{
							ordering = orderings.Current;
							SetState(PlanKind.Partial);
							AddReference(ordering, ArgumentKind.OrderBy);
						}
					}
					finally
					{
						if (orderings != null)
						{
							((System.IDisposable)orderings).Dispose();
						}
					}
				}
				if (statement.E() != null)
				{
					SetState(PlanKind.Partial);
					AddReference(statement.E(), ArgumentKind.Limit);
				}
				if (statement.W() != null)
				{
					SetState(PlanKind.Partial);
					AddReference(statement.W(), ArgumentKind.Offset);
				}
			}
		}

		private bool IsSimpleTable(QualifiedName table)
		{
			bool result;
			if (table.HasSource())
			{
				result = false;
			}
			else if (table.HasOptions())
			{
				result = false;
			}
			else
			{
				result = true;
			}
			return result;
		}

		/// <summary>
		/// Accepts a tree only when each comparison is Equal or NotEqual, has A() equal to "PREDICT
		/// TRUE", or is an IN whose C() operand is a ValueExpression or ExpressionGroup. Other
		/// predicate types and non-predicate operands pass. The left side is checked first, and a
		/// failure there skips the right side. Example: for a = 1 AND b IN (c), where C() is
		/// another expression kind, the IN comparison is stored under Where and false is returned.
		/// </summary>
		private bool IsSupportedPredicate(Predicate predicate)
		{
			BinaryPredicate binary;
			Expression left;
			Expression right;
			ComparePredicate comparison;
			Expression value;
			if (predicate is BinaryPredicate)
			{
				binary = (BinaryPredicate)predicate;
				left = binary.GetLeft();
				if (left is Predicate && !IsSupportedPredicate((Predicate)left))
				{
					return false;
				}
				right = binary.GetRight();
				if (right is Predicate && !IsSupportedPredicate((Predicate)right))
				{
					return false;
				}
			}
			else if (predicate is ComparePredicate)
			{
				comparison = (ComparePredicate)predicate;
				if (ComparisonKind.In == comparison.d())
				{
					value = comparison.C();
					if (!(value is ValueExpression) && !(value is ExpressionGroup))
					{
						AddReference(comparison, ArgumentKind.Where);
						return false;
					}
					return true;
				}
				if (ComparisonKind.Equal != comparison.d() && ComparisonKind.NotEqual != comparison.d() && !"PREDICT TRUE".Equals(comparison.A()))
				{
					return false;
				}
			}
			return true;
		}

		private void SetState(PlanKind kind)
		{
			// Full is ignored once the state is Partial, and Unsupported is ignored unless the
			// state is Partial or Full.
			if ((kind == PlanKind.Full && state == PlanKind.Partial) || (kind == PlanKind.Unsupported && state != PlanKind.Partial && state != PlanKind.Full))
			{
				return;
			}
			state = kind;
		}

		private void AddReference(object value, ArgumentKind kind)
		{
			RecordList2<object> list;
			if (!References.ContainsKey(kind))
			{
				list = new RecordList2<object>();
				References.I(kind, list);
			}
			else
			{
				list = References.j(kind);
			}
			// A null value creates the key but adds nothing to its list.
			if (value != null)
			{
				list.Add(value);
			}
		}
	}
}
