/*
 * Defines the fixed set of relative date ranges a report can be limited to, each holding only its
 * name. Unlike the filter-type classes it does not derive from TagElement, so DateMacroFilter
 * wraps an instance and writes its name. The static constructor creates all instances and then
 * builds an upper-cased list of names, and Parse maps text to one of those instances without
 * regard to case.
 */
using System;
using System.Windows.Forms;
using Microsoft.VisualBasic.CompilerServices;
using System.Data.SqlClient;
using Microsoft.VisualBasic;
namespace QuickBooksAdapter;

internal sealed class DateMacroType
{
	/// <summary>
	/// All is the first value checked by Parse and the first entry in validValues.
	/// </summary>
	public static readonly DateMacroType All;

	public static readonly DateMacroType Today;

	public static readonly DateMacroType ThisWeek;

	public static readonly DateMacroType ThisWeekToDate;

	public static readonly DateMacroType ThisMonth;

	public static readonly DateMacroType ThisMonthToDate;

	public static readonly DateMacroType ThisQuarter;

	public static readonly DateMacroType ThisQuarterToDate;

	public static readonly DateMacroType ThisYear;

	public static readonly DateMacroType ThisYearToDate;

	public static readonly DateMacroType Yesterday;

	public static readonly DateMacroType LastWeek;

	public static readonly DateMacroType LastWeekToDate;

	public static readonly DateMacroType LastMonth;

	public static readonly DateMacroType LastMonthToDate;

	public static readonly DateMacroType LastQuarter;

	public static readonly DateMacroType LastQuarterToDate;

	public static readonly DateMacroType LastYear;

	public static readonly DateMacroType LastYearToDate;

	public static readonly DateMacroType NextWeek;

	public static readonly DateMacroType NextFourWeeks;

	public static readonly DateMacroType NextMonth;

	public static readonly DateMacroType NextQuarter;

	public static readonly DateMacroType NextYear;

	/// <summary>
	/// Upper-cased names joined by comma-space in declaration order, for example ALL, TODAY,
	/// THISWEEK and so on to NEXTYEAR.
	/// </summary>
	private static readonly string validValues;

	/// <summary>
	/// Stored in its original mixed case; DateMacroFilter writes it exactly as stored.
	/// </summary>
	private string name;

	/// <summary>
	/// Private, so the instances assigned in the static constructor are the only ones and can be
	/// compared by reference.
	/// </summary>
	private DateMacroType(string value)
	{
		name = value;
	}

	/// <summary>
	/// The only accessor for the name; Parse and DateMacroFilter both go through it.
	/// </summary>
	public string GetName()
	{
		string result = name;
		return result;
	}

	/// <summary>
	/// Lower-cases the input once and compares it with each lower-cased name in declaration order,
	/// returning the first match. Example: Parse("THISQUARTERTODATE") becomes thisquartertodate and
	/// matches on the eighth check, returning ThisQuarterToDate.
	/// </summary>
	public static DateMacroType Parse(string value)
	{
		// Null is rejected first with a bad-request error, code 500, naming DateMacroType.
		if (value == null)
		{
			throw QueryErrorFactory.CreateBadRequest("500", "{0} parsing error. The value cannot be null.", new object[1] { "DateMacroType" });
		}
		// ToLower without arguments follows the current culture.
		string text = value.ToLower();
		if (All.GetName().ToLower().Equals(text))
		{
			return All;
		}
		if (Today.GetName().ToLower().Equals(text))
		{
			return Today;
		}
		if (ThisWeek.GetName().ToLower().Equals(text))
		{
			return ThisWeek;
		}
		if (ThisWeekToDate.GetName().ToLower().Equals(text))
		{
			return ThisWeekToDate;
		}
		if (ThisMonth.GetName().ToLower().Equals(text))
		{
			return ThisMonth;
		}
		if (ThisMonthToDate.GetName().ToLower().Equals(text))
		{
			return ThisMonthToDate;
		}
		if (ThisQuarter.GetName().ToLower().Equals(text))
		{
			return ThisQuarter;
		}
		if (ThisQuarterToDate.GetName().ToLower().Equals(text))
		{
			return ThisQuarterToDate;
		}
		if (ThisYear.GetName().ToLower().Equals(text))
		{
			return ThisYear;
		}
		if (ThisYearToDate.GetName().ToLower().Equals(text))
		{
			return ThisYearToDate;
		}
		if (Yesterday.GetName().ToLower().Equals(text))
		{
			return Yesterday;
		}
		if (LastWeek.GetName().ToLower().Equals(text))
		{
			return LastWeek;
		}
		if (LastWeekToDate.GetName().ToLower().Equals(text))
		{
			return LastWeekToDate;
		}
		if (LastMonth.GetName().ToLower().Equals(text))
		{
			return LastMonth;
		}
		if (LastMonthToDate.GetName().ToLower().Equals(text))
		{
			return LastMonthToDate;
		}
		if (LastQuarter.GetName().ToLower().Equals(text))
		{
			return LastQuarter;
		}
		if (LastQuarterToDate.GetName().ToLower().Equals(text))
		{
			return LastQuarterToDate;
		}
		if (LastYear.GetName().ToLower().Equals(text))
		{
			return LastYear;
		}
		if (LastYearToDate.GetName().ToLower().Equals(text))
		{
			return LastYearToDate;
		}
		if (NextWeek.GetName().ToLower().Equals(text))
		{
			return NextWeek;
		}
		if (NextFourWeeks.GetName().ToLower().Equals(text))
		{
			return NextFourWeeks;
		}
		if (NextMonth.GetName().ToLower().Equals(text))
		{
			return NextMonth;
		}
		if (NextQuarter.GetName().ToLower().Equals(text))
		{
			return NextQuarter;
		}
		if (NextYear.GetName().ToLower().Equals(text))
		{
			return NextYear;
		}
		// Any other text, including an empty string or one with surrounding spaces, falls through
		// to this error; the message quotes the value as given.
		throw QueryErrorFactory.CreateBadRequest("500", "{0} parsing error. The value [{1}] is not recognized as a valid value.", new object[2] { "DateMacroType", value });
	}

	/// <summary>
	/// Runs once before first use; the instances must all exist before validValues is built below,
	/// since building it reads each name.
	/// </summary>
	static DateMacroType()
	{
		All = new DateMacroType("All");
		Today = new DateMacroType("Today");
		ThisWeek = new DateMacroType("ThisWeek");
		ThisWeekToDate = new DateMacroType("ThisWeekToDate");
		ThisMonth = new DateMacroType("ThisMonth");
		ThisMonthToDate = new DateMacroType("ThisMonthToDate");
		ThisQuarter = new DateMacroType("ThisQuarter");
		ThisQuarterToDate = new DateMacroType("ThisQuarterToDate");
		ThisYear = new DateMacroType("ThisYear");
		ThisYearToDate = new DateMacroType("ThisYearToDate");
		Yesterday = new DateMacroType("Yesterday");
		LastWeek = new DateMacroType("LastWeek");
		LastWeekToDate = new DateMacroType("LastWeekToDate");
		LastMonth = new DateMacroType("LastMonth");
		LastMonthToDate = new DateMacroType("LastMonthToDate");
		LastQuarter = new DateMacroType("LastQuarter");
		LastQuarterToDate = new DateMacroType("LastQuarterToDate");
		LastYear = new DateMacroType("LastYear");
		LastYearToDate = new DateMacroType("LastYearToDate");
		NextWeek = new DateMacroType("NextWeek");
		NextFourWeeks = new DateMacroType("NextFourWeeks");
		NextMonth = new DateMacroType("NextMonth");
		NextQuarter = new DateMacroType("NextQuarter");
		NextYear = new DateMacroType("NextYear");
		// Listed in the same order as the Parse checks, which is also declaration order.
		validValues = All.GetName().ToUpper() + ", " + Today.GetName().ToUpper() + ", " + ThisWeek.GetName().ToUpper() + ", " + ThisWeekToDate.GetName().ToUpper() + ", " + ThisMonth.GetName().ToUpper() + ", " + ThisMonthToDate.GetName().ToUpper() + ", " + ThisQuarter.GetName().ToUpper() + ", " + ThisQuarterToDate.GetName().ToUpper() + ", " + ThisYear.GetName().ToUpper() + ", " + ThisYearToDate.GetName().ToUpper() + ", " + Yesterday.GetName().ToUpper() + ", " + LastWeek.GetName().ToUpper() + ", " + LastWeekToDate.GetName().ToUpper() + ", " + LastMonth.GetName().ToUpper() + ", " + LastMonthToDate.GetName().ToUpper() + ", " + LastQuarter.GetName().ToUpper() + ", " + LastQuarterToDate.GetName().ToUpper() + ", " + LastYear.GetName().ToUpper() + ", " + LastYearToDate.GetName().ToUpper() + ", " + NextWeek.GetName().ToUpper() + ", " + NextFourWeeks.GetName().ToUpper() + ", " + NextMonth.GetName().ToUpper() + ", " + NextQuarter.GetName().ToUpper() + ", " + NextYear.GetName().ToUpper();
	}
}
