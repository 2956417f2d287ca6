/*
 * A dollar amount field whose change detection also depends on the owning object's session state.
 */
using System.Resources;
using System.Security.Cryptography;
using System.Web;
using System.Windows.Forms;

namespace QuickBooksAdapter
{
	internal sealed class RateField : DollarAmountField
	{
		internal RateField(object owner, string defaultValue, string name, string tagName, int kind, int addFlag, int modFlag) : base(owner, defaultValue, name, tagName, kind, addFlag, modFlag)
		{
		}

		/// <summary>
		/// Casts the owner to QuickBooksSession. The normal Value-versus-InitialValue check applies
		/// only when HasSessionTickets is true; otherwise the field never reports a change.
		/// </summary>
		internal override bool HasChanged()
		{
			bool result;
			bool flag = ((QuickBooksSession)base.GetOwner()).HasSessionTickets();
			if (flag) {
				result = base.HasChanged();
			}
			else {
				result = false;
			}
			return result;
		}
	}
}
