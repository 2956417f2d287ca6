/*
 * Exposes a named query's results and fetches column metadata lazily. Jd asks columnSource for
 * columns using f() when none are cached or the cache is empty, so an empty answer is requested
 * again on the next call. JH counts only cached columns and returns 0 before Jd runs. Jt and Wi
 * both return yx(index), and Wi ignores its type argument.
 */
using System.Runtime.CompilerServices;

namespace fensato
{
	sealed internal class Edf : EUb, SN
	{

		private Vzb[] columns;

		private readonly EIy columnSource;



		public Edf(EUW connection, string name, string query, EIy source) : base(connection, name, query, false, false)
		{
			columnSource = source;
		}



		public bool JE()
		{

			bool result = false;

			return result;

		}



		public bool JA()
		{

			bool result = xu();

			return result;
		}

		public bool Ju(int index)
		{
			bool result = this.V(index);
			return result;
		}

		public Vzb[] Jd()
		{

			if (columns == null || 0 == columns.Length)

			{
				columns = columnSource.yF(f());
			}

			Vzb[] result = columns;

			return result;

		}



		public object Jt(int index)
		{

			object result = yx(index);

			return result;

		}

		public object Wi(int index, int type)
		{

			object result = yx(index);

			return result;

		}

		public int JH()
		{

			int count = columns != null ? columns.Length : 0;

			return count;

		}



		public int JR()
		{

			int result = -1;

			return result;

		}



		public void JW(zL value)
		{
		}

	}

}
