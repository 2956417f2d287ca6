/*
 * Holds one registry entry: a new GUID string id, two strings read from its RZ owner, a ya value,
 * a flag J and a running total q.
 */
using System;

namespace dgp230B
{
    internal class PeD
    {
        public readonly string e;

        public readonly string K;

        public readonly string u;

        public readonly ya T;

        public bool J;

        public long q;

        private readonly object owner;

        public PeD(RZ d, ya f) : this(d, d.f().E(), d.C.b(), NewId(), f, false, 0L)
        {
        }
        private PeD(object owner, string name, string server, string id, ya settings, bool flag, long counter)
        {
            this.owner = owner;
            this.e = id;
            T = settings;
            J = flag;
            q = counter;
            K = name;
            this.u = server;
        }
        public object k()
        {
            return owner;
        }
        /// <summary>
        /// J and q are copied by value, so later changes to this entry do not reach the copy, while
        /// owner and T stay shared references.
        /// </summary>
        public PeD c()
        {
            return new PeD(owner, K, this.u, this.e, T, J, q);
        }
        private static string NewId()
        {
            return Guid.NewGuid().ToString();
        }
    }
}
