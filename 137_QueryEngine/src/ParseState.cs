using System.Data.Common;


namespace QueryEngine
{
	/// <summary>
	/// Records a row-limiting mode (top, bottom, n-tile or paging) together with its depth.
	/// </summary>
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
			// Depth is stored only for Top, Bottom and NTile; Paging and None keep -1. A value of
			// zero or less is raised to 1.
			if (stateKind == StateKind.Top || stateKind == StateKind.Bottom ||
					stateKind == StateKind.NTile)
			{
				depth = value;
				if (depth <= 0)
				{
					depth = 1;
				}
			}
			// A Bottom of depth 1 becomes Top, so Bottom always carries a depth of at least 2.
			if (stateKind == StateKind.Bottom && depth < 2)
			{
				stateKind = StateKind.Top;
			}
			kind = stateKind;
		}

		public bool HasState()
		{
			bool result = !(kind == StateKind.None);
			return result;
		}

		public bool IsRowSet()
		{
			bool result = kind == StateKind.Top || kind == StateKind.Bottom;
			return result;
		}

		public bool IsExclusive()
		{
			bool result = kind == StateKind.Bottom;
			return result;
		}

		public bool IsFinal()
		{
			bool result = kind == StateKind.NTile;
			return result;
		}

		public int GetDepth()
		{
			int result = depth;
			return result;
		}

		public override bool Equals(object other)
		{
			// Equality compares kind and depth. GetHashCode is not overridden to match.
			bool result = other is ParseState && ((ParseState)other).kind == kind && ((ParseState)other).depth == depth;
			return result;
		}
	}
}
