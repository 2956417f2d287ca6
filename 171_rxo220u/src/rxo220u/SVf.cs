/*
 * Sends an SlV request marked refresh through SlB.O. It then writes the returned access token,
 * refresh token and expiry to the output and commits it with FL.
 */
using rxo220u;

namespace rxo220u
{
	internal class SVf : fV
	{
		public string yg()
		{
			string result = null;
			return result;
		}

		public void HQ(cef context)
		{
			SlV request = SlV.Up(context);
			request.d("refresh");
			this.NB(context, request);
			SlB.O(request, context, true, 0);
			this.i(context, request);
		}

		/// <summary>
		/// Empty hook that runs after the request is marked and before it is sent.
		/// </summary>
		public virtual void NB(cef context, SlV request)
		{
		}

		public virtual void i(cef context, SlV request)
		{
			context.aa("OAuthAccessToken", request.Dn());
			context.aa("OAuthRefreshToken", request.Bi());
			context.aa("ExpiresIn", string.Concat(request.BB()));
			context.FL();
		}
	}
}
