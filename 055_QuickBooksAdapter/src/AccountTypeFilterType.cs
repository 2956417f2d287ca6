/*
 * Defines a closed set of account-type filter values, each built on TagElement with the tag name
 * AccountTypeFilter and its own label, so AccountFilter can write a chosen instance straight into
 * its output. The static constructor creates every instance and then builds the upper-cased list
 * of labels, while Parse maps text back to one of those same instances without regard to case.
 * Because the constructor is private, the instances made there are the only ones, and
 * AccountFilter compares against None to decide whether a type was chosen.
 */
using System;
using System.Windows.Forms;
using Microsoft.VisualBasic.CompilerServices;
using System.Data.SqlClient;
using Microsoft.VisualBasic;
namespace QuickBooksAdapter;

internal sealed class AccountTypeFilterType : TagElement
{
	/// <summary>
	/// Every public field is readonly and assigned only in the static constructor, so the set of
	/// values is fixed once the type is loaded.
	/// </summary>
	public static readonly AccountTypeFilterType AccountsPayable;

	public static readonly AccountTypeFilterType AccountsReceivable;

	public static readonly AccountTypeFilterType AllowedFor1099;

	public static readonly AccountTypeFilterType APAndSalesTax;

	public static readonly AccountTypeFilterType APOrCreditCard;

	public static readonly AccountTypeFilterType ARAndAP;

	public static readonly AccountTypeFilterType Asset;

	public static readonly AccountTypeFilterType BalanceSheet;

	public static readonly AccountTypeFilterType Bank;

	public static readonly AccountTypeFilterType BankAndARAndAPAndUF;

	public static readonly AccountTypeFilterType BankAndUF;

	public static readonly AccountTypeFilterType CostOfSales;

	public static readonly AccountTypeFilterType CreditCard;

	public static readonly AccountTypeFilterType CurrentAsset;

	public static readonly AccountTypeFilterType CurrentAssetAndExpense;

	public static readonly AccountTypeFilterType CurrentLiability;

	public static readonly AccountTypeFilterType Equity;

	public static readonly AccountTypeFilterType EquityAndIncomeAndExpense;

	public static readonly AccountTypeFilterType ExpenseAndOtherExpense;

	public static readonly AccountTypeFilterType FixedAsset;

	public static readonly AccountTypeFilterType IncomeAndExpense;

	public static readonly AccountTypeFilterType IncomeAndOtherIncome;

	public static readonly AccountTypeFilterType Liability;

	public static readonly AccountTypeFilterType LiabilityAndEquity;

	public static readonly AccountTypeFilterType LongTermLiability;

	public static readonly AccountTypeFilterType NonPosting;

	public static readonly AccountTypeFilterType OrdinaryExpense;

	public static readonly AccountTypeFilterType OrdinaryIncome;

	public static readonly AccountTypeFilterType OrdinaryIncomeAndCogs;

	public static readonly AccountTypeFilterType OrdinaryIncomeAndExpense;

	public static readonly AccountTypeFilterType OtherAsset;

	public static readonly AccountTypeFilterType OtherCurrentAsset;

	public static readonly AccountTypeFilterType OtherCurrentLiability;

	public static readonly AccountTypeFilterType OtherExpense;

	public static readonly AccountTypeFilterType OtherIncome;

	public static readonly AccountTypeFilterType OtherIncomeOrExpense;

	/// <summary>
	/// None marks the absence of a type; AccountFilter starts with it and writes nothing
	/// type-related while it stays selected.
	/// </summary>
	public static readonly AccountTypeFilterType None;

	/// <summary>
	/// Holds the labels upper-cased and joined with comma-space, None first, for example NONE,
	/// ACCOUNTSPAYABLE, ACCOUNTSRECEIVABLE and so on to OTHERINCOMEOREXPENSE.
	/// </summary>
	private static readonly string validValues;

	/// <summary>
	/// The exact text given at construction, kept in its original case; Parse and ToString both
	/// read it through GetLabel.
	/// </summary>
	private string label;

	/// <summary>
	/// Gives TagElement the tag name AccountTypeFilter together with the label, then keeps the
	/// label locally; the empty string assigned first is replaced by value on the next line.
	/// </summary>
	private AccountTypeFilterType(string value)
		: base("AccountTypeFilter", value)
	{
		label = "";
		label = value;
	}

	/// <summary>
	/// Returns the label in the case it was created with, for example BankAndUF, which Parse
	/// lower-cases before comparing.
	/// </summary>
	public string GetLabel()
	{
		string result = label;
		return result;
	}

	/// <summary>
	/// Matches case-insensitively by lower-casing both the input and each label and comparing them
	/// in declaration order, returning the shared instance on the first hit. Example:
	/// Parse("ordinaryincomeandcogs") matches OrdinaryIncomeAndCogs even though its label is
	/// spelled OrdinaryIncomeAndCOGS, because both sides become ordinaryincomeandcogs.
	/// </summary>
	public static AccountTypeFilterType Parse(string value)
	{
		// A null value is rejected before ToLower is called, with a bad-request error carrying
		// code 500 and the type name.
		if (value == null)
		{
			throw QueryErrorFactory.CreateBadRequest("500", "{0} parsing error. The value cannot be null.", new object[1] { "AccountTypeFilterType" });
		}
		// Lower-casing uses the current culture, as the parameterless ToLower does, and is applied
		// once to the input while each label is lower-cased anew for every comparison.
		string text = value.ToLower();
		// None is tried first; since no two labels are equal once lower-cased, the order only
		// changes how many comparisons run, not which instance is returned.
		if (None.GetLabel().ToLower().Equals(text))
		{
			return None;
		}
		if (AccountsPayable.GetLabel().ToLower().Equals(text))
		{
			return AccountsPayable;
		}
		if (AccountsReceivable.GetLabel().ToLower().Equals(text))
		{
			return AccountsReceivable;
		}
		if (AllowedFor1099.GetLabel().ToLower().Equals(text))
		{
			return AllowedFor1099;
		}
		if (APAndSalesTax.GetLabel().ToLower().Equals(text))
		{
			return APAndSalesTax;
		}
		if (APOrCreditCard.GetLabel().ToLower().Equals(text))
		{
			return APOrCreditCard;
		}
		if (ARAndAP.GetLabel().ToLower().Equals(text))
		{
			return ARAndAP;
		}
		if (Asset.GetLabel().ToLower().Equals(text))
		{
			return Asset;
		}
		if (BalanceSheet.GetLabel().ToLower().Equals(text))
		{
			return BalanceSheet;
		}
		if (Bank.GetLabel().ToLower().Equals(text))
		{
			return Bank;
		}
		if (BankAndARAndAPAndUF.GetLabel().ToLower().Equals(text))
		{
			return BankAndARAndAPAndUF;
		}
		if (BankAndUF.GetLabel().ToLower().Equals(text))
		{
			return BankAndUF;
		}
		if (CostOfSales.GetLabel().ToLower().Equals(text))
		{
			return CostOfSales;
		}
		if (CreditCard.GetLabel().ToLower().Equals(text))
		{
			return CreditCard;
		}
		if (CurrentAsset.GetLabel().ToLower().Equals(text))
		{
			return CurrentAsset;
		}
		if (CurrentAssetAndExpense.GetLabel().ToLower().Equals(text))
		{
			return CurrentAssetAndExpense;
		}
		if (CurrentLiability.GetLabel().ToLower().Equals(text))
		{
			return CurrentLiability;
		}
		if (Equity.GetLabel().ToLower().Equals(text))
		{
			return Equity;
		}
		if (EquityAndIncomeAndExpense.GetLabel().ToLower().Equals(text))
		{
			return EquityAndIncomeAndExpense;
		}
		if (ExpenseAndOtherExpense.GetLabel().ToLower().Equals(text))
		{
			return ExpenseAndOtherExpense;
		}
		if (FixedAsset.GetLabel().ToLower().Equals(text))
		{
			return FixedAsset;
		}
		if (IncomeAndExpense.GetLabel().ToLower().Equals(text))
		{
			return IncomeAndExpense;
		}
		if (IncomeAndOtherIncome.GetLabel().ToLower().Equals(text))
		{
			return IncomeAndOtherIncome;
		}
		if (Liability.GetLabel().ToLower().Equals(text))
		{
			return Liability;
		}
		if (LiabilityAndEquity.GetLabel().ToLower().Equals(text))
		{
			return LiabilityAndEquity;
		}
		if (LongTermLiability.GetLabel().ToLower().Equals(text))
		{
			return LongTermLiability;
		}
		if (NonPosting.GetLabel().ToLower().Equals(text))
		{
			return NonPosting;
		}
		if (OrdinaryExpense.GetLabel().ToLower().Equals(text))
		{
			return OrdinaryExpense;
		}
		if (OrdinaryIncome.GetLabel().ToLower().Equals(text))
		{
			return OrdinaryIncome;
		}
		if (OrdinaryIncomeAndCogs.GetLabel().ToLower().Equals(text))
		{
			return OrdinaryIncomeAndCogs;
		}
		if (OrdinaryIncomeAndExpense.GetLabel().ToLower().Equals(text))
		{
			return OrdinaryIncomeAndExpense;
		}
		if (OtherAsset.GetLabel().ToLower().Equals(text))
		{
			return OtherAsset;
		}
		if (OtherCurrentAsset.GetLabel().ToLower().Equals(text))
		{
			return OtherCurrentAsset;
		}
		if (OtherCurrentLiability.GetLabel().ToLower().Equals(text))
		{
			return OtherCurrentLiability;
		}
		if (OtherExpense.GetLabel().ToLower().Equals(text))
		{
			return OtherExpense;
		}
		if (OtherIncome.GetLabel().ToLower().Equals(text))
		{
			return OtherIncome;
		}
		if (OtherIncomeOrExpense.GetLabel().ToLower().Equals(text))
		{
			return OtherIncomeOrExpense;
		}
		// Reached for any text that matches no label, including the empty string and labels with
		// extra spaces, since no trimming is done; the original value, not its lower-cased copy,
		// goes into the message.
		throw QueryErrorFactory.CreateBadRequest("500", "{0} parsing error. The value [{1}] is not recognized as a valid value.", new object[2] { "AccountTypeFilterType", value });
	}

	/// <summary>
	/// Returns the label unchanged, so ToString followed by Parse gives back the same instance.
	/// </summary>
	public override string ToString()
	{
		string result = GetLabel();
		return result;
	}

	/// <summary>
	/// Runs once before first use of the type; every field is assigned here rather than at its
	/// declaration.
	/// </summary>
	static AccountTypeFilterType()
	{
		AccountsPayable = new AccountTypeFilterType("AccountsPayable");
		AccountsReceivable = new AccountTypeFilterType("AccountsReceivable");
		AllowedFor1099 = new AccountTypeFilterType("AllowedFor1099");
		APAndSalesTax = new AccountTypeFilterType("APAndSalesTax");
		APOrCreditCard = new AccountTypeFilterType("APOrCreditCard");
		ARAndAP = new AccountTypeFilterType("ARAndAP");
		Asset = new AccountTypeFilterType("Asset");
		BalanceSheet = new AccountTypeFilterType("BalanceSheet");
		Bank = new AccountTypeFilterType("Bank");
		BankAndARAndAPAndUF = new AccountTypeFilterType("BankAndARAndAPAndUF");
		BankAndUF = new AccountTypeFilterType("BankAndUF");
		CostOfSales = new AccountTypeFilterType("CostOfSales");
		CreditCard = new AccountTypeFilterType("CreditCard");
		CurrentAsset = new AccountTypeFilterType("CurrentAsset");
		CurrentAssetAndExpense = new AccountTypeFilterType("CurrentAssetAndExpense");
		CurrentLiability = new AccountTypeFilterType("CurrentLiability");
		Equity = new AccountTypeFilterType("Equity");
		EquityAndIncomeAndExpense = new AccountTypeFilterType("EquityAndIncomeAndExpense");
		ExpenseAndOtherExpense = new AccountTypeFilterType("ExpenseAndOtherExpense");
		FixedAsset = new AccountTypeFilterType("FixedAsset");
		IncomeAndExpense = new AccountTypeFilterType("IncomeAndExpense");
		IncomeAndOtherIncome = new AccountTypeFilterType("IncomeAndOtherIncome");
		Liability = new AccountTypeFilterType("Liability");
		LiabilityAndEquity = new AccountTypeFilterType("LiabilityAndEquity");
		LongTermLiability = new AccountTypeFilterType("LongTermLiability");
		NonPosting = new AccountTypeFilterType("NonPosting");
		OrdinaryExpense = new AccountTypeFilterType("OrdinaryExpense");
		OrdinaryIncome = new AccountTypeFilterType("OrdinaryIncome");
		// The label keeps COGS in capitals, unlike the field name; Parse still accepts any casing
		// of it.
		OrdinaryIncomeAndCogs = new AccountTypeFilterType("OrdinaryIncomeAndCOGS");
		OrdinaryIncomeAndExpense = new AccountTypeFilterType("OrdinaryIncomeAndExpense");
		OtherAsset = new AccountTypeFilterType("OtherAsset");
		OtherCurrentAsset = new AccountTypeFilterType("OtherCurrentAsset");
		OtherCurrentLiability = new AccountTypeFilterType("OtherCurrentLiability");
		OtherExpense = new AccountTypeFilterType("OtherExpense");
		OtherIncome = new AccountTypeFilterType("OtherIncome");
		OtherIncomeOrExpense = new AccountTypeFilterType("OtherIncomeOrExpense");
		// None is created last but still appears first in validValues.
		None = new AccountTypeFilterType("None");
		// This must follow every instance assignment, since each GetLabel call here would throw a
		// NullReferenceException on a field that is still null. Each label is upper-cased before
		// joining, so the list differs in case from what ToString returns.
		validValues = None.GetLabel().ToUpper() + ", " + AccountsPayable.GetLabel().ToUpper() + ", " + AccountsReceivable.GetLabel().ToUpper() + ", " + AllowedFor1099.GetLabel().ToUpper() + ", " + APAndSalesTax.GetLabel().ToUpper() + ", " + APOrCreditCard.GetLabel().ToUpper() + ", " + ARAndAP.GetLabel().ToUpper() + ", " + Asset.GetLabel().ToUpper() + ", " + BalanceSheet.GetLabel().ToUpper() + ", " + Bank.GetLabel().ToUpper() + ", " + BankAndARAndAPAndUF.GetLabel().ToUpper() + ", " + BankAndUF.GetLabel().ToUpper() + ", " + CostOfSales.GetLabel().ToUpper() + ", " + CreditCard.GetLabel().ToUpper() + ", " + CurrentAsset.GetLabel().ToUpper() + ", " + CurrentAssetAndExpense.GetLabel().ToUpper() + ", " + CurrentLiability.GetLabel().ToUpper() + ", " + Equity.GetLabel().ToUpper() + ", " + EquityAndIncomeAndExpense.GetLabel().ToUpper() + ", " + ExpenseAndOtherExpense.GetLabel().ToUpper() + ", " + FixedAsset.GetLabel().ToUpper() + ", " + IncomeAndExpense.GetLabel().ToUpper() + ", " + IncomeAndOtherIncome.GetLabel().ToUpper() + ", " + Liability.GetLabel().ToUpper() + ", " + LiabilityAndEquity.GetLabel().ToUpper() + ", " + LongTermLiability.GetLabel().ToUpper() + ", " + NonPosting.GetLabel().ToUpper() + ", " + OrdinaryExpense.GetLabel().ToUpper() + ", " + OrdinaryIncome.GetLabel().ToUpper() + ", " + OrdinaryIncomeAndCogs.GetLabel().ToUpper() + ", " + OrdinaryIncomeAndExpense.GetLabel().ToUpper() + ", " + OtherAsset.GetLabel().ToUpper() + ", " + OtherCurrentAsset.GetLabel().ToUpper() + ", " + OtherCurrentLiability.GetLabel().ToUpper() + ", " + OtherExpense.GetLabel().ToUpper() + ", " + OtherIncome.GetLabel().ToUpper() + ", " + OtherIncomeOrExpense.GetLabel().ToUpper();
	}
}
