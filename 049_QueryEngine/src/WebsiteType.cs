/*
 * Maps website type text onto six shared instances or onto custom types that keep the input text,
 * with GetName and GetValue returning the same stored name.
 */
using System;
using QueryEngine;

namespace QueryEngine
{

	internal sealed class WebsiteType
	{
		/// <summary>
		/// Built-in names are lower case, and home-page is the only one with a hyphen.
		/// </summary>
		public static readonly WebsiteType HomePage = new WebsiteType("home-page");
		public static readonly WebsiteType Blog = new WebsiteType("blog");
		public static readonly WebsiteType Profile = new WebsiteType("profile");
		public static readonly WebsiteType Home = new WebsiteType("home");
		public static readonly WebsiteType Work = new WebsiteType("work");
		public static readonly WebsiteType Ftp = new WebsiteType("ftp");

		private string type = "";
		private bool isCustom = false;

		private WebsiteType(string sType)
		{
			this.type = sType;
		}
		private WebsiteType(string sType, bool bIsCustomType)
		{
			this.type = sType;
			this.isCustom = bIsCustomType;
		}

		public string GetName()
		{
			return type;
		}
		public bool IsCustom()
		{
			return isCustom;
		}
		public static WebsiteType Parse(string sType)
		{
			string sComparison;
			WebsiteType oType;

			sComparison = sType.ToLower();
			// Matching lowers only the input; homepage is an extra alias for home-page, so
			// HomePage yields HomePage.
			if (HomePage.GetName().ToLower().Equals(sComparison) || HomePage.GetValue().ToLower().Equals(sComparison)
				|| "homepage".Equals(sComparison))
			{
				oType = HomePage;
			}
			else if (Blog.GetName().ToLower().Equals(sComparison) || Blog.GetValue().ToLower().Equals(sComparison))
			{
				oType = Blog;
			}
			else if (Profile.GetName().ToLower().Equals(sComparison) || Profile.GetValue().ToLower().Equals(sComparison))
			{
				oType = Profile;
			}
			else if (Home.GetName().ToLower().Equals(sComparison) || Home.GetValue().ToLower().Equals(sComparison))
			{
				oType = Home;
			}
			else if (Work.GetName().ToLower().Equals(sComparison) || Work.GetValue().ToLower().Equals(sComparison))
			{
				oType = Work;
			}
			else if (Ftp.GetName().ToLower().Equals(sComparison) || Ftp.GetValue().ToLower().Equals(sComparison))
			{
				oType = Ftp;
			}
			else
			{
				// There is no SchemaPrefix handling here, so any other text, including a prefixed
				// form, becomes a custom type with the caller's exact casing.
				oType = new WebsiteType(sType, true);
			}

			return oType;
		}
		/// <summary>
		/// Same text as GetName; Parse calls both.
		/// </summary>
		public string GetValue()
		{
			return type;
		}
	}
}
