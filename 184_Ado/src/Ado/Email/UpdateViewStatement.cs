/*
 * Runs CREATE, ALTER and DROP LOCAL VIEW statements. xM refuses them when bzx is set and
 * OptionKey.y is not granted, naming the operation in the message. xs prepares the request with Dl
 * on the session and executes it with kh, with no CQ step.
 */
#region Using Directives
using System.Data.Common;
#endregion

#pragma warning disable

namespace Ado.Email
{
	internal sealed class UpdateViewStatement : CommandBase
	{
		protected internal override void xM()
		{
			base.xM();
			if ( bzx && ! this.D.qD(OptionKey.y) )
			{
				// The label follows whichever part the statement has, checked in the order create,
				// alter, drop. A drop whose kind does not match "LOCAL VIEW" keeps the label
				// "Unknown".
				string statement = "Unknown";
				if ( bzo.K() != null )
				{
					statement = "CREATE LOCAL VIEW";
				}
				else
				{
					if ( bzo.PR() != null )
					{
						statement = "ALTER LOCAL VIEW";
					}
					else
					{
						if ( bzo.PP() != null )
						{
							DCV drop = bzo.PP();
							if ( StringUtil2.Dy(drop.q(), "LOCAL VIEW") )
							{
								statement = "DROP LOCAL VIEW";
							}
						}
					}
				}
				throw ErrorFactory2.y("UpdateViewStatement", "The provider does not allow the \"{0}\" operation.", (string)statement);
			}
		}
		protected internal override DataCursor xs()
		{
			CommandRequest map = new CommandRequest(bzo, bzp, (string)null, (string)null);
			SessionContext vc = P();
			bzm = vc.Dl(map);
			DataCursor result = vc.kh(bzm, i, bzn);
			return result;
		}
	}
}
