/*
 * Uploads one data buffer to an Azure stage. uX adds the stage's Azure endpoint, account, resource
 * path, SAS token and object name to the base settings. Vm sends the data to that name plus any
 * suffix. It skips the upload when overwrite is off and the client's j check on the target returns
 * true.
 */
namespace owo220a
{
	internal sealed class GdF : Gdp
	{
		public GdF(bool overwrite, string target, Um data, GTB stage, dG connection)
			: base(overwrite, target, data, stage, connection)
		{
		}

		protected internal override VWX uX()
		{
			VWX settings = base.uX();
			settings.nT("_azureendpoint", e.x);
			settings.nT("_azurestorageaccount", e.d);
			settings.nT("_azureresourcepath", e.B);
			settings.nT("_azuresastoken", e.J.C("AZURE_SAS_TOKEN"));
			settings.nT("_uploadobjectidentifier", X);
			return settings;
		}

		protected internal override void Vm(VWX settings)
		{
			string target = X;
			GoT client = new GoT(settings);
			if (!IF.Uq(H))
			{
				target += H;
			}
			if (!dal)
			{
				if (!client.j(target))
				{
					client.j(target, W);
				}
				else
				{
					// dam makes Gdp.Td report this file as Skipped with a size of 0.
					dam = true;
				}
			}
			else
			{
				client.j(target, W);
			}
		}

		public override string nB()
		{
			return "AzureUpload";
		}
	}
}
