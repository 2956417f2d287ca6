namespace dxo220r {
	internal partial class OuO {
		/// <summary>
		/// Delegate taking an object and returning an integer.
		/// </summary>
		public delegate int ObjectHandler(object value);

		/// <summary>
		/// Delegate taking a source and a status code.
		/// </summary>
		public delegate void SourceStatusHandler(OuO.af source, uint status);

		/// <summary>
		/// Delegate taking a source, an entry and a flag.
		/// </summary>
		public delegate void SourceEntryHandler(OuO.af source, OuO.ah entry, bool flag);

		/// <summary>
		/// Delegate taking a session and a stream, returning an integer.
		/// </summary>
		public delegate int SessionStreamHandler(OuO.SoE session, OuO.ZU stream);

		/// <summary>
		/// Delegate taking an integer and returning an integer.
		/// </summary>
		public delegate int IntHandler(int value);

		/// <summary>
		/// Delegate taking a channel.
		/// </summary>
		public delegate void ChannelHandler(OuO.ld channel);

		/// <summary>
		/// Delegate taking a channel and returning a flag.
		/// </summary>
		public delegate bool ChannelPredicate(OuO.ld channel);

		/// <summary>
		/// Delegate taking a source, a code and an index, returning an entry.
		/// </summary>
		public delegate OuO.ah EntryFactory(OuO.af source, uint code, int index);

		/// <summary>
		/// Delegate taking a channel.
		/// </summary>
		public delegate void ChannelCloseHandler(OuO.ld channel);

		/// <summary>
		/// Delegate taking a buffer.
		/// </summary>
		public delegate void BufferHandler(ref byte[] bytes);

		/// <summary>
		/// Delegate taking a source and returning an integer.
		/// </summary>
		public delegate int SourceCountHandler(OuO.af source);
	}

	/// <summary>
	/// Static flag whose only member, IsEnabled, always returns false, so callers that test it
	/// always take their disabled path.
	/// </summary>
	internal static class DisabledSwitch {
		/// <summary>
		/// Returns a fresh false each call; there is no field or setter, so nothing at run time can
		/// turn the switch on.
		/// </summary>
		public static bool IsEnabled() {
			// The result sits in a local before returning, but no branch or input ever changes it
			// from false.
			bool enabled = false;
			return enabled;
		}
	}
}
