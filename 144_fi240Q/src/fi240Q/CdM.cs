/*
 * Sealed CdP<IKU, IKR, IKM> variant adding CdR; its constructor just passes settings to base.
 */
using EvdeFen.ADO.NET.Cli.Driver.RPC.Thrift;
using EvdeFen.ADO.NET.Cli.Driver.RPC.Inf;
namespace fi240Q {
	internal sealed class CdM : CdP<IKU, IKR, IKM>, CdR, hAU, hAW, hAP, ON {
		public CdM(Cjt settings) : base(settings) {
		}
	}
}
