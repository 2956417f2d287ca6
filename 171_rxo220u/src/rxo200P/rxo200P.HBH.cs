/*
 * Declares, within the partial class HBH, sixteen delegate signatures and one struct, with the
 * CS0659 and CS0661 warnings turned off for this file. The delegates return an int, a byte array
 * or nothing, and those with ref parameters let the callee write a value back into the caller's
 * variable.
 */
#pragma warning disable 659, 661

namespace rxo200P
{
    internal partial class HBH
    {
        public delegate int ObjectEntryHandler(object p0, HBH.zm p1);
        public delegate void ObjectAction(object p0);
        public delegate int LongValueReader(HBH.xW p0, ref long p1);
        public delegate int ObjectIntHandler(object p0);
        public delegate int StringResolver(HBH.zU p0, ref string p1, HBH.px p2);
        public delegate int StringLongWriter(HBH.xW p0, string p1, long p2);
        public delegate int ObjectStatusHandler(object p0);
        public delegate void ContextNotifier(HBH.ga p0, int p1, short p2);
        public delegate void EntryAction(HBH.zm p0);
        public delegate byte[] BufferTransform(HBH.ga p0, byte[] p1, uint p2, int p3);
        public delegate int IndexedStringReader(HBH.xW p0, int p1, ref string p2);
        public delegate byte[] BufferAllocator(int p0);
        public delegate void StateAction(HBH.zP p0);
        public delegate void BufferMutator(ref byte[] p0);
        public delegate byte[] BufferSlicer(byte[] p0, int p1);
        public delegate int BufferMeasure(byte[] p0);

        /// <summary>
        /// Being a struct, each assigned copy carries its own Entry, Index and Name.
        /// </summary>
        public struct EntryInfo
        {
            public HBH.aae Entry;
            public int Index;
            public string Name;
        }
    }
}
