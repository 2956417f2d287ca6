/*
 * Holds the reporting operation's static strings: O is the base URL to which ESE.Cg appends its
 * query string, and j is the input-descriptor markup ESE.Fp adds after the shared inputs in EpS.W.
 */
using System.Web;
using EvdeFen.DotNetDA.Common;
using EvdeFen.DotNetDA.Providers.Predicates;

namespace by160I {
	/// <summary>
	/// Derives from EpS to reuse its l, m and Cj, and adds no instance members.
	/// </summary>
	internal class ESF : EpS {
		public ESF() { }

		public static string O = "https://www.googleapis.com/analytics/v3/data/ga";
		public static string j = "<input name=profileid          desc='The profile to retrieve data for.' /><input name=metrics            desc='A list of comma-separated metrics.' /><input name=startdate          desc='Start date for fetching Analytics data. Either a date string or a relative date (ex: today, yesterday, or #daysAgo).' /><input name=enddate            desc='End date for fetching Analytics data. Either a date string or a relative date (ex: today, yesterday, or #daysAgo).' /><input name=dimensions         desc='A list of comma-separated dimensions for your Analytics data.' /><input name=filter             desc='Dimension or metric filters that restrict the data returned for your request.' /><input name=samplinglevel      desc='The desired sampling level.' values='DEFAULT,FASTER,HIGHER_PRECISION' default='DEFAULT' />";
	}
}
