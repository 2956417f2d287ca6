/*
 * Configures a Ctt<IKU, IKR, IKM> client with mode 0 and three CLQ instances for the base hooks.
 * Progress (dd) and event (d) callbacks are forwarded to the owner when it implements CdR, with d
 * reaching its q method. For any other owner, F stays null and both callbacks are dropped.
 */
using EvdeFen.ADO.NET.Cli.Driver.RPC.Thrift;
using EvdeFen.ADO.NET.Cli.Driver.RPC.Inf;
using EvdeFen.ADO.NET.Cli.Driver.Client;
using EvdeFen.ADO.NET.Cli.Driver.Protocol;
namespace fi240Q {
	internal sealed partial class CtV : Ctt<IKU, IKR, IKM> {
		public CtV(object owner, object settings) : base(owner, settings, 0) {
			this.Q = new CLQ();
			j = new CLQ();
			this.s = new CLQ();
			this.F = null;
			if (owner is CdR) {
				this.F = (CdR)owner;
			}
		}
		
		protected internal override IKU McX() {
			return new IKU();
		}
		
		protected internal override IKR Mcb() {
			return new IKR();
		}
		
		protected internal override IKM Mct() {
			return new IKM();
		}
		
		protected internal override CLQ McY() {
			return this.Q;
		}
		
		protected internal override CLQ McV() {
			return j;
		}
		
		protected internal override CLQ McS() {
			return this.s;
		}
		
		public override void dd(int current, int total, bool[] cancel) {
			if (this.F != null) {
				this.F.dd(current, total, cancel);
			}
		}
		
		public override void d(int code, string name, string target, long size, string detail, string extra, string context) {
			if (this.F != null) {
				this.F.q(code, name, target, size, detail, extra, context);
			}
		}
	}
}
