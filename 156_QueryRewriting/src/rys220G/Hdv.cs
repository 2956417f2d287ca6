/*
 * Fills the Hdx role for an HRl handler by forwarding just two callbacks. Qc passes its message to
 * the handler's QE. k passes a buffer, its type names, method and flag array to the handler's P.
 * Every other callback has an empty body, so those events are ignored here.
 */
namespace rys220G
{
	internal sealed class Hdv : Hdx
	{
		private HRl handler;

		/// <summary>
		/// The handler is kept as given and used by Qc and k on every call.
		/// </summary>
		public Hdv(HRl RHandler)
		{
			this.handler = RHandler;
		}

		public void Qc(string xMessage)
		{
			this.handler.QE(xMessage);
		}

		public void QF(int Severity)
		{
		}

		public void EF(string sMethod, int version, string timestamp)
		{
		}

		public void EH(int nConnection, long oConnection, int version)
		{
		}

		public void Om(int nConnection, string xMethod)
		{
		}

		public void EO(string sMethod, int version, string timestamp)
		{
		}

		public void Ou(int nConnection, string xMethod)
		{
		}

		public void QO(int nConnection)
		{
		}

		public void Oz(int nConnection, string xMethod)
		{
		}

		public void cy(string request, string info)
		{
		}

		public void Ec(int nConnection, string xMethod, string info)
		{
		}

		public void ct(string trace, bool[] t)
		{
		}

		public void O(string sType, string xType, string xMethod, string id, string info, bool bErr)
		{
		}

		public void k(byte[] buffer, string sType, string xType, string xMethod, bool[] t)
		{
			this.handler.P(buffer, sType, xType, xMethod, t);
		}
	}
}
