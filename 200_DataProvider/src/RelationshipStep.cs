/*
 * Converts between relationship text and RelationshipStep records. Parse splits the input on '|'
 * and builds one record per piece with a '(' after its first character and a later ')'. ToString
 * writes a record back out in the same bracketed shape. Pieces that fail the bracket check are
 * dropped without error.
 */
using System;

namespace DataProvider
{
	/// <summary>
	/// Class representing the parsed value of relationship.
	/// </summary>
	internal sealed class RelationshipStep
	{
		/// <summary>
		/// Parse sets Marker to 0 when the piece began with '*' and to 1 otherwise; ToString writes
		/// '*' back only for 0.
		/// </summary>
		public int Marker;
		public bool IsReference;
		public string Name = "";
		public string Qualifier = "";
		public string Schema = "";
		public string Member = "";

		/// <summary>
		/// Returns the text form of the relationship.
		/// </summary>
		public override string ToString()
		{
			SqlBuilder aStr = new SqlBuilder();

			if (this.Marker == 0)
			{
				aStr.NM("*");
			}

			if (this.IsReference)
			{
				aStr.NM("@");
			}

			aStr.NM(Name).NM("(");
			aStr.NM(this.Schema).NM(".").NM(Member);
			aStr.NM(")");

			return aStr.ToString();
		}

		/// <summary>
		/// Parses expression and creates a list of parsed relationship
		/// classes.
		/// </summary>
		/// <param name="sValue">expression to parse</param>
		/// <returns>list of relationships</returns>
		public static ResultList<RelationshipStep> Parse(string sValue)
		{
			if (StringUtil.vO(sValue))
			{
				throw new DetailedException("Parse", "The relationship can not be empty");
			}

			string[] expressions = StringUtil.ti(sValue, true, "|");

			// A null or zero-length split result returns null rather than an empty list, so
			// callers must handle both.
			if (expressions == null || expressions.Length <= 0)
			{
				return null;
			}

			ResultList<RelationshipStep> retVal = new ResultList<RelationshipStep>();

			foreach (string expr in expressions)
			{
				string sExpr = expr;
				int nOpenPar = sExpr.IndexOf("(");
				int nClosePar = sExpr.IndexOf(")");

				// nOpenPar > 0 needs at least one character before '(', so '(a.b)' with nOpenPar 0
				// is skipped, as is a ')' that comes before '('.
				if (nOpenPar > 0 && nClosePar > nOpenPar)
				{
					RelationshipStep rModel = new RelationshipStep();
					string sEnter = "";

					if (sExpr.StartsWith("*"))
					{
						rModel.Marker = 0;
						sEnter = StringSlicer.g(sExpr, 1, nOpenPar);
					}
					else
					{
						rModel.Marker = 1;
						sEnter = StringSlicer.g(sExpr, 0, nOpenPar);
					}

					if (sEnter.StartsWith("@"))
					{
						rModel.IsReference = true;
						sEnter = StringSlicer.j(sEnter, 1);
					}

					rModel.Name = sEnter;

					sExpr = StringSlicer.g(sExpr, nOpenPar + 1, nClosePar);

					if (!StringUtil.vO(sExpr))
					{
						string[] args = StringUtil.ti(sExpr, true, ".");

						// Only an exact two-part result fills Schema and Member; otherwise both
						// keep their empty defaults.
						if (args.Length == 2)
						{
							rModel.Schema = args[0];
							rModel.Member = args[1];
						}
					}

					retVal.Add(rModel);
				}
			}
			return retVal;
		}
	}
}
