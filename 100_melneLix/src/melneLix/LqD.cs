/*
 * Keeps a registry of modules, each built once from a definition or an assembly and cached by its
 * lowercased name, and indexes what they provide for lookup by key. Vg indexes each required
 * argument of a definition, and VF scans an assembly for public concrete types assignable to four
 * base types; both also report each entry to the new module. The module table has one lock and
 * each of the four TypeIndex instances has its own, so lookups through h only contend with
 * registrations into the same index. Registration runs after the module lock is released, so other
 * callers can get a module before its entries are indexed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;

namespace melneLix
{
    internal sealed class LqD
    {
        /// <summary>
        /// Maps a lowercased definition name or assembly full name to its LqM, and is read and
        /// written only while syncRoot is held.
        /// </summary>
        private System.Collections.Hashtable modules = new System.Collections.Hashtable();
        private object syncRoot = new object();
        /// <summary>
        /// Each index serves one kind number of h. Kind 1 holds both Hy types and definition
        /// arguments, and kinds 2 to 4 hold oB, LDL and LMo types.
        /// </summary>
        private LqD.TypeIndex operationIndex = new LqD.TypeIndex(1);
        private LqD.TypeIndex secondIndex = new LqD.TypeIndex(2);
        private LqD.TypeIndex thirdIndex = new LqD.TypeIndex(3);
        private LqD.TypeIndex fourthIndex = new LqD.TypeIndex(4);
        private Lui owner = (Lui)null;

        public LqD(Lui owner)
        {
            this.owner = owner;
        }

        /// <summary>
        /// Returns the cached module for the definition's name if one exists, without registering
        /// its arguments again. Names that differ only in case share one module, so Foo and FOO
        /// give the same LqM.
        /// </summary>
        public LqM Vg(LCD definition)
        {
            object local = default(object);
            LqM obj = (LqM)null;
            Monitor.Enter(local = (object)this.syncRoot);
            try
            {
                obj = (LqM)this.modules[(object)definition.e.l.ToLower()];
                if (obj != null)
                {
                    return obj;
                }
                obj = new LqM(definition);
                this.modules[(object)definition.e.l.ToLower()] = (object)obj;
            }
            finally
            {
                Monitor.Exit(local);
            }
            // Each argument entry carries the definition name in B and the argument's bip in f but
            // no type, so TypeIndex.Add keys it only by the LMu.v name and its kind form.
            int index = 0;
            while (index < definition.q.X())
            {
                LTu requiredArgument = (LTu)definition.q.u(index);
                LST lst = new LST();
                lst.B = definition.e.l;
                lst.f = requiredArgument.bip;
                this.Register(lst, this.operationIndex);
                obj.X(definition.e.l, requiredArgument.bip, requiredArgument.i().Op());
                ++index;
            }
            return obj;
        }

        /// <summary>
        /// Follows the same caching rule as Vg, keyed by the assembly's lowercased full name.
        /// </summary>
        public LqM VF(Assembly assembly)
        {
            object local = default(object);
            LqM obj = (LqM)null;
            Monitor.Enter(local = (object)this.syncRoot);
            try
            {
                obj = (LqM)this.modules[(object)assembly.FullName.ToLower()];
                if (obj != null)
                {
                    return obj;
                }
                obj = new LqM(assembly);
                this.modules[(object)assembly.FullName.ToLower()] = (object)obj;
            }
            finally
            {
                Monitor.Exit(local);
            }
            Type operationType = typeof(Hy);
            Type secondType = typeof(oB);
            Type thirdType = typeof(LDL);
            Type fourthType = typeof(LMo);
            Type[] types;
            try
            {
                types = assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException ex)
            {
                // When some types fail to load, ex.Types holds the loaded ones and null for the
                // rest, and the loop below skips the nulls.
                types = ex.Types;
            }
            Type[] typeArray = types;
            for (int index = 0; index < typeArray.Length; ++index)
            {
                Type candidate = typeArray[index];
                // Only public, non-abstract, non-interface types are indexed. A type assignable to
                // several base types goes into each matching index and is reported to the module
                // once per kind.
                if (!(candidate == (Type)null) && candidate.IsPublic && (!candidate.IsAbstract && !candidate.IsInterface))
                {
                    LST lst = new LST();
                    // This LST has only its type set, so the indexes key it by type names and not
                    // by a definition-argument name.
                    lst.s = candidate;
                    if (operationType.IsAssignableFrom(lst.s))
                    {
                        this.Register(lst, this.operationIndex);
                        obj.c(lst.s, 1);
                    }
                    if (secondType.IsAssignableFrom(lst.s))
                    {
                        this.Register(lst, this.secondIndex);
                        obj.c(lst.s, 2);
                    }
                    if (thirdType.IsAssignableFrom(lst.s))
                    {
                        this.Register(lst, this.thirdIndex);
                        obj.c(lst.s, 3);
                    }
                    if (fourthType.IsAssignableFrom(lst.s))
                    {
                        this.Register(lst, this.fourthIndex);
                        obj.c(lst.s, 4);
                    }
                }
            }
            return obj;
        }

        /// <summary>
        /// Normalizes the name through AssemblyName, so a display name finds the module VF stored
        /// under Assembly.FullName. Returns null when none is cached, and never loads or scans
        /// anything.
        /// </summary>
        public LqM Vb(string name)
        {
            AssemblyName assemblyName = new AssemblyName(name);
            object local = default(object);
            LqM obj;
            Monitor.Enter(local = (object)this.syncRoot);
            try
            {
                obj = (LqM)this.modules[(object)assemblyName.FullName.ToLower()];
            }
            finally
            {
                Monitor.Exit(local);
            }
            return obj;
        }

        /// <summary>
        /// Kinds 1 to 4 pick the matching index, and any other kind returns null without taking a
        /// lock.
        /// </summary>
        public LST h(string key, int kind)
        {
            switch (kind)
            {
                case 1:
                    return this.FindFirst(key, this.operationIndex);
                case 2:
                    return this.FindFirst(key, this.secondIndex);
                case 3:
                    return this.FindFirst(key, this.thirdIndex);
                case 4:
                    return this.FindFirst(key, this.fourthIndex);
                default:
                    return (LST)null;
            }
        }

        /// <summary>
        /// When several entries share a key, the one registered first wins, because Append adds to
        /// the end of the list.
        /// </summary>
        private LST FindFirst(string key, LqD.TypeIndex index)
        {
            object local = default(object);
            Monitor.Enter(local = index.SyncRoot);
            try
            {
                IList<LST> infos = index.Find(key);
                return infos == null || infos.Count == 0 ? (LST)null : infos[0];
            }
            finally
            {
                Monitor.Exit(local);
            }
        }

        /// <summary>
        /// Any exception from Add is discarded, so an entry may end up under only the keys Add
        /// reached before failing.
        /// </summary>
        private void Register(LST info, LqD.TypeIndex index)
        {
            object local = default(object);
            Monitor.Enter(local = index.SyncRoot);
            try
            {
                try
                {
                    index.Add(info);
                }
                catch
                {
                }
            }
            finally
            {
                Monitor.Exit(local);
            }
        }

        /// <summary>
        /// Multimap from string keys to the LST entries registered under them. It has no locking of
        /// its own and relies on callers holding SyncRoot.
        /// </summary>
        private sealed class TypeIndex
        {
            public object SyncRoot
            {
                get
                {
                    return this.syncRoot;
                }
            }

            private int kind = 0;
            private System.Collections.Hashtable entries = new System.Collections.Hashtable();
            private object syncRoot = new object();

            public TypeIndex(int kind)
            {
                this.kind = kind;
            }

            /// <summary>
            /// A type is stored under its FullName and under LMu.w of Namespace.Name for this
            /// index's kind. For a nested type these keys differ, since FullName puts + between the
            /// outer and inner names. An entry with both B and f set is also stored under LMu.v(B,
            /// f) and its LMu.w form. Repeated registrations are not merged, so the same entry can
            /// appear twice in a list.
            /// </summary>
            public void Add(LST info)
            {
                if (info.s != (Type)null)
                {
                    string fullName1 = info.s.FullName;
                    string fullName2 = info.s.Namespace + "." + info.s.Name;
                    this.Append(fullName1, info);
                    string key = LMu.w(fullName2, this.kind);
                    this.Append(key, info);
                }
                if (info.f == null || info.B == null)
                    return;
                string name = LMu.v(info.B, info.f);
                this.Append(name, info);
                string kindKey = LMu.w(name, this.kind);
                this.Append(kindKey, info);
            }

            public IList<LST> Find(string key)
            {
                return this.Get(key);
            }

            /// <summary>
            /// Creates the list on the first use of a key, and later entries under that key are
            /// appended in registration order.
            /// </summary>
            private void Append(string key, LST info)
            {
                IList<LST> list = this.Get(key);
                if (list == null)
                {
                    list = (IList<LST>)new List<LST>();
                    this.entries[(object)key] = (object)list;
                }
                list.Add(info);
            }

            /// <summary>
            /// Returns null for an unknown key, which FindFirst treats like an empty list.
            /// </summary>
            private IList<LST> Get(string key)
            {
                return (IList<LST>)this.entries[(object)key];
            }
        }
    }
}
