/*
 * Answers authorization-property reads and writes for two named settings and hands every other
 * request to the base class. It supplies new request, response and status state objects and
 * returns the three stored key lists. Each credential, flag, topic, header and message setter
 * passes its arguments to the listener field when one is set and does nothing otherwise.
 */
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;

namespace ConnectionProperties {
    internal sealed class AuthenticatedBridge : ProviderBase<CopyRequest, CopyResponse, CopyStatus> {
		// override
		protected internal override CopyRequest CreateInitialState() {
			CopyRequest state = new CopyRequest();
			return state;
		}

		// override
		protected internal override CopyResponse CreateHandshakeState() {
			CopyResponse state = new CopyResponse();
			return state;
		}

		// override
		protected internal override CopyStatus CreateApplicationState() {
			CopyStatus state = new CopyStatus();
			return state;
		}

		// override
		protected internal override NodeList GetPrimaryKeySchedule() {
			// Returns the field itself, so callers get the same list reference the class holds;
			// the secondary and tertiary schedules below do the same.
			NodeList keys = primaryKeys;
			return keys;
		}

		// override
		protected internal override NodeList GetSecondaryKeySchedule() {
			NodeList keys = secondaryKeys;
			return keys;
		}

		// override
		protected internal override NodeList GetTertiaryKeySchedule() {
			NodeList keys = tertiaryKeys;
			return keys;
		}

		// override
		protected internal override string ResolveAuthorization(ChannelRequest request) {
			string value;
			// A write stores the request text and yields an empty string, so only reads produce a
			// meaningful value; names other than these two go to the base resolver.
			if (request.Matches("GoogleProjectId")) {
				if (request.IsRead()) {
					value = GetGoogleProjectId();
				} else {
					SetGoogleProjectId(request.GetText());
					value = "";
				}
			} else if (request.Matches("OAuthAuthorization")) {
				if (request.IsRead()) {
					value = GetOAuthAuthorization();
				} else {
					SetOAuthAuthorization(request.GetText());
					value = "";
				}
			} else {
				value = base.ResolveAuthorization(request);
			}

			return value;
		}

		// override
		public override void SetCredentials(string user, string password, string domain, string token) {
			// With no listener attached the credentials are dropped without error; every setter
			// below follows the same rule.
			if (listener != null) {
				listener.WriteQuadString(user, password, domain, token);
			}
		}

		// override
		public override void SetFlags(int id, int flags, bool[] handled) {
			if (listener != null) {
				listener.WriteFlags(id, flags, handled);
			}
		}

		// override
		public override void SetTopicName(string name, string value) {
			if (listener != null) {
				listener.WritePair(name, value);
			}
		}

		// override
		public override void PublishMessage(string topic, string id, string contentType, long size, string first, string second, string third, string fourth, string fifth, bool retain, bool duplicate) {
			// The cast requires the listener to implement IStringWriter, since the full record
			// writer is reached only through that interface.
			if (listener != null) {
				((IStringWriter)listener).WriteFullRecord(topic, id, contentType, size, first, second, third, fourth, fifth, retain, duplicate);
			}
		}

		// override
		public override void SendMessage(int code, string topic, string id, long size, string first, string second, string third) {
			if (listener != null) {
				listener.WriteMessage(code, topic, id, size, first, second, third);
			}
		}

		// override
		public override void SetHeaderValue(string name, string value) {
			if (listener != null) {
				listener.WriteNamedPair(name, value);
			}
		}
	}
}
