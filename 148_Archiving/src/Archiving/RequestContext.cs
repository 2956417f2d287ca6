/*
 * Carries the identity of one request: a source object, source and target names, a request id, a
 * DateTimeValue, a sealed flag and a sequence number. The public constructor takes both names from
 * the server, creates a fresh GUID id, and starts with IsSealed false and Sequence 0. Clone copies
 * every field into a new instance, so the copy keeps the same request id and source.
 */
using System;

namespace Archiving
{
	internal class RequestContext
	{
		public readonly string RequestId;
		public readonly string SourceName;
		public readonly string Target;
		public readonly DateTimeValue Responder;
		public bool IsSealed;
		public long Sequence;
		private readonly object source;

		public RequestContext(CacheStatementBase server, DateTimeValue session)
			: this(server, server.q().GetUserConnectionId(), server.r().c(), NewRequestId(), session, false, 0L)
		{
		}

		private RequestContext(object intf, string channel, string appId, string tx, DateTimeValue session, bool indeterminate, long nativeConnection)
		{
			this.source = intf;
			this.RequestId = tx;
			this.Responder = session;
			this.IsSealed = indeterminate;
			this.Sequence = nativeConnection;
			this.SourceName = channel;
			this.Target = appId;
		}

		public object GetSource()
		{
			object object2 = this.source;
			return object2;
		}

		public RequestContext Clone()
		{
			RequestContext context = new RequestContext(this.source, this.SourceName, this.Target, this.RequestId, this.Responder, this.IsSealed, this.Sequence);
			return context;
		}

		/// <summary>
		/// The id is the GUID's default hyphenated string form.
		/// </summary>
		private static string NewRequestId()
		{
			string string2 = Guid.NewGuid().ToString();
			return string2;
		}
	}
}
