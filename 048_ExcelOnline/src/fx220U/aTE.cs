/*
 * Wraps a database command that T cancels when one is present.
 */
using System.Data.Common;
using System.Security.Cryptography;
using System.Web;

namespace fx220U
{
	internal class aTE : aTx
	{
		public aTE(ajl objConnection, sBk objLogger) : base(objConnection, objLogger)
		{
		}

		public void T()
		{
			// The null check lets T return quietly when no command exists.
			bool flag = this.command != null;
			if (flag)
			{
				this.command.Cancel();
			}
		}

		private DbCommand command;
	}
}
