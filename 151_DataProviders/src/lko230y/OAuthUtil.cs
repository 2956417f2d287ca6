/*
 * Builds the verifier and challenge values for an OAuth code exchange. The challenge and its
 * method branch on the same test, context.yM() == 1, so S256 always pairs with a hashed verifier
 * and plain with the raw one.
 */
using lko230y;

namespace lko230y
{
	/// <summary>
	/// Generic oauth utilities
	/// </summary>
	internal class OAuthUtil
	{
		public static string GenerateVerifier(bool fixedValue)
		{
			JJE builder;
			string result;
			bool target = !fixedValue;
			if (!target)
			{
				result = "xxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxx";
			}
			else
			{
				builder = new JJE();
				// Five aE.G() results are joined, and any call that throws YO is skipped, so the
				// verifier can come out shorter or even empty.
				for (int i = 0; i < 5; i++)
				{
					try
					{
						builder.CM(aE.G());
					}
					catch (YO)
					{
					}
				}
				result = builder.ToString();
			}
			return result;
		}

		/// <summary>
		/// Discover "code_challenge_method" value
		/// </summary>
		/// <param name="context">OAuth Context</param>
		/// <returns>"code_challenge_method" value</returns>
		public static string GetCodeChallengeMethod(xRO context)
		{
			string result;
			bool target = !(context.yM() == 1);
			if (!target)
			{
				result = "S256";
			}
			else
			{
				result = "plain";
			}
			return result;
		}

		/// <summary>
		/// Discover "code_challenge" value
		/// </summary>
		/// <param name="context">OAuth Context</param>
		/// <returns>"code_challenge" value</returns>
		public static string GetCodeChallenge(xRO context)
		{
			string verifier = context.yK();
			string result;
			bool target = !(context.yM() == 1);
			if (!target)
			{
				// The verifier goes to bytes through aE.Jc, SHA-256 runs over them, and aE.Bk
				// turns the digest back into a string.
				byte[] bytes = aE.Jc(verifier);
				byte[] hash = am.B("SHA-256", bytes);
				result = aE.Bk(hash);
			}
			else
			{
				result = verifier;
			}
			return result;
		}
	}
}
