/*
 * SOAP client with no event sink that reports traffic and messages to an RfcHandlerBase. Sent and
 * received blocks are logged only while the handler, cast to RfcNativeBinding, returns true from
 * GetExportParameters.
 */
using System;

namespace SapConnector
{
	
	
	
	internal sealed class TracingSoapClient:SoapClientWrapper
	{
		private RfcHandlerBase handler;
		public TracingSoapClient(RfcHandlerBase handler, System.Object settings) : base(null, settings)
		{
			this.handler = handler;
			this.als = true;
		}
		public override void OnBinary(int direction, long position, byte[] data)
		{
			if (((RfcNativeBinding)handler).GetExportParameters())
			{
				string message = "";
				// Direction 0 is labelled "Send"; every other direction is labelled "Receive".
				if (direction == 0)
				{
					message = "Send\t";
				}
				else
				{
					message = "Receive\t";
				}
				message += BufferHelper.U(data);
				handler.Z(message);
			}
		}
		public override void jr(string message)
		{
			handler.jj(message);
		}
		public override void g(byte[] data, string name, string type, string value, bool[] flags)
		{
			handler.S(data, name, type, value, flags);
		}
	}
}
