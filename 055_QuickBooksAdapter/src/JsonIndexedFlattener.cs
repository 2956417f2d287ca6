/*
 * Adds bracket-indexed paths and counters to the flattener. Alongside CurrentPath it builds
 * ArrayPath, while PathState.yS() holds, and AltPath, when UseSecondaryPath is set; in both, array
 * elements appear as "[n]" segments. Each push saves the previous B() on ArrayPathStack or
 * AltPathStack, and OnEndElement pops one entry per end whose name fails StringHelper2.No.
 * WriteValue uses these paths to find PathValues keys that contain brackets before falling back to
 * WriteNamedValue. In Mode 1 or 2, FlushPending writes counter columns through ResolveIndexedName,
 * and in Mode 2 EmitEvents can hold back entries.
 */
using System;

namespace QuickBooksAdapter
{
	internal class JsonIndexedFlattener : JsonFlattener
        {
                /// <summary>
                /// Set by SetPathValues when any key has '[' after its first character; it turns on
                /// the ArrayPath and AltPath key lookups in WriteValue.
                /// </summary>
                protected internal bool HasIndexedNames = false;
                /// <summary>
                /// Set when any PathValues key ends with "]"; it turns on the path[n] lookups for
                /// names that pass StringHelper2.No.
                /// </summary>
                protected internal bool HasArrayPaths = false;
                protected internal QbXmlBuffer ArrayPath = null;
                /// <summary>
                /// Holds the ArrayPath.B() values saved before each push, which PopArrayPath
                /// restores in reverse order.
                /// </summary>
                private IntStack ArrayPathStack = null;
                protected internal QbXmlBuffer AltPath = null;
                private IntStack AltPathStack = null;
                /// <summary>
                /// ResolveIndexedName returns at once unless this is set and Mode is not 0.
                /// </summary>
                protected internal bool HasPendingIndex = false;
                /// <summary>
                /// Last segment of every counter path (path + "/" + IndexSuffix), and the default
                /// column name when PathValues has no entry for that path.
                /// </summary>
                protected internal string IndexSuffix;
                protected internal bool UseSecondaryPath = false;
                /// <summary>
                /// In Mode 2, a path of exactly this length increments Counters[0].
                /// </summary>
                private int IndexedPathLength;
                /// <summary>
                /// In Mode 2, when set, Counters[0] is written under path + "/" + CounterPrefix +
                /// IndexSuffix, and EmitEvents filters on CounterColumn.
                /// </summary>
                private string CounterPrefix;
                /// <summary>
                /// 0 turns counters off; 1 keeps a counter for each PathState.yp() value; 2 uses
                /// Counters[0] and Counters[1], chosen by path length.
                /// </summary>
                protected internal int Mode = 0;
                /// <summary>
                /// Joins the formatted path and IndexSuffix in Mode 1 default column names.
                /// </summary>
                private string NameSeparator;
                /// <summary>
                /// In Mode 1, CounterSlots maps each PathState.yp() value to a slot index into
                /// Counters and CounterNames; GrowCounters grows both arrays together.
                /// </summary>
                private int[] Counters;
                private string[] CounterNames;
                private KeyValueMap<string, int> CounterSlots;
                /// <summary>
                /// Index from PathState.yI() of the Mode 2 counter column, set the first time one
                /// is written; -1 until then.
                /// </summary>
                private int CounterColumn = -1;

                /// <summary>
                /// Scans the keys after the base stores the map. A key ending in "]" sets
                /// HasArrayPaths, and one with '[' past index 0 sets HasIndexedNames: "/a/b[2]"
                /// sets both, "[x]" sets only HasArrayPaths. This method never clears either flag.
                /// </summary>
                public override void SetPathValues(NameValueMap values)
                {
                        base.SetPathValues(values);

                        if (this.HasValueMap)
                        {
                                IBoxedValue keys = PathValues.d();

                                while (keys.Vj())
                                {
                                        string key = (string)keys.VX();

                                        if (!HasArrayPaths && key.EndsWith("]"))
                                        {
                                                HasArrayPaths = true;
                                        }

                                        if (!HasIndexedNames && key.IndexOf('[') > 0)
                                        {
                                                HasIndexedNames = true;
                                        }
                                }
                        }
                }

                public override void OnStartElement(string name)
                {
                        if (base.f != null)
                        {
                                return;
                        }

                        // Runs after the base has pushed the name or set the bracket flags, so the
                        // updates below see the new CurrentPath, IsArrayOpen and IsObjectOpen.
                        base.OnStartElement(name);

                        // AltPath is updated first; if that throws, ArrayPath is left unchanged
                        // for this event.
                        if (UseSecondaryPath)
                        {
                                try
                                {
                                        this.UpdateAltPath(name, base.IsArrayOpen, base.IsObjectOpen);
                                }
                                catch (Exception e)
                                {
                                        base.f = e;

                                        return;
                                }
                        }

                        // ArrayPath grows only while PathState.yS() holds. A new object with
                        // HasPendingIndex set also runs FlushPending, which calls
                        // ResolveIndexedName(false).
                        if (PathState.yS())
                        {
                                try
                                {
                                        this.UpdateArrayPath(name, base.IsArrayOpen, base.IsObjectOpen);

                                        if (HasPendingIndex && base.IsObjectOpen)
                                        {
                                                FlushPending();
                                        }
                                }
                                catch (Exception e)
                                {
                                        base.f = e;
                                }
                        }
                }

                public override void OnEndElement(string name)
                {
                        if (base.f != null)
                        {
                                return;
                        }

                        try
                        {
                                // For a name that passes StringHelper2.No while ArrayPath.B() does
                                // not exceed the length of PathState.yp(), ArrayPath is rebuilt
                                // from CurrentPath before the base writes the value, so WriteValue
                                // sees the current path.
                                if (StringHelper2.No(name) && ArrayPath.B() <= PathState.yp().Length)
                                {
                                        this.UpdateArrayPath(name, false, false);
                                }

                                base.OnEndElement(name);

                                // After the base handler, every other name, including "}" and "]",
                                // pops one ArrayPath entry and, with UseSecondaryPath set, one
                                // AltPath entry.
                                if (!StringHelper2.No(name))
                                {
                                        PopArrayPath();

                                        if (UseSecondaryPath)
                                        {
                                                PopAltPath();
                                        }
                                }
                        }
                        catch (Exception e)
                        {
                                base.f = e;
                        }
                }

                protected internal override void WriteValue(string name)
                {
                        // For a name that passes StringHelper2.No, with HasArrayPaths set, the
                        // element index is appended: if PathResolver.O(ArrayPath) gives
                        // "/json/ids" and Reader.E(depth) is 2, the key tried is "/json/ids[2]".
                        // AltPath is handled the same way when UseSecondaryPath is set, and the
                        // code below still runs afterwards.
                        if (HasArrayPaths && StringHelper2.No(name))
                        {
                                int depth = this.Reader.v() - 1;
                                string indexedPath = PathResolver.O(ArrayPath) + "[" + this.Reader.E(depth) + "]";

                                if (PathValues.ContainsKey(indexedPath))
                                {
                                        PathState.s(indexedPath, (string)PathValues.J(indexedPath), this.CurrentValue);
                                }

                                if (UseSecondaryPath)
                                {
                                        string altIndexedPath = PathResolver.O(AltPath) + "[" + this.Reader.E(depth) + "]";

                                        if (PathValues.ContainsKey(altIndexedPath))
                                        {
                                                PathState.s(altIndexedPath, (string)PathValues.J(altIndexedPath), this.CurrentValue);
                                        }
                                }
                        }

                        // An exact PathValues key for the resolved ArrayPath, or else for AltPath,
                        // is written and ends the call. If that key has '[' after index 0 and its
                        // length differs from CurrentPath.B(), the plain path is also written
                        // through WriteNamedValue with skipRepeat true.
                        if (HasIndexedNames)
                        {
                                string arrayPath = PathResolver.O(ArrayPath);

                                if (PathValues.ContainsKey(arrayPath))
                                {
                                        PathState.s(arrayPath, (string)PathValues.J(arrayPath), this.CurrentValue);

                                        if (arrayPath.IndexOf("[") > 0 && arrayPath.Length != CurrentPath.B())
                                        {
                                                base.WriteNamedValue(name, true);
                                        }

                                        return;
                                }

                                if (UseSecondaryPath)
                                {
                                        string altPath = PathResolver.O(AltPath);

                                        if (PathValues.ContainsKey(altPath))
                                        {
                                                PathState.s(altPath, (string)PathValues.J(altPath), this.CurrentValue);

                                                if (altPath.IndexOf("[") > 0 && altPath.Length != CurrentPath.B())
                                                {
                                                        base.WriteNamedValue(name, true);
                                                }

                                                return;
                                        }
                                }
                        }

                        // In repeating mode, a PathState.yp() listed in NamedPaths goes through
                        // the base WriteValue, whose skipRepeat of false allows PathState.GI
                        // there. Any other path calls GI here with the resolved ArrayPath, unless
                        // PathValues maps that path.
                        if (base.IsRepeating && PathState.yS())
                        {
                                if (base.HasNamedPaths && NamedPaths.Contains(PathState.yp()))
                                {
                                        base.WriteValue(name);

                                        return;
                                }

                                string repeatPath = PathResolver.O(ArrayPath);

                                if (!this.HasValueMap || !PathValues.ContainsKey(repeatPath))
                                {
                                        PathState.GI(repeatPath, this.CurrentValue);
                                }
                        }

                        // skipRepeat is true so that WriteNamedValue does not call GI a second
                        // time for the same value.
                        base.WriteNamedValue(name, true);
                }

                /// <summary>
                /// Same loop as the base, plus one filter in Mode 2 when CounterPrefix is set. An
                /// entry is not dispatched unless CounterColumn is known and
                /// store.br(CounterColumn) fails StringHelper2.No. PreparePaging and the store
                /// calls still run for an entry that is skipped.
                /// </summary>
                protected internal override void EmitEvents()
                {
                        while (PathState.yN())
                        {
                                PreparePaging();
                                IStringStore store = EventSink.Fy();

                                store.bL(true);
                                store.bT(PathState.yU());
                                store.be(PathState.yI());

                                if (Mode == 2 && !StringHelper2.No(CounterPrefix) && !(CounterColumn >= 0 && !StringHelper2.No(store.br(CounterColumn))))
                                {
                                        continue;
                                }

                                if (EventDispatcher == null)
                                {
                                        EventSink.FI();
                                }
                                else
                                {
                                        EventDispatcher.S(EventSink);
                                }
                        }
                }

                /// <summary>
                /// Each call pushes exactly one entry, even an empty one, so ArrayPathStack grows
                /// by one per start handled here. Beyond the length of PathState.yp(), a bracket
                /// pushes "[n]" when the level two below Reader.v() is "[", with n from Reader.E,
                /// or "" otherwise, and a name pushes "/" + name.
                /// </summary>
                private void UpdateArrayPath(string name, bool arrayOpen, bool objectOpen)
                {
                        if (ArrayPath.B() > PathState.yp().Length)
                        {
                                if (arrayOpen || objectOpen)
                                {
                                        int level = this.Reader.v() - 2;

                                        if (this.Reader.d(level).Equals("["))
                                        {
                                                // With a parent level of "[" and Reader.E(level) of
                                                // 0, "[0]" is appended.
                                                PushArrayPath("[", StringHelper2.Ny(this.Reader.E(level)), "]");
                                        }
                                        else
                                        {
                                                this.PushArrayPath("");
                                        }
                                }
                                else
                                {
                                        PushArrayPath("/", name);
                                }
                        }
                        else
                        {
                                // At or below the length of PathState.yp(), only an array for
                                // which JsonHandlerBase.Y holds extends ArrayPath. Any other start
                                // calls ArrayPathStack.t() and ArrayPath.c(0), then pushes the
                                // resolved CurrentPath.
                                if (arrayOpen && JsonHandlerBase.Y(this.Reader, this.Reader.v() - 1))
                                {
                                        int level = this.Reader.v() - 2;

                                        if (this.Reader.d(level).Equals("["))
                                        {
                                                PushArrayPath("[", StringHelper2.Ny(this.Reader.E(level)), "]");
                                        }
                                        else
                                        {
                                                this.PushArrayPath("");
                                        }
                                }
                                else
                                {
                                        this.ArrayPathStack.t();
                                        ArrayPath.c(0);
                                        this.PushArrayPath(PathResolver.O(CurrentPath));
                                }
                        }
                }

                /// <summary>
                /// AltPath is never restarted. Each call pushes one entry, using the same rule as
                /// UpdateArrayPath: "[n]" under a "[" parent level, "" for other brackets, and "/"
                /// + name for names. Both bracket branches push the same thing.
                /// </summary>
                private void UpdateAltPath(string name, bool arrayOpen, bool objectOpen)
                {
                        if (arrayOpen && JsonHandlerBase.Y(this.Reader, this.Reader.v() - 1))
                        {
                                int level = this.Reader.v() - 2;

                                if (this.Reader.d(level).Equals("["))
                                {
                                        PushAltPath("[", StringHelper2.Ny(this.Reader.E(level)), "]");
                                }
                                else
                                {
                                        this.PushAltPath("");
                                }
                        }
                        else
                        {
                                if (arrayOpen || objectOpen)
                                {
                                        int level = this.Reader.v() - 2;

                                        if (this.Reader.d(level).Equals("["))
                                        {
                                                PushAltPath("[", StringHelper2.Ny(this.Reader.E(level)), "]");
                                        }
                                        else
                                        {
                                                this.PushAltPath("");
                                        }
                                }
                                else
                                {
                                        PushAltPath("/", name);
                                }
                        }
                }

                /// <summary>
                /// Each overload saves ArrayPath.B() on ArrayPathStack before appending its parts,
                /// so PopArrayPath can cut back to that point.
                /// </summary>
                private void PushArrayPath(string part)
                {
                        this.ArrayPathStack.v(ArrayPath.B());
                        ArrayPath.wX(part);
                }

                private void PushArrayPath(string first, string second)
                {
                        this.ArrayPathStack.v(ArrayPath.B());
                        ArrayPath.wX(first).wX(second);
                }

                private void PushArrayPath(string first, string second, string third)
                {
                        this.ArrayPathStack.v(ArrayPath.B());
                        ArrayPath.wX(first).wX(second).wX(third);
                }

                /// <summary>
                /// Same pattern as the ArrayPath overloads, using AltPathStack.
                /// </summary>
                private void PushAltPath(string part)
                {
                        AltPathStack.v(AltPath.B());
                        AltPath.wX(part);
                }

                private void PushAltPath(string first, string second)
                {
                        AltPathStack.v(AltPath.B());
                        AltPath.wX(first).wX(second);
                }

                private void PushAltPath(string first, string second, string third)
                {
                        AltPathStack.v(AltPath.B());
                        AltPath.wX(first).wX(second).wX(third);
                }

                /// <summary>
                /// When ArrayPathStack.s() is 0, nothing is popped and ArrayPath is left as it is.
                /// </summary>
                private void PopArrayPath()
                {
                        if (this.ArrayPathStack.s() == 0)
                        {
                                return;
                        }

                        ArrayPath.c(this.ArrayPathStack.d());
                }

                private void PopAltPath()
                {
                        if (AltPathStack.s() == 0)
                        {
                                return;
                        }

                        AltPath.c(AltPathStack.d());
                }

                /// <summary>
                /// Called by the base after TryStartRow matches and by OnStartElement on a new
                /// object; it only delegates.
                /// </summary>
                protected internal override void FlushPending()
                {
                        ResolveIndexedName(false);
                }

                protected internal void ResolveIndexedName(bool hasBrackets)
                {
                        if (!HasPendingIndex || Mode == 0)
                        {
                                return;
                        }

                        // Counters are written only when ArrayPath.B() equals the length of
                        // PathState.yp() or PathState.yp() is listed in NamedPaths.
                        if (ArrayPath.B() == PathState.yp().Length || (base.HasNamedPaths && NamedPaths.Contains(PathState.yp())))
                        {
                                if (Mode == 2)
                                {
                                        // Mode 2 uses the resolved CurrentPath when ArrayPath.B()
                                        // is 0 and named paths are in use, and the resolved
                                        // ArrayPath otherwise. A path exactly IndexedPathLength
                                        // long only increments Counters[0]; shorter paths do
                                        // nothing.
                                        string path = (ArrayPath.B() == 0 && base.HasNamedPaths) ? PathResolver.O(CurrentPath) : (PathResolver.O(ArrayPath));
                                        int length = path.Length;

                                        if (length >= IndexedPathLength)
                                        {
                                                if (length == IndexedPathLength)
                                                {
                                                        Counters[0]++;
                                                }
                                                else if (path.Length + (hasBrackets ? 2 : 0) == PathState.yp().Length)
                                                {
                                                        // In this branch the path length (plus 2 when
                                                        // hasBrackets is set, so 10 + 2 matches a
                                                        // PathState.yp() of length 12) equals that of
                                                        // PathState.yp(). The CounterPrefix column gets
                                                        // Counters[0], then Counters[1] is incremented and
                                                        // written under path + "/" + IndexSuffix, with the
                                                        // PathValues column if one is mapped and IndexSuffix
                                                        // otherwise.
                                                        if (!StringHelper2.No(CounterPrefix))
                                                        {
                                                                string prefixPath = path.ToString() + "/" + CounterPrefix + IndexSuffix;

                                                                if (PathValues.ContainsKey(prefixPath))
                                                                {
                                                                        PathState.s(prefixPath, (string)PathValues.J(prefixPath), StringHelper2.Ny(Counters[0]));
                                                                }
                                                                else
                                                                {
                                                                        PathState.s(prefixPath, CounterPrefix + IndexSuffix, StringHelper2.Ny(Counters[0]));
                                                                }
                                                        }

                                                        Counters[1]++;

                                                        string indexPath = path + "/" + IndexSuffix;

                                                        if (PathValues.ContainsKey(indexPath))
                                                        {
                                                                string column = (string)PathValues.J(indexPath);

                                                                PathState.s(indexPath, column, StringHelper2.Ny(Counters[1]));

                                                                // The first counter column that PathState.yI()
                                                                // contains sets CounterColumn for EmitEvents; later
                                                                // writes leave it unchanged.
                                                                if (CounterColumn < 0 && PathState.yI().ContainsKey(column))
                                                                {
                                                                        CounterColumn = (int)PathState.yI().J(column);
                                                                }
                                                        }
                                                        else
                                                        {
                                                                PathState.s(indexPath, IndexSuffix, StringHelper2.Ny(Counters[1]));

                                                                if (CounterColumn < 0 && PathState.yI().ContainsKey(IndexSuffix))
                                                                {
                                                                        CounterColumn = (int)PathState.yI().J(IndexSuffix);
                                                                }
                                                        }
                                                }
                                                else
                                                {
                                                        // Failing a length match, the text before the path's
                                                        // last '/' plus "/" + JsonHandlerBase.k is compared
                                                        // with PathState.yp(); for "/a/b/c" that is "/a/b" +
                                                        // "/" + JsonHandlerBase.k. On a match, the same two
                                                        // columns are written under that parent path.
                                                        string parentPath = StringHelper.g(path, 0, path.LastIndexOf("/")) + "/" + JsonHandlerBase.k;

                                                        if (PathState.yp().Equals(parentPath))
                                                        {
                                                                if (!StringHelper2.No(CounterPrefix))
                                                                {
                                                                        string prefixPath = PathState.yp() + "/" + CounterPrefix + IndexSuffix;

                                                                        if (PathValues.ContainsKey(prefixPath))
                                                                        {
                                                                                PathState.s(prefixPath, (string)PathValues.J(prefixPath), StringHelper2.Ny(Counters[0]));
                                                                        }
                                                                        else
                                                                        {
                                                                                PathState.s(prefixPath, CounterPrefix + IndexSuffix, StringHelper2.Ny(Counters[0]));
                                                                        }
                                                                }

                                                                Counters[1]++;

                                                                string indexPath = parentPath + "/" + IndexSuffix;

                                                                if (PathValues.ContainsKey(indexPath))
                                                                {
                                                                        string column = (string)PathValues.J(indexPath);

                                                                        PathState.s(indexPath, column, StringHelper2.Ny(Counters[1]));

                                                                        if (CounterColumn < 0 && PathState.yI().ContainsKey(column))
                                                                        {
                                                                                CounterColumn = (int)PathState.yI().J(column);
                                                                        }
                                                                }
                                                                else
                                                                {
                                                                        PathState.s(indexPath, IndexSuffix, StringHelper2.Ny(Counters[1]));

                                                                        if (CounterColumn < 0 && PathState.yI().ContainsKey(IndexSuffix))
                                                                        {
                                                                                CounterColumn = (int)PathState.yI().J(IndexSuffix);
                                                                        }
                                                                }
                                                        }
                                                }
                                        }
                                }
                                else if (Mode == 1)
                                {
                                        // Mode 1 keeps one counter per PathState.yp() value. It
                                        // starts at 0 and is incremented before each write, so the
                                        // first entry under a path writes 1.
                                        int slot;

                                        if (!CounterSlots.ContainsKey(PathState.yp()))
                                        {
                                                // A new path takes slot CounterSlots.i(); if that
                                                // reaches Counters.Length, both arrays are grown
                                                // before use.
                                                slot = CounterSlots.i();
                                                if (slot >= Counters.Length)
                                                {
                                                        GrowCounters();
                                                }

                                                CounterSlots.x(PathState.yp(), slot);

                                                Counters[slot] = 0;
                                                // The default column name is the KeyNameFormatter.Y
                                                // form of the path, then NameSeparator, then
                                                // IndexSuffix. With named paths, if an earlier slot
                                                // already holds that name, the KeyNameFormatter.W
                                                // form with true is used instead.
                                                CounterNames[slot] = KeyNameFormatter.Y(PathState.yp(), NameSeparator, base.HasNamedPaths) + NameSeparator + IndexSuffix;

                                                if (base.HasNamedPaths)
                                                {
                                                        for (int other = slot - 1; other >= 0; other--)
                                                        {
                                                                if (CounterNames[slot].Equals(CounterNames[other]))
                                                                {
                                                                        CounterNames[slot] = KeyNameFormatter.W(PathState.yp(), NameSeparator, base.HasNamedPaths, true) + NameSeparator + IndexSuffix;
                                                                        break;
                                                                }
                                                        }
                                                }
                                        }
                                        else
                                        {
                                                slot = CounterSlots.v(PathState.yp());
                                        }

                                        Counters[slot]++;

                                        string indexPath;

                                        // The counter path is PathState.yp() + "/" + IndexSuffix
                                        // for a listed named path, and the resolved ArrayPath +
                                        // "/" + IndexSuffix otherwise. A PathValues entry for that
                                        // path overrides the default column name.
                                        if (base.HasNamedPaths && NamedPaths.Contains(PathState.yp()))
                                        {
                                                indexPath = PathState.yp() + "/" + IndexSuffix;
                                        }
                                        else
                                        {
                                                indexPath = PathResolver.O(ArrayPath) + "/" + IndexSuffix;
                                        }

                                        if (PathValues.ContainsKey(indexPath))
                                        {
                                                PathState.s(indexPath, (string)PathValues.J(indexPath), StringHelper2.Ny(Counters[slot]));
                                        }
                                        else
                                        {
                                                PathState.s(indexPath, CounterNames[slot], StringHelper2.Ny(Counters[slot]));
                                        }
                                }
                        }
                }

                /// <summary>
                /// Doubles both arrays together and copies the first CounterSlots.i() entries, so
                /// existing slot indexes stay valid; with 4 slots the arrays become 8 long.
                /// </summary>
                private void GrowCounters()
                {
                        int size = Counters.Length * 2;
                        int[] counters = new int[size];
                        string[] names = new string[size];

                        for (int i = 0; i < CounterSlots.i(); i++)
                        {
                                counters[i] = Counters[i];
                                names[i] = CounterNames[i];
                        }

                        Counters = counters;
                        CounterNames = names;
                }
        }
}
