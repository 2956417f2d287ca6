/*
 * Provides three shared report detail-level filter instances, each passed to the TagElement base
 * under the tag name ReportDetailLevelFilter. Parse maps caller text to one of them by comparing
 * lowercased whole strings and returns the shared object. Null or unrecognised text ends in a
 * bad-request error built by QueryErrorFactory.
 */
using System;

namespace QuickBooksAdapter
{
	internal sealed class ReportDetailLevelFilter : TagElement
	{
		public static readonly ReportDetailLevelFilter All;

		public static readonly ReportDetailLevelFilter AllExceptSummary;

		public static readonly ReportDetailLevelFilter SummaryOnly;

		private static readonly string validValues;

		private string value = "";

		/// <summary>
		/// The constructor is private, so only the three static instances exist, and Parse results
		/// can be compared by reference.
		/// </summary>
		private ReportDetailLevelFilter(string value) : base("ReportDetailLevelFilter", value)
		{
			this.value = value;
		}

		public string GetValue()
		{
			string result = this.value;
			return result;
		}

		/// <summary>
		/// Example: "allexceptsummary" fails the All test, because "all" is not the whole string,
		/// and then matches AllExceptSummary. "Summary" matches nothing and throws with [Summary]
		/// in the message. Null is rejected before lowercasing.
		/// </summary>
		public static ReportDetailLevelFilter Parse(string name)
		{
			string text;
			bool flag = name == null;
			checked
			{
				ReportDetailLevelFilter result;
				if (flag)
				{
					string text2 = "500";
					string builder = "{0} parsing error. The value cannot be null.";
					object[] args = new object[1];
					args[0] = "ReportDetailLevelFilter";
					throw QueryErrorFactory.CreateBadRequest(text2, builder, args);
				}
				text = name.ToLower();
				bool flag2 = ReportDetailLevelFilter.All.GetValue().ToLower().Equals(text);
				if (flag2)
				{
					result = ReportDetailLevelFilter.All;
				}
				else
				{
					flag2 = ReportDetailLevelFilter.AllExceptSummary.GetValue().ToLower().Equals(text);
					if (flag2)
					{
						result = ReportDetailLevelFilter.AllExceptSummary;
					}
					else
					{
						flag2 = ReportDetailLevelFilter.SummaryOnly.GetValue().ToLower().Equals(text);
						if (flag2)
						{
							result = ReportDetailLevelFilter.SummaryOnly;
						}
						else
						{
							string text2 = "500";
							string builder = "{0} parsing error. The value [{1}] is not recognized as a valid value.";
							object[] args = new object[2];
							args[0] = "ReportDetailLevelFilter";
							args[1] = name;
							throw QueryErrorFactory.CreateBadRequest(text2, builder, args);
						}
					}
				}
				return result;
			}
		}

		/// <summary>
		/// The instances must exist before the list is built, because the list reads them through
		/// GetValue.
		/// </summary>
		static ReportDetailLevelFilter()
		{
			ReportDetailLevelFilter.All = new ReportDetailLevelFilter("All");
			ReportDetailLevelFilter.AllExceptSummary = new ReportDetailLevelFilter("AllExceptSummary");
			ReportDetailLevelFilter.SummaryOnly = new ReportDetailLevelFilter("SummaryOnly");
			// Three values and two separators fill five slots, giving "ALL, ALLEXCEPTSUMMARY,
			// SUMMARYONLY".
			string[] parts = new string[5];
			parts[0] = ReportDetailLevelFilter.All.GetValue().ToUpper();
			parts[1] = ", ";
			parts[2] = ReportDetailLevelFilter.AllExceptSummary.GetValue().ToUpper();
			parts[3] = ", ";
			parts[4] = ReportDetailLevelFilter.SummaryOnly.GetValue().ToUpper();
			ReportDetailLevelFilter.validValues = string.Concat(parts);
		}
	}
}
