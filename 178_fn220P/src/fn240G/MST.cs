/*
 * Keeps groups of MSO columns in the list it inherits, each group a HashSet. J records that two
 * columns are equal and merges groups where needed. V drops groups with fewer than two members. R
 * and o read the groups back as MFu columns and match tables by applying MXz.U to the m() values.
 * Every member is cast to MSg<MFu>, so R and o need groups that hold only such columns.
 */
namespace fn240G
{
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;

    internal class MST : iTH<HashSet<MSO>>
    {
        /// <summary>
        /// Records that mso equals mso2. When mso2 already has a group, mso joins it, and mso's own
        /// group, if it has one, is merged into it. Otherwise a new group holding mso and mso2 is
        /// made.
        /// </summary>
        public void J(MSO mso, MSO mso2)
        {
            // Only the first group holding mso2 is used, and the search for mso below also stops
            // at its first match.
            HashSet<MSO> target = null;
            gEP<HashSet<MSO>> gep = g();
            try
            {
                while (gep.MoveNext())
                {
                    HashSet<MSO> hashSet = gep.get_Current();
                    bool flag2 = hashSet.Contains(mso2);
                    if (flag2)
                    {
                        target = hashSet;
                        break;
                    }
                }
            }
            finally
            {
                bool flag3 = gep != null;
                if (flag3)
                {
                    gep.Dispose();
                }
            }

            bool flag4 = target != null;
            if (flag4)
            {
                HashSet<MSO> hashSet2 = null;
                gep = g();
                try
                {
                    while (gep.MoveNext())
                    {
                        HashSet<MSO> hashSet3 = gep.get_Current();
                        bool flag5 = hashSet3.Contains(mso);
                        if (flag5)
                        {
                            hashSet2 = hashSet3;
                            break;
                        }
                    }
                }
                finally
                {
                    bool flag6 = gep != null;
                    if (flag6)
                    {
                        gep.Dispose();
                    }
                }

                bool flag7 = hashSet2 != null;
                if (flag7)
                {
                    // When mso is already in target, nothing changes.
                    if (hashSet2 != target)
                    {
                        // Members of mso's group move into target, and the emptied set is removed
                        // from the list.
                        foreach (MSO mso3 in hashSet2)
                        {
                            target.Add(mso3);
                        }

                        Remove(hashSet2);
                    }
                }
                else
                {
                    target.Add(mso);
                }
            }
            else
            {
                // mso is not searched for on this path, so if it already sits in a group it ends
                // up in two. With mso equal to mso2 the set keeps one member, which is how J(x, x)
                // registers x alone.
                HashSet<MSO> hashSet4 = new HashSet<MSO>();
                hashSet4.Add(mso);
                hashSet4.Add(mso2);
                Add(hashSet4);
            }
        }
        /// <summary>
        /// Gathers the MFu of every member, in any group, whose table XM().m() matches mnt.m() by
        /// MXz.U. A member found in two groups is added twice. Returns null rather than an empty
        /// list when nothing matches.
        /// </summary>
        public iTH<MFu> R(MNT mnt)
        {
            iTH<MFu> ith = null;
            gEP<HashSet<MSO>> gep = g();
            try
            {
                while (gep.MoveNext())
                {
                    HashSet<MSO> hashSet = gep.get_Current();
                    foreach (MSO mso in hashSet)
                    {
                        MFu mFu = ((MSg<MFu>)mso).U();
                        bool flag = MXz.U(mFu.XM().m(), mnt.m());
                        if (flag)
                        {
                            bool flag2 = ith == null;
                            if (flag2)
                            {
                                ith = new iTH<MFu>();
                            }

                            ith.Add(mFu);
                        }
                    }
                }
            }
            finally
            {
                bool flag3 = gep != null;
                if (flag3)
                {
                    gep.Dispose();
                }
            }

            iTH<MFu> ith2 = ith;
            return ith2;
        }
        /// <summary>
        /// Finds mFu among the members by matching both XE() and table. It then returns another
        /// member of that group whose table matches mnt, or null if there is none. Example: with
        /// group {o.id, c.oid}, mFu o.id and mnt c, the result is c.oid.
        /// </summary>
        public MFu o(MFu mFu, MNT mnt)
        {
            HashSet<MSO> hashSet = null;
            MFu mFu2 = null;
            gEP<HashSet<MSO>> gep = g();
            try
            {
                while (gep.MoveNext())
                {
                    HashSet<MSO> hashSet2 = gep.get_Current();
                    IEnumerator<MSO> enumerator = hashSet2.GetEnumerator();
                    try
                    {
                        while (enumerator.MoveNext())
                        {
                            MSO mso = enumerator.Current;
                            MFu mFu3 = ((MSg<MFu>)mso).U();
                            bool flag = !MXz.U(mFu3.XE(), mFu.XE()) || !MXz.U(mFu3.XM().m(), mFu.XM().m());
                            if (!flag)
                            {
                                hashSet = hashSet2;
                                mFu2 = mFu3;
                                // This break leaves only the inner loop; the outer loop goes on,
                                // so when several groups hold a match, the last one found is
                                // searched.
                                break;
                            }
                        }
                    }
                    finally
                    {
                        if (enumerator != null)
                        {
                            enumerator.Dispose();
                        }
                    }
                }
            }
            finally
            {
                bool flag3 = gep != null;
                if (flag3)
                {
                    gep.Dispose();
                }
            }

            bool flag4 = hashSet == null;
            MFu mFu4;
            if (flag4)
            {
                mFu4 = null;
            }
            else
            {
                mFu4 = null;
                IEnumerator<MSO> enumerator2 = hashSet.GetEnumerator();
                try
                {
                    while (enumerator2.MoveNext())
                    {
                        MSO mso3 = enumerator2.Current;
                        MFu mFu5 = ((MSg<MFu>)mso3).U();
                        // The matched member is skipped by reference comparison.
                        bool flag5 = mFu2 == mFu5;
                        bool flag6 = flag5;
                        bool flag7 = !flag6;
                        if (flag7)
                        {
                            bool flag8 = MXz.U(mFu5.XM().m(), mnt.m());
                            if (flag8)
                            {
                                mFu4 = mFu5;
                                break;
                            }
                        }
                    }
                }
                finally
                {
                    if (enumerator2 != null)
                    {
                        enumerator2.Dispose();
                    }
                }
            }

            MFu mFu6 = mFu4;
            return mFu6;
        }
        /// <summary>
        /// Groups with fewer than two members are gathered first and removed after the scan, so the
        /// list is not changed while it is enumerated.
        /// </summary>
        public void V()
        {
            iTH<HashSet<MSO>> ith = null;
            gEP<HashSet<MSO>> gep = g();
            try
            {
                while (gep.MoveNext())
                {
                    HashSet<MSO> hashSet = gep.get_Current();
                    bool flag = hashSet.Count < 2;
                    if (flag)
                    {
                        bool flag2 = ith == null;
                        if (flag2)
                        {
                            ith = new iTH<HashSet<MSO>>();
                        }

                        ith.Add(hashSet);
                    }
                }
            }
            finally
            {
                bool flag3 = gep != null;
                if (flag3)
                {
                    gep.Dispose();
                }
            }

            bool flag4 = ith != null;
            if (flag4)
            {
                gep = ith.g();
                try
                {
                    while (gep.MoveNext())
                    {
                        HashSet<MSO> hashSet2 = gep.get_Current();
                        Remove(hashSet2);
                    }
                }
                finally
                {
                    bool flag5 = gep != null;
                    if (flag5)
                    {
                        gep.Dispose();
                    }
                }
            }
        }
    }
}
