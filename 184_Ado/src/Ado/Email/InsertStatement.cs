/*
 * Runs INSERT in one of two ways. xx asks the provider's SCOPE_IDENTITY function whether hs()
 * holds and stores the answer in hasScopeIdentity, so xx must run before xs. If it holds, xs
 * passes the statement to a fresh DataStatement. If not, xs builds a DRo over an empty result with
 * TriggerOperationType set to "Disable" and returns that object as the cursor.
 */
#region Using Directives
using System.Data.Common;
#endregion

#pragma warning disable

namespace Ado.Email
{
	/// <summary>
	/// 
	/// Summary description for InsertImpl.
	/// 
	/// </summary>
	internal sealed class InsertStatement : CommandBase
	{
		private bool hasScopeIdentity = false;
		/// <summary>
		/// 
		/// Server side validation.
		/// 
		/// </summary>
		protected internal override void xx()
		{
			ProviderFunction evaluateImpl = this.D.ce().@if((new DME("SCOPE_IDENTITY", new ColumnCollection<RowData>())));
			hasScopeIdentity = evaluateImpl.hs();
		}
		protected internal override DataCursor xs()
		{
			DataCursor result2;
			if ( hasScopeIdentity )
			{
				DataStatement insertImpl1 = new DataStatement();
				// The helper statement needs the connection and the parsed statement set, and
				// J(1), before xi runs and before xs executes it.
				insertImpl1.C(D);
				insertImpl1.hB(bzo);
				insertImpl1.J(1);
				insertImpl1.xi();
				result2 = insertImpl1.xs();
			}
			else
			{
				// An empty result with no columns and no rows is the source for DRo, which is
				// configured and has q() called before it is returned.
				DataCursor selectStatement = new ExecutionResult(D, null).q(new ColumnInfo[0], new RowValues()).m();
				CM options = new CM(D, null, new ColumnInfo[0]);
				options.w(ConnectionOption.TriggerOperationType, "Disable");
				DRo updateImpl = new DRo(D, bzo.b(), selectStatement);
				updateImpl.r(new DlU(selectStatement.GetColumnMetadata()));
				updateImpl.H(options);
				updateImpl.C(false);
				updateImpl.q();
				result2 = updateImpl;
			}
			return result2;
		}
	}
}
