/*
 * Sealed CdP variant adding CGF but, unlike its siblings here, not hAU.
 */
using EvdeFen.ADO.NET.Cli.Driver.RPC.Thrift;
using EvdeFen.ADO.NET.Cli.Driver.RPC.Inf;
namespace fi240Q {
	internal sealed class CGh : CdP<IKU, IKR, IKM>, CGF, hAW, hAP, ON {
		public CGh(Cjt settings) : base(settings) {
		}
	}
}
