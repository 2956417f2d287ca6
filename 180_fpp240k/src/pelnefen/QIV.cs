/*
 * Maps Vx keys to objects. The shared static instance F starts with a QhK under key 0.
 */
using pelnefen;

namespace pelnefen
{
	internal partial class QIV
	{
		private FFj<Vx, object> values = new FFj<Vx, object>();

		public static QIV F;

		public static object ddv;

		/// <summary>
		/// A null value removes the key instead of storing null, so d returns null both for removed
		/// keys and for keys never set.
		/// </summary>
		public void K(Vx key, object value)
		{
			bool hasValue = !(value == null);
			if (!hasValue)
			{
				this.values.B(key);
			}
			else
			{
				this.values.o(key, value);
			}
		}

		public object d(Vx key)
		{
			object value = this.values.ContainsKey((object)key) ? this.values.K(key) : null;
			return value;
		}

		public QIV()
		{
		}

		/// <summary>
		/// F is filled here, so the QhK entry exists before any caller can reach F.
		/// </summary>
		static QIV()
		{
			F = new QIV();
			ddv = new object();
			F.K((Vx)0, new QhK());
		}
	}
}
