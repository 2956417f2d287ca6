/*
 * Holds an active flag and two numbers; Reset, run by the constructor, sets them to false and 0,
 * and IsActive reports the flag.
 */
namespace ConnectionProperties
{
	using System;

	internal sealed class FlagState : ICloneable
	{
		public FlagState()
		{
			Reset();
		}

		public void Reset()
		{
			active = false;
			first = 0L;
			second = 0L;
		}

		public bool IsActive()
		{
			return active;
		}

		public object Clone()
		{
			return MemberwiseClone();
		}

		private bool active;

		private long first;

		private long second;
	}
}
