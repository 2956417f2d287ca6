/*
 * Turns the names and values of a JSON stream into rows: WriteName and EndName keep MainPath (and
 * ArrayPath when UseArrayPath is set) in step with the current key, and WriteValue looks those
 * paths up in akw to store each value under its mapped column through alf. ScanKeys sets IsArray
 * and ClosesArray from the scanned keys, and these decide whether array-indexed paths are tried.
 * When WritesValue is set and Mode is 1 or 2, ResolveKeys adds generated id columns (IdKeyName,
 * default "_id") with running counters. EmitNodes drains the rows held by alf into nodes and, if
 * none was emitted, writes one extra row flagged with "@isoutervalue".
 */
using System;

namespace DataProviderCore
{
    internal class JsonXmlWriter : JsonWriterBase
    {
        protected internal PathBuilder MainPath;
        protected internal PathCursor MainCursor;
        protected internal PathBuilder ArrayPath;
        protected internal PathCursor ArrayCursor;
        /// <summary>
        /// Set by ScanKeys when any scanned key has "[" after its first character; never reset
        /// there.
        /// </summary>
        protected internal bool IsArray = false;
        /// <summary>
        /// Set by ScanKeys when any scanned key ends with "]"; never reset there.
        /// </summary>
        protected internal bool ClosesArray = false;
        protected internal bool WritesValue = false;
        protected internal string IdKeyName = "_id";
        protected internal bool UseArrayPath = false;

        /// <summary>
        /// Length of the first key seen by Mode 2 in ResolveKeys; later keys of that length count
        /// parents and shorter ones are ignored.
        /// </summary>
        private int baseKeyLength = -1;
        private string parentKeyName = null;
        /// <summary>
        /// 0 disables generated ids; 1 keeps one counter per distinct alf.D() path; 2 numbers
        /// parent and child rows with counters[0] and counters[1].
        /// </summary>
        protected internal int Mode = 0;
        private string separator = ":";
        /// <summary>
        /// In Mode 1 each slot belongs to one alf.D() path listed in pathIndexes, with the matching
        /// id column name in idNames; GrowCounters doubles both arrays together.
        /// </summary>
        private int[] counters = new int[12];
        private string[] idNames = new string[12];
        private ContextVariableMap<string, int> pathIndexes = new ContextVariableMap<string, int>();
        /// <summary>
        /// Column position of the id in alf.U(), found on the first id write; EmitNodes uses it to
        /// hold back rows whose id cell StringUtil.xf accepts.
        /// </summary>
        private int idColumnIndex = -1;

        public JsonXmlWriter(ConverterContext context)
            : base(context)
        {
            this.MainPath = new PathBuilder(this.alh);
            this.MainCursor = this.MainPath.j();
            this.ArrayPath = new PathBuilder(this.alh);
            this.ArrayCursor = this.ArrayPath.j();
        }

        /// <summary>
        /// The flags are only ever turned on here, so keys from an earlier scan keep them set.
        /// </summary>
        public override void ScanKeys(NameMap keys)
        {
            base.ScanKeys(keys);

            if (this.n)
            {
                JsonIterator iterator = this.akw.U();
                while (iterator.QG())
                {
                    string key = (string)iterator.dZ();
                    if (!this.ClosesArray && key.EndsWith("]"))
                    {
                        this.ClosesArray = true;
                    }
                    if (!this.IsArray && key.IndexOf('[') > 0)
                    {
                        this.IsArray = true;
                    }
                }
            }
        }

        public override void SetActive(bool active)
        {
            base.SetActive(active);

            this.MainPath.V(active);
            this.ArrayPath.V(active);
        }

        public override void WriteName(string name)
        {
            if (this.akr != null)
            {
                return;
            }

            base.WriteName(name);
            name = this.Dl(name);

            // ArrayPath is updated before MainPath; if that update throws, the error is stored and
            // MainPath is left untouched for this name.
            if (this.UseArrayPath)
            {
                try
                {
                    this.SaveArrayPath(name, base.b, this.g);
                }
                catch (Exception ex)
                {
                    this.akr = ex;
                    return;
                }
            }

            if (!this.alf.m())
            {
                return;
            }
            try
            {
                this.SaveMainPath(name, base.b, this.g);

                // With WritesValue and g set, CloseNode runs ResolveKeys(false) right after the
                // path update, so id columns are assigned at each such name.
                if (this.WritesValue && this.g)
                {
                    this.CloseNode();
                }
            }
            catch (Exception ex)
            {
                this.akr = ex;
            }
        }

        public override void EndName(string name)
        {
            if (this.akr != null)
            {
                return;
            }
            string mapped = this.Dl(name);
            try
            {
                // An xf-accepted name is folded into MainPath only while MainPath.H() does not
                // exceed the length of alf.D().
                if (StringUtil.xf(mapped) && this.MainPath.H() <= this.alf.D().Length)
                {
                    this.SaveMainPath(mapped, false, false);
                }
                base.EndName(name);
                // For other names the last path segment is popped after base.EndName, keeping
                // MainPath and ArrayPath one level shallower as the structure closes.
                if (!StringUtil.xf(mapped))
                {
                    this.MainPath.t();
                    if (this.UseArrayPath)
                    {
                        this.ArrayPath.t();
                    }
                }
            }
            catch (Exception ex)
            {
                this.akr = ex;
            }
        }

        protected internal override void WriteValue(string value)
        {
            // The last alq entry is pushed, read and popped on MainPath (and ArrayPath when
            // UseArrayPath is set), so the paths are unchanged; only keys that akw maps are
            // written through alf.D with alg.
            if (this.ClosesArray && StringUtil.xf(value))
            {
                int index = this.alq.K() - 1;
                this.MainPath.B(this.alq.o(index));
                string mainKey = this.MainPath.ToString();
                this.MainPath.t();
                if (this.akw.ContainsKey(mainKey))
                {
                    this.alf.D(mainKey, (string)this.akw.q(mainKey), this.alg);
                }

                if (this.UseArrayPath)
                {
                    this.ArrayPath.B(this.alq.o(index));
                    string arrayKey = this.ArrayPath.ToString();
                    this.ArrayPath.t();
                    if (this.akw.ContainsKey(arrayKey))
                    {
                        this.alf.D(arrayKey, (string)this.akw.q(arrayKey), this.alg);
                    }
                }
            }

            // For array keys a MainPath hit, else an ArrayPath hit, writes the value and returns;
            // base.aK is called only when the path's C() holds and the key length differs from
            // ali.H().
            if (this.IsArray)
            {
                string mainKey = this.MainPath.ToString();
                if (this.akw.ContainsKey(mainKey))
                {
                    this.alf.D(mainKey, (string)this.akw.q(mainKey), this.alg);
                    if (this.MainPath.C() && mainKey.Length != this.ali.H())
                    {
                        base.aK(value, true);
                    }
                    return;
                }

                if (this.UseArrayPath)
                {
                    string arrayKey = this.ArrayPath.ToString();
                    if (this.akw.ContainsKey(arrayKey))
                    {
                        this.alf.D(arrayKey, (string)this.akw.q(arrayKey), this.alg);
                        if (this.ArrayPath.C() && arrayKey.Length != this.ali.H())
                        {
                            base.aK(value, true);
                        }
                        return;
                    }
                }
            }

            // With akx and alf.m() set, keys in G go to base.WriteValue; otherwise a key not
            // mapped by akw (or every key when n is false) is registered through alf.U before the
            // value is passed to base.aK.
            if (this.akx && this.alf.m())
            {
                if (this.alk && this.G.Contains(this.alf.D()))
                {
                    base.WriteValue(value);
                    return;
                }

                string currentKey = this.MainPath.ToString();
                if (!this.n || !this.akw.ContainsKey(currentKey))
                {
                    this.alf.U(currentKey, this.alg);
                }
            }

            base.aK(value, true);
        }

        /// <summary>
        /// Each row alf.O() yields becomes a node sent to alr.aQ, or to alp.dF when alr is null; in
        /// Mode 2 rows without an id are held back as pendingRow instead.
        /// </summary>
        protected internal override void EmitNodes()
        {
            bool emitted = false;
            ValueList pendingRow = null;
            while (this.alf.O())
            {
                this.H();

                XmlNodeBuilder node = this.alp.dn();
                node.cJ(true);
                node.cS(this.alf.e());
                node.cl(this.alf.U());

                // A row is held back only in Mode 2 with an xf-rejected parentKeyName, and when
                // idColumnIndex is still unknown or the row's id cell passes StringUtil.xf; a
                // later held row replaces an earlier one.
                if (this.Mode == 2
                    && !StringUtil.xf(this.parentKeyName)
                    && (this.idColumnIndex < 0 || StringUtil.xf(node.cM(this.idColumnIndex))))
                {
                    pendingRow = node.dT() as ValueList;
                }
                else
                {
                    emitted = true;
                    if (this.alr == null)
                    {
                        this.alp.dF();
                    }
                    else
                    {
                        this.alr.aQ(this.alp);
                    }
                }
            }

            // If no row was emitted and both alo and ald are set, one extra row marked with
            // "@isoutervalue" = "true" is emitted.
            if (!emitted && this.alo && this.ald)
            {
                XmlNodeBuilder node = this.alp.dn();
                node.cJ(true);

                if (pendingRow != null)
                {
                    NameMap columns = this.alf.U();
                    int index;
                    // A new "@isoutervalue" column gets the next position: with 3 columns already
                    // in alf.U() it gets index 3.
                    if (columns.ContainsKey("@isoutervalue"))
                    {
                        index = (int)columns.q("@isoutervalue");
                    }
                    else
                    {
                        index = columns.D();
                        columns.k("@isoutervalue", columns.D());
                    }

                    // Adds nulls while pendingRow.q() does not exceed index; if q() starts at 2
                    // with index 3, two nulls are added before the cell at index 3 is set.
                    while (pendingRow.q() <= index)
                    {
                        pendingRow.Add((object)null);
                    }

                    pendingRow.t(index, "true");
                    node.cS(pendingRow);
                }
                else
                {
                    // With no held row the flag is added through alf.D under the fixed path
                    // "/json/@isoutervalue" and a fresh row is taken from alf.e().
                    this.alf.D("/json/@isoutervalue", "@isoutervalue", "true");
                    this.alf.H();
                    node.cS(this.alf.e());
                }

                node.cl(this.alf.U());
                if (this.alr == null)
                {
                    this.alp.dF();
                }
                else
                {
                    this.alr.aQ(this.alp);
                }
            }
        }

        /// <summary>
        /// Moves MainPath to the current name: past the alf.D() length it steps into a "[" parent
        /// (alq.K() - 2) via B, else calls P, or pushes name when both flags are false; otherwise
        /// it rebuilds from ali unless the id case applies.
        /// </summary>
        private void SaveMainPath(string name, bool isIdOutputArea, bool includeComma)
        {
            if (this.MainPath.H() > this.alf.D().Length)
            {
                if (isIdOutputArea || includeComma)
                {
                    int index = this.alq.K() - 2;
                    if (this.alq.f(index).Equals("["))
                    {
                        this.MainPath.B(this.alq.o(index));
                    }
                    else
                    {
                        this.MainPath.P();
                    }
                }
                else
                {
                    this.MainPath.k(name);
                }
            }
            else
            {
                // Within the alf.D() length only the id area, with KeyHelper.y accepting the last
                // alq entry, takes the bracket step; everything else calls f() and then C with
                // ali's text.
                if (isIdOutputArea && KeyHelper.y(this.alq, this.alq.K() - 1))
                {
                    int index = this.alq.K() - 2;
                    if (this.alq.f(index).Equals("["))
                    {
                        this.MainPath.B(this.alq.o(index));
                    }
                    else
                    {
                        this.MainPath.P();
                    }
                }
                else
                {
                    this.MainPath.f();
                    this.MainPath.C(this.ali.ToString());
                }
            }
        }

        /// <summary>
        /// Same bracket step as SaveMainPath with no alf.D() length test: either flag leads to B or
        /// P, and only when both are false is name pushed.
        /// </summary>
        private void SaveArrayPath(string name, bool isIdOutputArea, bool includeComma)
        {
            if (isIdOutputArea && KeyHelper.y(this.alq, this.alq.K() - 1))
            {
                int index = this.alq.K() - 2;
                if (this.alq.f(index).Equals("["))
                {
                    this.ArrayPath.B(this.alq.o(index));
                }
                else
                {
                    this.ArrayPath.P();
                }
            }
            else
            {
                if (isIdOutputArea || includeComma)
                {
                    int index = this.alq.K() - 2;
                    if (this.alq.f(index).Equals("["))
                    {
                        this.ArrayPath.B(this.alq.o(index));
                    }
                    else
                    {
                        this.ArrayPath.P();
                    }
                }
                else
                {
                    this.ArrayPath.k(name);
                }
            }
        }

        protected internal override void CloseNode()
        {
            this.ResolveKeys(false);
        }

        /// <summary>
        /// Adds the generated id columns for the current row; withOffset adds 2 to the key length
        /// in Mode 2's depth test.
        /// </summary>
        protected internal void ResolveKeys(bool withOffset)
        {
            if (!this.WritesValue || this.Mode == 0)
            {
                return;
            }

            // Runs only when MainPath.H() equals the length of alf.D(), or when alk is set and G
            // contains alf.D().
            if (this.MainPath.H() != this.alf.D().Length && (!this.alk || !this.G.Contains(this.alf.D())))
            {
                return;
            }

            if (this.Mode == 2)
            {
                // In Mode 2 an empty MainPath with alk set falls back to ali as the key source.
                PathBuilder keyPath = this.MainPath.H() == 0 && this.alk ? this.ali : this.MainPath;

                string currentKey = keyPath.ToString();
                int keyLength = currentKey.Length;
                if (this.baseKeyLength < 0)
                {
                    this.baseKeyLength = keyLength;
                }

                // With a first key of length 5, a later key of length 3 is ignored, one of length
                // 5 adds one to the parent counter, and longer keys are numbered as children.
                if (keyLength < this.baseKeyLength)
                {
                    return;
                }
                else if (keyLength == this.baseKeyLength)
                {
                    this.counters[0]++;
                    return;
                }

                // A child exactly one level deep (key length plus the offset equals alf.D()
                // length) gets its ids from keyPath by push, read, pop; deeper keys are handled
                // through PathBuilder.g and PathBuilder.L below.
                if ((currentKey.Length + (withOffset ? 2 : 0)) == this.alf.D().Length)
                {
                    if (!StringUtil.xf(this.parentKeyName))
                    {
                        keyPath.k(this.parentKeyName + this.IdKeyName);
                        string parentPath = keyPath.ToString();
                        keyPath.t();

                        if (this.akw.ContainsKey(parentPath))
                        {
                            this.alf.D(parentPath, (string)this.akw.q(parentPath), StringUtil.fH(this.counters[0]));
                        }
                        else
                        {
                            this.alf.D(parentPath, this.parentKeyName + this.IdKeyName, StringUtil.fH(this.counters[0]));
                        }
                    }

                    // counters[1] is incremented before being written, so the first child gets the
                    // value StringUtil.fH makes of 1; the parent id reuses counters[0].
                    this.counters[1]++;

                    keyPath.k(this.IdKeyName);
                    string idPath = keyPath.ToString();
                    keyPath.t();

                    if (this.akw.ContainsKey(idPath))
                    {
                        string mappedName = (string)this.akw.q(idPath);
                        this.alf.D(idPath, mappedName, StringUtil.fH(this.counters[1]));

                        // The id column's position is taken once, the first time alf.U() knows the
                        // mapped name.
                        if (this.idColumnIndex < 0 && this.alf.U().ContainsKey(mappedName))
                        {
                            this.idColumnIndex = (int)this.alf.U().q(mappedName);
                        }
                    }
                    else
                    {
                        this.alf.D(idPath, this.IdKeyName, StringUtil.fH(this.counters[1]));

                        if (this.idColumnIndex < 0 && this.alf.U().ContainsKey(this.IdKeyName))
                        {
                            this.idColumnIndex = (int)this.alf.U().q(this.IdKeyName);
                        }
                    }
                }
                else
                {
                    // Deeper keys are reduced with PathBuilder.g against a, and ids are written
                    // only when PathBuilder.t relates alf.D() to that result.
                    string relativePath = PathBuilder.g(currentKey, this.a);

                    if (PathBuilder.t(this.alf.D(), relativePath))
                    {
                        if (!StringUtil.xf(this.parentKeyName))
                        {
                            string parentPath = this.alf.D() + "/" + PathBuilder.L(this.parentKeyName + this.IdKeyName, this.a);

                            if (this.akw.ContainsKey(parentPath))
                            {
                                this.alf.D(parentPath, (string)this.akw.q(parentPath), StringUtil.fH(this.counters[0]));
                            }
                            else
                            {
                                this.alf.D(parentPath, this.parentKeyName + this.IdKeyName, StringUtil.fH(this.counters[0]));
                            }
                        }

                        this.counters[1]++;
                        string idPath = relativePath + "/" + PathBuilder.L(this.IdKeyName, this.a);

                        if (this.akw.ContainsKey(idPath))
                        {
                            string mappedName = (string)this.akw.q(idPath);
                            this.alf.D(idPath, mappedName, StringUtil.fH(this.counters[1]));

                            if (this.idColumnIndex < 0 && this.alf.U().ContainsKey(mappedName))
                            {
                                this.idColumnIndex = (int)this.alf.U().q(mappedName);
                            }
                        }
                        else
                        {
                            this.alf.D(idPath, this.IdKeyName, StringUtil.fH(this.counters[1]));

                            if (this.idColumnIndex < 0 && this.alf.U().ContainsKey(this.IdKeyName))
                            {
                                this.idColumnIndex = (int)this.alf.U().q(this.IdKeyName);
                            }
                        }
                    }
                }
            }
            else if (this.Mode == 1)
            {
                // Mode 1: the first time an alf.D() path is seen it gets the next slot, a zero
                // counter and a default id name; later rows reuse that slot.
                int slot;
                if (!this.pathIndexes.ContainsKey(this.alf.D()))
                {
                    slot = this.pathIndexes.X();
                    // Counters start with 12 slots; the slot for a thirteenth path is 12, so both
                    // arrays are doubled first.
                    if (slot >= this.counters.Length)
                    {
                        this.GrowCounters();
                    }

                    this.pathIndexes.D(this.alf.D(), slot);
                    this.counters[slot] = 0;
                    // Default id name is PathHelper.D's result, the ":" separator and IdKeyName.
                    this.idNames[slot] = PathHelper.D(this.alf.D(), this.separator, this.alk) + this.separator + this.IdKeyName;

                    // With alk set, a default name equal to any earlier slot's is rebuilt with
                    // PathHelper.l(..., true) so distinct paths keep distinct id columns.
                    if (this.alk)
                    {
                        int i = slot - 1;
                        while (i >= 0)
                        {
                            if (this.idNames[slot].Equals(this.idNames[i]))
                            {
                                this.idNames[slot] = PathHelper.l(this.alf.D(), this.separator, this.alk, true) + this.separator + this.IdKeyName;
                                break;
                            }

                            i = i - 1;
                        }
                    }
                }
                else
                {
                    slot = this.pathIndexes.D(this.alf.D());
                }

                // Incremented before use, so each path's first row gets the value StringUtil.fH
                // makes of 1.
                this.counters[slot]++;

                string path;

                // Paths in G (with alk set) take the id under alf.D() directly; others append
                // IdKeyName to MainPath and pop it again.
                if (this.alk && this.G.Contains(this.alf.D()))
                {
                    path = this.alf.D() + "/" + this.IdKeyName;
                }
                else
                {
                    this.MainPath.k(this.IdKeyName);
                    path = this.MainPath.ToString();
                    this.MainPath.t();
                }

                if (this.akw.ContainsKey(path))
                {
                    this.alf.D(path, (string)this.akw.q(path), StringUtil.fH(this.counters[slot]));
                }
                else
                {
                    this.alf.D(path, this.idNames[slot], StringUtil.fH(this.counters[slot]));
                }
            }
        }

        /// <summary>
        /// Doubles both arrays, for example from 12 to 24, and copies the first pathIndexes.X()
        /// entries so existing slots keep their counters and id names.
        /// </summary>
        private void GrowCounters()
        {
            int lengthTemp = this.counters.Length * 2;
            int[] countersTemp = new int[lengthTemp];
            string[] namesTemp = new string[lengthTemp];

            for (int i = 0; i < this.pathIndexes.X(); i++)
            {
                countersTemp[i] = this.counters[i];
                namesTemp[i] = this.idNames[i];
            }

            this.counters = countersTemp;
            this.idNames = namesTemp;
        }
    }
}
