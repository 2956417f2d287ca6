using melmetro;
using rsscommon;
using cy160x;

namespace cy160x
{
	internal class lKH : lKP, eZ
	{
		/// <summary>
		/// This dispatches on operationName to the OAuth handlers. An unknown name does nothing and
		/// produces no error.
		/// </summary>
		public void OU(lfc context)
		{
			base.S(context);
			string operationName = context.FB("operationName");
			bool flag = lcK.Qj(operationName, "GetOAuthAccessToken");
			if (flag)
			{
				context.gs(new lKj(), this.X);
			}
			else
			{
				flag = lcK.Qj(operationName, "GetOAuthAuthorizationURL");
				if (flag)
				{
					context.gs(new lKK(), this.X);
				}
				else
				{
					flag = lcK.Qj(operationName, "RefreshOAuthAccessToken");
					if (flag)
					{
						context.gs(new lKw(), this.X);
					}
				}
			}
		}

		public string wL()
		{
			string result = "";
			return result;
		}
	}
}
