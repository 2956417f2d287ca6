namespace owo240q
{
	/*========================================================================
	 *	This class represents a staging command that is passed on as SQL text.
	 *=======================================================================*/
	internal sealed class RYs : RYQ
	{
		/// <summary>
		/// The text is kept verbatim and yH returns it unchanged.
		/// </summary>
		private string sql;

		
		public RYs(aT dialect)
			: base(dialect)
		{
		}

		
		public RYs(string sql, aT dialect)
			: base(dialect)
		{
			this.sql = sql;
		}

		public override void Hp(eWY a)
		{
		}

		
		//	This method returns a clone of this object.
		public override object kt()
		{
			// The clone shares the same dialect reference cne.
			RYs copy = new RYs(this.cne);

			copy.sql = this.sql;

			return copy;
		}

		
		//	This method returns a file URL, which is inapplicable, in this case.
		public override string yt()
		{
			string url = null;

			return url;
		}

		
		//	This method generates a SQL string for this object.
		public override string yH()
		{
			string command = this.sql;

			return command;
		}
	}
}
