/*
 * Sealed entry type that passes its key and name unchanged to KeyedBase.
 */
using System;
using System.ServiceProcess;

namespace Records
{
    internal sealed class KeyedEntry : KeyedBase
    {
        public KeyedEntry(int key, String name) : base(key, name) { }
    }
}
