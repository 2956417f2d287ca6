namespace rcp220p 
{
	/// <summary>
	/// One column mapping: a source index, a type, and a path that is empty unless a subclass sets
	/// one.
	/// </summary>
	internal abstract class ColumnEntry
	{
		// Column index.
		protected internal readonly int a;
		private readonly int dataType;

		protected internal object[] y = new object[0];
		protected internal object[] h = new object[0];

		protected internal ColumnEntry(int index, int type)
		{
			a        = index;
			dataType = type;
		}

		public int v()
		{
			return a;
		}

		public object[] k()
		{
			return h;
		}

		public int f()
		{
			return dataType;
		}
	}
}
