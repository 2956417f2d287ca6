/*
 * Supplies the token request, response and info objects and the three queues that the generic
 * factory base works with. It also handles two settings of its own and relays session and publish
 * events to an optional listener. Every listener callback is skipped when listener is null.
 */
namespace ConnectionProperties {
    internal sealed class CredentialProvider2 : FactoryBase<TokenRequest, TokenResponse, TokenInfo> {
        protected internal override TokenRequest CreateTokenRequest() {
            return new TokenRequest();
        }

        protected internal override TokenResponse CreateTokenResponse() {
            return new TokenResponse();
        }

        protected internal override TokenInfo CreateTokenInfo() {
            return new TokenInfo();
        }

        /// <summary>
        /// The queue getters return the same stored lists on each call, not copies.
        /// </summary>
        protected internal override ObjectList GetOutgoingQueue() {
            return outgoingQueue;
        }

        protected internal override ObjectList GetIncomingQueue() {
            return incomingQueue;
        }

        protected internal override ObjectList GetRetryQueue() {
            return this.retryQueue;
        }

        /// <summary>
        /// A settings entry with only a name is a read and returns the current value. An entry with
        /// a value is a write and returns an empty string. Keys other than GoogleProjectId and
        /// OAuthAuthorization are left to the base class.
        /// </summary>
        protected internal override string GetConnectionId(SettingEntry entry) {
            if (entry.MatchesKey("GoogleProjectId")) {
                if (entry.IsNameOnly()) {
                    return GetGoogleProjectId();
                }

                SetGoogleProjectId(entry.GetValue());
            } else if (entry.MatchesKey("OAuthAuthorization")) {
                if (entry.IsNameOnly()) {
                    return GetOAuthAuthorization();
                }

                SetOAuthAuthorization(entry.GetValue());
            } else {
                return base.GetConnectionId(entry);
            }

            return "";
        }

        public override void OnCredentialsChanged(string user, string password, string token, string scope) {
            if (listener != null) {
                listener.OnCredentialsChanged(user, password, token, scope);
            }
        }

        /// <summary>
        /// The accept array is passed by reference, so the listener's answer reaches the caller.
        /// </summary>
        public override void OnSubscribeAcknowledged(int packetId, int code, bool[] accept) {
            if (listener != null) {
                listener.OnSubscribeAcknowledged(packetId, code, accept);
            }
        }

        public override void OnSessionCreated(string sessionId, string text) {
            if (listener != null) {
                listener.OnSessionCreated(sessionId, text);
            }
        }

        public override void OnPublish(string clientId, string username, string topic, long messageId, string payload, string contentType,
            string responseTopic, string correlationData, string properties, bool retained, bool duplicate) {
            // OnPublish is the one callback that casts listener to IPublishSink, so a listener
            // that does not implement that interface raises InvalidCastException here.
            if (listener != null) {
                ((IPublishSink) listener).OnPublish(clientId, username, topic, messageId, payload, contentType, responseTopic,
                    correlationData, properties, retained, duplicate);
            }
        }

        public override void OnConnect(int code, string clientId, string username, long expiry, string host, string protocol, string details) {
            if (listener != null) {
                listener.OnConnect(code, clientId, username, expiry, host, protocol, details);
            }
        }

        public override void OnMessageReceived(string topic, string text) {
            if (listener != null) {
                listener.OnMessageReceived(topic, text);
            }
        }
    }
}
