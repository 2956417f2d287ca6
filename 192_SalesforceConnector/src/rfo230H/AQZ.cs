/*
 * A per-table map of join conditions. R merges each new condition for a table into any stored one,
 * at Partial level, through e. a reads a table's condition back at a chosen level and optionally
 * binds it to an index.
 */
namespace rfo230H
{
	internal class AQZ : AcR<IfZ, AWR>
	{
		/// <summary>
		/// Calls Y on whichever side is non-null, so the result is null only when both sides are
		/// null. M does the same with M.
		/// </summary>
		public static AWR e(AWR left, AWR right, AWI level, AQg metadata)
		{
			if (left != null)
			{
				return left.Y(right, level, metadata);
			}
			if (right != null)
			{
				return right.Y(left, level, metadata);
			}
			return null;
		}

		public static AWR M(AWR left, AWR right, AWI level, AQg metadata)
		{
			if (left != null)
			{
				return left.M(right, level, metadata);
			}
			if (right != null)
			{
				return right.M(left, level, metadata);
			}
			return null;
		}

		public void R(IfZ table, AWR condition, AQg metadata)
		{
			if (condition == null)
			{
				return;
			}
			AWR existing = ContainsKey((object)table) ? W(table) : null;
			if (existing == null)
			{
				Pi(table, condition);
			}
			else
			{
				existing = e(existing, condition, AWI.Partial, metadata);
				// If the merge yields null, the previously stored condition stays in place.
				if (existing != null)
				{
					Pi(table, existing);
				}
			}
		}

		public AWR a(IfZ table, int index, AWI level, AQg metadata)
		{
			AWR condition = ContainsKey((object)table) ? W(table) : null;
			condition = condition == null ? null : condition.Y(null, level, metadata);
			if (condition != null)
			{
				condition = condition.j(level);
			}
			// A negative index, such as -1, returns the condition without calling R on it.
			if (condition != null && index >= 0)
			{
				condition.R(table, index);
			}
			return condition;
		}
	}
}
