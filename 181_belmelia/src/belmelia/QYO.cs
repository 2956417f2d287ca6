using belmelia;
namespace belmelia
{
	/// <summary>Retrieves the OAuth access token through Azure AD.</summary>
	internal class QYO : QYI, Yl
	{
		/// <summary>Performs the command to get the OAuth access token.</summary>
		/// <param name="context">The execution context.</param>
		public new void Wf(QQU context)
		{
			this.X(context, new Qpv("AccessToken"));
		}
	}
}
