#region Using directives

using System.Data.Common;

#endregion

namespace QueryEngine
{
	/// <summary>
	/// Describes a column of a schema table.
	/// </summary>
	/// <exclude/>
	internal sealed class ColumnDescriptor {
		/// <summary>
		/// The column name.
		/// </summary>
		public readonly string Name;
		/// <summary>
		/// The zero-based ordinal.
		/// </summary>
		public readonly int Ordinal;
		/// <summary>
		/// The length (for string types).
		/// </summary>
		public readonly int Size;
		/// <summary>
		/// The maxLength (for string types).
		/// </summary>
		public readonly int MaxLength;

		/// <summary>
		/// Default constructor.
		/// </summary>
		/// <param name="name">The column name.</param>
		/// <param name="ordinal">The zero-based ordinal.</param>
		public ColumnDescriptor(string name, int ordinal) {
			Name = name;
			Ordinal = ordinal;
			// Without explicit sizes a column defaults to size 16 and max length 2000.
			Size = 16;
			MaxLength = 2000;
		}

		/// <param name="name">The column name.</param>
		/// <param name="ordinal">The zero-based ordinal.</param>
		/// <param name="length">The length (for string types).</param>
		/// <param name="maxLength">The maxLength (for string types).</param>
		public ColumnDescriptor(string name, int ordinal, int length, int maxLength) {
			Name = name;
			Ordinal = ordinal;
			Size = length;
			MaxLength = maxLength;
		}
	}
}
