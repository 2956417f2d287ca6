/*
 * Supplies CredentialsOperation from uo and null from ud; wV casts the connection to rA and
 * returns what dnf.m says about it.
 */
namespace dds200F 
{	internal class dxL : tH 
	{	public pt uo() 
		{	pt operation = new CredentialsOperation();
			return operation;
		}
		public pt ud() 
		{	pt operation = null;
			return operation;
		}
		public bool wV(qr connection) 
		{	bool result = dnf.m((rA)connection);
			return result;
		}

		private sealed class CredentialsOperation : pt {
			/// <summary>
			/// Copies the request values from Va into its settings, forces UseOriginalCredentials
			/// to true, then runs dnf.B before dnf.q with the same connection and settings.
			/// </summary>
			public void ab(joK request) {
				rA connection = (rA)request.Ci("connection");
				jrn settings = request.Vt();
				nb.bM(request.Va(), settings, false);
				settings.uX("UseOriginalCredentials", "true");
				dnf.B(request, settings, connection);
				dnf.q(request, connection, settings);
			}
			public string aP() {
				string result = null;
				return result;
			}
		}
	}
}
