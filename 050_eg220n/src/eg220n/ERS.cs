namespace eg220n
{
	/// <summary>
	/// Wrapper for select statements from the FROM clauses such as:
	/// * FROM (SELECT/SELECT ALL/SELECT DISTINCT) as FooTable
	/// 
	/// <para>This class is not thread-safe.</para>
	/// </summary>
	internal class ERS : Enf
	{

		private readonly EIT<EIJ> subquery;
		private EID inner;

		/// <summary>
		/// No inner expression for a plain subquery.
		/// </summary>
		public ERS(EIT<EIJ> subquery) : this(subquery, null)
		{
		}

		public ERS(EIT<EIJ> subquery, EID inner)
		{
			this.subquery = subquery;
			this.inner = inner;
		}

		public EIT<EIJ> K()
		{
			return subquery;
		}

		public EID O()
		{
			return inner;
		}

		/// <summary>
		/// The subquery is always cloned and inner only when present, so the copy shares no
		/// expression with this one.
		/// </summary>
		public object XS()
		{
			ERS cSelElem = new ERS((EIT<EIJ>)this.subquery.XS());
			if (null != inner)
			{
				cSelElem.inner = (EID)inner.XS();
			}
			return cSelElem;
		}
	}

}
