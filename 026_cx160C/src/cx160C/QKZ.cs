/*
 * Both gF overrides pass their arguments to one QMx instance created with each QKZ and return its
 * results unchanged.
 */
using System;
using System.Runtime.CompilerServices;
using cx160C;

namespace cx160C
{
	internal class QKZ : gF
	{
		public override Qji<String> Aw() {
			Qji<String> oAuthSettings = oauth.Aw();
			return oAuthSettings;
		}

    public override String Cm(String authToken, WM authType) {
      String url = oauth.Cm(authToken, authType);
      return url;
    }

		private QMx oauth = new QMx();
	}
}
