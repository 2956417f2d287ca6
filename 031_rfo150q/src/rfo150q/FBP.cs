namespace rfo150q
{
	using System;

	using System.Text.RegularExpressions ;

	internal class FBP
	{
		private int columnIndex;
		public int o()
		{
			int result = columnIndex ;
			return result ;
		}

		private string op = "=";
		private string pattern = "";

		internal FBP()
		{
		}

		/*
		 * Determines whether a value from a row passes this filter.
		 * For LIKE, % matches any run of characters and ? matches at most one character.
		 * Other operators compare the filter value against the row value.
		 */
		public bool h(string value, FJw cache)
		{
			bool cond = "LIKE".Equals(this.op) ;
			if (cond)
			{
				cond = !(value == null) ;
				if (!cond)
					value = "" ;

				// Convert the filter value to a regular expression.
				string expression = FBl.Q(pattern, "%", "(.|\n)*") ;
				expression = FBl.Q(expression, "?", "(.|\n)?") ;

				Regex regex = new Regex("\\A" + expression + "\\z", RegexOptions.Multiline) ;

				// Compare the data against the expected value.
				return regex.Match((string) value).Success ;
			}

			int comparison = FBl.N(pattern, value, cache) ;

			// Compare the data against the expected value.
			cond = "=".Equals(this.op) ;
			if (cond)
				return comparison == 0 ;

			cond = "<>".Equals(this.op) ;
			if (cond)
				return comparison != 0 ;

			cond = ">".Equals(this.op) ;
			if (cond)
				return comparison < 0 ;

			cond = "<".Equals(this.op) ;
			if (cond)
				return comparison > 0 ;

			cond = ">=".Equals(this.op) ;
			if (cond)
				return comparison <= 0 ;

			cond = "<=".Equals(this.op) ;
			if (cond)
				return comparison >= 0 ;

			throw new FvX("Invalid operator " + this.op) ;
		}
	}
}
