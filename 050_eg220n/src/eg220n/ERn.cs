namespace eg220n
{
	/// <summary>
	/// Holds two tables and their join relationship.
	/// <para>This class is not thread-safe.</para>
	/// </summary>
	internal class ERn
	{

		private readonly Eno type;
		private readonly EIJ t1;

		private readonly EIJ t2;
		private readonly EID[] filters;
		private readonly string alias;

		/// <summary>
		/// The filters array is stored as given, so changes made by the caller show through.
		/// </summary>
		public ERn(Eno type, EIJ t1, EIJ t2, EID[] filters, string alias)
		{
			this.type = type;
			this.t1 = t1;
			this.t2 = t2;
			this.filters = filters;
			this.alias = alias;
		}

		public string p()
		{
			return this.alias;
		}

		public Eno i()
		{
			return type;
		}

		public EIJ B()
		{
			return t1;
		}

		public EIJ V()
		{
			return t2;
		}

		public EID[] f()
		{
			return filters;
		}
	}

}
