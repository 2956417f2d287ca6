using belmelia;
namespace belmelia
{
	/// <summary>Initiates the OAuth 2.0 authentication workflow with Azure AD but does not request the OAuth access token.</summary>
	internal class QYB : QYT, Yl
	{
		/// <summary>Performs the command to get the OAuth authorization URL.</summary>
		/// <param name="context">The execution context.</param>
		public new void Wf(QQU context)
		{
			this.A(context, new Qpv("AuthURL"));
		}
	}
}
