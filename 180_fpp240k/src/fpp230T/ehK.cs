/*
 * Derives column size, precision and scale from type name, qualifier and length through ehv
 * lookups. KI must bind a connection before bC or KW, since both read the connection's Qx() and
 * Qa().
 */
using System.Data.Odbc;
#region Disable warnings
#pragma warning disable 219, 414
#endregion
namespace fpp230T
{
	internal class ehK : eLb
	{
		private euT connection;

		public void KI(euT connection)
		{
			this.connection = connection;
		}

		/// <summary>
		/// Returns {size, precision, scale}. The size is then adjusted by ehv.R using the
		/// connection's settings and the already computed scale.
		/// </summary>
		public virtual int[] bC(short dataType, int length, string typeName, string qualifier)
		{
			int size = ehv.w(typeName, qualifier, dataType, length);
			int precision = ehv.k(typeName, qualifier, length);
			int scale = ehv.G(typeName, qualifier, length);
			size = ehv.R(this.connection.Qx(), this.connection.Qa(), typeName, size, scale);

			int[] result = new int[3];
			result[0] = size;
			result[1] = precision;
			result[2] = scale;
			return result;
		}

		public virtual bool hg()
		{
		    return true;
		}

		public virtual int KW(string typeName)
		{
		    return ehv.c(typeName, this.connection.Qx(), this.connection.Qa());
		}
	}
}
