/*
 * Statement result set that names itself from a counter prefix plus the query and builds either a
 * prepared or a plain command. usePrepared needs both the prepare flag and a positive parameter
 * count from W(). A prepared name from n() is released through the connection's G in hf.
 */
using pelnefen;

namespace pelnefen
{
	internal class QIu : QIj
	{
		private static int instanceCounter = 0;

		private bool usePrepared;

		private string preparedName;

		/// <summary>
		/// With the shorter constructor the name becomes "qi" + counter + query, e.g. "qi0SELECT
		/// 1"; a null prefix gives "qs" + counter + query instead.
		/// </summary>
		public QIu(string query, string prefix, QIy connection, AeW parameters, int kind, bool prepare) : base(connection, query, (prefix == null) ? ("qs" + instanceCounter++ + query) : (prefix + query), parameters, kind)
		{
			usePrepared = (prepare && parameters != null && parameters.W() > 0);
		}

		public QIu(string query, QIy connection, AeW parameters, int kind, bool prepare) : this(query, "qi" + instanceCounter++, connection, parameters, kind, prepare)
		{
		}

		protected internal override Qsl gX(QsK kind, bool binary)
		{
			// The prepared Qsh path with kind 4 is also chosen for statement kinds that eQ.d or
			// eQ.l accept, even without parameters.
			bool flag = usePrepared || eQ.d(u()) || eQ.l(u());
			Qsl result;
			if (flag)
			{
				preparedName = n();
				result = new Qsh((QsK)4, binary, H(), Q(), this, I(), null, preparedName, u());
			}
			else
			{
				result = new QsI((QsK)5, binary, H(), Q(), this, "");
			}
			return result;
		}

		protected internal override void hf()
		{
			Q().G(preparedName, this);
			preparedName = null;
		}

		public void K(string name)
		{
			F(name);
		}
	}
}
