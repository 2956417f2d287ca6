/*
 * Chooses which UlH login command to build from connection.JB, checking names with Sc.Cf in a
 * fixed order and falling back to Uee when none matches. Kerberos and every Azure branch also
 * receive the token store. For Uew the last argument becomes authOption: 3 for AzurePassword, 2
 * for AzureAD, 1 for AzureMSI.
 */
namespace  ruo220N
{
	sealed class UeM : Ulw
	{
		private readonly UHn connection;
		private readonly FQ tokenStore;
		private readonly lt writer;

		public UeM(UHn connection, FQ persistentToken, lt writer)
		{
			this.connection = connection;
			this.tokenStore = persistentToken;
			this.writer = writer;
		}

		internal override UlH OH()
		{
			UlH command;
			if (Sc.Cf("NTLM", this.connection.JB))
			{
				command = new UeY(this.j, this.O, this.connection);
			}
			
			else if (Sc.Cf("Kerberos", this.connection.JB))
			{
				command = new UeF(this.j, this.O, this.connection, this.tokenStore);
			}
			
			else if (Sc.Cf("AzurePassword", this.connection.JB))
			{
				command = new Uew(this.j, this.O, this.connection, this.tokenStore, 3);
			}
			
			else if (Sc.Cf("AzureAD", this.connection.JB))
			{
				command = new Uew(this.j, this.O, this.connection, this.tokenStore, 2);
			}
			
			else if (Sc.Cf("AzureMSI", this.connection.JB))
			{
				command = new Uew(this.j, this.O, this.connection, this.tokenStore, 1);
			}
			
			else if (Sc.Cf("AzureServicePrincipal", this.connection.JB))
			{
				// AzureServicePrincipal gets the same option 1 as AzureMSI, so Uew follows the
				// same path for both.
				command = new Uew(this.j, this.O, this.connection, this.tokenStore, 1);
			}
			else
			{
				command = new Uee(this.j, this.O, this.connection);
			}
			
			return command;
		}
	}
}
