/*
 * Obtains an OAuth access token and writes the tokens and expiry to one output item. The optional
 * 'scope' input is added to the client's parameters, and subclasses may adjust the client in iq.
 */
using System;
using MelmeTro;
using dwo230R;
using cwh230R;
namespace dwo230R
{
	internal class jeG : MelmeTro.RSBOperation
	{
		protected internal string K = null;
		protected internal jcd y = null;

		public void Exec(MelmeTro.RSBContext context)
		{
			this.y = jcd.UC(context);
			bool skip = KK.aG(context.GetInput("scope"));
			if (!skip)
			{
				this.y.DJ().W("scope", context.GetInput("scope"));
			}

			K = context.GetInput("AuthMode");
			iq(context, this.y);
			try
			{
				// Only an AuthMode that KK.Rd matches to 'WEB' uses mode 0; an empty or any other
				// value uses mode 1.
				skip = KK.aG(K) || !KK.Rd(K, "WEB");
				if (!skip)
				{
					jcB.T(this.y, context, true, 0);
				}
				else
				{
					jcB.T(this.y, context, true, 1);
				}
			}
			catch (MelmeTro.RSBException ex)
			{
				// The default k throws on every path, so M below runs only after success unless k
				// is overridden.
				k(ex);
			}

			M(context, this.y);
		}

		public virtual void iq(MelmeTro.RSBContext context, jcd client)
		{
		}

		public virtual void M(MelmeTro.RSBContext context, jcd client)
		{
			context.SetOutput("OAuthAccessToken", client.z());
			context.SetOutput("OAuthRefreshToken", client.WJ());
			context.SetOutput("ExpiresIn", string.Concat(client.WM()));
			context.PushItem();
		}

		/// <summary>
		/// If the response parameters hold an 'error' value and y.Q() is empty, the message is that
		/// value plus ' : ' and the description when one is present, both passed through KK.Cn,
		/// thrown with code 500. The description's parameter name comes from
		/// 'errorDescriptionParameterName' and defaults to 'error_description'. The exact timeout
		/// message is replaced with a longer one, and any other error is rethrown.
		/// </summary>
		public virtual void k(MelmeTro.RSBException error)
		{
			string descriptionParameter = KK.Rx(this.y.EM().GetInput("errorDescriptionParameterName"),
				"error_description");
			string errorCode = (string)this.y.Dv().S("error");
			bool skip = KK.aG(errorCode) || !KK.aG(this.y.Q());
			if (!skip)
			{
				string message = KK.Cn(errorCode);
				string description = (string)this.y.Dv().S(descriptionParameter);
				skip = KK.aG(description);
				if (!skip)
				{
					message = message + " : " + KK.Cn(description);
				}

				throw jeN.I("500", message);
			}
			else
			{
				skip = !error.GetMessage().Equals("Timeout. Please try again.");
				if (!skip)
				{
					throw jeN.I("500", "Request timed out. Either there is a server issue, or you've entered wrong credentials or wrong callback url.");
				}
			}

			throw error;
		}

		public string Info()
		{
			string info;

			info = "";

			return info;
		}
	}
}
