/*
 * Streams JSON into Builder while keeping Path, and optionally IndexPath, in step with each
 * element, so that values can be matched against ScalarValues keys that contain array positions
 * and can receive generated id columns. HandleStartElement and HandleEndElement update both paths.
 * EmitValue tries the keys with trailing ']' and the indexed keys first, then the named-value
 * path, writing hits through Builder.W. When UseIndexing is set, each object start reaches
 * AddIndexedKeys, which writes counter values according to Mode. FlushRecord loops while
 * Builder.l() holds, sending each row to Sink or Context.Jo(); in Mode 2 it can hold rows back,
 * and it emits one row flagged @isoutervalue when none went out.
 */
using System;

namespace ProviderMetadata
{
    internal class JsonStreamIndexed : JsonStream
    {
        protected internal JsonPath Path;
        protected internal TextBuilder PathKeys;
        protected internal JsonPath IndexPath;
        protected internal TextBuilder IndexKeys;
        /// <summary>
        /// Set by SetScalarValues when a key has '[' after its first character; it turns on the
        /// Path and IndexPath lookups in EmitValue.
        /// </summary>
        protected internal bool HasIndexedPath = false;
        /// <summary>
        /// Set when a key ends with ']'; it enables the lookups that add the last css index for
        /// values where StringHelper.Tm(value) holds.
        /// </summary>
        protected internal bool HasArrayClose = false;
        /// <summary>
        /// Makes each object start call OnFlushBoundary; without it, AddIndexedKeys returns at
        /// once.
        /// </summary>
        protected internal bool UseIndexing = false;
        /// <summary>
        /// Appended to paths and names for generated id values, and used alone as the column name
        /// when ScalarValues maps none.
        /// </summary>
        protected internal string IdSuffix = "_id";
        /// <summary>
        /// When true, IndexPath is updated on every start element, even while Builder.y() is false,
        /// and it is checked in EmitValue.
        /// </summary>
        protected internal bool UseIndexPath = false;
        /// <summary>
        /// In Mode 2 this is compared with the current path text length: a shorter text returns,
        /// and an equal length increments Counters[0].
        /// </summary>
        private int RootPathLength = -1;
        /// <summary>
        /// In Mode 2, when StringHelper.Tm is false for this prefix, each child id also writes a
        /// parent id named with it plus IdSuffix, and FlushRecord can hold rows back.
        /// </summary>
        private string ParentIdPrefix = null;
        /// <summary>
        /// 0 turns off AddIndexedKeys; 1 keeps one counter per Builder.O() value; 2 uses
        /// Counters[0] for parents and Counters[1] for children.
        /// </summary>
        protected internal int Mode = 0;
        private string Separator = ":";
        /// <summary>
        /// Counters and CounterKeys are parallel arrays: slot n holds the count and column name for
        /// the Builder.O() value that CounterSlots maps to n. Both start with 12 slots and double
        /// in GrowCounters.
        /// </summary>
        private int[] Counters = new int[12];
        private string[] CounterKeys = new string[12];
        private KeyedList<string, int> CounterSlots = new KeyedList<string, int>();
        /// <summary>
        /// Taken from Builder.S() the first time an id column name is found there, and kept after
        /// that; it stays -1 until then.
        /// </summary>
        private int IdColumn = -1;

        public JsonStreamIndexed(ExecutionContext context) : base(context)
        {
            Path = new JsonPath(PathOptions);
            PathKeys = Path.g();
            IndexPath = new JsonPath(PathOptions);
            IndexKeys = IndexPath.g();
        }

        public override void SetScalarValues(ElementMap values)
        {
            base.SetScalarValues(values);
            if (HasScalarValues)
            {
                EntryEnumerator entries = ScalarValues.n();
                while (entries.Ja())
                {
                    string key = (string)entries.JD();
                    // Every key is scanned. For example, /a/b[0] sets both flags, while [0] sets
                    // only HasArrayClose, because IndexOf > 0 excludes a '[' at position 0.
                    if (!HasArrayClose && key.EndsWith("]"))
                    {
                        HasArrayClose = true;
                    }
                    if (!HasIndexedPath && key.IndexOf('[') > 0)
                    {
                        HasIndexedPath = true;
                    }
                }
            }
        }

        public override void SetIgnoreCase(bool ignoreCase)
        {
            base.SetIgnoreCase(ignoreCase);
            Path.q(ignoreCase);
            IndexPath.q(ignoreCase);
        }

        public override void HandleStartElement(string name)
        {
            if (H != null)
            {
                return;
            }
            base.HandleStartElement(name);
            name = ResolveCurrentName(name);
            // IndexPath is updated before the Builder.y() check, so it follows every start; if
            // this throws, the exception goes to H and Path is left alone for this element.
            if (UseIndexPath)
            {
                try
                {
                    UpdateIndexPath(name, IsArrayStart, IsObjectStart);
                }
                catch (Exception ex)
                {
                    H = ex;
                    return;
                }
            }
            if (!Builder.y())
            {
                return;
            }
            try
            {
                UpdatePath(name, IsArrayStart, IsObjectStart);
                // Path is updated before the boundary call, so AddIndexedKeys sees the element
                // that just started.
                if (UseIndexing && IsObjectStart)
                {
                    OnFlushBoundary();
                }
            }
            catch (Exception ex)
            {
                H = ex;
            }
        }

        public override void HandleEndElement(string element)
        {
            if (H != null)
            {
                return;
            }
            string name = ResolveCurrentName(element);
            try
            {
                // An empty-named end while Path.j() is not above Builder.O().Length takes
                // UpdatePath's last branch, which calls Path.h and then Path.P with the PathStack
                // text.
                if (StringHelper.Tm(name) && Path.j() <= Builder.O().Length)
                {
                    UpdatePath(name, false, false);
                }
                // The base call runs before Path.X and IndexPath.X, so anything it reaches still
                // sees both paths including this element; empty names skip Path.X and IndexPath.X
                // altogether.
                base.HandleEndElement(element);
                if (!StringHelper.Tm(name))
                {
                    Path.X();
                    if (UseIndexPath)
                    {
                        IndexPath.X();
                    }
                }
            }
            catch (Exception ex)
            {
                H = ex;
            }
        }

        protected internal override void EmitValue(string value)
        {
            // For a value where StringHelper.Tm holds, the last css index is added to Path (and to
            // IndexPath) for one lookup each; hits are written with CurrentValue, but the method
            // carries on afterwards.
            if (HasArrayClose && StringHelper.Tm(value))
            {
                int index = css.U() - 1;
                Path.V(css.j(index));
                string key = Path.ToString();
                Path.X();
                if (ScalarValues.ContainsKey(key))
                {
                    Builder.W(key, (string)ScalarValues.t(key), CurrentValue);
                }
                if (UseIndexPath)
                {
                    IndexPath.V(css.j(index));
                    string indexKey = IndexPath.ToString();
                    IndexPath.X();
                    if (ScalarValues.ContainsKey(indexKey))
                    {
                        Builder.W(indexKey, (string)ScalarValues.t(indexKey), CurrentValue);
                    }
                }
            }
            // An indexed key that matches Path, or else IndexPath, is written and ends the method.
            // base.EmitNamedValue also runs when Path.U() (or IndexPath.U()) holds and the key
            // length differs from PathStack.j().
            if (HasIndexedPath)
            {
                string key = Path.ToString();
                if (ScalarValues.ContainsKey(key))
                {
                    Builder.W(key, (string)ScalarValues.t(key), CurrentValue);
                    if (Path.U() && key.Length != PathStack.j())
                    {
                        base.EmitNamedValue(value, true);
                    }
                    return;
                }
                if (UseIndexPath)
                {
                    string indexKey = IndexPath.ToString();
                    if (ScalarValues.ContainsKey(indexKey))
                    {
                        Builder.W(indexKey, (string)ScalarValues.t(indexKey), CurrentValue);
                        if (IndexPath.U() && indexKey.Length != PathStack.j())
                        {
                            base.EmitNamedValue(value, true);
                        }
                        return;
                    }
                }
            }
            // Values under object keys go only to base.EmitValue; other named values are written
            // under the Path text unless ScalarValues already maps that key.
            if (UseNamedValues && Builder.y())
            {
                if (HasObjectKeys && ObjectKeys.Contains(Builder.O()))
                {
                    base.EmitValue(value);
                    return;
                }
                string key = Path.ToString();
                if (!(HasScalarValues && ScalarValues.ContainsKey(key)))
                {
                    Builder.O(key, CurrentValue);
                }
            }
            // Every path through this method that does not return above ends here.
            base.EmitNamedValue(value, true);
        }

        protected internal override void FlushRecord()
        {
            bool emitted = false;
            ArrayValue outerRow = null;
            // Each pass calls RequestNextPage, builds a row from Builder.R() and Builder.S(), and
            // sends it to Sink.TT, or to Context.Jo() when Sink is null.
            while (Builder.l())
            {
                RequestNextPage();
                OperationContext row = Context.Lx();
                row.aE(true);
                row.aa(Builder.R());
                row.aD(Builder.S());
                // && binds tighter than ||, so rows are held back only in Mode 2 with
                // ParentIdPrefix set and IdColumn either negative or pointing at a cell where
                // StringHelper.Tm holds. For example, Mode 2 with a prefix set and IdColumn -1
                // holds back every row.
                bool emitRow = Mode != 2 || StringHelper.Tm(ParentIdPrefix) || IdColumn >= 0 && !StringHelper.Tm(row.ar(IdColumn));
                if (emitRow)
                {
                    emitted = true;
                    if (Sink == null)
                    {
                        Context.Jo();
                    }
                    else
                    {
                        Sink.TT(Context);
                    }
                }
                else
                {
                    // The last held-back row is kept so that the outer-value row can reuse its
                    // cells.
                    outerRow = row.JF() as ArrayValue;
                }
            }
            // One extra row is emitted only when no row went out and both RootFlushed and
            // EmitOuterValue are set.
            if (!emitted && RootFlushed && EmitOuterValue)
            {
                OperationContext row = Context.Lx();
                row.aE(true);
                if (outerRow != null)
                {
                    ElementMap columns = Builder.S();
                    int column;
                    // The @isoutervalue column keeps its position once registered; a new one takes
                    // the value columns.i() had before the name was added.
                    if (columns.ContainsKey("@isoutervalue"))
                    {
                        column = (int)columns.t("@isoutervalue");
                    }
                    else
                    {
                        column = columns.i();
                        columns.V("@isoutervalue", columns.i());
                    }
                    // The row is padded with nulls until outerRow.O() exceeds column, so g can set
                    // that cell to "true".
                    while (outerRow.O() <= column)
                    {
                        outerRow.Add(null);
                    }
                    outerRow.g(column, "true");
                    row.aa(outerRow);
                }
                else
                {
                    // Without a held-back row, the flag goes through Builder under the fixed path
                    // /json/@isoutervalue, and Builder.V() runs before the row is read.
                    Builder.W("/json/@isoutervalue", "@isoutervalue", "true");
                    Builder.V();
                    row.aa(Builder.R());
                }
                row.aD(Builder.S());
                if (Sink == null)
                {
                    Context.Jo();
                }
                else
                {
                    Sink.TT(Context);
                }
            }
        }

        /// <summary>
        /// Past Builder.O().Length, a container start adds its parent's index when css entry U()-2
        /// is '[' and calls Path.f() otherwise, while a scalar name is added with Path.e.
        /// Otherwise, an array start where PathHelper.V holds on the last css entry takes the same
        /// parent step, and anything else rebuilds Path from PathStack through Path.h and Path.P.
        /// </summary>
        private void UpdatePath(string name, bool isArray, bool isObject)
        {
            if (Path.j() > Builder.O().Length)
            {
                if (isArray || isObject)
                {
                    int parent = css.U() - 2;
                    if (css.LT(parent).Equals("["))
                    {
                        Path.V(css.j(parent));
                    }
                    else
                    {
                        Path.f();
                    }
                }
                else
                {
                    Path.e(name);
                }
            }
            else if (isArray && PathHelper.V(css, css.U() - 1))
            {
                int parent = css.U() - 2;
                if (css.LT(parent).Equals("["))
                {
                    Path.V(css.j(parent));
                }
                else
                {
                    Path.f();
                }
            }
            else
            {
                Path.h();
                Path.P(PathStack.ToString());
            }
        }

        /// <summary>
        /// Every container start takes the parent step: the index of css entry U()-2 when that
        /// entry is '[', and IndexPath.f() otherwise. Scalar names go through IndexPath.e, and
        /// unlike UpdatePath there is no Builder.O().Length test.
        /// </summary>
        private void UpdateIndexPath(string name, bool isArray, bool isObject)
        {
            if (isArray && PathHelper.V(css, css.U() - 1))
            {
                int parent = css.U() - 2;
                if (css.LT(parent).Equals("["))
                {
                    IndexPath.V(css.j(parent));
                }
                else
                {
                    IndexPath.f();
                }
            }
            else if (isArray || isObject)
            {
                int parent = css.U() - 2;
                if (css.LT(parent).Equals("["))
                {
                    IndexPath.V(css.j(parent));
                }
                else
                {
                    IndexPath.f();
                }
            }
            else
            {
                IndexPath.e(name);
            }
        }

        protected internal override void OnFlushBoundary()
        {
            // Passing closing as false means Mode 2 compares the text length without the extra 2
            // that closing adds.
            this.AddIndexedKeys(false);
        }

        protected internal void AddIndexedKeys(bool closing)
        {
            if (!UseIndexing || Mode == 0)
            {
                return;
            }
            // Only the element at Builder.O().Length, or a Builder.O() listed in ObjectKeys, gets
            // ids.
            if (Path.j() != Builder.O().Length && (!HasObjectKeys || !ObjectKeys.Contains(Builder.O())))
            {
                return;
            }
            if (Mode == 2)
            {
                // When Path.j() is 0 and object keys exist, PathStack supplies the text.
                JsonPath current = Path.j() == 0 && HasObjectKeys ? PathStack : Path;
                string text = current.ToString();
                int length = text.Length;
                // A shorter text than RootPathLength is ignored, and a text of exactly that length
                // counts one more parent in Counters[0].
                if (length < RootPathLength)
                {
                    return;
                }
                if (length == RootPathLength)
                {
                    Counters[0]++;
                }
                else if (text.Length + (closing ? 2 : 0) == Builder.O().Length)
                {
                    // The parent id name comes from ScalarValues when that key is mapped, and is
                    // ParentIdPrefix plus IdSuffix otherwise; its value is StringHelper.AZ of
                    // Counters[0].
                    if (!StringHelper.Tm(ParentIdPrefix))
                    {
                        current.e(ParentIdPrefix + IdSuffix);
                        string parentKey = current.ToString();
                        current.X();
                        if (ScalarValues.ContainsKey(parentKey))
                        {
                            Builder.W(parentKey, (string)ScalarValues.t(parentKey), StringHelper.AZ(Counters[0]));
                        }
                        else
                        {
                            Builder.W(parentKey, ParentIdPrefix + IdSuffix, StringHelper.AZ(Counters[0]));
                        }
                    }
                    Counters[1]++;
                    // The id key is read between current.e(IdSuffix) and current.X(). Its column
                    // is the ScalarValues name or IdSuffix, and IdColumn is taken from Builder.S()
                    // the first time that name is present.
                    current.e(IdSuffix);
                    string idKey = current.ToString();
                    current.X();
                    if (ScalarValues.ContainsKey(idKey))
                    {
                        string column = (string)ScalarValues.t(idKey);
                        Builder.W(idKey, column, StringHelper.AZ(Counters[1]));
                        if (IdColumn < 0 && Builder.S().ContainsKey(column))
                        {
                            IdColumn = (int)Builder.S().t(column);
                        }
                    }
                    else
                    {
                        Builder.W(idKey, IdSuffix, StringHelper.AZ(Counters[1]));
                        if (IdColumn < 0 && Builder.S().ContainsKey(IdSuffix))
                        {
                            IdColumn = (int)Builder.S().t(IdSuffix);
                        }
                    }
                }
                else
                {
                    // Otherwise, the text goes through JsonPath.P, and the keys are built under
                    // Builder.O() and that result, with JsonPath.K applied to each name using
                    // IgnoreCase.
                    string parentPath = JsonPath.P(text, IgnoreCase);
                    if (JsonPath.e(Builder.O(), parentPath))
                    {
                        if (!StringHelper.Tm(ParentIdPrefix))
                        {
                            string parentKey = Builder.O() + "/" + JsonPath.K(ParentIdPrefix + IdSuffix, IgnoreCase);
                            if (ScalarValues.ContainsKey(parentKey))
                            {
                                Builder.W(parentKey, (string)ScalarValues.t(parentKey), StringHelper.AZ(Counters[0]));
                            }
                            else
                            {
                                Builder.W(parentKey, ParentIdPrefix + IdSuffix, StringHelper.AZ(Counters[0]));
                            }
                        }
                        Counters[1]++;
                        string idKey = parentPath + "/" + JsonPath.K(IdSuffix, IgnoreCase);
                        if (ScalarValues.ContainsKey(idKey))
                        {
                            string column = (string)ScalarValues.t(idKey);
                            Builder.W(idKey, column, StringHelper.AZ(Counters[1]));
                            if (IdColumn < 0 && Builder.S().ContainsKey(column))
                            {
                                IdColumn = (int)Builder.S().t(column);
                            }
                        }
                        else
                        {
                            Builder.W(idKey, IdSuffix, StringHelper.AZ(Counters[1]));
                            if (IdColumn < 0 && Builder.S().ContainsKey(IdSuffix))
                            {
                                IdColumn = (int)Builder.S().t(IdSuffix);
                            }
                        }
                    }
                }
            }
            else if (Mode == 1)
            {
                int slot;
                // Each distinct Builder.O() value gets a slot the first time it is seen, numbered
                // by CounterSlots.O() before the entry is added. The slot starts with counter 0
                // and a name from KeyBuilder.e, Separator and IdSuffix.
                if (!CounterSlots.ContainsKey(Builder.O()))
                {
                    slot = CounterSlots.O();
                    if (slot >= Counters.Length)
                    {
                        GrowCounters();
                    }
                    CounterSlots.A(Builder.O(), slot);
                    Counters[slot] = 0;
                    CounterKeys[slot] = KeyBuilder.e(Builder.O(), Separator, HasObjectKeys) + Separator + IdSuffix;
                    // With object keys, a name equal to an earlier slot's name is rebuilt with
                    // KeyBuilder.i and true; slots are checked from slot-1 down, stopping at the
                    // first match.
                    if (HasObjectKeys)
                    {
                        for (int other = slot - 1; other >= 0; other--)
                        {
                            if (CounterKeys[slot].Equals(CounterKeys[other]))
                            {
                                CounterKeys[slot] = KeyBuilder.i(Builder.O(), Separator, HasObjectKeys, true) + Separator + IdSuffix;
                                break;
                            }
                        }
                    }
                }
                else
                {
                    slot = CounterSlots.h(Builder.O());
                }
                // The counter rises by one per call, so the first boundary for a Builder.O() value
                // writes StringHelper.AZ(1) and the next writes StringHelper.AZ(2).
                Counters[slot]++;
                string idKey;
                // Object-key paths use Builder.O() plus '/' and IdSuffix; other paths read Path
                // with IdSuffix added between Path.e and Path.X.
                if (HasObjectKeys && ObjectKeys.Contains(Builder.O()))
                {
                    idKey = Builder.O() + "/" + IdSuffix;
                }
                else
                {
                    Path.e(IdSuffix);
                    idKey = Path.ToString();
                    Path.X();
                }
                // A name mapped in ScalarValues takes precedence over the slot's generated name.
                if (ScalarValues.ContainsKey(idKey))
                {
                    Builder.W(idKey, (string)ScalarValues.t(idKey), StringHelper.AZ(Counters[slot]));
                }
                else
                {
                    Builder.W(idKey, CounterKeys[slot], StringHelper.AZ(Counters[slot]));
                }
            }
        }

        /// <summary>
        /// This is called before the new slot is registered, so CounterSlots.O() equals the new
        /// slot and every existing slot is copied. For example, slot 12 grows both arrays from 12
        /// to 24 and copies slots 0 to 11.
        /// </summary>
        private void GrowCounters()
        {
            int size = Counters.Length * 2;
            int[] counters = new int[size];
            string[] keys = new string[size];
            for (int index = 0; index < CounterSlots.O(); index++)
            {
                counters[index] = Counters[index];
                keys[index] = CounterKeys[index];
            }
            Counters = counters;
            CounterKeys = keys;
        }
    }
}
