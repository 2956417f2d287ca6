/*
 * Records one probed server. Endpoint holds the host:port text that endpoint selection splits, and
 * Tags may be null.
 */
using System;

namespace ApiScript.Translation
{
	internal sealed class ServerDescription
	{
		public readonly string Host;

		public readonly string Endpoint;

		public readonly ServerKind Type;

		public readonly TagSet Tags;

		internal ServerDescription(string host, string endpoint, ServerKind type, TagSet tags)
		{
			this.Host = host;
			this.Endpoint = endpoint;
			this.Type = type;
			this.Tags = tags;
		}
	}
}
