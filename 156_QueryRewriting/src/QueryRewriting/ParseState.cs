namespace QueryRewriting
{
	/// <summary>
	/// <code>ParseState</code> holds the values of a parse position.
	/// </summary>
	internal sealed class ParseState : Asn1Base
	{
		/// <exclude />
		public string label = "";

		/// <exclude />
		public int depth = 0;

		/// <exclude />
		public int startPosition = 0;

		/// <exclude />
		public int length = 0;

		/// <exclude />
		public int endPosition = 0;

		/// <exclude />
		public string refOrQual = "";

		/// <exclude />
		public ParseState()
		{
		}

	}	
}
