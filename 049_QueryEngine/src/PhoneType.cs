/*
 * Maps phone type text onto seven shared instances or onto custom types, each with a lower-case
 * name and a custom flag. GrandCentral is created with the flag already true, so it reports
 * IsCustom even though Parse returns the shared instance.
 */
using System;
using QueryEngine;

namespace QueryEngine
{

	internal sealed class PhoneType
	{
		public static readonly PhoneType Mobile = new PhoneType("mobile");
		public static readonly PhoneType Home = new PhoneType("home");
		public static readonly PhoneType WorkFax = new PhoneType("work_fax");
		public static readonly PhoneType HomeFax = new PhoneType("home_fax");
		public static readonly PhoneType Work = new PhoneType("work");
		public static readonly PhoneType Pager = new PhoneType("pager");
		public static readonly PhoneType GrandCentral = new PhoneType("grandcentral", true);
		public static readonly string SchemaPrefix = "http://schemas.google.com/g/2005#";

		private string type = "";
		private bool isCustom = false;

		private PhoneType(string sType)
		{
			this.type = sType;
		}
		private PhoneType(string sType, bool bIsCustomType)
		{
			this.type = sType;
			this.isCustom = bIsCustomType;
		}
		public string GetFullName()
		{
			return SchemaPrefix + type;
		}
		public bool IsCustom()
		{
			return this.isCustom;
		}
		public string GetName()
		{
			return type;
		}
		public static PhoneType Parse(string sType)
		{
			string sComparison;
			PhoneType oType;
			string work_fax;
			string home_fax;

			sComparison = sType.ToLower();
			// The two fax names are lowered up front so their underscore-free forms, workfax and
			// homefax, can also match.
			work_fax = WorkFax.GetName().ToLower();
			home_fax = HomeFax.GetName().ToLower();
			// Checks run top to bottom: Work_Fax lowers to work_fax and matches WorkFax before
			// Work is tried.
			if (Mobile.GetFullName().ToLower().Equals(sComparison) || Mobile.GetName().ToLower().Equals(sComparison))
			{
				oType = Mobile;
			}
			else if (Home.GetFullName().ToLower().Equals(sComparison) || Home.GetName().ToLower().Equals(sComparison))
			{
				oType = Home;
			}
			else if (WorkFax.GetFullName().ToLower().Equals(sComparison) || WorkFax.GetName().ToLower().Equals(sComparison) || work_fax.Replace("_", "").Equals(sComparison))
			{
				oType = WorkFax;
			}
			else if (HomeFax.GetFullName().ToLower().Equals(sComparison) || HomeFax.GetName().ToLower().Equals(sComparison) || home_fax.Replace("_", "").Equals(sComparison))
			{
				oType = HomeFax;
			}
			else if (Work.GetFullName().ToLower().Equals(sComparison) || Work.GetName().ToLower().Equals(sComparison))
			{
				oType = Work;
			}
			else if (Pager.GetFullName().ToLower().Equals(sComparison) || Pager.GetName().ToLower().Equals(sComparison))
			{
				oType = Pager;
			}
			else if (GrandCentral.GetFullName().ToLower().Equals(sComparison) || GrandCentral.GetName().ToLower().Equals(sComparison) || sComparison.Equals("googlevoice"))
			{
				oType = GrandCentral;
			}
			else if (sComparison.StartsWith(SchemaPrefix))
			{
				oType = new PhoneType(StringUtil2.S(sType, SchemaPrefix.Length), true);
			}
			else
			{
				oType = new PhoneType(sType, true);
			}

			return oType;
		}
	}
}
