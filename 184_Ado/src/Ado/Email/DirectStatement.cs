/*
 * Passes a statement straight to the data source. xx does nothing, cQ calls cQ(true) on any handle
 * it gets back from the base, xs simply runs xR, and he returns the cursor it is given unchanged.
 */
#region Using Directives
using System.Data.Common;
#endregion

#pragma warning disable

namespace Ado.Email
{
	internal sealed class DirectStatement : DataStatement
	{
		/// <summary>
		/// 
		/// Server side validation.
		/// 
		/// </summary>
		protected internal override void xx()
		{
		}
		protected internal override CommandHandle cQ(SessionContext vc, CommandRequest map)
		{
			CommandHandle result = base.cQ(vc, map);
			if ( result != null )
			{
				result.cQ(true);
			}
			return result;
		}
		protected internal override DataCursor xs()
		{
			DataCursor results = xR();
			return results;
		}
		protected internal override DataCursor he(DataCursor results)
		{
			return results;
		}
	}
}
