/*
 * Sealed CdP<IKU, IKR, IKM> variant adding CGd; its constructor just passes settings to base.
 */
using EvdeFen.ADO.NET.Cli.Driver.RPC.Thrift;
using EvdeFen.ADO.NET.Cli.Driver.RPC.Inf;
namespace fi240Q {
	internal sealed class CGG : CdP<IKU, IKR, IKM>, CGd, hAU, hAW, hAP, ON {
		public CGG(Cjt settings) : base(settings) {
		}
	}
}
