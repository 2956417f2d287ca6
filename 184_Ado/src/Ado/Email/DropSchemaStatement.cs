/*
 * Runs a DROP SCHEMA statement. xs prepares the request built from bzo and bzp with cQ and
 * executes it with kh on P(). When AutoManageMetadataDB is on, it then calls CQ. xM throws q when
 * bzx is set and OptionKey.D is not granted.
 */
#region Using Directives
using System;
using System.Data.Common;
#endregion

#pragma warning disable

namespace Ado.Email
{
	internal sealed class DropSchemaStatement : CommandBase
	{
		protected internal override DataCursor xs()
		{
			SessionContext vc = P();
			CommandRequest map = new CommandRequest(bzo, bzp, (string)null, (string)null);
			bzm = cQ(vc, map);
			DataCursor result = P().kh(bzm, i, bzn);
			if ( this.D.Di(ConnectionOption.AutoManageMetadataDB, false) )
			{
                try
                {
                    // Any exception from CQ is logged at level 3 and not rethrown, so the DROP
                    // SCHEMA result is still returned.
                    CQ();
                }
                catch (Exception ex)
                {
                    this.D.kG(3, LogLevel.DU, "Resetting cache in DROP SCHEMA statement is failed. Error: " + StringUtil2.UE(ex));
                }
			}
			return result;
		}

		/// <summary>
		/// \brief
		/// 
		/// Checks whether the action is safe.
		/// 
		/// \returns
		/// Nothing.
		/// 
		/// \throws Exception if the action is not safe.
		/// 
		/// </summary>
		protected internal override void xM()
		{
			base.xM();
			if ( bzx && ! this.D.qD(OptionKey.D) )
			{
				throw q("DropSchemaStatement", "DROP SCHEMA");
			}
		}
	}
}
