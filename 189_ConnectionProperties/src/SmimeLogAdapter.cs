/*
 * Forwards S/MIME log messages to the session given at construction, adding the prefix "SMIME: ";
 * text and binary events are ignored.
 */
namespace ConnectionProperties
{
	/// <summary>
	/// Forwards S/MIME log messages to the owning session.
	/// </summary>
	internal sealed class SmimeLogAdapter : IMessageSource
	{
		private OftpSession2 session2 = null;
		private OftpSession session = null;

		public SmimeLogAdapter(OftpSession2 b)
		{
			session2 = b;
			session = null;
		}
		public SmimeLogAdapter(OftpSession b)
		{
			session2 = null;
			session = b;
		}

		/// <summary>
		/// Each constructor nulls the other session field, so at most one session gets the message;
		/// if the constructor got null, the message is dropped.
		/// </summary>
		public void Log(int b, string c)
		{
			if (session2 != null)
			{
				session2.RaiseError(b, "SMIME: " + c);
			}

			if (session != null)
			{
				session.L(b, "SMIME: " + c);
			}
		}

		public void HandleTextEvent(string b, string c, string d, string f)
		{
		}

		public void HandleBinaryEvent(string b, string c, string d, byte[] f)
		{
		}
	}
}
