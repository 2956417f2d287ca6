/*
 * Supplies the MERGE-specific parts of WriteStatementBase: an UPSERT permission check, parameter
 * binding and a statement that never reports a target table.
 */
#region Using Directives
using System.Data.Common;
#endregion

#pragma warning disable

namespace Ado.Email
{
	/// <summary>
	/// 
	/// Summary description for MergeStatement.
	/// 
	/// </summary>
	internal sealed class MergeStatement : WriteStatementBase
	{
		/// <summary>
		/// 
		/// Server side validation.
		/// 
		/// </summary>
		protected internal override void ValidateStatement()
		{
			base.ValidateStatement();
			if ( bzx && ! this.D.qD(OptionKey.g) && bzo.PY() != null  )
			{
				throw q("MergeStatement", "UPSERT");
			}
		}
		protected internal override void BindParameters()
		{
			// When this.D.SK() is true, nothing is bound. Otherwise bzr is set from CD only if
			// ResolveColumns succeeds.
			if ( ! this.D.SK() )
			{
				CC();
				if ( ResolveColumns() )
				{
					bzr = CD();
				}
			}
		}

		protected internal override bool HasTargetTable()
		{
			return false;
		}
	}
}
