/*
 * Holds a kind and a depth for a row-limiting state. Top, Bottom and NTile take the given depth
 * raised to at least 1; other kinds keep -1.
 */
using System.Data.Common;


namespace QueryEngine
{
	internal class ParseState
	{
		private int depth = -1;
		private StateKind kind = StateKind.None;

		public enum StateKind
		{
			None,
			Top,
			Bottom,
			Paging,
			NTile,
		}

		public ParseState(ParseState.StateKind stateKind, int value)
		{
			if (stateKind == StateKind.Top || stateKind == StateKind.Bottom ||
					stateKind == StateKind.NTile)
			{
				depth = value;
				if (depth <= 0)
				{
					depth = 1;
				}
			}
			// A Bottom depth under 2 becomes Top. Bottom with 0 or 1 ends as Top with depth 1,
			// while Bottom with 3 stays Bottom.
			if (stateKind == StateKind.Bottom && depth < 2)
			{
				stateKind = StateKind.Top;
			}
			kind = stateKind;
		}

		public bool HasState()
		{
			return !(kind == StateKind.None);
		}

		public bool IsRowSet()
		{
			return kind == StateKind.Top || kind == StateKind.Bottom;
		}

		public bool IsExclusive()
		{
			return kind == StateKind.Bottom;
		}

		public bool IsFinal()
		{
			return kind == StateKind.NTile;
		}

		public int GetDepth()
		{
			return depth;
		}

		public override bool Equals(object other)
		{
			// Two states are equal only when both kind and depth match.
			return other is ParseState && ((ParseState)other).kind == kind && ((ParseState)other).depth == depth;
		}
	}
}
