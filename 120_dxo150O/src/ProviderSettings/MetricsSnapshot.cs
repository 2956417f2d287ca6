/*
 * Keeps nine PathParts instances and one integer counter, with one read method per PathParts field
 * that returns the string from its A call. Reset calls g on each PathParts field and zeroes the
 * counter. Clone gives a shallow copy.
 */
using System;

namespace ProviderSettings
{
    internal sealed class MetricsSnapshot : ICloneable
    {
        public void Reset()
        {
            this.escape.g();
            this.write.g();
            this.index.g();
            this.overflow.g();
            // Within this class, count is only ever set to zero, so Count returns zero both after
            // construction and after any Reset.
            this.count = 0;
            this.underflow.g();
            this.retry.g();
            this.yield.g();
            this.cycle.g();
            this.pause.g();
        }

        public string ReadEscape()
        {
            return this.escape.A();
        }

        public string ReadWrite()
        {
            return this.write.A();
        }

        public string ReadIndex()
        {
            return this.index.A();
        }

        public string ReadOverflow()
        {
            return this.overflow.A();
        }

        public int Count()
        {
            return this.count;
        }

        public string ReadUnderflow()
        {
            return this.underflow.A();
        }

        public string ReadRetry()
        {
            return this.retry.A();
        }

        public string ReadYield()
        {
            return this.yield.A();
        }

        public string ReadCycle()
        {
            return this.cycle.A();
        }

        public string ReadPause()
        {
            return this.pause.A();
        }

        public object Clone()
        {
            // MemberwiseClone copies references, so the clone shares all nine PathParts objects
            // with the original, and calling Reset on either one reaches both; count is copied by
            // value.
            return base.MemberwiseClone();
        }
        // Fields
        private int count;
        /// <summary>
        /// No method in this class reassigns these fields, so the read methods and Reset always act
        /// on the instances created here.
        /// </summary>
        private PathParts escape = new PathParts();
        private PathParts write = new PathParts();
        private PathParts index = new PathParts();
        private PathParts overflow = new PathParts();
        private PathParts underflow = new PathParts();
        private PathParts retry = new PathParts();
        private PathParts yield = new PathParts();
        private PathParts cycle = new PathParts();
        private PathParts pause = new PathParts();
    }
}
