/*
 * Builds, once and under a lock, the shared definitions that Cah reads. For each search table
 * there is an "attrs" map of URL rewrite rules, plus one map per column. Each column map gives the
 * URL parameter name, ordering support, accepted operators and whether booleans are sent as 0 and
 * 1. Q() must be called before n is read; later calls find n already set and skip the build.
 * websearch and imagesearch share one nested map, so a change to either affects both.
 */
using System;

namespace bl160i {
	/// <summary>
	/// Holds the attribute definitions of the search tables and their columns.
	/// </summary>
	internal class Cat {
		/// <summary>
		/// Keyed by lowercase table name, then by "attrs" or a column name, then by attribute name.
		/// </summary>
		public static Vfz<string, Vfz<string, Vfz<string, string>>> n;

		public static void Q() {

			Vfz<string, string> table = null;
			Vfz<string, Vfz<string, string>> subtable = null;
			// The null check and the build both happen inside the lock, so a second caller waits
			// until the first has filled n completely.
			lock (Cat.O) {
				if (n == null) {
					n = new Vfz<string, Vfz<string, Vfz<string, string>>>();

					subtable = new Vfz<string, Vfz<string, string>>();

					// Attributes that map a condition to related URL parameters
					table = new Vfz<string, string>();
					// Rule keys are lowercased because Cah looks them up as a lowercase prefix
					// plus a number. Each value reads "source target|operator codes". A row on
					// source whose operator code is listed is replaced by a row on target, so q
					// with > (code lt) becomes lowRange.
					table.E("RelatedAttrs1".ToLower(), "q lowRange|lt lte");
					table.E("RelatedAttrs2".ToLower(), "q highRange|st ste");
					table.E("RelatedAttrs3".ToLower(), "q exactTerms|like");
					table.E("RelatedAttrs4".ToLower(), "q excludeTerms|ne");
					// c2coff = v yields c2off = v, and RelatedAttrsStaticVal3 adds hl=zh-CN for
					// the same row.
					table.E("RelatedAttrs5".ToLower(), "c2coff c2off|eq");
					table.E("RelatedAttrs6".ToLower(), "siteSearch siteSearch|ne");
					table.E("RelatedAttrs7".ToLower(), "siteSearch siteSearch|eq");
					// Static rules set a fixed value instead of copying one. Site != x gives
					// siteSearchFilter=e and Site = x gives siteSearchFilter=i, each next to the
					// siteSearch row from rules 6 and 7.
					table.E("RelatedAttrsStaticVal1".ToLower(), "siteSearch siteSearchFilter=e|ne");
					table.E("RelatedAttrsStaticVal2".ToLower(), "siteSearch siteSearchFilter=i|eq");
					table.E("RelatedAttrsStaticVal3".ToLower(), "c2coff hl=zh-CN|eq");
					// These rules match the logical operator recorded before a q = value row, not
					// its comparison operator, and send the value as orTerms or hq.
					table.E("RelatedAttrsWithConditionals1".ToLower(), "q orTerms|or");
					table.E("RelatedAttrsWithConditionals2".ToLower(), "q hq|and");

					subtable.E("attrs", table);

					// Definition of the SearchTerms column
					table = new Vfz<string, string>();
					table.E("other:urlname", "q");
					table.E("other:orderbysupported", "false");
					// supportedoperators lists space-separated symbols that a condition's operator
					// must match. urlname is the parameter name the row is sent as.
					table.E("other:supportedoperators", "> < >= <= = !=");
					subtable.E("SearchTerms", table);

					// Definition of the TraditionalChineseSearch column
					table = new Vfz<string, string>();
					table.E("other:urlname", "c2coff");
					// integerboolean makes true and false go out as 1 and 0.
					table.E("other:integerboolean", "true");
					table.E("other:orderbysupported", "false");
					table.E("other:supportedoperators", "=");
					subtable.E("TraditionalChineseSearch", table);

					// Definition of the CountryRestrictions column
					table = new Vfz<string, string>();
					table.E("other:urlname", "cr");
					table.E("other:orderbysupported", "false");
					table.E("other:supportedoperators", "=");
					subtable.E("CountryRestrictions", table);

					// Definition of the Date column
					table = new Vfz<string, string>();
					table.E("other:urlname", "dateRestrict");
					// Date is the only column defined here that allows ordering; ordering on any
					// other column defined here fails.
					table.E("other:orderbysupported", "true");
					table.E("other:supportedoperators", "= > >=");
					subtable.E("Date", table);

					// Definition of the FileType column
					table = new Vfz<string, string>();
					table.E("other:urlname", "fileType");
					table.E("other:orderbysupported", "false");
					table.E("other:supportedoperators", "=");
					subtable.E("FileType", table);

					// Definition of the DuplicateFilter column
					table = new Vfz<string, string>();
					table.E("other:urlname", "filter");
					table.E("other:integerboolean", "true");
					table.E("other:orderbysupported", "false");
					table.E("other:supportedoperators", "=");
					subtable.E("DuplicateFilter", table);

					// Definition of the Geolocation column
					table = new Vfz<string, string>();
					table.E("other:urlname", "gl");
					table.E("other:orderbysupported", "false");
					table.E("other:supportedoperators", "=");
					subtable.E("Geolocation", table);

					// Definition of the UserInterfaceLanguage column
					table = new Vfz<string, string>();
					table.E("other:urlname", "hl");
					table.E("other:orderbysupported", "false");
					table.E("other:supportedoperators", "=");
					subtable.E("UserInterfaceLanguage", table);

					// Definition of the ImageColorType column
					table = new Vfz<string, string>();
					table.E("other:urlname", "imgColorType");
					table.E("other:orderbysupported", "false");
					table.E("other:supportedoperators", "=");
					subtable.E("ImageColorType", table);

					// Definition of the ImageDominantColor column
					table = new Vfz<string, string>();
					table.E("other:urlname", "imgDominantColor");
					table.E("other:orderbysupported", "false");
					table.E("other:supportedoperators", "=");
					subtable.E("ImageDominantColor", table);

					// Definition of the ImageSize column
					table = new Vfz<string, string>();
					table.E("other:urlname", "imgSize");
					table.E("other:orderbysupported", "false");
					table.E("other:supportedoperators", "=");
					subtable.E("ImageSize", table);

					// Definition of the ImageType column
					table = new Vfz<string, string>();
					table.E("other:urlname", "imgType");
					table.E("other:orderbysupported", "false");
					table.E("other:supportedoperators", "=");
					subtable.E("ImageType", table);

					// Definition of the LinkSite column
					table = new Vfz<string, string>();
					table.E("other:urlname", "linkSite");
					table.E("other:orderbysupported", "false");
					table.E("other:supportedoperators", "=");
					subtable.E("LinkSite", table);

					// Definition of the LanguageRestrictions column
					table = new Vfz<string, string>();
					table.E("other:urlname", "lr");
					table.E("other:orderbysupported", "false");
					table.E("other:supportedoperators", "=");
					subtable.E("LanguageRestrictions", table);

					// Definition of the RelatedSite column
					table = new Vfz<string, string>();
					table.E("other:urlname", "relatedSite");
					table.E("other:orderbysupported", "false");
					table.E("other:supportedoperators", "=");
					subtable.E("RelatedSite", table);

					// Definition of the Rights column
					table = new Vfz<string, string>();
					table.E("other:urlname", "rights");
					table.E("other:orderbysupported", "false");
					table.E("other:supportedoperators", "=");
					subtable.E("Rights", table);

					// Definition of the SearchSafety column
					table = new Vfz<string, string>();
					table.E("other:urlname", "safe");
					table.E("other:orderbysupported", "false");
					table.E("other:supportedoperators", "=");
					subtable.E("SearchSafety", table);

					// Definition of the Site column
					table = new Vfz<string, string>();
					table.E("other:urlname", "siteSearch");
					table.E("other:orderbysupported", "false");
					table.E("other:supportedoperators", "= !=");
					subtable.E("Site", table);

					// Definition of the SearchType column
					table = new Vfz<string, string>();
					table.E("other:urlname", "searchType");
					table.E("other:orderbysupported", "false");
					table.E("other:supportedoperators", "=");
					subtable.E("SearchType", table);

					// Both table names point at the same subtable object.
					n.E("websearch", subtable);
					n.E("imagesearch", subtable);
				}
			}
		}

		/// <summary>
		/// This is a static field initializer, so the lock object is set before Q can run.
		/// </summary>
		public static object O = new object();
	}
}
