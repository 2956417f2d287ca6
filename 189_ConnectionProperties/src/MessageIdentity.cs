/*
 * Builds a MimeEntity from a service name, an optional domain and a channel URL, or passes a
 * driver through to the base. Exposes the result of Di() as a payload stream.
 */
using System;

namespace ConnectionProperties
{

	sealed class MessageIdentity : MimeEntity
	{
		public MessageIdentity(bool use, MessageHeaderSet onDemandDriver):base(use, onDemandDriver)
		{
		}

		public MessageIdentity():this("", "", "")
		{
		}
		public MessageIdentity(System.String serviceName):this(serviceName, "", "")
		{
		}
		/// <summary>
		/// A null domain throws NullReferenceException at the length check, after hL has run; an
		/// empty domain skips the call to e.
		/// </summary>
		public MessageIdentity(System.String serviceName, System.String domain, System.String OpenChannelURL)
		{
			hL(serviceName);
			if (domain.Length > 0)
			{
				this.e(domain);
			}
			t(OpenChannelURL);
		}

		public ByteStream ToPayload()
		{
			ByteStream result = Di();
			return result;
		}
	}
}
