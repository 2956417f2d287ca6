using System;
using System.Collections.Generic;

namespace ApiScript.Translation
{
    /// <summary>
    /// A dotted field path held as segments. Only the first SegmentCount segments count.
    /// </summary>
    internal sealed class FieldPath
    {
        public object[] Segments;

        public int SegmentCount;

        public string ToDottedPath()
        {
            PathBuilder name = new PathBuilder();
            for (int i = 0; i < this.SegmentCount; i++)
            {
                if (name.c() > 0)
                {
                    name.MN(".");
                }
                name.MN(Segments[i]);
            }

            string r = name.ToString();
            return r;
        }

        /// <summary>
        /// Merges keybits, cut to dimLen segments, into lis. Equal paths are dropped; with convert,
        /// sub-paths and super-paths are merged too.
        /// </summary>
        public static void MergePaths(ChunkList<FieldPath> lis, object[] keybits, int dimLen, bool convert, bool isset)
        {
            int same = 0;
            ChunkList<FieldPath> rm = null;
            for (int i = 0; i < lis.Fx(); i++)
            {
                FieldPath oneKey = lis.xp(i);
                int compareRst = ComparePaths(oneKey.Segments, oneKey.SegmentCount, keybits, dimLen, isset);
                if (compareRst == int.MinValue)
                {
                    // independent keys, check the next one.
                    continue;
                }
                else if (compareRst == 0)
                {
                    // equal, nothing to add.
                    return;
                }
                else if (compareRst == -1 && convert)
                {
                    // the new added key is sub key of one JSON path.
                    return;
                }
                else if (compareRst == int.MaxValue && convert)
                {
                    // the new added key is the super key of one JSON path
                    if (same == 0)
                    {
                        // At first, in the previous search, all the keys at the same node level can not match the new key.
                        // That means the new added key at one new node level.
                        // Instread of add key to the list, update the last key with the new added key.
                        oneKey.Segments = keybits;
                        // The first existing path the new key covers is reused in place, so its
                        // list position stays the same.
                        oneKey.SegmentCount = dimLen;
                    }
                    // ignore all the keys match with the new key as a sub key
                    same++;
                    // Any further covered paths are collected and removed after the loop, so the
                    // list is never changed while it is being walked.
                    if (same > 1)
                    {
                        if (rm == null)
                        {
                            rm = new ChunkList<FieldPath>();
                        }
                        rm.Add(oneKey);
                    }
                }
            }
            if (same > 0)
            {
                // remove the extra keys which are the sub key of the only one newly added key.
                if (rm != null)
                {
                    foreach (FieldPath rmone in rm.h())
                    {
                        lis.Remove(rmone);
                    }
                }
            }
            else
            {
                //no match, add new one.
                FieldPath newBits = new FieldPath();
                newBits.Segments = keybits;
                newBits.SegmentCount = dimLen;
                lis.Add(newBits);
            }
        }

        /// <summary>
        /// Compare two keys.
        /// </summary>
        /// <param name="aarr">At first one key</param>
        /// <param name="alen">The length of the first key.</param>
        /// <param name="barr">The second key.</param>
        /// <param name="blen">The length of the second key.</param>
        /// <param name="ignoreCase">convert the compare to ignore case way?</param>
        /// <returns> 
        /// int.MinValue : they are independent, or two queries for the same key which is prefix field. 
        /// 0: they are the same exactly
        /// -1 : seme at the parrent level, but the second is the sub key of the first.
        /// int.MaxValue:same at the parent level, but the first key is the sub key of the second.
        /// </returns>
        private static int ComparePaths(object[] aarr, int alen, object[] barr, int blen, bool ignoreCase)
        {
            int cap1 = 0;
            int cap2 = 0;
            // If either length is zero, only the lengths are compared: an empty key counts as a
            // prefix of any other key.
            if (alen != 0 && blen != 0)
            {
                while (cap1 != alen && cap2 != blen)
                {
                    string first = aarr[cap1] is string ? (string)aarr[cap1] : aarr[cap1].ToString();
                    string second = barr[cap2] is string ? (string)barr[cap2] : barr[cap2].ToString();
                    if (ignoreCase ? !StringHelper.SY(first, second) : !first.Equals(second))
                    {
                        break;
                    }
                    cap1++;
                    cap2++;
                }
            }
            else
            {
                if (alen > blen)
                {
                    return int.MaxValue;
                }
                else if (alen < blen)
                {
                    return -1;
                }
                else
                {
                    return 0;
                }
            }
            // A mismatch before either key ends means the keys split apart, e.g. a.b and a.c.
            if (cap1 < alen && cap2 < blen)
            {
                return int.MinValue;
            }
            else if (cap1 == alen && cap2 == blen)
            {
                return 0;
            }
            else if (cap1 == alen)
            {
                return -1;
            }
            else
            {
                return int.MaxValue;
            }
        }
    }
}
