/*
 * Drives one request over a connection. The constructor builds an Ugf from the connection's
 * "connection" client, with this object as its second argument. s runs the Ugf and throws the
 * error at index count−1 from its decoder when the count is positive; g returns the rows the Ugf
 * holds. GT passes y and dzz to Jn, or to mD together with N when a zJ context was given. GD
 * always returns null.
 */
#pragma warning disable 1591

namespace lordaro
{
	internal class VfQ : UAI
	{
		protected internal readonly VQO y;
		protected internal readonly VId dzz;
		protected internal readonly VAz eaa;
		protected internal readonly zJ N;
		protected internal readonly       Ugf eab;
		
		public VfQ(VAz connection, VId request, VQO receiver) : this(connection, request, receiver, null)
		{
		} // VfQ
		
		public VfQ(VAz connection,
					VId request,
					VQO receiver,
					zJ context)
		{
			y = receiver;
			eaa = connection;
			dzz = request;
			N = context;
			JS client = (JS)connection.cV("connection");
			eab = new Ugf((RA)client, this);
		} // VfQ
		
		public virtual void s()
		{
			eab.GT();

			var errorMessageDecoder = eab.g();
			
			int errorCount = errorMessageDecoder.Hw();
			if (errorCount > 0) {
				throw eab.g().JP(errorCount - 1);
			}

		} // s
		
		public virtual USz<VId> g()
		{
			USz<VId> result = eab.GD();
			return result;
		} // g
		
		public virtual void GT()
		{
			if (N == null)
			{
				this.eaa.Jn(this.y, this.dzz);
				return;
			}
			eaa.mD(y, dzz, N);
		} // GT
		
		public virtual USz<VId> GD()
		{
			USz<VId> result = null;
			return result;
		} // GD
	} // VfQ
}
