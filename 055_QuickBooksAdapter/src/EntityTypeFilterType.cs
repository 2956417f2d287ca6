/*
 * Defines the five entity-type filter values as TagElement instances tagged EntityTypeFilter,
 * created once in the static constructor and found again by a case-insensitive Parse.
 */
using System;
using System.Windows.Forms;
using Microsoft.VisualBasic.CompilerServices;
using System.Data.SqlClient;
using Microsoft.VisualBasic;
namespace QuickBooksAdapter;

internal sealed class EntityTypeFilterType : TagElement
{
	public static readonly EntityTypeFilterType Customer;

	public static readonly EntityTypeFilterType Employee;

	public static readonly EntityTypeFilterType OtherName;

	public static readonly EntityTypeFilterType Vendor;

	public static readonly EntityTypeFilterType None;

	private static readonly string validValues;

	private string label;

	/// <summary>
	/// Private, so these five instances are the only ones and EntityFilter can test against None.
	/// </summary>
	private EntityTypeFilterType(string value)
		: base("EntityTypeFilter", value)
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
	/// Lower-cases the input and each label and returns the first equal one, so Parse("VENDOR")
	/// returns Vendor. Null and unmatched text, empty included, raise a bad-request error with code
	/// 500.
	/// </summary>
	public static EntityTypeFilterType Parse(string value)
	{
		if (value == null)
		{
			throw QueryErrorFactory.CreateBadRequest("500", "{0} parsing error. The value cannot be null.", new object[1] { "EntityTypeFilterType" });
		}
		string text = value.ToLower();
		if (Customer.GetLabel().ToLower().Equals(text))
		{
			return Customer;
		}
		if (Employee.GetLabel().ToLower().Equals(text))
		{
			return Employee;
		}
		if (OtherName.GetLabel().ToLower().Equals(text))
		{
			return OtherName;
		}
		if (Vendor.GetLabel().ToLower().Equals(text))
		{
			return Vendor;
		}
		// None is checked last here, unlike in AccountTypeFilterType; as the labels are distinct
		// the result is the same.
		if (None.GetLabel().ToLower().Equals(text))
		{
			return None;
		}
		throw QueryErrorFactory.CreateBadRequest("500", "{0} parsing error. The value [{1}] is not recognized as a valid value.", new object[2] { "EntityTypeFilterType", value });
	}

	public override string ToString()
	{
		string result = GetLabel();
		return result;
	}

	static EntityTypeFilterType()
	{
		Customer = new EntityTypeFilterType("Customer");
		Employee = new EntityTypeFilterType("Employee");
		OtherName = new EntityTypeFilterType("OtherName");
		Vendor = new EntityTypeFilterType("Vendor");
		None = new EntityTypeFilterType("None");
		// Built after all five instances exist, giving NONE, CUSTOMER, EMPLOYEE, OTHERNAME, VENDOR
		// with None moved to the front.
		validValues = None.GetLabel().ToUpper() + ", " + Customer.GetLabel().ToUpper() + ", " + Employee.GetLabel().ToUpper() + ", " + OtherName.GetLabel().ToUpper() + ", " + Vendor.GetLabel().ToUpper();
	}
}
