/*
 * Dispatches the two OAuth operations by the Operation value: mailchimpGetOAuthAccessToken runs
 * QHs, mailchimpGetUserAuthorizationURL runs QHt, and any other name throws. Qs copies the context
 * input into a new row, passes that row to QOH.Pn and then runs the handler with this instance as
 * the row receiver. QP copies the returned oauthtoken and refresh_token into OAuthAccessToken and
 * OAuthRefreshToken and sets ExpiresIn to -1 before calling script.nf.
 */
namespace cmo160K {
	internal class OAuthOperation : LB, Oa {
		protected internal QkD script;

		protected internal string operation;

		public string PD() {
			Qxx b = new Qxx();
			b.fA("<rsb:info                     desc='Performs the desired stored procedure, after first setting up the connection.'>");
			b.fA("<input name='*'               desc='Inputs may vary for various operations.' />");
			b.fA("<output name='id'             desc='Id of the returned entity.' />");
			b.fA("<output name='*'              desc='Entities may be returned with many values.' />");
			b.fA("</rsb:info>");
			string d = b.ToString();
			return d;
		}
		public void Qs(QkD context) {
			this.operation = "";
			this.script = context;
			Qtt input = context.nn();
			input.CopyFrom(context.ni());
			this.operation = context.nl("Operation");
			LB handler;
			bool condition = !this.operation.Equals("mailchimpGetOAuthAccessToken");
			if (!condition)
			{
				handler = new QHs();
			}
			else
			{
				condition = !this.operation.Equals("mailchimpGetUserAuthorizationURL");
				if (!condition)
				{
					handler = new QHt();
				}
				else
				{
					throw new Qkt("OAuthException", "Invalid operation name: [" + this.operation + "]");
				}
			}
			QOH.Pn(context, input);
			context.DG(handler, input, this);
		}
		public void QP(Qtt row) {
			row.SetAttr("OAuthAccessToken", row.GetAttr("oauthtoken"));
			row.SetAttr("OAuthRefreshToken", row.GetAttr("refresh_token"));
			row.SetAttr("ExpiresIn", "-1");
			this.script.nf();
		}
		public OAuthOperation() {
			}
	}
}
