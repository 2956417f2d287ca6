/*
 * Maps a type name to a Type through one shared resolver instance. A name listed in the operation
 * registry returns the registered type; any other name goes to TJ.X. Each lookup runs while
 * holding a lock on the shared instance.
 */
using System;
using System.Data.SqlClient;
using System.Data.SqlTypes;
using System.Threading;

namespace cos160P
{
    sealed class TypeResolver : TypeResolverBase
    {
        private static TypeResolverBase instance = null;

        public static TypeResolverBase Instance()
        {
            // The instance is created on the first call and then reused.
            if (instance == null)
            {
                instance = new TypeResolver();
            }

            TypeResolverBase result = instance;
            return result;
        }


        public Type ResolveType(string typeName)
        {
            // The lock is taken on the shared instance, not on this. That requires Instance() to
            // have run first, because a null lock object makes Monitor.Enter throw.
            TypeResolverBase lockObject = instance;
            bool lockTaken = false;
            Type type;
            try
            {
                Monitor.Enter(lockObject, ref lockTaken);
                if (OperationRegistry.OperationTypes.ContainsKey(typeName)) {
                    type = OperationRegistry.OperationTypes.N(typeName);
                } else {
                    type = TJ.X(typeName);
                }
            }
            finally
            {
                // Exit is called only when Enter actually took the lock.
                if (lockTaken)
                {
                    Monitor.Exit(lockObject);
                }
            }

            return type;
        }
    }
}
