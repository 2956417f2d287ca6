namespace rcp220p 
{
	/// <summary>
	/// Base for builders that rewrite a parsed query into generated query text. Set the query and
	/// settings before calling ad.
	/// </summary>
	internal abstract class FNc
	{
		// The parsed query.
		protected internal WgX R;

		// The connection settings.
		protected internal FhQ o;
		// Column mapping for the result set.
		protected internal ColumnMapping O;

		// The generated query text.
		protected internal TQN f = new TQN();

		protected FNc()
		{
		}

		/// <summary>
		/// Returns this instance so calls can be chained.
		/// </summary>
		public FNc x(WgX query)
		{
			R = query;
			FNc result = this;
			return result;
		}

		public FNc k(FhQ settings)
		{
			o = settings;
			FNc result = this;
			return result;
		}

        public ColumnMapping H()
        {
            ColumnMapping result = O;
            return result;
        }

        public string D()
		{
			string result = f.ToString();
			return result;
		}

		public abstract void ad();
	}
}
