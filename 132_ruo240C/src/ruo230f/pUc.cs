/*
 * Statement context handed out by pNz.Gm. Settings and statement live in an inner iK, while this
 * class holds the connection the statement runs on and the reader pNz.NL last stored.
 * ownsConnection is true only for a dedicated connection opened by Gm. In that case pb closes it
 * after clearing the reader reference and calling qi(true); a shared primary connection stays
 * open. pNz.Gr relies on M() to close the stored reader. Parameters are not kept: pj returns null
 * and pc ignores its input, while the remaining accessors return fixed values.
 */
using System.Runtime.CompilerServices;
using System.Data.Common;
namespace ruo230f
{
	internal sealed class pUc : ie
	{
		private readonly iK inner;

		private readonly pim connection;

		private readonly bool ownsConnection;

		private pYr reader;

		public pUc(YN settings, dXr statement, pim connection) : this(settings, statement, connection, false)
		{
		}

		public pUc(YN settings, dXr statement, pim connection, bool ownsConnection)
		{
			this.inner = new iK(settings, statement);
			this.connection = connection;
			this.ownsConnection = ownsConnection;
		}

		public YN pX()
		{
			YN result = this.inner.pX();
			return result;
		}

		public string pa()
		{
			string result = this.inner.pa();
			return result;
		}

		public dXr pm()
		{
			dXr result = this.inner.pm();
			return result;
		}

		public void pE(dXr statement)
		{
			this.inner.pE(statement);
		}

		public dXY pj()
		{
			dXY result = null;
			return result;
		}

		public void pc(dXY parameters)
		{
		}

		public void pb()
		{
			this.inner.pb();
			this.reader = null;
			this.connection.qi(true);
			if (this.ownsConnection)
			{
				this.connection.mK();
			}
		}

		public void M()
		{
			if (this.reader != null)
			{
				this.reader.l();
			}
		}

		public void M(pYr reader)
		{
			this.reader = reader;
		}

		public pim l()
		{
			pim result = this.connection;
			return result;
		}

		public int pq()
		{
			int result = -1;
			return result;
		}

		public void pS(int value)
		{
		}

		public bool pi()
		{
			bool result = true;
			return result;
		}

		public void pD(bool value)
		{
		}

		public string[] pY()
		{
			string[] result = null;
			return result;
		}

		public string pu(string name)
		{
			string result = null;
			return result;
		}

		public void oW(string name, string value)
		{
		}
	}
}
