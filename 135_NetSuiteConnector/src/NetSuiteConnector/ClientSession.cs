/*
 * Wraps a ProtocolSession that the constructor creates with this object as its callback target and
 * then loads with a fixed run of starting values. Execute and ExecuteWithArgs hand the session an
 * EncryptionConfig, Fetch returns the session's string result, and Dispose releases it. Session
 * failures reach callers as a ProviderException built from the original EdiException. The Notify
 * methods take callbacks and pass them on to the optional EventListener given at construction.
 */
using System;
namespace NetSuiteConnector {
    internal class ClientSession : ClientBase, IClientEvents, IClientCallbacks, IDisposable {
        public ClientSession()
        : this(null) {
        }
        public ClientSession(EventListener listener)
        : this(listener, null) {
        }
        private ProtocolSession session = null;
        private EventListener eventListener = null;
        /// <summary>
        /// When owner is null, this instance is passed in its place, so the session's second
        /// argument is never null.
        /// </summary>
        public ClientSession(EventListener listener, object owner)
        : base() {
            eventListener = listener;
            try {
                session = new ProtocolSession(this, owner == null ? this : owner);
                // The values below, including the "3DES" and "SHA256" names, are applied in this
                // fixed order. An EdiException from any of them stops the remaining calls and is
                // caught below, so the constructor still returns.
                session.Xj(0);
                session.GN("");
                session.Gq("");
                session.Gm("");
                session.d("3DES");
                session.GG("");
                session.GO(0);
                session.e(true);
                session.s(false);
                session.Gj("");
                session.y("");
                session.Uz("");
                session.GU(true);
                session.GA(0);
                session.GI("");
                session.Gk("");
                session.Ge("");
                session.Gh(0);
                session.C("SHA256");
                session.uK(0);
                session.ug(3);
                session.Gu("");
                session.IR(60);
            } catch (EdiException) {
            }
        }
        /// <summary>
        /// Clearing the field after disposing makes a second Dispose call do nothing instead of
        /// disposing twice.
        /// </summary>
        public void Dispose() {
            if (session != null) {
                session.Dispose();
                session = null;
            }
        }
        public void Execute(string text) {
            try {
                // The string is wrapped in an EncryptionConfig before it reaches the session, and
                // the catch turns EdiException into ProviderException built from the original.
                session.Iv(new EncryptionConfig(text));
            } catch (EdiException F) {
                throw new ProviderException(F);
            }
        }
        public void ExecuteWithArgs(int code, string first, string second, string third) {
            try {
                session.Iv(new EncryptionConfig(code, first, second, third));
            } catch (EdiException F) {
                throw new ProviderException(F);
            }
        }
        public string Fetch(string text) {
            try {
                return session.ID(text);
            } catch (EdiException F) {
                throw new ProviderException(F);
            }
        }
        /// <summary>
        /// Each Notify method forwards its arguments unchanged to the listener; when no listener
        /// was supplied, the callback is dropped without error.
        /// </summary>
        public virtual void NotifyMessageWithCode(string message, int code, string detail)
        {
            if (eventListener != null)
            {
                eventListener.U(message, code, detail);
            }
        }
        public virtual void NotifyCode(int code)
        {
            if (eventListener != null)
                eventListener.J(code);
        }
        public virtual void NotifyCodeMessage(int code, string message)
        {
            if (eventListener != null)
                eventListener.U(code, message);
        }
        public virtual void NotifyStatus(int code, string message)
        {
            if (eventListener != null)
                eventListener.h(code, message);
        }
        public virtual void NotifyBinary(byte[] data, string message, string first, string second, bool[] flags)
        {
            if (eventListener != null)
                eventListener.L(data, message, first, second, flags);
        }
        public virtual void NotifyText(string message)
        {
            if (eventListener != null)
                eventListener.h(message);
        }
        public virtual void NotifyLevel(int level)
        {
            if (eventListener != null)
                eventListener.W(level);
        }
        public virtual void NotifyData(int code, long position, int length, byte[] data)
        {
            if (eventListener != null)
                eventListener.J(code, position, length, data);
        }
    }
}
