/*
 * When SetEnabled has turned it on, loads each non-empty packet into i and, for raw data that i.aH
 * matches against "GET ", passes the text from i.C() with the sender address to g.ProcessRedirect;
 * KeepAlive is always true and every packet is marked consumed.
 */
namespace QueryEngine
{
	internal sealed class HttpRequestHandler : HttpHandlerBase
	{
		public void SetEnabled(bool value)
		{
			this.f = value;
		}
		
		
		protected internal override void OnDataReceived(string packet_data_addr, byte[] packet_data, bool packet_is_raw)
		{
			if (this.f && (packet_data.Length > 0))
			{
				this.i.B(packet_data);
				if (packet_is_raw)
				{
					if (this.i.aH("GET "))
					{
						this.i.k(4, this.i.@as(" "));
						this.g.ProcessRedirect(packet_data_addr, this.i.C());
					}
					this.i.p();
				}
			}
		}
		
		
		protected internal override bool KeepAlive()
		{
			bool result = true;
			return (result);
		}
		
		protected internal override void SetHandled(string packet_data_addr, int packet_data_port, bool[] packet_data_consumed)
		{
			packet_data_consumed[0] = true;
		}
	}
	
}
