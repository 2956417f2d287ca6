/*
 * Immutable holder of a NullKind key with a lower and an upper BoundaryTerm, set once by the
 * constructor and read back through getters.
 */
namespace QueryRewriting
{
	public sealed class ResultPair
	{
		private readonly NullKind key;
		private readonly BoundaryTerm lower;
		private readonly BoundaryTerm upper;

		public ResultPair(NullKind exp, BoundaryTerm col1, BoundaryTerm col2)
		{
			key = exp;
			lower = col1;
			upper = col2;
		}

		public BoundaryTerm GetLower()
		{
			return lower;
		}

		public BoundaryTerm GetUpper()
		{
			return upper;
		}

		public NullKind GetKey()
		{
			return key;
		}

	}

}
