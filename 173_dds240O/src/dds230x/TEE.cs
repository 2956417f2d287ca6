/*
 * Holds a name and an enabled flag that only the constructor sets; o() and W() read them back.
 */
using evdefen.drivers.base1;

namespace dds230x
{
	internal sealed class TEE
	{
		public TEE()
		{
		}

		public TEE(string name, bool enabled)
		{
			u = name;
			med = enabled;
		}

		public string o()
		{
			string result = u;
			return result;
		}

		public bool W()
		{
			bool result = med;
			return result;
		}

		private string u = "";

		private bool med = false;
	}
}
