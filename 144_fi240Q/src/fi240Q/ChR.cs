/*
 * Connection state: host, path and port come from the constructor, and the remaining public fields
 * are set by other code. iS reports true only when Q, V and E are all set and E reports open
 * through aY. g asks a ChN transport whether it is open and otherwise only checks that E is set.
 * iR exposes a private lock object for callers to synchronise on.
 */
namespace fi240Q
{
	internal class ChR : ChQ
	{
		public hYe E;

		public TSessionHandle V;

		public CFh.Gn Q;

		public int B;

		public string eak;

		public int O;

		public string eal;

		public string F;

		public int eam;

		public RK W;

		public bool g()
		{
			bool result;
			if (this.E != null && this.E is ChN)
			{
				result = this.E.aY();
			}
			else
			{
				result = this.E != null;
			}
			return result;
		}

		private object lockObject = new object();

		public ChR(string host, string path, int port)
		{
			eal = host;
			this.F = path;
			eam = port;
		}

		public CFh.Gn iV()
		{
			CFh.Gn result = this.Q;
			return result;
		}

		public bool iS()
		{
			bool result;
			if (this.Q != null && this.V != null && this.E != null && this.E.aY())
			{
				result = true;
			}
			else
			{
				result = false;
			}
			return result;
		}

		public object iR()
		{
			object result = lockObject;
			return result;
		}

		/// <summary>
		/// Only RK values are accepted. A value that is also YN stores yn.e() instead of itself,
		/// and anything else throws tW.
		/// </summary>
		public void o(RI enterprise)
		{
			if (enterprise is RK)
			{
				if (enterprise is YN yn)
				{
					this.W = yn.e();
				}
				else
				{
					this.W = (RK)enterprise;
				}
				return;
			}
			throw new tW("HiveDataConnection", "The connection object created can not be cast to the valid connection object.");
		}
	}
}
