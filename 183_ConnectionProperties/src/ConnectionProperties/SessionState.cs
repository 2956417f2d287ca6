/*
 * Holds nine per-session text values, each in its own ByteBuffer2, plus an integer count, and
 * exposes each value through a getter that returns whatever a() yields on the matching buffer.
 * Reset runs g() on every buffer and sets count back to zero, and Clone produces a shallow copy.
 */
using System;

namespace ConnectionProperties
{
	internal sealed class SessionState : ICloneable
	{
		public void Reset()
		{
			this.name.g();
			this.email.g();
			this.phone.g();
			this.address.g();
			this.count = 0;
			this.token.g();
			this.region.g();
			this.locale.g();
			this.theme.g();
			this.label.g();
		}

		public string GetName()
		{
			string result = this.name.a();
			return result;
		}

		public string GetEmail()
		{
			string result = this.email.a();
			return result;
		}

		public string GetPhone()
		{
			string result = this.phone.a();
			return result;
		}

		public string GetAddress()
		{
			string result = this.address.a();
			return result;
		}

		public int GetCount()
		{
			int result = this.count;
			return result;
		}

		public string GetToken()
		{
			string result = this.token.a();
			return result;
		}

		public string GetRegion()
		{
			string result = this.region.a();
			return result;
		}

		public string GetLocale()
		{
			string result = this.locale.a();
			return result;
		}

		public string GetTheme()
		{
			string result = this.theme.a();
			return result;
		}

		public string GetLabel()
		{
			string result = this.label.a();
			return result;
		}

		public object Clone()
		{
			// MemberwiseClone copies field references, so the clone shares the same nine
			// ByteBuffer2 objects with this instance; Reset on either one runs g() on buffers the
			// other also reads, while count is copied by value.
			object result = base.MemberwiseClone();
			return result;
		}

		private ByteBuffer2 name = new ByteBuffer2();
		private ByteBuffer2 email = new ByteBuffer2();
		private ByteBuffer2 phone = new ByteBuffer2();
		private ByteBuffer2 address = new ByteBuffer2();
		private ByteBuffer2 token = new ByteBuffer2();
		private ByteBuffer2 region = new ByteBuffer2();
		private ByteBuffer2 locale = new ByteBuffer2();
		private ByteBuffer2 theme = new ByteBuffer2();
		private ByteBuffer2 label = new ByteBuffer2();
		/// <summary>
		/// Starts at 0, and the only code here that writes it is Reset.
		/// </summary>
		private int count;

		public SessionState()
		{
		}
	}
}
