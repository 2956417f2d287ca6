/*
 * Cancels the held database command if there is one; otherwise does nothing.
 */
namespace lanmeTia
{
	internal class JIX : JIC
	{
		private System.Data.Common.DbCommand innerCommand;

		public JIX(JYF parent, MMo context) : base(parent, context)
		{
		}

		public void N()
		{
			if (innerCommand != null)
			{
				innerCommand.Cancel();
			}
		}
	}
}
