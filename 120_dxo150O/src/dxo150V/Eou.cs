/*
 * Dispatches a stored-procedure call by its Operation input. so copies the inputs, chooses a
 * handler for six known operations, applies connection settings and the nz hook, then passes the
 * handler, the item and itself to context.cU. sF runs the nq hook and then j.rn().
 */
using MelmeTro;

namespace dxo150V
{
	internal class Eou : uA, Wz
	{
		protected internal EPu j;
		protected internal string V;
		protected internal uA H;

		public string Fc() {
			Emo info = new Emo();
			info.nv("<rsb:info                     desc='Performs the desired stored procedure, setting up the connection first.'>");
			info.nv("<input name='*'               desc='Inputs may vary for various operations.' />");
			info.nv("<output name='id'             desc='Id of the returned entity.' />");
			info.nv("<output name='*'              desc='Entities may be returned with many values.' />");
			info.nv("</rsb:info>");
			string result = info.ToString();
			return result;
		}

		public void so(EPu context) {
			V = "";
			j = context;
			EBS item = context.rr();
			item.CopyFrom(context.re());
			V = context.rL("Operation");
			if (Emi.X(V, "xeroAuth")) {
				H = new Eok();
			} else if (Emi.X(V, "xeroGetUserAuthorizationURL")) {
				H = new EoX();
			} else if (Emi.X(V, "xeroReceiveData")) {
				H = new EoR();
			} else if (Emi.X(V, "xeroListAttach")) {
				H = new EoH();
			} else if (Emi.X(V, "xeroGetAttach")) {
				H = new EoV();
			} else if (Emi.X(V, "xeroPostAttach")) {
				H = new Eot();
			} else {
				// An unmapped operation throws before any connection settings are copied.
				throw new EPS("XeroAdoStoredProcedures", "The operation [" + V + "] has not been mapped.");
			}
			EoC.C(context, item);
			nz(item);
			context.cU(H, item, this);
		}

		/// <summary>
		/// j is set by so, so so must run before sF on the same instance.
		/// </summary>
		public void sF(EBS item) {
			nq(item);
			j.rn();
		}

		protected internal virtual void nq(EBS item) {  }

		protected internal virtual void nz(EBS item) {  }
	}
}
