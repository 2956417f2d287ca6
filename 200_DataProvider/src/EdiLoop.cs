/*
 * Keeps a named node with an ordered list of RepeatingFieldState children and an optional
 * EdiNodeValue schema, and builds, serializes and validates that list. Parsing code adds a child
 * with AddSegment and then fills it through AddElement, AppendElement, FinishLastSegment and the
 * WriteLast methods, all of which act only on the last child. Setters such as SetValueAt reach
 * children by index through getChildNode, which creates missing ones from the schema.
 * WriteSegments renders the node with a DelimiterSet, and the Validate and Process methods report
 * to an ErrorSink by 1-based position, which GetStartLine and GetStartOffset map back to text
 * positions.
 */
using System;
using System.Text;

namespace DataProvider
{
    /** Represents an EDI X12 segment. */
    internal sealed class EdiLoop : NullEdiFilter
    {
        /// <summary>
        /// Passed to every ErrorSink call as the node's index; it is set to 0 by the constructor
        /// and ResetWithDefinition and otherwise changes only through SetCurrentIndex.
        /// </summary>
        private int currentIndex;
        private string name;
        private EdiNodeValue definition;
        private string rawText;
        /// <summary>
        /// Only stored and returned here; ResetWithDefinition clears it to null.
        /// </summary>
        private ArchiveException parentLoop;
        /// <summary>
        /// Position of the node itself: GetStartLine and GetStartOffset return these for position 0
        /// or when there are no children, and ProcessSegments hands them to the schema.
        /// </summary>
        private int startLine;
        private int startOffset;
        /// <summary>
        /// Children in order; every read casts items to RepeatingFieldState, so only that type may
        /// be stored.
        /// </summary>
        private ItemList segments = new ItemList();
        /// <summary>
        /// Gates the data-type checks in ValidateElement; ResetWithDefinition leaves it unchanged.
        /// </summary>
        private bool loaded = false;

        public EdiLoop()
        {
            definition = null;
            currentIndex = 0;
            startLine = 0;
            startOffset = 0;
            parentLoop = null;
        }

        /// <summary>
        /// Sets the position used for position 0; every other field keeps the value from the
        /// parameterless constructor.
        /// </summary>
        public EdiLoop(int testPosition, int testSegmentCPos) : this()
        {
            startLine = testPosition;
            startOffset = testSegmentCPos;
        }

        /** Sets the schema definition and removes all child elements. */
        public void ResetWithDefinition(EdiNodeValue newSchema)
        {
            // Unlike ApplyElementNames, this discards the children, so values already set are
            // lost; loaded, startLine and startOffset are kept.
            definition = newSchema;
            currentIndex = 0;
            if (definition != null)
            {
                name = definition.bwh();
            }
            else
            {
                // A null schema leaves the name null, which StringBuilder.Append in WriteSegments
                // writes as nothing.
                name = null;
            }
            segments.Clear();
            rawText = null;
            parentLoop = null;
        }

        public int GetCurrentIndex()
        {
            int tmp = currentIndex;
            return tmp;
        }

        public void SetCurrentIndex(int newVal)
        {
            currentIndex = newVal;
        }

        public EdiNodeValue GetDefinition()
        {
            EdiNodeValue retVal = definition;
            return retVal;
        }

        /** Assigns a new schema definition, but leaves the element nodes alone. */
        public void ApplyElementNames(EdiNodeValue newSchema)
        {
            definition = newSchema;
            // A null schema is stored and the children keep their previous attachments.
            if (definition == null)
            {
                return;
            }
            int i;
            if (GetSegmentCount() > 0)
            {
                for (i = 0; i < GetSegmentCount(); ++i)
                {
                    // Stops at definition.r(), so children at that index and beyond keep their
                    // earlier attachment; for example with 5 children and r() of 3, only children
                    // 0 to 2 are re-attached.
                    if (!(i < definition.r()))
                    {
                        break;
                    }
                    GetSegment(i).Attach(definition.E(i));
                }
            }
        }

        public string GetIsDirectory()
        {
            SchemaNode2 node;
            string retVal;
            if (definition == null)
            {
                retVal = "";
            }
            else
            {
                // Reads the schema's no-argument E() node and returns its name only when its kind
                // is 2; any other kind, a null node or no schema gives an empty string.
                node = definition.E();
                if (node != null && node.GetNodeKind() == 2)
                {
                    retVal = node.GetName();
                }
                else
                {
                    retVal = "";
                }
            }
            return retVal;
        }

        public string GetDisplayName()
        {
            // Error messages and ToString use this, so they show the schema's m() text when a
            // schema is set and fall back to the stored name otherwise.
            if (definition != null)
            {
                return definition.m();
            }
            return GetName();
        }

        public string GetName()
        {
            return name;
        }

        public void SetName(string testID)
        {
            name = testID;
        }

        public string GetRawText()
        {
            return rawText;
        }

        public void SetRawText(string testValue)
        {
            rawText = testValue;
        }

        public ArchiveException GetParentLoop()
        {
            ArchiveException retVal = parentLoop;
            return retVal;
        }

        public void SetParentLoop(ArchiveException testErrors)
        {
            parentLoop = testErrors;
        }

        public bool IsLoaded()
        {
            bool retVal = loaded;
            return retVal;
        }

        public void SetLoaded(bool testVal)
        {
            loaded = testVal;
        }

        public RepeatingFieldState FindSegment(string testName)
        {
            int i;
            // Compares case-insensitively against both ResolveValue and GetDefaultValue of each
            // child and returns the first child matching either, or null when none does.
            for (i = 0; i < segments.Count; ++i)
            {
                RepeatingFieldState test = (RepeatingFieldState)segments[i];
                if (EdiHelpers.EqualsIgnoreCaseInvariant(testName, test.ResolveValue()) || EdiHelpers.EqualsIgnoreCaseInvariant(testName, test.GetDefaultValue()))
                {
                    return test;
                }
            }
            return null;
        }

        /** Element positions are always 0-indexed. */
        public RepeatingFieldState GetSegment(int index)
        {
            RepeatingFieldState temp = (RepeatingFieldState)segments[index];
            return temp;
        }

        /** Returns number of elements in this segment. */
        public int GetSegmentCount()
        {
            int retVal = segments.Count;
            return retVal;
        }

        public int GetLastNonEmptyIndex()
        {
            // Walks backwards and stops at the first child that is non-null and either disallows
            // empty or has a positive trimmed count; the result counts the children up to and
            // including it. Example: 5 children where the last two allow empty and have trimmed
            // count 0 gives 3; if every child is trimmable the result is 0.
            int i = GetSegmentCount();
            for (; i > 0; --i)
            {
                RepeatingFieldState child = GetSegment(i - 1);
                if (child == null || (child.AllowsEmpty() && !(child.GetTrimmedCount() > 0)))
                {
                    continue;
                }
                break;
            }
            return i;
        }

        /** Returns the last element, or null. */
        public RepeatingFieldState GetLastSegment()
        {
            if (segments.Count > 0)
            {
                return (RepeatingFieldState)segments[segments.Count - 1];
            }
            else
            {
                return null;
            }
        }

        public bool HasValue(int index)
        {
            bool retVal;
            // Out-of-range indexes give false instead of throwing, unlike GetValueAt.
            if (index < 0 || index >= GetSegmentCount())
            {
                retVal = false;
            }
            else
            {
                retVal = !EdiHelpers.IsEmpty(GetSegment(index).GetValueText());
            }
            return retVal;
        }

        public string GetValueAt(int index)
        {
            string retVal;
            if (index < 0 || index >= GetSegmentCount())
            {
                // Reading never creates children, in contrast to the setters that go through
                // getChildNode.
                throw EdiHelpers.MissingElementError(GetDisplayName(), index);
            }
            retVal = GetSegment(index).GetValueText();
            return retVal;
        }

        public void SetNumericValue(int index, int newValue)
        {
            // Stores the number as its decimal text, so 42 becomes "42".
            SetValueAt(index, "" + newValue);
        }

        public void SetValueAt(int index, string newVal)
        {
            // getChildNode creates the child and any missing ones before it, so setting index 5 on
            // a node with 2 children first adds children 2 to 4.
            RepeatingFieldState child = getChildNode(index);
            if (child == null)
            {
                throw EdiHelpers.MissingElementError(GetDisplayName(), index);
            }
            // A simple child takes the value directly; a composite child accepts it only when
            // StringHelper.yC(newVal) holds and the child allows empty, otherwise
            // CompositeElementError is thrown.
            if (!child.HasComplexContent())
            {
                child.SetCurrentValue(newVal);
            }
            else
            {
                if (StringHelper.yC(newVal) && child.AllowsEmpty())
                {
                    child.SetCurrentValue(newVal);
                }
                else
                {
                    throw EdiHelpers.CompositeElementError(GetDisplayName(), index);
                }
            }
        }

        public void SetComponent(int index, int length, string wrappingValue)
        {
            RepeatingFieldState test = this.getChildNode(index);
            if (test != null)
            {
                // A child with no particle is accepted as is; only a child that has one but no
                // complex content is rejected.
                if (test.GetParticle() != null && !test.HasComplexContent())
                {
                    throw EdiHelpers.NonCompositeElementError(GetDisplayName(), index);
                }
                test.SetValueAt(length, wrappingValue);
            }
            else
            {
                throw EdiHelpers.MissingElementError(GetDisplayName(), index);
            }
        }

        /// <summary>
        /// Same checks as the three-argument overload, but the write goes to the child's SetPartAt
        /// with both numeric arguments.
        /// </summary>
        public void SetComponent(int index, int length, int offset, string wrappingValue)
        {
            RepeatingFieldState test = this.getChildNode(index);
            if (test != null)
            {
                if (test.GetParticle() != null && !test.HasComplexContent())
                {
                    throw EdiHelpers.NonCompositeElementError(GetDisplayName(), index);
                }
                test.SetPartAt(length, offset, wrappingValue);
            }
            else
            {
                throw EdiHelpers.MissingElementError(GetDisplayName(), index);
            }
        }

        /// <summary>
        /// Positions are 1-based as the validators pass them: position p reads child p-1, and a
        /// position past the end falls back to the last child. Example: with 2 children,
        /// GetStartLine(1) uses child 0's GetMinOccurs() and GetStartLine(5) uses child 1's.
        /// </summary>
        public int GetStartLine(int idx)
        {
            int retVal;
            if (idx == 0 || segments.Count == 0)
            {
                retVal = startLine;
            }
            else
            {
                --idx;
                if (segments.Count > idx)
                {
                    retVal = ((RepeatingFieldState)segments[idx]).GetMinOccurs();
                }
                else
                {
                    retVal = ((RepeatingFieldState)segments[segments.Count - 1]).GetMinOccurs();
                }
            }
            return retVal;
        }

        public int GetStartOffset(int idx)
        {
            int retVal;
            if (idx == 0 || segments.Count == 0)
            {
                retVal = startOffset;
            }
            else
            {
                --idx;
                if (segments.Count > idx)
                {
                    retVal = ((RepeatingFieldState)segments[idx]).GetMaxOccurs();
                }
                else
                {
                    // Past the end, the offset moves forward by the length of the last child's
                    // value text; with 2 children whose last has GetMaxOccurs() of 20 and value
                    // "ABC", GetStartOffset(3) returns 23.
                    retVal = ((RepeatingFieldState)segments[segments.Count - 1]).GetMaxOccurs() + GetLastSegment().GetValueText().Length;
                }
            }
            return retVal;
        }

        /** Returns the schema element at the specified index. */
        public SchemaNode3 GetElementDefinition(int idx)
        {
            SchemaNode3 retVal;
            if (definition == null)
            {
                retVal = null;
            }
            else
            {
                retVal = definition.E(idx);
            }
            return retVal;
        }

        /** Adds a child at the end of this segment. */
        public void AddSegment(RepeatingFieldState newChild)
        {
            // A child without a resolved value gets a name built from this node's name and its
            // 1-based position, taken before it is added, so the third child added uses 3.
            if (EdiHelpers.IsEmpty(newChild.ResolveValue()))
            {
                newChild.SetName(EdiHelpers.ConcatTwoDigitNumber(GetName(), GetSegmentCount() + 1));
            }
            segments.Add(newChild);
        }

        public void AddElement(EdiElement2 newSubelement, bool isRepComp)
        {
            RepeatingFieldState last;
            // With no children the element is dropped; otherwise it goes to the last child.
            if (segments.Count > 0)
            {
                last = (RepeatingFieldState)segments[segments.Count - 1];
                // Skips the element when the last child allows empty, has no groups yet, isRepComp
                // is set and StringHelper.yC accepts the element's path.
                if (last.AllowsEmpty() && last.GetGroupCount() == 0 && isRepComp && StringHelper.yC(newSubelement.GetPath()))
                {
                    return;
                }
                last.AddItem(newSubelement);
            }
        }

        public void AppendElement(EdiElement2 newRep)
        {
            RepeatingFieldState last;
            ComponentCollection cEl;
            EdiElement2 node;
            if (segments.Count > 0)
            {
                last = (RepeatingFieldState)segments[segments.Count - 1];
                cEl = last.GetPath();
                // Adds newRep under the last component of the last child; it is ignored when there
                // are no children, no component collection or no components.
                if (cEl != null && cEl.GetText() > 0)
                {
                    node = cEl.GetAt(cEl.GetText() - 1);
                    node.AddChild(newRep);
                }
            }
        }

        public void FinishLastSegment()
        {
            RepeatingFieldState last;
            if (segments.Count > 0)
            {
                last = (RepeatingFieldState)segments[segments.Count - 1];
                // Acts on whichever child was added last, so it has to run before the next
                // AddSegment.
                last.AddRepetition();
            }
        }

        public void WriteLastSegment(DelimiterSet d)
        {
            RepeatingFieldState last;
            StringBuilder builder;
            if (segments.Count > 0)
            {
                last = (RepeatingFieldState)segments[segments.Count - 1];
                builder = new StringBuilder();
                // Renders the last child with empty parts shown and stores that text back as the
                // child's current value.
                last.WriteTo(d, true, builder);
                last.SetCurrentValue(builder.ToString());
            }
        }

        public void WriteLastComponent(DelimiterSet d)
        {
            RepeatingFieldState last;
            ComponentCollection child;
            EdiElement2 subsub;
            StringBuilder builder;
            if (segments.Count > 0)
            {
                last = (RepeatingFieldState)segments[segments.Count - 1];
                child = last.GetPath();
                if (child != null && child.GetText() > 0)
                {
                    // Renders the last component of the last child with empty parts shown and
                    // hands the text to that component's SetName.
                    subsub = child.GetAt(child.GetText() - 1);
                    builder = new StringBuilder();
                    subsub.Write(d, true, builder);
                    subsub.SetName(builder.ToString());
                }
            }
        }

        public void ResetSegmentCounters()
        {
            int i;
            // WriteSegments leaves each child's current index at its last written repetition; this
            // puts every child back to 0.
            for (i = 0; i < GetSegmentCount(); ++i)
            {
                GetSegment(i).SetCurrentIndex(0);
            }
        }

        public void RequireSegment(int test)
        {
            // Because getChildNode creates missing children, this also pads the list up to the
            // given index.
            bool pass = (getChildNode(test) != null);
            if (!pass)
            {
                throw EdiHelpers.MissingElementError(GetDisplayName(), test);
            }
        }

        public override bool IsKnownOption(string testXPath)
        {
            int i;
            int count = segments.Count;
            for (i = 0; i < count; ++i)
            {
                RepeatingFieldState test = (RepeatingFieldState)segments[i];
                // Only the first child whose GetText() matches case-insensitively decides the
                // result, true when its value is not empty; no match gives false.
                if (EdiHelpers.EqualsIgnoreCaseInvariant(testXPath, test.GetText()))
                {
                    return !test.IsEmptyValue();
                }
            }
            return false;
        }

        public override string ToString()
        {
            string retVal = GetDisplayName();
            return retVal;
        }

        /** Writes the segment into the specified buffer, using the provided separators. */
        public void WriteSegments(DelimiterSet sepHand, int level, bool showEmpty, StringBuilder bufTarget)
        {
            bufTarget.Append(GetName());
            // With showEmpty false, trailing trimmable children are left out together with their
            // separators; 5 children with 2 trimmable at the end writes only 3.
            int numChildren = showEmpty ? GetSegmentCount() : GetLastNonEmptyIndex();
            // Children before level are skipped; the separator before the first written child is
            // the sub-element separator when it is non-zero, otherwise the element separator when
            // that is not '\0'.
            int i = level;
            for (; i < numChildren; ++i)
            {
                if (i == level && sepHand.GetSubElementSeparator() != 0)
                {
                    bufTarget.Append(sepHand.GetSubElementSeparator());
                }
                else
                {
                    if (sepHand.GetElementSeparator() != '\0')
                    {
                        bufTarget.Append(sepHand.GetElementSeparator());
                    }
                }
                RepeatingFieldState child = GetSegment(i);
                if (child != null)
                {
                    // Repetitions get the repetition separator between them, not after the last,
                    // so 3 repetitions write r0, separator, r1, separator, r2; a count of 0 still
                    // writes the child once.
                    int ccount = showEmpty ? child.GetExtraRepetitions() : child.GetTrimmedCount();
                    if (ccount > 0)
                    {
                        int k = 0;
                        for (; k < ccount; ++k)
                        {
                            // Sets the child's current index for each repetition and leaves it at
                            // the last one; ResetSegmentCounters restores 0.
                            child.SetCurrentIndex(k);
                            child.WriteTo(sepHand, showEmpty, bufTarget);
                            if (k < ccount - 1)
                            {
                                bufTarget.Append(sepHand.GetRepetitionSeparator());
                            }
                        }
                    }
                    else
                    {
                        child.WriteTo(sepHand, showEmpty, bufTarget);
                    }
                }
            }
            // The terminator follows even when no children were written, as long as it is not
            // '\0'.
            char x = sepHand.GetSegmentTerminator();
            if (x != '\0')
            {
                bufTarget.Append(x);
            }
        }

        public void ValidateSegments(ErrorSink errors, bool allowTrailing)
        {
            int i;
            SchemaNode3 test;
            // With no stored schema or no sink nothing is checked.
            bool pass = (definition != null && errors != null);
            if (!pass)
            {
                return;
            }
            int max = GetSegmentCount();
            for (i = 0; i < max; ++i)
            {
                RepeatingFieldState child = GetSegment(i);
                child.Validate(this, i + 1, errors);
                // Only the last child is tested for a trailing delimiter, and only when
                // allowTrailing is false and that child is empty and allows empty.
                if (!allowTrailing && (i + 1 == max))
                {
                    if (child.IsEmptyValue() && child.AllowsEmpty())
                    {
                        string errString = "Segment has trailing delimiter.";
                        errors.X(14, errString, this.GetCurrentIndex(), GetName(), "000", "8", "6", max, GetStartLine(max), this.GetStartOffset(max));
                    }
                }
            }
            // When definition.r() exceeds the child count, only the schema entry right after the
            // last child is checked, and it is reported missing at position count + 1 if its
            // GetPath() is false. Example: 3 children and r() of 5 checks E(3) and reports
            // position 4.
            pass = (definition.r() <= GetSegmentCount());
            if (!pass)
            {
                test = definition.E(GetSegmentCount());
                pass = test.GetPath();
                if (!pass)
                {
                    string errString = "Data Element " + test.GetName() + " is required, but it's missing.";
                    errors.X(10, errString, this.GetCurrentIndex(), GetName(), "000", "8", "1", GetSegmentCount() + 1, GetStartLine(GetSegmentCount() + 1), this.GetStartOffset(GetSegmentCount() + 1));
                }
            }
        }

        /** Validates the node contents against its schema definition. */
        public void ValidateAgainstSchema(EdiNodeValue testSchema, ErrorSink errors)
        {
            int i;
            RepeatingFieldState child;
            bool pass = (testSchema != null && errors != null);
            if (!pass)
            {
                return;
            }
            // Unlike ValidateSegments, the schema passed in is used instead of the stored one,
            // each child gets the schema entry at its own index, and no trailing-delimiter check
            // runs.
            for (i = 0; i < GetSegmentCount(); ++i)
            {
                child = GetSegment(i);
                child.ValidateWith(testSchema.E(i), i + 1, this, errors);
            }
            pass = (testSchema.r() <= GetSegmentCount());
            if (!pass)
            {
                SchemaNode3 test = testSchema.E(GetSegmentCount());
                pass = test.GetPath();
                if (!pass)
                {
                    string errString = "Data Element " + test.GetName() + " is required, but it's missing.";
                    errors.X(10, errString, this.GetCurrentIndex(), GetName(), "000", "8", "1", GetSegmentCount() + 1, GetStartLine(GetSegmentCount() + 1), this.GetStartOffset(GetSegmentCount() + 1));
                }
            }
            else
            {
                // When the child count exceeds testSchema.r(), every extra child is reported with
                // its 1-based position: r() of 3 with 5 children reports positions 4 and 5. Equal
                // counts report nothing.
                pass = (testSchema.r() >= GetSegmentCount());
                if (!pass)
                {
                    for (i = testSchema.r(); i < GetSegmentCount(); ++i)
                    {
                        child = GetSegment(i);
                        string errString = "Element " + child.ResolveValue() + " is not defined in the schema, but is present.";
                        errors.X(14, errString, this.GetCurrentIndex(), GetName(), "000", "8", "13", i + 1, GetStartLine(i + 1), this.GetStartOffset(i + 1));
                    }
                }
            }
        }

        public void ProcessSegments(ErrorSink schemaPar)
        {
            int i;
            bool bn = (definition != null && schemaPar != null);
            if (!bn)
            {
                return;
            }
            // The schema's T() runs first for position 0 with the node's own start line and
            // offset, then each child processes its elements with its 1-based position.
            definition.T(this, this.GetCurrentIndex(), GetName(), 0, startLine, startOffset, schemaPar);
            for (i = 0; i < GetSegmentCount(); ++i)
            {
                RepeatingFieldState testN = GetSegment(i);
                testN.ProcessElements(this.GetCurrentIndex(), GetName(), i + 1, schemaPar);
            }
        }

        /** Validates each component of this composite against the child nodes. */
        public static void ValidateComponents(EdiLoop ctx, ErrorSink errTrg, CompositeSchemaNode cType, int pos, ComponentCollection cSc)
        {
            EdiElement2 z;
            int i;
            // Returns without checks unless all arguments are present and cType is composite.
            bool bn = (cType != null && errTrg != null && cSc != null && cType.IsComposite());
            if (!bn)
            {
                return;
            }
            z = null;
            // When cType.GetPath() is true, an empty collection or an empty first component skips
            // all checks for this composite.
            if (cType.GetPath())
            {
                if (!(cSc.GetText() > 0))
                {
                    return;
                }
                z = cSc.GetAt(0);
                if (z.IsEmpty())
                {
                    return;
                }
            }
            // Component i is paired with schema child i; composite schema children recurse with
            // the component cast to ComponentCollection and position i + 1, simple ones check the
            // component's GetPath() text with segPos set to pos and elPos to i + 1.
            for (i = 0; i < cSc.GetText(); ++i)
            {
                z = cSc.GetAt(i);
                SchemaNode3 test = cType.GetChild(i);
                if (test != null)
                {
                    if (test.IsComposite())
                    {
                        ValidateComponents(ctx, errTrg, (CompositeSchemaNode)test, i + 1, (ComponentCollection)z);
                    }
                    else
                    {
                        ValidateElement(ctx, errTrg, (SimpleNode)test, z.GetPath(), pos, i + 1);
                    }
                }
                else
                {
                    // A component with no schema child is reported at the composite's position
                    // pos, and checking continues with the next component.
                    string msg = "Component at " + i + " is not required, but is present.";
                    errTrg.X(0, msg, ctx.GetCurrentIndex(), ctx.GetName(), "000", "8", "13", pos, ctx.GetStartLine(pos), ctx.GetStartOffset(pos));
                }
            }
            // As in the segment checks, when cType.GetValue() exceeds the component count only the
            // schema child at the index equal to that count is tested.
            bn = cType.GetValue() <= cSc.GetText();
            if (!bn)
            {
                SchemaNode3 test = cType.GetChild(cSc.GetText());
                bn = test.GetPath();
                if (!bn)
                {
                    string msg = "Component " + test.GetName() + " is required, but it's missing.";
                    errTrg.X(13, msg, ctx.GetCurrentIndex(), ctx.GetName(), "000", "8", "1", pos, ctx.GetStartLine(pos), ctx.GetStartOffset(pos));
                }
            }
        }

        /** Validates an EDI element against the schema. */
        public static void ValidateElement(EdiLoop ctx, ErrorSink errTrg, SimpleNode testSc, string elVal, int segPos, int elPos)
        {
            string tm;
            int b;
            int j;
            bool bn = (errTrg != null && testSc != null);
            if (!bn)
            {
                return;
            }
            // Length is checked with testSc.n() as minimum and testSc.CountLeafNodes() as maximum;
            // the code sent is "4" when the value is shorter than n(), otherwise "5", and a null
            // value counts as length 0.
            bn = scDataValid(elVal, testSc.n(), testSc.CountLeafNodes(), testSc.GetPath());
            if (!bn)
            {
                tm = "Value for field " + testSc.GetName() + " has length (" + (elVal == null ? 0 : elVal.Length) + ") outside of range [";
                tm += testSc.n() + "," + testSc.CountLeafNodes() + "].";
                errTrg.X(11, tm, ctx.GetCurrentIndex(), ctx.GetName(), "000", "8", (elVal == null ? 0 : elVal.Length) < testSc.n() ? "4" : "5", segPos, ctx.GetStartLine(segPos), ctx.GetStartOffset(segPos));
            }
            // The SetValue check runs even after a length failure, so one value can produce both
            // reports.
            bn = testSc.SetValue(elVal);
            if (!bn)
            {
                tm = "Value for field " + testSc.GetName() + " has value (" + elVal + ") not included in enumeration.";
                errTrg.X(12, tm, ctx.GetCurrentIndex(), ctx.GetName(), "000", "8", "7", segPos, ctx.GetStartLine(segPos), ctx.GetStartOffset(segPos));
            }
            // Type checks run only on a loaded node with a non-empty value and when testSc.K() is
            // above 3.
            bn = ctx.IsLoaded() && elVal != null && elVal.Length > 0 && testSc.K() > 3;
            if (bn)
            {
                switch (testSc.K())
                {
                    case 4:
                    case 7:
                        // b is 1 for a leading '-' and j is the position of the first dot; without
                        // a dot everything after the sign must be digits, a dot always fails when
                        // K() is 4, and for 7 both pieces around the dot must pass IsDigits.
                        b = (elVal[0] == '-') ? 1 : 0;
                        j = elVal.IndexOf('.');
                        bn = (j >= 0 || EdiHelpers.IsDigits(StringHelper.ss(elVal, b))) && (j < 0 || testSc.K() != 4 && EdiHelpers.IsDigits(StringHelper.yN(elVal, b, j)) && EdiHelpers.IsDigits(StringHelper.ss(elVal, j + 1)));
                        if (!bn)
                        {
                            tm = "Value for field " + testSc.GetName() + " is an invalid  decimal numeric.";
                            errTrg.X(12, tm, ctx.GetCurrentIndex(), ctx.GetName(), "000", "8", "10", segPos, ctx.GetStartLine(segPos), ctx.GetStartOffset(segPos));
                        }
                        break;
                    case 5:
                        // Six-character values are checked as yyMMdd and eight-character ones as
                        // yyyyMMdd; any other length fails.
                        bn = (elVal.Length == 6 || elVal.Length == 8) && EdiHelpers.IsValidDate(elVal, elVal.Length == 6 ? "yyMMdd" : "yyyyMMdd");
                        if (!bn)
                        {
                            tm = "Value for field " + testSc.GetName() + " is an invalid date.";
                            errTrg.X(12, tm, ctx.GetCurrentIndex(), ctx.GetName(), "000", "8", "8", segPos, ctx.GetStartLine(segPos), ctx.GetStartOffset(segPos));
                        }
                        break;
                    case 6:
                        // Accepted are 4, 6, 7 or 8 all-digit characters where ParseInt of
                        // StringHelper.yN(elVal, 0, 2) is at most 23 and of yN(elVal, 2, 4) at
                        // most 59; later characters only need to be digits.
                        bn = (elVal.Length == 4 || elVal.Length == 6 || elVal.Length == 7 || elVal.Length == 8) && EdiHelpers.IsDigits(elVal) && EdiHelpers.ParseInt(StringHelper.yN(elVal, 0, 2)) <= 23 && !(EdiHelpers.ParseInt(StringHelper.yN(elVal, 2, 4)) > 59);
                        if (!bn)
                        {
                            tm = "Value for field " + testSc.GetName() + " is an invalid time.";
                            errTrg.X(12, tm, ctx.GetCurrentIndex(), ctx.GetName(), "000", "8", "9", segPos, ctx.GetStartLine(segPos), ctx.GetStartOffset(segPos));
                        }
                        break;
                }
            }
        }

        /** Returns true if value is valid for the given length limits. */
        private static bool scDataValid(string value, int min, int max, bool req)
        {
            bool retVal;
            if (value == null)
            {
                // A null value passes exactly when req is true.
                retVal = req;
            }
            else
            {
                // An empty value with req true passes regardless of min.
                if (value.Length == 0 && req)
                {
                    retVal = true;
                }
                else
                {
                    if (value.Length < min)
                    {
                        retVal = false;
                    }
                    else
                    {
                        // A max of 0 or less means no upper limit; with min 2 and max 5, "A"
                        // fails, "ABC" passes and "ABCDEF" fails.
                        if (max > 0 && value.Length > max)
                        {
                            retVal = false;
                        }
                        else
                        {
                            retVal = true;
                        }
                    }
                }
            }
            return retVal;
        }

        /** Returns the element at the specified location, creating it if it doesn't yet exist. */
        private RepeatingFieldState getChildNode(int idx)
        {
            int count = segments.Count;
            RepeatingFieldState test = null;
            // An existing non-null child is returned as is.
            if (idx < count)
            {
                test = (RepeatingFieldState)segments[idx];
            }
            if (test == null)
            {
                RepeatingFieldState newChild = new RepeatingFieldState();
                applyChildSchema(idx, newChild);
                // A null slot inside the list is replaced; past the end, each missing index is
                // filled with a new child set up from its own schema entry before the requested
                // one is appended, so 2 children and idx 4 adds children 2, 3 and then 4.
                if (idx < count)
                {
                    segments.SetAt(newChild, idx);
                }
                else
                {
                    int i = count;
                    for (; i < idx; ++i)
                    {
                        RepeatingFieldState newChild2 = new RepeatingFieldState();
                        applyChildSchema(i, newChild2);
                        segments.Add(newChild2);
                    }
                    segments.Add(newChild);
                }
                test = (RepeatingFieldState)segments[idx];
            }
            RepeatingFieldState retTest = test;
            return retTest;
        }

        private void applyChildSchema(int position, RepeatingFieldState testChild)
        {
            SchemaNode3 test;
            // Without a schema the child is left as constructed and Begin is not called.
            if (definition != null)
            {
                test = definition.E(position);
                testChild.Begin(test);
            }
        }
    }
}
