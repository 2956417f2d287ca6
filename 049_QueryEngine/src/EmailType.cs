/*
 * Represents an email type as a short name with a custom flag, offering shared Home, Work and
 * Other instances (Other is built with the flag true) and a Parse that maps text onto them.
 */
using System;
using QueryEngine;

namespace QueryEngine
{

	internal sealed class EmailType
	{
		public static readonly EmailType Work = new EmailType("work");
		public static readonly EmailType Home = new EmailType("home");
		public static readonly EmailType Other = new EmailType("other", true);
		public static readonly string SchemaPrefix = "http://schemas.google.com/g/2005#";

		private string type = "";
		private bool isCustom = false;

		private EmailType(string sType)
		{
			this.type = sType;
		}
		private EmailType(string sType, bool bIsCustomType)
		{
			this.type = sType;
			this.isCustom = bIsCustomType;
		}
		public string GetFullName()
		{
			return SchemaPrefix + this.type;
		}
		public bool IsCustom()
		{
			return this.isCustom;
		}
		public string GetName()
		{
			return this.type;
		}
		public static EmailType Parse(string sType)
		{
			string sComparison;
			EmailType oType;
			// Matching ignores case against both the short name and SchemaPrefix plus name, so
			// HOME and the prefixed form both yield Home. SchemaPrefix is all lower case, which
			// lets the prefix test run on the lowered text; unknown prefixed text keeps what
			// StringUtil2.S returns for the prefix length, and anything else becomes custom with
			// its original casing.
			sComparison = sType.ToLower();

			if (Home.GetFullName().ToLower().Equals(sComparison) || Home.GetName().ToLower().Equals(sComparison))
			{
				oType = Home;
			}
			else if (Work.GetFullName().ToLower().Equals(sComparison) || Work.GetName().ToLower().Equals(sComparison))
			{
				oType = Work;
			}
			else if (Other.GetFullName().ToLower().Equals(sComparison) || Other.GetName().ToLower().Equals(sComparison))
			{
				oType = Other;
			}
			else if (sComparison.StartsWith(SchemaPrefix))
			{
				oType = new EmailType(StringUtil2.S(sType, SchemaPrefix.Length), true);
			}
			else
			{
				oType = new EmailType(sType, true);
			}

			return oType;
		}
	}
}
