/*
 * Case-insensitive string variant: keys are lowercased, and null or empty keys are ignored on puts
 * and read as absent.
 */
namespace pelnefen
{
	internal class Qhm<TValue> : Qhd<string, TValue>
	{
		public Qhm(int capacity) : base(capacity)
		{
		}

		protected internal override string tN(string key)
		{
			string result = (key == null) ? null : key.ToLower();
			return result;
		}

		protected internal override bool tX(string key)
		{
			bool result = key != null && key.Length > 0;
			return result;
		}
	}
}
