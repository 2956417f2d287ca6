namespace eg220n
{
	/// <summary>
	/// Holds the query definition for the classes in this package.
	/// 
	/// <para>This class is not thread-safe.</para>
	/// </summary>
	internal sealed class ERh
	{

		private EoT order;
		private EIT<ERw> qpt = new EIT<ERw>();

		private EIT<EID> filters = new EIT<EID>();

		/// <summary>
		/// Elements are copied in order, so later edits to the arrays are not seen here. Null
		/// arrays throw when enumerated.
		/// </summary>
		public ERh(EID[] filters, ERw[] qpt, EoT order)
		{
			foreach (ERw cE in qpt)
			{
				this.qpt.Add(cE);
			}

			foreach (EID cE in filters)
			{
				this.filters.Add(cE);
			}

			this.order = order;
		}

		public EIT<ERw> c()
		{
			return qpt;
		}

		public EIT<EID> H()
		{
			return filters;
		}

		public EoT M()
		{
			return this.order;
		}
	}

}
