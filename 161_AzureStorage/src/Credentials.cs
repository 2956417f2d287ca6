/*
 * Holds an account name, an account key and an endpoint, each in its own TextBuffer. Paired Get
 * and Set methods read each buffer through d and write it through J.
 */
using System;
namespace Azure.Storage
{
	internal sealed class Credentials : ICloneable
	{
		private TextBuffer accountName = new TextBuffer();

		private TextBuffer accountKey = new TextBuffer();

		private TextBuffer endpoint = new TextBuffer();

		public Credentials()
		{
		}

		public string GetAccountName()
		{
			string result = this.accountName.d();
			return result;
		}

		public string GetAccountKey()
		{
			string result = this.accountKey.d();
			return result;
		}

		public string GetEndpoint()
		{
			string result = this.endpoint.d();
			return result;
		}

		public void SetAccountName(string a)
		{
			this.accountName.J(a);
		}

		public void SetAccountKey(string a)
		{
			this.accountKey.J(a);
		}

		public void SetEndpoint(string a)
		{
			this.endpoint.J(a);
		}

		/// <summary>
		/// MemberwiseClone makes a shallow copy: the clone refers to the same TextBuffer objects as
		/// the original, not to copies of them.
		/// </summary>
		public object Clone()
		{
			object result = this.MemberwiseClone();
			return result;
		}
	}
}
