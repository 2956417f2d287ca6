/*
 * Produces an OAuth authorization URL. The client is built from the context with the optional
 * scope, subclasses may adjust it in ih, and jcB.F computes the URL that D writes to a single
 * 'url' output item.
 */
using MelmeTro;
using dwo230R;
using cwh230R;
namespace dwo230R
{
	internal class jeT : MelmeTro.RSBOperation
	{
		public string Info()
		{
			string info;

			info = "";

			return info;
		}

		public void Exec(MelmeTro.RSBContext context)
		{
			jcd client;
			string url;
			client = jcd.UC(context);
			bool skip = KK.aG(context.GetInput("scope"));
			if (!skip)
			{
				client.DJ().W("scope", context.GetInput("scope"));
			}

			ih(context, client);
			try
			{
				url = jcB.F(client, context, true);
				D(context, url);
			}
			catch (MelmeTro.RSBException ex)
			{
				E(ex);
			}
		}

		public virtual void ih(MelmeTro.RSBContext context, jcd client)
		{
		}

		/// <summary>
		/// Receives RSBExceptions raised while building or writing the URL. The default rethrows;
		/// an override that returns leaves no output item.
		/// </summary>
		public virtual void E(MelmeTro.RSBException error)
		{
			throw error;
		}

		public virtual void D(MelmeTro.RSBContext context, string url)
		{
			context.SetOutput("url", url);
			context.PushItem();
		}
	}
}
