/*
 * Passes null through. For any other value, returns pool.t's result when that is non-null;
 * otherwise it stores the value under itself with pool.j and returns it.
 */
namespace QueryRewriting
{
	internal sealed class StringInternPool
	{
		private readonly LookupTable<string, string> pool;

		public StringInternPool()
		{
			pool = new LookupTable<string, string>();
		}

		public string Intern(string value)
		{
			if (value == null)
			{
				return null;
			}
			string existing = pool.t(value);
			if (existing != null)
			{
				return existing;
			}
			pool.j(value, value);
			return value;
		}
	}
}
