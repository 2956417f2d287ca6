/*
 * Runs a statement by preparing it with Dl on a Dfb built from this.D and P(), then executing it
 * with kh, using t() and J().
 */
#region Using Directives
using System.Data.Common;
#endregion

#pragma warning disable

namespace Ado.Email
{
	internal sealed class ProcedureStatement2 : CommandBase
	{
		protected internal override DataCursor xs()
		{
			Dfb createFileImpl = new Dfb(this.D, P());
			bzm = createFileImpl.Dl(new CommandRequest(bzo, t(), (string)null, (string)null));
			DataCursor results = createFileImpl.kh(bzm, i, J());
			return results;
		}
	}
}
