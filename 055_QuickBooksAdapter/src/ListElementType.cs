/*
 * Defines the four ways a ListFilter can read its input values, with labels that are the same text
 * ListFilter writes as tag names. Parse matches those labels without regard to case.
 */
using System;
using System.Windows.Forms;
using Microsoft.VisualBasic.CompilerServices;
using System.Data.SqlClient;
using Microsoft.VisualBasic;
namespace QuickBooksAdapter;

internal sealed class ListElementType
{
	public static readonly ListElementType ListId;

	public static readonly ListElementType FullName;

	public static readonly ListElementType ListIdWithChildren;

	public static readonly ListElementType FullNameWithChildren;

	private static readonly string validValues;

	private string label;

	/// <summary>
	/// Private, so only the four static instances exist and ListFilter compares them by reference.
	/// </summary>
	private ListElementType(string value)
	{
		label = "";
		label = value;
	}

	public string GetLabel()
	{
		string result = label;
		return result;
	}

	/// <summary>
	/// Example: Parse("listid") lower-cases both sides and returns ListId, whose label is ListID;
	/// null or any other text throws a bad-request error with code 500.
	/// </summary>
	public static ListElementType Parse(string value)
	{
		if (value == null)
		{
			throw QueryErrorFactory.CreateBadRequest("500", "{0} parsing error. The value cannot be null.", new object[1] { "ListElementType" });
		}
		string text = value.ToLower();
		if (ListId.GetLabel().ToLower().Equals(text))
		{
			return ListId;
		}
		if (FullName.GetLabel().ToLower().Equals(text))
		{
			return FullName;
		}
		if (ListIdWithChildren.GetLabel().ToLower().Equals(text))
		{
			return ListIdWithChildren;
		}
		if (FullNameWithChildren.GetLabel().ToLower().Equals(text))
		{
			return FullNameWithChildren;
		}
		throw QueryErrorFactory.CreateBadRequest("500", "{0} parsing error. The value [{1}] is not recognized as a valid value.", new object[2] { "ListElementType", value });
	}

	public override string ToString()
	{
		string result = GetLabel();
		return result;
	}

	static ListElementType()
	{
		// The labels keep ID in capitals, matching the ListID and ListIDWithChildren tags
		// ListFilter writes.
		ListId = new ListElementType("ListID");
		FullName = new ListElementType("FullName");
		ListIdWithChildren = new ListElementType("ListIDWithChildren");
		FullNameWithChildren = new ListElementType("FullNameWithChildren");
		// Upper-cased labels joined by comma-space: LISTID, FULLNAME, LISTIDWITHCHILDREN,
		// FULLNAMEWITHCHILDREN.
		validValues = ListId.GetLabel().ToUpper() + ", " + FullName.GetLabel().ToUpper() + ", " + ListIdWithChildren.GetLabel().ToUpper() + ", " + FullNameWithChildren.GetLabel().ToUpper();
	}
}
