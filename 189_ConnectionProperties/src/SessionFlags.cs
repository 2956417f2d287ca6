using System;

namespace ConnectionProperties
{
	/// <summary>
	/// The fields are readonly, so they can be set only inside this class's own constructor or
	/// initializers.
	/// </summary>
	sealed class SessionFlags
	{
		public readonly string Name;
		public readonly int Mode, Level, Size, Flags, Count;
		public readonly bool Closed;
	}
}
