/*
 * Adapts any object with ReadToken, WriteToken, AcquireLock and ReleaseLock methods to
 * IStringStore. The four methods are found through reflection once, in the constructor, and
 * invoked on each call. Exceptions thrown inside a bound method reach the caller wrapped in
 * TargetInvocationException.
 */
using System;
using System.Reflection;

namespace QueryEngine
{
    /// <summary>
    /// Token store binding delegator
    /// </summary>
    internal class ReflectionTokenStore : IStringStore
    {
        /// <summary>
        /// A null store throws ArgumentNullException. Each method must exist as a public method
        /// with exactly the parameter types listed, or construction fails with an exception naming
        /// the missing signature.
        /// </summary>
        public ReflectionTokenStore(object store)
        {
            if (store == null)
                throw new ArgumentNullException(ErrorFactory.R("ITokenStore implementation cannot return null token store"));

            mListener = store;

            this.ReadToken = store.GetType().GetMethod("ReadToken", new Type[] { typeof(string) });
            this.WriteToken = store.GetType().GetMethod("WriteToken", new Type[] { typeof(string), typeof(string) });

            this.AcquireLock = store.GetType().GetMethod("AcquireLock", new Type[] { typeof(string), typeof(int) });
            this.ReleaseLock = store.GetType().GetMethod("ReleaseLock", new Type[] { typeof(string) });

            if (ReadToken == null)
                throw new Exception(ErrorFactory.R("Cannot bind method with signature ReadToken(string)"));
            if (WriteToken == null)
                throw new Exception(ErrorFactory.R("Cannot bind method with signature WriteToken(string, string)"));

            if (AcquireLock == null)
                throw new Exception(ErrorFactory.R("Cannot bind method with signature AcquireLock(string, int)"));
            if (ReleaseLock == null)
                throw new Exception(ErrorFactory.R("Cannot bind method with signature ReleaseLock(string)"));
        }

        /// <summary>
        /// Always true; this call never reaches the store.
        /// </summary>
        public bool Contains(string key)
        {
            bool result = true;
            return result;
        }

        public string Lookup(string key)
        {
            string result;

            // The cast needs ReadToken to return a string or null; any other return type throws
            // InvalidCastException.
            result = (string)ReadToken.Invoke(mListener, new object[] { key });

            return result;
        }

        public void Store(string key, string token)
        {
            WriteToken.Invoke(mListener, new object[] { key, token });
        }

        /// <summary>
        /// StoreInt calls AcquireLock with the key and the wait in milliseconds, and Remove calls
        /// ReleaseLock.
        /// </summary>
        public void StoreInt(string key, int millSecondsWaited)
        {
            AcquireLock.Invoke(mListener, new object[] { key, millSecondsWaited });
        }

        public void Remove(string key)
        {
            ReleaseLock.Invoke(mListener, new object[] { key });
        }

        // Underlying token store object
        private object mListener = null;

        // Bound through reflection
        private MethodInfo ReadToken;
        private MethodInfo WriteToken;

        private MethodInfo AcquireLock;
        private MethodInfo ReleaseLock;
    }
}
