/*
 * Pairs a value of type T with two short numbers and, optionally, the ColumnSpec2 they came from;
 * both constructors set isAssigned to true.
 */
using System;
using System.Runtime.CompilerServices;

namespace DataProvider
{
    internal sealed class TypedParameter<T>
    {
        private T value;
        private short major;
        private short minor;
        private bool isAssigned;
        private ColumnSpec2 settings;
        public TypedParameter(T o, short p, short t)
        {
            this.value=o;
            this.major=p;
            this.minor=t;
            this.isAssigned=true;
        }
        public TypedParameter(T o, ColumnSpec2 p)
        {
            this.value=o;
            this.major=p.Index;
            // Major comes from Index and minor from Version, with 0 used when Version has no
            // value; p must not be null, and the other constructor leaves settings null.
            this.minor=p.Version.HasValue? p.Version.Value:(short)0;
            this.isAssigned=true;
            this.settings=p;
        }
        public T GetValue()
        {
            return value;
        }
        public short GetMajor()
        {
            return major;
        }
        public short GetMinor()
        {
            return minor;
        }
        public bool GetIsAssigned()
        {
            return isAssigned;
        }
        public ColumnSpec2 GetSettings()
        {
            return settings;
        }
    }
}
