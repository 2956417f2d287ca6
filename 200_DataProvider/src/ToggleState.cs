/*
 * Holds an active flag and two longs. Reset, which the constructor calls, sets them to false and
 * 0. Only the flag can be read back. Clone copies all three fields because they are value types.
 */
namespace DataProvider
{
	internal sealed class ToggleState : System.ICloneable
	{
		// Fields
		private bool active;

		private long position;

		private long length;

		// Constructors / destructors
		public ToggleState()
		{
			Reset();
		}

		// Methods
		public void Reset()
		{
			active = false;
			position = 0L;
			length = 0L;
		}

		public bool IsActive()
		{
			return active;
		}

		public object Clone()
		{
			return MemberwiseClone();
		}
	}
}
