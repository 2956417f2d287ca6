/*
 * Builds the ReportAccountFilter element, writing an account-type tag or, while the type is None,
 * the inherited ListFilter body.
 */
using System.Windows.Forms;
using Microsoft.VisualBasic.CompilerServices;
using System.Data.SqlClient;
using Microsoft.VisualBasic;
namespace QuickBooksAdapter;

internal sealed class AccountFilter : ListFilter
{
	private AccountTypeFilterType accountType = AccountTypeFilterType.None;

	public AccountFilter()
		: base("ReportAccountFilter")
	{
	}

	public void SetAccountType(AccountTypeFilterType type)
	{
		accountType = type;
	}

	protected override void WriteBody(QbXmlBuffer writer)
	{
		// A set type wins, so any ListID or FullName entries are then left out of the output.
		if (accountType != AccountTypeFilterType.None)
		{
			accountType.WriteTo(writer);
		}
		else
		{
			base.WriteBody(writer);
		}
	}

	public override bool IsActive()
	{
		bool result = accountType != AccountTypeFilterType.None || base.IsActive();
		return result;
	}
}
