/*
 * Flattens a JSON stream into key and value pairs written to Builder, optionally recording in
 * KeyTypes whether each captured key is an "object" or an "array". While Stack.d() is true,
 * scalars go straight to Builder in EmitValue under their PathStack text. A container deeper than
 * Builder.O().Length instead opens a Stack entry that collects values in Keys, and when ']' or '}'
 * makes Stack.P() true, Stack.A() and Stack.K() are written as one pair. Path is seeded only when
 * Depth is non-zero, and WithinDepth limits which indexes it uses. Scalar value maps are rejected,
 * and caught exceptions are stored in H.
 */
using System;

namespace ProviderMetadata
{
    internal class JsonStreamFlatten : JsonStream
    {
        /// <summary>
        /// A second path that is seeded at a nested array start when Depth is non-zero; its text
        /// keys the values written at end elements.
        /// </summary>
        protected internal JsonPath Path;
        protected internal TextBuilder PathKeys;
        /// <summary>
        /// Zero turns off Path seeding; a negative value lets WithinDepth accept any index, and a
        /// positive N accepts indexes below N.
        /// </summary>
        protected internal int Depth = 0;
        /// <summary>
        /// While true, object starts never open a Stack entry; only array starts can.
        /// </summary>
        protected internal bool IsRoot = true;
        /// <summary>
        /// When true, each key that opens a Stack entry is recorded in KeyTypes with its container
        /// kind.
        /// </summary>
        protected internal bool HasNames = false;
        protected internal StreamState Stack = new StreamState();
        /// <summary>
        /// Gathers values through Keys.Lc while Stack.d() is false. Its text goes to Stack.P at the
        /// next end element, and Keys.K(0) runs after every end element.
        /// </summary>
        protected internal TextBuilder Keys = new TextBuilder();
        protected internal KeyedList<string, string> KeyTypes = new KeyedList<string, string>();

        public JsonStreamFlatten(ExecutionContext context) : base(context)
        {
            Path = new JsonPath(PathOptions);
            PathKeys = Path.g();
            Builder.Tp(true);
        }

        public override KeyedList<string, string> GetFlattenedMap()
        {
            KeyedList<string, string> map = Builder.n();
            return map;
        }

        public override void SetScalarValues(ElementMap values)
        {
            // This always throws, so a caller that passes a scalar value map fails at setup; the
            // message names the stream types that accept one.
            throw new JsonStreamException("JsonStreamFlatten", "ElementMap is not available here.  Please use JsonStream, JsonStreamIndexed or JsonStreamAggregates");
        }

        public override void SetIgnoreCase(bool ignoreCase)
        {
            base.SetIgnoreCase(ignoreCase);
            // Path receives the same flag, so both paths follow one setting.
            Path.q(ignoreCase);
        }

        public override void HandleValue(string value)
        {
            base.HandleValue(value);
            try
            {
                // Values feed Keys only while Stack.d() is false; outside that state, EmitValue
                // writes scalars instead.
                if (!Stack.d())
                {
                    Keys.Lc(value);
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
            // Nothing is tracked while Builder.y() is false, and when object keys exist, an array
            // start exactly at Builder.O().Length is skipped.
            if (!Builder.y())
            {
                return;
            }
            if (HasObjectKeys && IsArrayStart && PathStack.j() == Builder.O().Length)
            {
                return;
            }
            try
            {
                // With Stack.d() true, a container deeper than Builder.O().Length opens a Stack
                // entry keyed by its PathStack text, but an object does so only when IsRoot is
                // false.
                if (Stack.d())
                {
                    if (IsObjectStart && !IsRoot)
                    {
                        if (PathStack.j() > Builder.O().Length)
                        {
                            string key = PathStack.ToString();
                            Stack.t(key);
                            if (HasNames)
                            {
                                KeyTypes.A(key, "object");
                            }
                        }
                    }
                    else if (IsArrayStart)
                    {
                        if (PathStack.j() > Builder.O().Length)
                        {
                            string key = PathStack.ToString();
                            Stack.t(key);
                            if (HasNames)
                            {
                                KeyTypes.A(key, "array");
                            }
                            // With Depth set, the array start seeds Path: through Path.e with the
                            // path of css entry U()-2 when Path.j() is above 0, and through Path.P
                            // with the key otherwise.
                            if (HasDepth())
                            {
                                if (Path.j() > 0)
                                {
                                    Path.e(GetPathAt(css.U() - 2, null));
                                }
                                else
                                {
                                    Path.P(key);
                                }
                            }
                        }
                    }
                }
                else if (Path.j() > 0)
                {
                    if (IsArrayStart || IsObjectStart)
                    {
                        int index = css.U() - 2;
                        // Walks back past entries where PathHelper.P holds; for example, starting
                        // at index 5, if entries 5 and 4 match and 3 does not, the index ends at
                        // 3.
                        while (PathHelper.P(css, index))
                        {
                            index--;
                        }
                        // Within the depth limit, the index is added for a '[' parent and Path.f()
                        // is called otherwise; outside the limit, Path.h() is called instead.
                        if (WithinDepth(css.j(index)))
                        {
                            if (css.LT(index).Equals("["))
                            {
                                Path.V(css.j(index));
                            }
                            else
                            {
                                Path.f();
                            }
                            // A Stack entry is opened from Path only while Stack.t() is below 2,
                            // and an array entry also needs a non-zero Depth.
                            if (Stack.t() < 2)
                            {
                                if (IsObjectStart && !IsRoot)
                                {
                                    string key = Path.ToString();
                                    Stack.t(key);
                                    if (HasNames)
                                    {
                                        // This records "object" for an object start.
                                        KeyTypes.A(key, "object");
                                    }
                                }
                                else if (IsArrayStart && HasDepth())
                                {
                                    string key = Path.ToString();
                                    Stack.t(key);
                                    if (HasNames)
                                    {
                                        KeyTypes.A(key, "array");
                                    }
                                }
                            }
                        }
                        else
                        {
                            Path.h();
                        }
                    }
                    else
                    {
                        Path.e(name);
                    }
                }
                // While a state is open, each container start is reported with the path of css
                // entry U()-2: through Stack.K for arrays and Stack.l for objects.
                if (!Stack.d())
                {
                    if (IsArrayStart)
                    {
                        Stack.K(GetPathAt(css.U() - 2, null));
                    }
                    else if (IsObjectStart)
                    {
                        Stack.l(GetPathAt(css.U() - 2, null));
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
            try
            {
                string name = ResolveCurrentName(element);
                bool isEmpty = StringHelper.Tm(name);
                if (!Stack.d())
                {
                    // ']' and '}' go through Stack.S or Stack.C. When Stack.P() then holds,
                    // Stack.A() and Stack.K() are written through WriteKeyValue and Stack.i()
                    // follows; only the array close resets PendingValue.
                    if (name.Equals("]"))
                    {
                        Stack.S();
                        if (Stack.P())
                        {
                            this.WriteKeyValue(Stack.A(), Stack.K());
                            Stack.i();
                            PendingValue = false;
                        }
                    }
                    else if (name.Equals("}"))
                    {
                        Stack.C();
                        if (Stack.P())
                        {
                            this.WriteKeyValue(Stack.A(), Stack.K());
                            Stack.i();
                        }
                    }
                    else if (isEmpty || css.X() != 0 && css.X() != 1)
                    {
                        // Scalar ends write CurrentValue under Path while Stack.t() is below 2.
                        // For an empty name, the index from the last css entry is added first and
                        // kept only within Depth; for example, with Depth 2, index 1 is written
                        // and index 2 is not.
                        if (Stack.t() < 2 && Path.j() > 0)
                        {
                            if (isEmpty)
                            {
                                int index = css.j(css.U() - 1);
                                if (WithinDepth(index))
                                {
                                    Path.V(index);
                                    this.WriteKeyValue(Path.ToString(), CurrentValue);
                                    Path.X();
                                }
                            }
                            else
                            {
                                this.WriteKeyValue(Path.ToString(), CurrentValue);
                            }
                        }
                        // The name and the text gathered in Keys go to Stack.P if Stack.P() is
                        // false.
                        if (!Stack.P())
                        {
                            Stack.P(name, Keys.ToString());
                        }
                    }
                }
                else if (isEmpty && PathStack.j() == Builder.O().Length)
                {
                    int index = css.j(css.U() - 1);
                    if (WithinDepth(index))
                    {
                        PathStack.V(index);
                        this.WriteKeyValue(PathStack.ToString(), CurrentValue);
                        PathStack.X();
                    }
                }
                // Path.X() runs only for named end elements; the empty-name branches above add and
                // remove the index around a single write.
                if (!isEmpty)
                {
                    Path.X();
                }
                // The base call runs last, after Path has been adjusted for this element.
                base.HandleEndElement(element);
            }
            catch (Exception ex)
            {
                H = ex;
            }
            finally
            {
                // This runs in every outcome, so gathered values never carry into the next
                // element.
                Keys.K(0);
            }
        }

        protected internal override void EmitValue(string value)
        {
            string key = PathStack.ToString();
            // A value whose PathStack text matches RootPath becomes NextPageToken while no page
            // has been requested, even when Builder.y() is false.
            if (!PageRequested && !StringHelper.Tm(RootPath) && JsonPath.e(RootPath, key))
            {
                NextPageToken = CurrentValue;
            }
            // Scalars are written directly only while Stack.d() is true; otherwise they wait in
            // Keys. base.EmitValue is not called here.
            if (Builder.y() && Stack.d())
            {
                Builder.O(key, CurrentValue);
            }
        }

        /// <summary>
        /// Every write made by HandleEndElement goes through this virtual hook, while EmitValue
        /// calls Builder.O directly.
        /// </summary>
        protected internal virtual void WriteKeyValue(string key, string value)
        {
            Builder.O(key, value);
        }

        private bool HasDepth()
        {
            return Depth != 0;
        }

        private bool WithinDepth(int index)
        {
            // For example, Depth 2 accepts indexes 0 and 1, Depth -1 accepts any index, and Depth
            // 0 accepts no non-negative index.
            return Depth < 0 || index < Depth;
        }
    }
}
