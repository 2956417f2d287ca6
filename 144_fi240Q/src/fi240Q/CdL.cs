/*
 * Sealed CdP<IKU, IKR, IKM> variant adding CdY; its constructor just passes settings to base.
 */
using EvdeFen.ADO.NET.Cli.Driver.RPC.Thrift;
using EvdeFen.ADO.NET.Cli.Driver.RPC.Inf;
namespace fi240Q {
	internal sealed class CdL : CdP<IKU, IKR, IKM>, CdY, hAU, hAW, hAP, ON {
		public CdL(Cjt settings) : base(settings) {
		}
	}
}
