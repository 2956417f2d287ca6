namespace dgp230B
{
	internal abstract class vHI
	{
		// Callback interface for query formatter.
		//
		protected internal readonly vHD M;

		// Convenience binding.
		//
		protected internal readonly vTL k;

        protected internal vHI(vTL connectionProperties, vHD callback)
		{
			this.M = callback;
			this.k = connectionProperties;
		}

		// Passthrough interface, representing arrays of data -
		// this is where parsing is executed typically.
		//
		public abstract void NV(byte[] p0, int p1, int p2);
	}
}
