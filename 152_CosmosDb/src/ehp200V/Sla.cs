using ehp200V.KdTa;
using System;

namespace ehp200V
{
	/// <summary>
	/// Per-request handler: sets the request headers and reads the response headers for
	/// continuation, item count, session token and retry wait.
	/// </summary>
	class Sla : SKj
	{
		// Retry wait in milliseconds taken from the rate limit header
		private int RetryWaitAccumulator = -1;

		// Buffer used to build up the JSON
		private gBS Buffer = new gBS();

		// Indicates whether the item count header has already been parsed for the PageProvider
		private bool ItemCountParsed = false;

		// Indicates whether the continuation token has been parsed to trigger the send of
		// the header and with it, the call to the PageProvider to save off the continuation
		// token if one is being used.
		private bool contParsed = false;

		// Indicates whether the request needs to be retried
		private bool Retried = false;

		// Value of the session token header
		private string SessionToken;

		/// <summary>
		/// Document-tree settings are applied only when the created reader is an SKo; any other
		/// reader comes back unchanged.
		/// </summary>
		public override SKd bP() {
			SKd ret = SKd.q(((SKx) U).o(), base.L);
			if (ret is SKo) {
				SKo tmp = (SKo) ret;
				if (base.L.Hn("sharedkeyindex") != null) {
					tmp.S.h((gYv) base.L.Hn("sharedkeyindex"));
					tmp.S.p((gna<string, int>) base.L.Hn("sharedkeyxpaths"));
				}

				tmp.S.o(dZ.Ij(base.L.Wu("UseLowercaseKeys"), true));

				tmp.S.m(dZ.Ij(base.L.Wu("PushRawJsonValues"), false));
				
				string separatorCharacter = base.L.Wu("SeparatorCharacter");
				// An empty or missing separator falls back to '.'; otherwise only the first
				// character is used.
				char separator = dZ.rK(separatorCharacter) ? '.' : separatorCharacter[0];
				tmp.S.U(separator);
				((Kh) tmp.S).o(false);
				((Kh) tmp.S).B(dZ.Ij(base.L.Wu("FlattenObjects"), false) ? -1 : 1);
				((Kh) tmp.S).h(dZ.Ij(base.L.Wu("FlattenObjects"), false));

				// Missing or unparsable FlattenArrays gives -1, and any value of zero or below
				// also switches on the extra Sr.akc setting.
				int flattenCount = dZ.II(base.L.Wu("FlattenArrays"), -1);
				((Kh) tmp.S).B(flattenCount);
				if (flattenCount <= 0) {
					tmp.S.I(Sr.akc);
				}
			}
			return ret;
		}

		public override void by()
		{
			U.Z(base.L.Wu("token"));
		}

		public override void br()
		{
			U.v("x-ms-version", base.L.Wu("x-ms-version"));
			U.v("x-ms-date", base.L.Wu("x-ms-date"));
			// Headers with a fallback are always sent; continuation, session token and partition
			// headers are sent only when non-empty.
			U.v("x-ms-documentdb-isquery", dZ.IF(base.L.Wu("x-ms-documentdb-isquery"), "false"));
			U.v("x-ms-consistency-level", dZ.rv(dZ.rO(base.L.Wu("consistencyLevel"))));
			if (dZ.Ij(base.L.Wu("enablecrosspartition"), false))
			{
				U.v("x-ms-documentdb-query-enablecrosspartition", "true");
			}
			if (!dZ.rK(base.L.Wu("partitionid")))
			{
				U.v("x-ms-documentdb-partitionkeyrangeid", base.L.Wu("partitionid"));
			}
			string partitionKey = base.L.Wu("partitionkey");
			if (!dZ.rK(partitionKey))
			{
				U.v("x-ms-documentdb-partitionkey", partitionKey);
			}
			// A default of -1 is sent when no page size is configured.
			U.v("x-ms-max-item-count", dZ.IF(base.L.Wu("x-ms-max-item-count"), "-1"));
			string continuation = dZ.IF(base.L.Wu("x-ms-continuation"), null);
			if (!dZ.rK(continuation))
			{
				U.v("x-ms-continuation", continuation);
			}
			string sessionToken = dZ.IF(base.L.Wu("x-ms-session-token"), null);
			if (!dZ.rK(sessionToken))
			{
				U.v("x-ms-session-token", sessionToken);
			}
			U.m("application/json");
		}

		/// <summary>
		/// Headers can arrive in any order, so continuation and item count each check whether the
		/// other has already been seen before saving the page state.
		/// </summary>
		public override void O(string f, string k)
		{
			if (dZ.Ik(f, "x-ms-retry-after-ms"))
			{
				try
				{
					// Always add 100 ms padding to the wait
					this.RetryWaitAccumulator = dZ.rW(k) + 100;
				}
				catch (CQ)
				{
				}
			}
			else if (dZ.Ik(f, "x-ms-continuation"))
			{
				try
				{
					// No page state is saved when the value is empty or a shared-key index is
					// configured.
					if (!(dZ.rK(k) || base.L.Hn("sharedkeyindex") != null))
					{
						// Only store the continuation token if a token provider is being used
						UK tokenProvider = (UK) base.L.Hn("pageprovider");
						if (tokenProvider != null && this.ItemCountParsed)
						{
							// The saved state is "token|count", where count is this response's
							// item count plus the items already pushed, e.g. 50 + 100 gives
							// "abc|150".
							tokenProvider.yS(k + "|" + (this.F() + dZ.II(base.L.Wu("pushedItems"), 0)));
						}
					}
					this.contParsed = true;
					// The token is kept in the buffer so a later item-count header can save it.
					this.Buffer.Md(k);
				}
				catch (CQ)
				{
				}
			}
			else if (dZ.Ik(f, "content-type"))
			{
				cpq.OP(k);
			}
			// Append the header while the JSON document is still open
			else if (!(dZ.rK(this.Buffer.ToString()) || !this.Buffer.ToString().StartsWith("{") || this.Buffer.ToString().EndsWith("}")))
			{
				this.Buffer.Md(f).Md(":").Md(k);
			}
			else if (dZ.Ik(f, "x-ms-item-count"))
			{
				// If the continuation arrived first, the page state is saved here using the
				// buffered token and this header's count.
				if (this.contParsed)
				{
					try
					{
						if (!(dZ.rK(this.Buffer.ToString()) || base.L.Hn("sharedkeyindex") != null))
						{
							// Only store the continuation token if a token provider is being used
							UK tokenProvider = (UK) base.L.Hn("pageprovider");
							if (tokenProvider != null)
							{
								tokenProvider.yS(this.Buffer.ToString() + "|" + (dZ.II(k, 0) + dZ.II(base.L.Wu("pushedItems"), 0)));
							}
						}
					}
					catch (CQ)
					{
					}
				}
				this.ItemCountParsed = true;
			}
			else if (dZ.Ik(f, "x-ms-session-token"))
			{ 
				this.SessionToken = k;
			}
		}

		public override void Oe(System.Exception f)
		{
			// A 404 marks the request as retried and is rethrown as UW, so the caller can fetch
			// the results again.
			if (l.L() == 404)
			{
				this.Retried = true;
				throw new UW(dZ.AE(f));
			}
			// The retry wait stays -1 unless a retry-after header was seen.
			if (f is dB) 
			{
				((dB) f).Y(this.RetryWaitAccumulator);
			}
			base.Oe(f);
		}

		/// <summary>
		/// Returns -1 when the item-count header is missing or not a number.
		/// </summary>
		public int F()
		{
			// Number of items received by the client in the header response
			return l.x().ContainsKey("x-ms-item-count") ? dZ.II((string) l.x().B("x-ms-item-count"), -1) : -1;
		}

		public string G()
		{
			return this.Buffer.ToString();
		}

		public string o()
		{
			return this.SessionToken;
		}

		public bool L()
		{
			// Lets the connection determine if the results need to be fetched again
			return this.Retried;
		}
	}
}
