/*
 * Refreshes an OAuth token. It builds a jcd client from the context, passes 'refresh' to yW, lets
 * subclasses adjust the client in iw, and runs jcB.T in mode 0. U then writes the access token,
 * refresh token and expiry as one output item.
 */
using MelmeTro;
using dwo230R;
using cwh230R;
namespace dwo230R
{
	internal class jeF : MelmeTro.RSBOperation
	{
		protected internal jcd E = null;

		public string Info()
		{
			string info = null;
			return info;
		}

		public void Exec(MelmeTro.RSBContext context)
		{
			E = jcd.UC(context);
			E.yW("refresh");
			iw(context, E);
			try
			{
				jcB.T(E, context, true, 0);
				U(context, E);
			}
			catch (MelmeTro.RSBException ex)
			{
				F(ex);
			}
		}

		public virtual void iw(MelmeTro.RSBContext context, jcd client)
		{
		}

		/// <summary>
		/// Only RSBExceptions arrive here, and U has been skipped by then. The default rethrows; an
		/// override that returns leaves no output.
		/// </summary>
		public virtual void F(MelmeTro.RSBException error)
		{
			throw error;
		}

		public virtual void U(MelmeTro.RSBContext context, jcd client)
		{
			context.SetOutput("OAuthAccessToken", client.z());
			context.SetOutput("OAuthRefreshToken", client.WJ());
			context.SetOutput("ExpiresIn", string.Concat(client.WM()));
			context.PushItem();
		}
	}
}
