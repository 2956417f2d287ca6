/*
 * Extends JsonXmlWriter with a nameStack that follows nested key paths while names are read, so
 * that when an array or object closes, the key held on the stack can be resolved to a mapped name
 * and written through alf. WriteName pushes candidate paths taken from the relative path v, from
 * recoveredNames or from the scanned akw keys. CloseNode remembers the closed name, EndName
 * resolves the stack on "]" or "}", and WriteValue either records array-closing keys or strikes
 * written keys out of pendingKeys. CloseNode, WriteName and EndName return at once while akr holds
 * an exception, and they store any exception they catch in akr instead of throwing.
 */
using System;

namespace DataProviderCore
{
    internal class JsonXmlArrayWriter : JsonXmlWriter
    {
        private bool alwaysResolve = false;
        private bool holdPendingKeys = false;
        private bool checkRecordStart = false;
        private bool useRecoveredNames = false;
        private bool pendingRelative = false;
        /// <summary>
        /// Copy of the scanned akw keys, each with an empty value, which WriteValue removes as they
        /// are written; PushKeyPath sets it to null whenever it pushes a key, and after that
        /// WriteValue stops removing entries even though hasPendingKeys can stay true.
        /// </summary>
        private NameMap pendingKeys = null;
        private NameStack nameStack = new NameStack();
        /// <summary>
        /// Set by CloseNode only while nameStack.V() is false; EndName hands it to nameStack.O and
        /// clears it in its finally block.
        /// </summary>
        private string closedName = null;
        /// <summary>
        /// Defaults to true, so ResetState keeps pendingKeys and hasPendingKeys across resets
        /// unless this is turned off.
        /// </summary>
        private bool keepPendingOnReset = true;
        private bool hasPendingKeys = false;
        private bool resolveMainPath = false;
        private bool resolveCurrentPath = false;
        /// <summary>
        /// Must be non-null whenever useRecoveredNames is true, because WriteName (through
        /// PushRecoveredPath) and EndName call ContainsKey on it with no null check.
        /// </summary>
        private NameMap recoveredNames = null;
        /// <summary>
        /// Set in EndName and reset in that call's finally block, so only a WriteValue reached
        /// while base.EndName is running can see it true.
        /// </summary>
        internal bool ValueRecorded = false;

        public JsonXmlArrayWriter(ConverterContext context) :
            base(context)
        {
        }

        public override void ResetState(NodeNameArgs<string> args)
        {
            base.ResetState(args);

            if (!this.keepPendingOnReset)
            {
                this.hasPendingKeys = false;
                if (this.pendingKeys != null)
                {
                    this.pendingKeys.Clear();
                    this.pendingKeys = null;
                }
            }
        }

        /// <summary>
        /// Same signature as JsonXmlWriter.ResolveKeys, but that method is not virtual, so this one
        /// hides it: calls made inside the base class, such as its CloseNode(), still reach the
        /// base version, and this one only passes the flag to nameStack.e.
        /// </summary>
        public void ResolveKeys(bool enabled)
        {
            this.nameStack.e(enabled);
        }

        public override void ScanKeys(NameMap keys)
        {
            base.ScanKeys(keys);

            // When n is false only hasPendingKeys is cleared; an earlier pendingKeys map is left
            // as it was.
            if (base.n)
            {
                this.pendingKeys = new NameMap(this.akw.D());
                JsonIterator iterator = this.akw.U();
                while (iterator.QG())
                {
                    this.pendingKeys.k((string)iterator.dZ(), "");
                }
                this.hasPendingKeys = true;
            }
            else
            {
                this.hasPendingKeys = false;
            }
        }

        public override void CloseNode(string name)
        {
            if (this.akr != null)
            {
                return;
            }

            base.CloseNode(name);

            try
            {
                // closedName is recorded only while nameStack.V() is false, the same test EndName
                // uses before it consumes the name.
                if (!this.nameStack.V())
                {
                    this.closedName = name;
                }
            }
            catch (Exception ex)
            {
                this.akr = ex;
            }
        }

        public override void WriteName(string name)
        {
            if (this.akr != null)
            {
                return;
            }

            base.WriteName(name);

            name = this.Dl(name);

            string currentKey = this.ali.ToString();

            // Relative-path case: when y is false, v is non-empty and the current key matches v
            // under PathBuilder.r, the key goes straight onto nameStack and pendingRelative makes
            // EndName store the stack's N() into F instead of writing a column.
            if (!this.y
                && base.v.L() > 0
                && (base.b || this.g)
                && PathBuilder.r(base.v, currentKey))
            {
                this.nameStack.k(currentKey);
                this.hasPendingKeys = true;
                this.pendingRelative = true;
            }
            else
            {
                // Outside the relative case, nothing is pushed unless alf.m() holds or
                // alwaysResolve is set.
                if (!this.alf.m() && !this.alwaysResolve)
                {
                    return;
                }

                // With b set, a key whose length equals alf.D() is skipped unless KeyHelper.X
                // accepts the last alq entry.
                if (base.b && this.ali.H() == this.alf.D().Length && !KeyHelper.X(this.alq, this.alq.K() - 1))
                {
                    return;
                }
            }

            // Record start requires checkRecordStart and ali.e(alf.D()); it lets the push helpers
            // call nameStack.A() on a matching top before pushing.
            bool isRecordStart = this.checkRecordStart && this.ali.e(this.alf.D());

            try
            {
                if (base.b || this.g)
                {
                    string currentValue = this.ali.ToString();

                    if (this.useRecoveredNames)
                    {
                        this.PushRecoveredPath(currentValue, isRecordStart);

                        if (this.resolveMainPath)
                        {
                            this.PushRecoveredPath(this.MainPath.ToString(), false);

                            // The last alq entry is pushed onto MainPath only long enough to build
                            // the extended path, then t() removes it, so MainPath is unchanged
                            // afterwards.
                            if (this.resolveCurrentPath)
                            {
                                this.MainPath.B(this.alq.o(this.alq.K() - 1));
                                this.PushRecoveredPath(this.MainPath.ToString(), false);
                                this.MainPath.t();
                            }
                        }

                        this.MarkParent();
                    }

                    // Both lookups may push onto the stack; MarkParent runs after each so the
                    // parent entry (alq.K() - 2) is attached to whatever ends on top.
                    if (this.hasPendingKeys)
                    {
                        this.PushKeyPath(currentValue, isRecordStart);
                        this.MarkParent();
                    }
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
                // Resolution happens only when nameStack.V() is false; otherwise the name goes
                // straight to base.EndName.
                if (!this.nameStack.V())
                {
                    if (mapped.Equals("]"))
                    {
                        this.nameStack.k();

                        if (this.nameStack.L())
                        {
                            // Lookup order for the resolved top key: pending relative path first
                            // (stored in F), then recoveredNames, then akw; the matching mapped
                            // name and nameStack.N() go to alf.D.
                            if (this.pendingRelative && PathBuilder.r(base.v, this.nameStack.j()))
                            {
                                this.F = this.nameStack.N();
                                this.pendingRelative = false;
                            }
                            else if (this.useRecoveredNames && this.recoveredNames.ContainsKey(this.nameStack.j()))
                            {
                                this.alf.D(this.nameStack.j(), (string)this.recoveredNames.q(this.nameStack.j()), this.nameStack.N());
                            }
                            else
                            {
                                this.alf.D(this.nameStack.j(), (string)this.akw.q(this.nameStack.j()), this.nameStack.N());
                            }

                            this.nameStack.A();
                            // Only the "]" branch clears aln; the "}" branch below differs from it
                            // only in calling nameStack.X() instead of nameStack.k().
                            this.aln = false;
                        }
                    }
                    else if (mapped.Equals("}"))
                    {
                        this.nameStack.X();

                        if (this.nameStack.L())
                        {
                            if (this.pendingRelative && PathBuilder.r(base.v, this.nameStack.j()))
                            {
                                this.F = this.nameStack.N();
                                this.pendingRelative = false;
                            }
                            else if (this.useRecoveredNames && this.recoveredNames.ContainsKey(this.nameStack.j()))
                            {
                                this.alf.D(this.nameStack.j(), (string)this.recoveredNames.q(this.nameStack.j()), this.nameStack.N());
                            }
                            else
                            {
                                this.alf.D(this.nameStack.j(), (string)this.akw.q(this.nameStack.j()), this.nameStack.N());
                            }

                            this.nameStack.A();
                        }
                    }
                    else if (StringUtil.xf(mapped) || (this.alq.U() != 0 && this.alq.U() != 1))
                    {
                        if (!this.nameStack.L())
                        {
                            this.nameStack.O(mapped, this.closedName);
                            this.ValueRecorded = true;
                        }
                    }
                }

                base.EndName(name);
            }
            catch (Exception ex)
            {
                this.akr = ex;
            }
            finally
            {
                this.closedName = null;
                this.ValueRecorded = false;
            }
        }

        protected internal override void WriteValue(string value)
        {
            // ValueRecorded plus an xf-accepted value means this call comes from within EndName;
            // the value is then either recorded under array-closing keys or passed on.
            if (this.ValueRecorded && StringUtil.xf(value))
            {
                // Same array-closing lookup as in JsonXmlWriter.WriteValue, but ArrayPath is
                // checked without the UseArrayPath test and base.WriteValue is not called.
                if (this.hasPendingKeys && this.ClosesArray)
                {
                    int index = this.alq.K() - 1;
                    this.MainPath.B(this.alq.o(index));
                    string mainKey = this.MainPath.ToString();
                    this.MainPath.t();
                    if (this.akw.ContainsKey(mainKey))
                    {
                        this.alf.D(mainKey, (string)this.akw.q(mainKey), this.alg);
                    }

                    index = this.alq.K() - 1;
                    this.ArrayPath.B(this.alq.o(index));
                    string arrayKey = this.ArrayPath.ToString();
                    this.ArrayPath.t();
                    if (this.akw.ContainsKey(arrayKey))
                    {
                        this.alf.D(arrayKey, (string)this.akw.q(arrayKey), this.alg);
                    }
                }
                else if (this.recoveredNames != null && !this.recoveredNames.ContainsKey(this.MainPath.ToString()))
                {
                    base.WriteValue(value);
                }
            }
            else
            {
                // Each written key (current, and main and array paths for array keys) is struck
                // out of pendingKeys; once the map is empty both it and hasPendingKeys are
                // cleared, so later values skip this bookkeeping.
                if (this.hasPendingKeys && !this.holdPendingKeys && this.pendingKeys != null && this.pendingKeys.D() > 0)
                {
                    string currentKey = this.ali.ToString();
                    if (this.pendingKeys.ContainsKey(currentKey))
                    {
                        this.pendingKeys.Remove(currentKey);
                    }

                    if (this.IsArray)
                    {
                        string mainKey = this.MainPath.ToString();
                        if (this.pendingKeys.ContainsKey(mainKey))
                        {
                            this.pendingKeys.Remove(mainKey);
                        }

                        string arrayKey = this.ArrayPath.ToString();
                        if (this.pendingKeys.ContainsKey(arrayKey))
                        {
                            this.pendingKeys.Remove(arrayKey);
                        }
                    }

                    if (this.pendingKeys.D() == 0)
                    {
                        this.pendingKeys = null;
                        this.hasPendingKeys = false;
                    }
                }

                base.WriteValue(value);
            }
        }

        /// <summary>
        /// Pushes key onto nameStack when akw maps it directly, or the key + "/" + KeyHelper.akp
        /// form under the conditions below; for array keys it then also pushes the MainPath and
        /// ArrayPath keys when akw maps them and PathBuilder.t does not relate them to the top.
        /// </summary>
        private void PushKeyPath(string key, bool isRecordStart)
        {
            if (this.akw.ContainsKey(key))
            {
                // A key already a prefix of the top entry is not pushed again unless a record
                // starts.
                bool isNewPath = this.nameStack.V() || !this.nameStack.j().StartsWith(key);
                if (isNewPath || isRecordStart)
                {
                    if (isRecordStart && !this.nameStack.V() && this.ali.e(this.nameStack.j()))
                    {
                        this.nameStack.A();
                    }
                    this.nameStack.k(key);
                    // Dropping pendingKeys here stops WriteValue from removing written keys for
                    // the rest of the record.
                    this.pendingKeys = null;
                }
            }
            else if ((isRecordStart || this.nameStack.V())
                && (this.g || KeyHelper.X(this.alq, this.alq.K() - 1))
                && this.akw.ContainsKey(key + "/" + KeyHelper.akp))
            {
                // Fallback: when akw lacks key itself but maps key + "/" + KeyHelper.akp, that
                // longer key is pushed instead, provided a record starts or nameStack.V() holds,
                // and g or KeyHelper.X accepts the last alq entry.
                key = key + "/" + KeyHelper.akp;
                if (isRecordStart && !this.nameStack.V() && PathBuilder.t(key, this.nameStack.j()))
                {
                    this.nameStack.A();
                }
                this.nameStack.k(key);
                this.pendingKeys = null;
            }

            if (this.IsArray)
            {
                string mainKey = this.MainPath.ToString();
                if (this.akw.ContainsKey(mainKey))
                {
                    if (this.nameStack.V() || !PathBuilder.t(this.nameStack.j(), mainKey))
                    {
                        this.nameStack.k(mainKey);
                        this.pendingKeys = null;
                    }
                }

                string arrayKey = this.ArrayPath.ToString();
                if (this.akw.ContainsKey(arrayKey))
                {
                    if (this.nameStack.V() || !PathBuilder.t(this.nameStack.j(), arrayKey))
                    {
                        this.nameStack.k(arrayKey);
                        this.pendingKeys = null;
                    }
                }
            }
        }

        /// <summary>
        /// Attaches the parent entry, X(alq.K() - 2, null), to the stack through j when b is set or
        /// through t when g is set; does nothing when nameStack.V() holds.
        /// </summary>
        private void MarkParent()
        {
            if (this.nameStack.V())
            {
                return;
            }

            if (base.b)
            {
                this.nameStack.j(this.X(this.alq.K() - 2, null));
            }
            else if (this.g)
            {
                this.nameStack.t(this.X(this.alq.K() - 2, null));
            }
        }

        /// <summary>
        /// Pushes path only if recoveredNames maps it and PathBuilder.t does not relate the current
        /// top to it; on a record start a top matching ali.e is first removed with A().
        /// </summary>
        private void PushRecoveredPath(string path, bool isRecordStart)
        {
            if (this.recoveredNames.ContainsKey(path))
            {
                if (this.nameStack.V() || !PathBuilder.t(this.nameStack.j(), path))
                {
                    if (isRecordStart && !this.nameStack.V() && this.ali.e(this.nameStack.j()))
                    {
                        this.nameStack.A();
                    }
                    this.nameStack.k(path);
                }
            }
        }
    }
}
