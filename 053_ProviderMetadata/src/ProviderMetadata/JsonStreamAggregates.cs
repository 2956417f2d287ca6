/*
 * Extends the indexed JSON stream so that a whole array or object can be captured as one value.
 * When a container starts at a path listed in ScalarValues, or at RootPath, State is started with
 * State.t. Later starts, values and names feed State until the matching ']' or '}' makes State.P()
 * true. The result, State.K(), is then written with Builder.W under the name ScalarValues gives
 * for State.A(), or becomes NextPageToken for RootPath. SetScalarValues seeds PendingKeys and
 * IsTracking, EmitValue crosses keys off PendingKeys as plain values arrive, and an exception
 * caught by any handler is kept in H so that later events return at once.
 */
using System;

namespace ProviderMetadata
{
    internal class JsonStreamAggregates : JsonStreamIndexed
    {
        /// <summary>
        /// When true, HandleStartElement keeps going past the Builder.y() check even when that call
        /// returns false.
        /// </summary>
        private bool TrackAll = false;
        /// <summary>
        /// When true, EmitValue leaves PendingKeys untouched.
        /// </summary>
        private bool SkipPending = false;
        /// <summary>
        /// Gates the aggregate bookkeeping in HandleStartElement and the PendingKeys removal in
        /// EmitValue; it is set by SetScalarValues and on reaching RootPath, and cleared once
        /// PendingKeys empties.
        /// </summary>
        private bool IsTracking = false;
        /// <summary>
        /// True from the start of the RootPath container until its close, so that close sets
        /// NextPageToken instead of writing a column through Builder.W.
        /// </summary>
        private bool AtRootPath = false;
        /// <summary>
        /// Holds the ScalarValues keys not yet seen as plain values; it becomes null whenever an
        /// aggregate starts, which also stops the removal step in EmitValue.
        /// </summary>
        private ElementMap PendingKeys = null;
        private StreamState State = new StreamState();
        /// <summary>
        /// The most recent value seen while State.d() is false; it is handed to State.P at an end
        /// element and cleared after every end element.
        /// </summary>
        private string LastValue = null;
        /// <summary>
        /// Set in HandleEndElement when a name goes to State.P and cleared in that method's finally
        /// block, so it is true only for the rest of that call, including base.HandleEndElement.
        /// </summary>
        internal bool IsNamed = false;

        public JsonStreamAggregates(ExecutionContext context) : base(context)
        {
        }

        public override void SetScalarValues(ElementMap values)
        {
            // The base call runs first so that HasArrayClose, HasIndexedPath and HasScalarValues
            // are current before PendingKeys is built.
            base.SetScalarValues(values);
            if (HasScalarValues)
            {
                // Each key is copied with an empty string value, since only ContainsKey, Remove
                // and the count are used later; for example, keys /a and /b give two pending
                // entries.
                PendingKeys = new ElementMap(ScalarValues.i());
                EntryEnumerator entries = ScalarValues.n();
                while (entries.Ja())
                {
                    PendingKeys.V((string)entries.JD(), "");
                }
                IsTracking = true;
            }
            else
            {
                // With no scalar values nothing is pending, so EmitValue skips its removal step.
                IsTracking = false;
            }
        }

        public override void HandleValue(string value)
        {
            // Once H holds an exception, later values are ignored.
            if (H != null)
            {
                return;
            }
            base.HandleValue(value);
            try
            {
                // Values are remembered only while State.d() is false; HandleEndElement later
                // passes LastValue to State.P.
                if (!State.d())
                {
                    LastValue = value;
                }
            }
            catch (Exception ex)
            {
                H = ex;
            }
        }

        public override void HandleStartElement(string name)
        {
            if (H != null)
            {
                return;
            }
            base.HandleStartElement(name);
            name = ResolveCurrentName(name);
            string path = PathStack.ToString();
            // A container whose PathStack text matches RootPath under JsonPath.e starts State at
            // that path and turns tracking on. This runs only while no page has been requested and
            // StringHelper.Tm(RootPath) is false, and it runs even when Builder.y() is false.
            if (!PageRequested && !StringHelper.Tm(RootPath) && (IsArrayStart || IsObjectStart) && JsonPath.e(RootPath, path))
            {
                State.t(path);
                IsTracking = true;
                AtRootPath = true;
            }
            else
            {
                // Other starts are ignored when Builder.y() is false, unless TrackAll is set.
                if (!Builder.y() && !TrackAll)
                {
                    return;
                }
                // An array start at exactly Builder.O().Length is skipped unless PathHelper.P
                // holds for the last css entry.
                if (IsArrayStart && PathStack.j() == Builder.O().Length && !PathHelper.P(css, css.U() - 1))
                {
                    return;
                }
            }
            try
            {
                if (IsTracking)
                {
                    if (IsArrayStart || IsObjectStart)
                    {
                        string key = PathStack.ToString();
                        // A container whose own path is a scalar key starts a new State unless the
                        // open one's State.A() already begins with this key. For example, with
                        // State.A() at /a/b and key /a, StartsWith holds and the open State is
                        // kept.
                        if (ScalarValues.ContainsKey(key))
                        {
                            if (State.d() || !State.A().StartsWith(key))
                            {
                                State.t(key);
                                PendingKeys = null;
                            }
                        }
                        else if (State.d() && (IsObjectStart || PathHelper.P(css, css.U() - 1)) && ScalarValues.ContainsKey(key + "/" + PathHelper.h))
                        {
                            key = key + "/" + PathHelper.h;
                            State.t(key);
                            PendingKeys = null;
                        }
                        // Indexed keys are checked against Path and IndexPath as well; here
                        // JsonPath.e, not StartsWith, decides whether the open State already
                        // covers the key.
                        if (HasIndexedPath)
                        {
                            string pathKey = Path.ToString();
                            if (ScalarValues.ContainsKey(pathKey))
                            {
                                if (State.d() || !JsonPath.e(State.A(), pathKey))
                                {
                                    State.t(pathKey);
                                    PendingKeys = null;
                                }
                            }
                            string indexKey = IndexPath.ToString();
                            if (ScalarValues.ContainsKey(indexKey))
                            {
                                if (State.d() || !JsonPath.e(State.A(), indexKey))
                                {
                                    State.t(indexKey);
                                    PendingKeys = null;
                                }
                            }
                        }
                    }
                    // While State is open, each container start is reported with the path of css
                    // entry U()-2: through State.K for arrays and State.l for objects.
                    if (!State.d())
                    {
                        if (IsArrayStart)
                        {
                            State.K(GetPathAt(css.U() - 2, null));
                        }
                        else if (IsObjectStart)
                        {
                            State.l(GetPathAt(css.U() - 2, null));
                        }
                    }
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
                // ']' and '}' go through State.S or State.C. When State.P() then holds, a RootPath
                // aggregate sets NextPageToken, any other is written with Builder.W under the
                // ScalarValues name for State.A(), and State.i() follows.
                if (!State.d())
                {
                    if (name.Equals("]"))
                    {
                        State.S();
                        if (State.P())
                        {
                            if (AtRootPath && JsonPath.e(RootPath, State.A()))
                            {
                                NextPageToken = State.K();
                                AtRootPath = false;
                            }
                            else
                            {
                                Builder.W(State.A(), (string)ScalarValues.t(State.A()), State.K());
                            }
                            State.i();
                            // Only the array close also resets PendingValue.
                            PendingValue = false;
                        }
                    }
                    else if (name.Equals("}"))
                    {
                        State.C();
                        if (State.P())
                        {
                            if (AtRootPath && JsonPath.e(RootPath, State.A()))
                            {
                                NextPageToken = State.K();
                                AtRootPath = false;
                            }
                            else
                            {
                                Builder.W(State.A(), (string)ScalarValues.t(State.A()), State.K());
                            }
                            State.i();
                        }
                    }
                    else if (StringHelper.Tm(name) || css.X() != 0 && css.X() != 1)
                    {
                        if (!State.P())
                        {
                            State.P(name, LastValue);
                            IsNamed = true;
                        }
                    }
                }
                // The base call runs after the aggregate step, while IsNamed may still be true.
                base.HandleEndElement(element);
            }
            catch (Exception ex)
            {
                H = ex;
            }
            finally
            {
                // Both fields are cleared in every outcome, so a value never carries over into a
                // later element.
                LastValue = null;
                IsNamed = false;
            }
        }

        protected internal override void EmitValue(string value)
        {
            // Values that are named with StringHelper.Tm(value) true are written only through the
            // HasArrayClose lookups and never reach base.EmitValue.
            if (IsNamed && StringHelper.Tm(value))
            {
                if (HasArrayClose)
                {
                    // The key is read between Path.V and Path.X using the index of the last css
                    // entry, and the same is done for IndexPath; each key found in ScalarValues
                    // gets CurrentValue.
                    int index = css.U() - 1;
                    Path.V(css.j(index));
                    string key = Path.ToString();
                    Path.X();
                    if (ScalarValues.ContainsKey(key))
                    {
                        Builder.W(key, (string)ScalarValues.t(key), CurrentValue);
                    }
                    index = css.U() - 1;
                    IndexPath.V(css.j(index));
                    string indexKey = IndexPath.ToString();
                    IndexPath.X();
                    if (ScalarValues.ContainsKey(indexKey))
                    {
                        Builder.W(indexKey, (string)ScalarValues.t(indexKey), CurrentValue);
                    }
                }
            }
            else
            {
                // Each plain value crosses off its PathStack key, plus its Path and IndexPath keys
                // when indexed keys exist. For example, with /a and /b pending, values at /a and
                // then /b empty the map, so PendingKeys becomes null and IsTracking false.
                if (!SkipPending && IsTracking && PendingKeys != null && PendingKeys.i() > 0)
                {
                    string key = PathStack.ToString();
                    if (PendingKeys.ContainsKey(key))
                    {
                        PendingKeys.Remove(key);
                    }
                    if (HasIndexedPath)
                    {
                        string pathKey = Path.ToString();
                        if (PendingKeys.ContainsKey(pathKey))
                        {
                            PendingKeys.Remove(pathKey);
                        }
                        string indexKey = IndexPath.ToString();
                        if (PendingKeys.ContainsKey(indexKey))
                        {
                            PendingKeys.Remove(indexKey);
                        }
                    }
                    if (PendingKeys.i() == 0)
                    {
                        PendingKeys = null;
                        IsTracking = false;
                    }
                }
                base.EmitValue(value);
            }
        }
    }
}
