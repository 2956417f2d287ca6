using System;
using belmelia;
namespace belmelia
{
	/// <summary>Initiates the OAuth 2.0 authentication workflow with Azure AD but does not request the OAuth access token.</summary>
	internal class QYT : Yl
	{
		/// <summary>Performs the command to obtain authentication using OAuth 2.0</summary>
		/// <param name="context">The execution context.</param>
		/// <param name="settings">The OAuth settings.</param>
		public void A(QQU context, QpH settings)
		{
			QdM parameters = settings.yR(context);
			SA connection = (SA)context.Ox("connection");
			AUv authorizer = new AUv(this.r(connection, settings), parameters);
			bool clientGrant = !rH.Le(connection.aI("OAuthGrantType")) && rH.Dm(connection.aI("OAuthGrantType"), "CLIENT");
			if (!clientGrant)
			{
				((AUH)authorizer).r = settings.Kf();
				((AUH)authorizer).B = settings.KJ();
			}
			authorizer.D = rH.DF(parameters.BI("iscdataapp"), rH.DF(parameters.BI("UseEvdeFenCallback"), false));
			string prompt = parameters.BI("prompt");
			bool hasPrompt = !rH.Le(prompt);
			if (!hasPrompt)
			{
				prompt = "select_account";
			}
			parameters.gx("param:prompt", prompt.ToLower());
			authorizer.j(context, parameters);
		}
		/// <summary>Gets any additional information required to perform this command.</summary>
		/// <param name="connection">The connection settings.</param>
		/// <param name="settings">The OAuth settings.</param>
		/// <returns>String containing any additional information or an empty string.</returns>
		public virtual string r(SA connection, QpH settings)
		{
			string resource = settings.KC();
			return resource;
		}
		/// <summary>Performs the command to execute the query.</summary>
		/// <param name="context">The execution context.</param>
		public virtual void Wf(QQU context)
		{
		}
		/// <summary>Gets any additional information produced by the command.</summary>
		/// <returns>String containing any additional information or an empty string.</returns>
		public string WI()
		{
			string message = "";
			return message;
		}
	}
}
