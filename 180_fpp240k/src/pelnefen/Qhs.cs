/*
 * Lets the case-insensitive map take Asy keys through their l() string. A null Asy reads as
 * default, is ignored on put and reports false.
 */
namespace pelnefen
{
	internal class Qhs<TValue> : Qhm<TValue>
	{
		public Qhs(int capacity) : base(capacity)
		{
		}

		public TValue u(Asy key)
		{
			TValue result;
			if (key != null)
			{
				result = P(key.l());
			}
			else
			{
				TValue empty = default(TValue);
				result = empty;
			}
			return result;
		}

		public void G(Asy key, TValue value)
		{
			bool flag = key == null;
			if (!flag)
			{
				S(key.l(), value);
			}
		}

		public bool o(Asy key)
		{
			bool result = key != null && K(key.l());
			return result;
		}
	}
}
