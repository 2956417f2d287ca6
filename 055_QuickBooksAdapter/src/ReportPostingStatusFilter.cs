/*
 * Provides three shared posting-status filter instances, Either, NonPosting and Posting, passed to
 * the TagElement base under the tag ReportPostingStatusFilter. Parse lowercases the input and
 * compares it as a whole string against each shared instance in turn. It returns the matching
 * object, or throws a QueryErrorFactory bad-request error for null or unknown text.
 */
using System;

namespace QuickBooksAdapter
{
	internal sealed class ReportPostingStatusFilter : TagElement
	{
		public static readonly ReportPostingStatusFilter Either;

		public static readonly ReportPostingStatusFilter NonPosting;

		public static readonly ReportPostingStatusFilter Posting;

		private static readonly string validValues;

		private string value = "";

		/// <summary>
		/// This constructor is public, so callers can build extra instances with any text. Parse
		/// still only ever returns one of the three static ones.
		/// </summary>
		public ReportPostingStatusFilter(string value) : base("ReportPostingStatusFilter", value)
		{
			this.value = value;
		}

		public string GetValue()
		{
			string result = this.value;
			return result;
		}

		/// <summary>
		/// Example: "NONPOSTING" lowercases to "nonposting", misses "either" and matches
		/// NonPosting. Input "posting" does not match NonPosting, because Equals needs the whole
		/// string, so it falls through to Posting.
		/// </summary>
		public static ReportPostingStatusFilter Parse(string name)
		{
			string text;
			bool flag = name == null;
			checked
			{
				ReportPostingStatusFilter result;
				if (flag)
				{
					string text2 = "500";
					string builder = "{0} parsing error. The value cannot be null.";
					object[] args = new object[1];
					args[0] = "ReportPostingStatusFilter";
					throw QueryErrorFactory.CreateBadRequest(text2, builder, args);
				}
				text = name.ToLower();
				bool flag2 = ReportPostingStatusFilter.Either.GetValue().ToLower().Equals(text);
				if (flag2)
				{
					result = ReportPostingStatusFilter.Either;
				}
				else
				{
					flag2 = ReportPostingStatusFilter.NonPosting.GetValue().ToLower().Equals(text);
					if (flag2)
					{
						result = ReportPostingStatusFilter.NonPosting;
					}
					else
					{
						flag2 = ReportPostingStatusFilter.Posting.GetValue().ToLower().Equals(text);
						if (flag2)
						{
							result = ReportPostingStatusFilter.Posting;
						}
						else
						{
							string text2 = "500";
							string builder = "{0} parsing error. The value [{1}] is not recognized as a valid value.";
							object[] args = new object[2];
							args[0] = "ReportPostingStatusFilter";
							args[1] = name;
							throw QueryErrorFactory.CreateBadRequest(text2, builder, args);
						}
					}
				}
				return result;
			}
		}

		static ReportPostingStatusFilter()
		{
			ReportPostingStatusFilter.Either = new ReportPostingStatusFilter("Either");
			ReportPostingStatusFilter.NonPosting = new ReportPostingStatusFilter("NonPosting");
			ReportPostingStatusFilter.Posting = new ReportPostingStatusFilter("Posting");
			// Five slots give "EITHER, NONPOSTING, POSTING": values sit at even indexes and
			// separators at odd ones.
			string[] parts = new string[5];
			parts[0] = ReportPostingStatusFilter.Either.GetValue().ToUpper();
			parts[1] = ", ";
			parts[2] = ReportPostingStatusFilter.NonPosting.GetValue().ToUpper();
			parts[3] = ", ";
			parts[4] = ReportPostingStatusFilter.Posting.GetValue().ToUpper();
			ReportPostingStatusFilter.validValues = string.Concat(parts);
		}
	}
}
