namespace DataProvider {
	using System.Diagnostics.CodeAnalysis;
	using System.Collections;
	using System.Collections.Generic;
	using System.Data.SqlTypes;
	using System.Windows.Forms;

	internal class CorrelationMap: OrderedMap<ITypeNode, ITypeNode> {
		public CorrelationMap()
			: base(DefaultComparer) {
		}

		public sealed class KeyComparer : IComparer<ITypeNode>
		{
			/// <summary>
			/// Literals sort first and never compare equal, so they cannot be found as keys. Other
			/// keys are ordered by name, then by owner alias, ignoring case.
			/// </summary>
			public int Compare(ITypeNode left, ITypeNode right)
			{
				if (left.IsLiteral() || right.IsLiteral()) {
					return left.IsLiteral() ? -1 : 1;
				}

				int result = StringHelper2.CompareIgnoreCase(left.GetName(), right.GetName());
				if (result != 0) {
					return result;
				}

				return StringHelper2.CompareIgnoreCase(left.GetOwner().GetAlias(), right.GetOwner().GetAlias());
			}
		}

		private static KeyComparer DefaultComparer = new KeyComparer();
	}
}
