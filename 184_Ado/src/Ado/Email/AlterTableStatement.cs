/*
 * Runs an ALTER TABLE statement: xM adds to the base checks a refusal (throwing q) when bzx is set
 * and this.D.qD(OptionKey.D) is false, and xs sends the request through the session from P(). When
 * AutoManageMetadataDB is on, xs then calls CQ.
 */
#region Using Directives
using System;
using System.Data.Common;
#endregion

#pragma warning disable

namespace Ado.Email
{
	/// <summary>
	/// 
	/// Summary description for AlterTableImpl.
	/// 
	/// </summary>
	internal sealed class AlterTableStatement : CommandBase
	{
		protected internal override void xM()
		{
			base.xM();
			if ( bzx && ! this.D.qD(OptionKey.D) )
			{
				throw q("AlterTableStatement", "ALTER");
			}
		}

		protected internal override DataCursor xs()
		{
			CommandRequest map = new CommandRequest(bzo, bzp, (string)null, (string)null);
			SessionContext vc = P();
			bzm = cQ(vc, map);
			DataCursor result = vc.kh(bzm, i, bzn);
			if ( this.D.Di(ConnectionOption.AutoManageMetadataDB, false) )
			{
                try
                {
                    // A failure in CQ is only logged at level 3, so the ALTER result already
                    // produced is still returned.
                    CQ();
                }
                catch (Exception ex)
                {
                    this.D.kG(3, LogLevel.DU, "Resetting cache in ALTER TABLE statement is failed. Error: " + StringUtil2.UE(ex));
                }
			}
			return result;
		}
	}
}
