using belmelia;
namespace belmelia
{
	/// <summary>Retrieves the OAuth authorization URL.</summary>
	internal class QYW : QYr, Yl
	{
		/// <summary>Gets any message text produced by this command.</summary>
		/// <returns>The message text. This may be empty.</returns>
		public string WI()
		{
			string message = "";
			return message;
		}
		/// <summary>Performs the command to obtain authentication using OAuth 2.0</summary>
		/// <param name="context">The execution context.</param>
		public void Wf(QQU context)
		{
			this.D(context);
			bool notAzureAd = !rH.Dm(dsu.aI("AuthScheme"), "AzureAD");
			if (!notAzureAd)
			{
				new QYB().Wf(context);
			}
			else
			{
				k(context);
			}
		}
		/// <summary>Sets any authorization properties in the connection.</summary>
		protected internal override void lz()
		{
			dsn.gJ(new QGH(), ((QFF)this).N);
		}
	}
}
