/*
 * Builds an XML document in memory from path/value pairs. j takes the segments that Uni.t yields
 * for a path split on '/', such as "a/b[1]@id", and finds or creates UPn nodes under the root
 * list, storing the value as text or as an attribute. current is the cursor shared by the segments
 * of one call, and it is reset to null afterwards, so every call starts again from the roots. N
 * and b set the two switches read by ToString and j. ToString writes the optional declaration and
 * then each root through UPn.g.
 */
using System;

namespace dorvaTor
{
    internal class UPS
    {
        /// <summary>
        /// Top-level nodes, which ToString writes in this order. Outside row mode, j pads this list
        /// with empty placeholder roots when a root index runs past nodes.v().
        /// </summary>
        private UBW nodes;
        /// <summary>
        /// Cursor for the segment being processed. It only means something during a single call of
        /// j.
        /// </summary>
        private UPn current;
        private bool includeDeclaration = true;
        /// <summary>
        /// Row mode, set through b. It changes how j matches roots whose first child is named
        /// "Row", stops the root-level padding, and lets "Row" segments add new rows.
        /// </summary>
        private bool useRows = false;
        public UPS()
        {
            nodes = new UBW();
        }
        public void j(string path, string value)
        {
            try
            {
                string[] parts = Uni.t(path, false, '/');
                for (int partIndex = 0; partIndex < parts.Length; partIndex++)
                {
                    string part = parts[partIndex];
                    string name;
                    int index;
                    string attributeName;
                    int childIndex;
                    UPn node, row;
                    bool found;
                    int count, foundIndex, rootIndex;
                    UPn root, filler, child;
                    // Empty segments are skipped without touching current.
                    bool skip = !part.Equals("");
                    if (!skip)
                    {
                    }
                    else
                    {
                        name = GetElementName(part);
                        index = 0;
                        // Without '[' the index stays 0, so "item" and "item[0]" address the same
                        // node.
                        skip = part.IndexOf('[') <= -1;
                        if (!skip)
                        {
                            index = GetIndex(part);
                        }
                        attributeName = GetAttributeName(part);
                        // With no cursor yet, the segment is resolved against the root list rather
                        // than against a parent's children.
                        skip = !(current == null);
                        if (!skip)
                        {
                            for (childIndex = 0; childIndex < nodes.v(); childIndex++)
                            {
                                node = (UPn)nodes.q(childIndex);
                                // A root is taken when its name matches and its position in the
                                // root list equals index. In row mode a root is also taken when it
                                // has children and its first child is named "Row".
                                skip = (!node.c().Equals(name) || index != childIndex) && (!useRows || node.p().v() <= 0 || !node.b(0).c().Equals("Row"));
                                if (!skip)
                                {
                                    current = node;
                                    break;
                                }
                            }
                            while (!useRows && nodes.v() < index)
                            {
                                nodes.Add((object)new UPn(name, "", "", null));
                            }
                            // No root matched, so a new root carrying value and attributeName is
                            // created and becomes the cursor.
                            skip = !(current == null);
                            if (!skip)
                            {
                                current = new UPn(name, value, attributeName, null);
                                nodes.Add((object)current);
                            }
                            else
                            {
                                // An existing root with an attribute segment gets a further
                                // name/value pair. UPn.x does not look for an existing entry, so
                                // repeating the same path repeats the attribute.
                                skip = Uni.MB(attributeName);
                                if (!skip)
                                {
                                    current.x(attributeName, value);
                                }
                                else
                                {
                                    // In row mode with a positive index, a root that already holds
                                    // rows gets a new "Row" child carrying the value, and the
                                    // cursor moves to it.
                                    skip = !useRows || index <= 0 || current.p().v() <= 0
                                        || !current.b(0).c().Equals("Row");
                                    if (!skip)
                                    {
                                        row = new UPn("Row", value, attributeName, null);
                                        current.N(row);
                                        current = row;
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Counts the children named name and stops once count reaches index;
                            // foundIndex keeps the position of the last match. For example,
                            // children [a, b, a] with segment "a[1]" end with count 1 and
                            // foundIndex 2.
                            found = false;
                            count = -1;
                            foundIndex = -1;
                            for (childIndex = 0; count < index && childIndex < current.p().v(); childIndex++)
                            {
                                skip = !current.b(childIndex).c().Equals(name);
                                if (!skip)
                                {
                                    found = true;
                                    count++;
                                    foundIndex = childIndex;
                                }
                            }
                            // No child of that name exists under the cursor yet.
                            skip = found;
                            if (!skip)
                            {
                                skip = !useRows;
                                if (!skip)
                                {
                                    // Row-mode case for a "Row" segment whose index equals
                                    // nodes.v(). Every root named like the cursor contributes a
                                    // "Row" child carrying that root's text, added to the first
                                    // root, and each one counts toward the padding below.
                                    skip = nodes.v() != index || !name.Equals("Row");
                                    if (!skip)
                                    {
                                        for (rootIndex = 0; rootIndex < nodes.v(); rootIndex++)
                                        {
                                            root = (UPn)nodes.q(rootIndex);
                                            skip = !root.c().Equals(current.c());
                                            if (!skip)
                                            {
                                                filler = new UPn("Row", root.d());
                                                ((UPn)nodes.q(0)).N(filler);
                                                count++;
                                            }
                                        }
                                        nodes.j(1);
                                    }
                                }
                                // Pads with empty same-named children so the new child is
                                // occurrence index. count starts at -1, so index 2 adds two
                                // placeholders and the child becomes the third one, occurrence 2.
                                while (count < index - 1)
                                {
                                    filler = new UPn(name, "", "", null);
                                    current.N(filler);
                                    count++;
                                }
                                // x ignores the call under the same Uni.MB test that picks the
                                // text here, so exactly one of text or attribute receives value.
                                child = new UPn(name, Uni.MB(attributeName) ? value : "", null, null);
                                child.x(attributeName, !Uni.MB(attributeName) ? value : "");
                                current.N(child);
                                current = child;
                            }
                            else
                            {
                                // The requested occurrence exists, so the cursor descends to it.
                                // On the last segment, j replaces that node's text, or x adds the
                                // attribute.
                                skip = !(count == index);
                                if (!skip)
                                {
                                    skip = !(partIndex == parts.Length - 1);
                                    if (!skip)
                                    {
                                        current = current.b(foundIndex);
                                        skip = Uni.MB(attributeName);
                                        if (!skip)
                                        {
                                            current.x(attributeName, value);
                                        }
                                        else
                                        {
                                            current.j(value);
                                        }
                                    }
                                    else
                                    {
                                        current = current.b(foundIndex);
                                    }
                                }
                                else
                                {
                                    // Some occurrences exist, but fewer than index + 1.
                                    skip = count >= index;
                                    if (!skip)
                                    {
                                        // In row mode a "Row" segment always adds a fresh row
                                        // carrying the value. The cursor moves to that row only
                                        // when more segments follow.
                                        skip = !useRows || !name.Equals("Row");
                                        if (!skip)
                                        {
                                            child = new UPn(name, value, attributeName, null);
                                            current.N(child);
                                            skip = partIndex == parts.Length - 1;
                                            if (!skip)
                                            {
                                                current = child;
                                            }
                                        }
                                        else
                                        {
                                            // When the first child itself starts with a "Row"
                                            // child, the matched child gets a new "Row" appended
                                            // instead of padding.
                                            skip = !useRows || index <= 0 || current.b(0).p().v() <= 0 || !current.b(0).b(0).c().Equals("Row");
                                            if (!skip)
                                            {
                                                current = current.b(foundIndex);
                                                row = new UPn("Row", value, attributeName, null);
                                                current.N(row);
                                                current = row;
                                            }
                                            else
                                            {
                                                // Pads from the last found occurrence up to index -
                                                // 1 and then adds the child. For example, two
                                                // existing matches (count 1) with index 3 add one
                                                // placeholder at occurrence 2, and the child becomes
                                                // occurrence 3.
                                                while (count < index - 1)
                                                {
                                                    child = new UPn(name, "", "", null);
                                                    current.N(child);
                                                    count++;
                                                }
                                                child = new UPn(name, value, attributeName, null);
                                                current.N(child);
                                                current = child;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        throw new UgQ("Invalid Xpath", "XPath index is invalid.  You have skipped a repeated element.");
                                    }
                                }
                            }
                        }
                    }
                }
                // current is cleared both here and in finally, so even a failed call leaves no
                // cursor behind and the next call starts from the roots.
                current = null;
            }
            catch (UgQ ex)
            {
                throw new UnQ("Error adding XPath: " + ex.k());
            }
            finally
            {
                current = null;
            }
        }
        /// <summary>
        /// Returns "" when the segment has no '@'. Otherwise the result comes from UlQ.y, starting
        /// one past the first '@'.
        /// </summary>
        private string GetAttributeName(string part)
        {
            int at = part.IndexOf('@');
            string result;
            bool hasAttribute = !(at == -1);
            if (!hasAttribute)
            {
                result = "";
            }
            else
            {
                result = UlQ.y(part, at + 1);
            }
            return result;
        }
        /// <summary>
        /// Parses the text between the first '[' and the first ']'; if either is absent, "0" is
        /// parsed instead. Any exception from Uni.MS becomes a UgQ naming the segment, which j
        /// rethrows as UnQ.
        /// </summary>
        private int GetIndex(string part)
        {
            int open = part.IndexOf('[');
            int close = part.IndexOf(']');
            string indexText = "0";
            int result;
            bool skip = open < 0 || close < 0;
            if (!skip)
            {
                indexText = UlQ.I(part, open + 1, close);
            }
            try
            {
                result = Uni.MS(indexText);
            }
            catch (Exception)
            {
                throw new UgQ("RSBXmlWriter Error", "Illegal XPath, predicate only supports indicies. XPath=" + part);
            }
            return result;
        }
        /// <summary>
        /// The end position passed to UlQ.I is the first '[' if there is one, otherwise the first
        /// '@'. A segment with neither is returned whole.
        /// </summary>
        private string GetElementName(string part)
        {
            int open = part.IndexOf('[');
            int at;
            string result;
            bool skip = open < 0;
            if (!skip)
            {
                result = UlQ.I(part, 0, open);
            }
            else
            {
                skip = part.IndexOf('@') < 0;
                if (!skip)
                {
                    at = part.IndexOf('@');
                    result = UlQ.I(part, 0, at);
                }
                else
                {
                    result = part;
                }
            }
            return result;
        }
        /// <summary>
        /// Controls whether ToString emits the XML declaration. UPd turns it off for the fragments
        /// it stores as column values.
        /// </summary>
        public void N(bool value)
        {
            includeDeclaration = value;
        }
        /// <summary>
        /// Turns row mode on or off for later j calls.
        /// </summary>
        public void b(bool value)
        {
            useRows = value;
        }
        /// <summary>
        /// Roots are written in list order with an empty indent. UPn.g writes a line break before
        /// an element only when output.j() is positive, so each root after the declaration starts
        /// on its own line.
        /// </summary>
        public override string ToString()
        {
            Ull output = new Ull();
            int index;
            string result;
            bool skip = !includeDeclaration;
            if (!skip)
            {
                output.SU("<?xml version=\"1.0\" encoding=\"utf-8\"?>");
            }
            for (index = 0; index < nodes.v(); index++)
            {
                ((UPn)nodes.q(index)).g("", output);
            }
            result = output.ToString();
            return result;
        }
    }
}
