using sz282X;

namespace sx230X
{
	internal class Wcp : TFU {
		/// <summary>
		/// Prepares the request and runs the operation.
		/// </summary>	
		public override void Ky() {
			this.Kx();
			A.OI(new Tvp(), N);
		}
		
		/// <summary>
		/// Entry point to run via command object
		/// </summary>
		public override void Kx() {
			WYE.u(k, N, r);
		}
	}
}
