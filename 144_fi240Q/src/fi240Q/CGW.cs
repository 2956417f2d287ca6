/*
 * Sealed CdP<IKU, IKR, IKM> variant adding CGP; its constructor just passes settings to base.
 */
using EvdeFen.ADO.NET.Cli.Driver.RPC.Thrift;
using EvdeFen.ADO.NET.Cli.Driver.RPC.Inf;
namespace fi240Q {
	internal sealed class CGW : CdP<IKU, IKR, IKM>, CGP, hAU, hAW, hAP, ON {
		public CGW(Cjt settings) : base(settings) {
		}
	}
}
