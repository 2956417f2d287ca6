/*
 * Azure download job for one stage file. uf adds the stage's Azure endpoint, account, resource
 * path, SAS token and, when the stage lists names, the name at index h. VY downloads to the
 * destination through a GoT client and fills the result row.
 */
namespace owo220a
{
	internal sealed class GdT : Gdo
	{
		public GdT(int index, string destination, GTB stage, dG connection)
			: base(index, destination, stage, connection)
		{
		}

		protected internal override VWX uf()
		{
			VWX settings = base.uf();
			settings.nT("_azureendpoint", this.L.x);
			settings.nT("_azurestorageaccount", this.L.d);
			settings.nT("_azureresourcepath", this.L.B);
			settings.nT("_azuresastoken", this.L.J.C("AZURE_SAS_TOKEN"));
			if (this.L.dch != null)
			{
				settings.nT("_uploadobjectidentifier", this.L.dch[this.h]);
			}
			return settings;
		}

		public override string nB()
		{
			return null;
		}

		protected internal override void VY(VWX settings)
		{
			GoT client = new GoT(settings);
			int size = client.w(a);
			g = new string[GTN.dcl.Length];
			GTN.C("File", settings.HH("_uploadobjectidentifier"), GTN.dcl, g);
			GTN.C("Size", IF.UK(size), GTN.dcl, g);
			GTN.C("Status", "Downloaded", GTN.dcl, g);
			// The row says Decrypted when the client's D check returns true.
			GTN.C("Encryption", !client.D() ? "None" : "Decrypted", GTN.dcl, g);
			GTN.C("Message", "", GTN.dcl, g);
		}
	}
}
