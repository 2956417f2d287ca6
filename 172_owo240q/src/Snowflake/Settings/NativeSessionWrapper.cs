/*
 * Wraps a NativeSession and relays its callbacks to an optional IEventSink. The constructor builds
 * the session with this object as owner, and also as parent when no parent is given, then applies
 * a fixed set of starting values. SendText, SendExtended and Query hand their work to that session
 * and rewrap any NativeException as DriverException. The Forward methods pass events on to the
 * sink when one was supplied. Dispose releases the session and clears the reference, after which
 * the send and query methods have no session to use.
 */
using System;
using System.Data.Common;
using System.Security.Permissions;
using System.Data.CData.Snowflake;

namespace Snowflake.Settings
{
    internal class NativeSessionWrapper : DriverBase, IConnectionHandler, ISessionHandler, System.IDisposable
    {
        public NativeSessionWrapper() : this(null) { }
        public NativeSessionWrapper(IEventSink factory)
            : this(factory, null)
        {
        }
        private NativeSession state = null;
        private IEventSink sFactory = null;
        /// <summary>
        /// Both shorter constructors end here with null for the missing arguments. A
        /// NativeException from construction or any setter is swallowed. If construction itself
        /// failed, state stays null. If a setter failed, state holds a session with only the
        /// settings applied before the failure.
        /// </summary>
        public NativeSessionWrapper(IEventSink factory, object parent)
        {
            sFactory = factory;
            try
            {
                state = new NativeSession(this, parent ?? this);
                state.SetConnectionMode(0);
                state.SetHost("");
                state.SetUser("");
                state.SetPassword("");
                state.SetEncryptionAlgorithm("3DES");
                state.SetCertificateStore("");
                state.SetCertificateStoreType(0);
                state.SetAutoValidate(true);
                state.SetUseProxy(false);
                state.SetProxyHost("");
                state.SetProxyUser("");
                state.SetProxyPassword("");
                state.SetKeepAlive(true);
                state.SetPort(0);
                state.SetLocalHost("");
                state.SetCertificateSubject("");
                state.SetCertificatePassword("");
                state.SetCertificateType(0);
                state.SetHashAlgorithm("SHA256");
                state.SetLogLevel(0);
                state.SetRetryCount(3);
                state.SetLogFile("");
                state.SetTimeout(60);
            }
            catch (NativeException)
            {
            }
        }

        // Always refer to the Dispose/IDisposable of the underlying connection. 
        public void Dispose()
        {
            // The null check and the reset let Dispose be called more than once; only the first
            // call reaches the session.
            if (state != null)
            {
                state.Dispose();
                state = null;
            }
        }

        public void SendText(string text)
        {
            try
            {
                // Only NativeException is converted. After Dispose, or when construction failed,
                // state is null and this line throws NullReferenceException instead, which passes
                // through unwrapped.
                state.Send(new SessionMessage(text));
            }
            catch (NativeException ex)
            {
                throw new DriverException(ex);
            }
        }

        public void SendExtended(int code, string name, string value, string detail)
        {
            try
            {
                state.Send(new SessionMessage(code, name, value, detail));
            }
            catch (NativeException ex)
            {
                throw new DriverException(ex);
            }
        }

        /// <summary>
        /// Returns the session's reply unchanged. Failures follow the same wrapping rule as the
        /// send methods.
        /// </summary>
        public string Query(string command)
        {
            try
            {
                return state.Query(command);
            }
            catch (NativeException ex)
            {
                throw new DriverException(ex);
            }
        }

        /// <summary>
        /// Each Forward method is virtual, so a subclass can intercept an event. The base versions
        /// drop the event silently when no sink was passed to the constructor.
        /// </summary>
        public virtual void ForwardNamedEvent(string name, int code, string text)
        {
            if (sFactory != null)
            {
                sFactory.OnNamedEvent(name, code, text);
            }
        }

        public virtual void ForwardCode(int code)
        {
            if (sFactory != null)
            {
                sFactory.OnCode(code);
            }
        }

        public virtual void ForwardCodeWithText(int code, string text)
        {
            if (sFactory != null)
            {
                sFactory.OnCodeWithText(code, text);
            }
        }

        public virtual void ForwardAltCodeWithText(int code, string text)
        {
            if (sFactory != null)
            {
                sFactory.OnAltCodeWithText(code, text);
            }
        }

        /// <summary>
        /// Arrays are reference types, so the sink receives the very data and flags arrays the
        /// caller holds, and any change it makes is visible to the caller.
        /// </summary>
        public virtual void ForwardBinaryEvent(byte[] data, string first, string second, string third, bool[] flags)
        {
            if (sFactory != null)
            {
                sFactory.OnBinaryEvent(data, first, second, third, flags);
            }
        }

        public virtual void ForwardText(string text)
        {
            if (sFactory != null)
            {
                sFactory.OnText(text);
            }
        }

        public virtual void ForwardFlag(int flag)
        {
            if (sFactory != null)
            {
                sFactory.OnFlag(flag);
            }
        }

        public virtual void ForwardNumericEvent(int code, long value, int length, byte[] data)
        {
            if (sFactory != null)
            {
                sFactory.OnNumericEvent(code, value, length, data);
            }
        }
    }
}
