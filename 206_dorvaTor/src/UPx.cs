/*
 * Handles the two OAuth operations, choosing UkW or UkQ from the Operation input and rejecting any
 * other name. YG copies the inputs into props, calls UMk.H and passes props and itself to _out.aK.
 * YR copies oauthtoken and refresh_token onto each row as OAuthAccessToken and OAuthRefreshToken,
 * with ExpiresIn set to "-1".
 */
using System;
using dorvaTor;
namespace dorvaTor {
	internal class UPx : FS, MV {
		protected internal String K;
		protected internal dorvaTor.Ugx V;
		public String Ra() {
			Ull sb = new Ull();
			sb.SU("<rsb:info                     desc='Performs the desired stored procedure, after first setting up the connection.'>");
			sb.SU("<input name='*'               desc='Inputs may vary for various operations.' />");
			sb.SU("<output name='id'             desc='Id of the returned entity.' />");
			sb.SU("<output name='*'              desc='Entities may be returned with many values.' />");
			sb.SU("</rsb:info>");
			string mstrRet = sb.ToString();
			return mstrRet;
		}

        public void YG(Ugx _out) {
			K = "";
			// YR reads V, so YG must have run first.
			V = _out;
			UQQ props = _out.oo();
			props.CopyFrom(_out.oV());
			
			K = _out.oD("Operation");
			FS handler;
			
			if(K.Equals("mailchimpGetOAuthAccessToken")) {
				handler = new UkW();
			} else if(K.Equals("mailchimpGetUserAuthorizationURL")) {
				handler = new UkQ();
			} else {
				throw new UgQ("OAuthException", "Invalid operation name: [" + K + "]");
			}

            UMk.H(_out, props);

            _out.aK(handler, props, this);
		}
	    #region Method YR
		public void YR(UQQ row) {
			row.SetAttr("OAuthAccessToken", row.GetAttr("oauthtoken"));
			row.SetAttr("OAuthRefreshToken", row.GetAttr("refresh_token"));
			row.SetAttr("ExpiresIn", "-1");
			V.oS();
		}
		#endregion
	}
}
