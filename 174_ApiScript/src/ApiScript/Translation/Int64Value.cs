/*
 * Wraps one long, set in the constructor and read back by GetValue.
 */
namespace ApiScript.Translation
{
	internal sealed class Int64Value
	{
        private long value;

        public Int64Value(long c)
		{
			this.value = c;
		}

		public long GetValue()
		{
			return this.value;
		}
	}
}
