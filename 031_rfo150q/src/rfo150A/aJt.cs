/*
 * Runs the operation named by the operationname input. aBo.lf receives the request inputs and S,
 * connectionobject is set on S, and S goes with acZ.d(operationName) to gL. Unlike its neighbours
 * it has no kS callback, and operationName keeps the last name used.
 */
using rfo150A;

namespace rfo150A
{
	class aJt : acZ, va
	{
		private string operationName = "";

		public aJt()
		{
		}

		public void hF(aRy request)
		{
			this.x(request);
			aBo.lf(request.uS(), S, false);
			operationName = request.uN("operationname");
			S.iC("connectionobject", aJa.U(request));
			P.Clear();
			((aRI) request).gL(acZ.d(operationName), S);
		}

		public string iF()
		{
			axx info = new axx();
			info.vo("<rsb:info                     desc='Executes a stored procedure.'>");
			info.vo("<input name='operationname'   desc='The name of the operation being executed.' required='true' />");
			info.vo("<input name='*'               desc='Inputs may vary for various operations.' />");
			info.vo("<output name='id'             desc='Id of the returned entity.' />");
			info.vo("<output name='*'              desc='Entities may be returned with many values.' />");
			info.vo("</rsb:info>");
			string res = info.ToString();
			return res;
		}
	}
}
