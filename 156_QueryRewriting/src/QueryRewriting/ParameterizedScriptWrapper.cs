namespace QueryRewriting
{
	using System.Transactions;
	
	/// <summary>
	/// Wraps a script that takes column parameters.
	/// </summary>
	internal class ParameterizedScriptWrapper : ParameterizedScriptBase
	{
		/// <summary>
		/// Creates a new wrapper based on the specified connection and columns.
		/// </summary>
		/// <param name="connection">The connection to use.</param>
		/// <param name="items">The item collection to wrap.</param>
		/// <param name="columns">The columns.</param>
		public ParameterizedScriptWrapper(ConnectionBase connection, IItemCollection items, ColumnInfo2[] columns) : 
				base(connection, items)
		{
			// The columns array is stored as given and is not copied, so later changes by the
			// caller show through.
			d = columns;
		}
	}
}
