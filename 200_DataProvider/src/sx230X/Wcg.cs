using sz282X;



namespace sx230X
{
	/// <summary>
	/// Stored procedure base that is used to create each stored procedure instance.
	/// </summary>
	internal class Wcg : Tom {
		/// <summary>
		/// Prepares the request and runs the bucket or object operation.
		/// </summary>	
		public override void Ky() {
			this.Kx();
			bool notBuckets = !Ba.nB(r, "buckets");
			if (!notBuckets) {
				A.OI(new TvQ(), N);
			} else {
				A.OI(new Tvm(), N);
			}
		}
		
		/// <summary>
		/// Entry point to run via command object
		/// </summary>
		public override void Kx() {
			WYE.u(k, N, r);
		}
	}
}
