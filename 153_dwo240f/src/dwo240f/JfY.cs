using MelmeTro;

namespace dwo240f
{
	/// <summary>
	/// This class is used to generate challenges during the OAuth authorization process when using PKCE.
	/// </summary>
	internal class JfY
	{
		/// <summary>
		/// This method will generate a random string of characters for use as an code verifier.
		/// </summary>
		/// <param name="sandboxMode">Whether or not we are in sandbox mode.</param>
		/// <returns>A string to be used as the code verifier.</returns>
		public static string y(bool sandboxMode)
		{
			if (sandboxMode)
			{
				return "xxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxx";
			}
			JqO guid = new JqO();
			for (int i = 0; i < 5; i++)
			{
				try
				{
					guid.Pu(LA.v());
				}
				catch (RSBException) { }
			}
			return guid.ToString();
		}

		/// <summary>
		/// Outputs the code challenge method that is being used.
		/// </summary>
		/// <param name="config">The OAuth config.</param>
		/// <returns>S256 for SHA-256, or plain for plain.</returns>
		public static string w(JfC config)
		{
			return config.Xo() == 1 ? "S256" : "plain";
		}

		/// <summary>
		/// This method will generate a code challenge from a provided code verifier.
		/// </summary>
		/// <param name="config">The OAuth config to generate a code challenge with.</param>
		/// <returns>A string value representing a code challenge.</returns>
		public static string o(JfC config)
		{
			string verifier = config.XA();
			string challenge;
			if (config.Xo() == 1)
			{
				byte[] bytes = LA.hj(verifier);
				byte[] sha = LT.x("SHA-256", bytes);
				challenge = LA.ss(sha);
			}
			else
			{
				challenge = verifier;
			}
			return challenge;
		}
	}
}
