/*
 * Keeps a stack of element nodes that mirrors the open elements of a parse and decides which
 * events go on through ForwardEvent. On each start event (type 1) HandleEvent pushes a node, fills
 * it from the current attributes and tests it against the rules set by LoadRules. The first match
 * stores its result in matchResult until the matched element ends. IsSuppressed combines mode and
 * that result to decide whether each event is forwarded. The lookup methods search the same stack
 * from the innermost node outwards and write into the shared output buffer.
 */
namespace ConnectionProperties
{
    using System;

    internal class EdiReader : ParserBase
    {
        /// <summary>
        /// Selects the filter used by IsSuppressed. 0 forwards only inside a matched element, 1
        /// forwards only outside one, and 2 or any other value forwards everything. ResetState sets
        /// it back to 0.
        /// </summary>
        private int mode = 0;
        /// <summary>
        /// Stack of open elements with the root first; the last entry is the element whose start
        /// event arrived most recently and has not yet ended.
        /// </summary>
        private NodeList elements = new NodeList();
        private NodeList rules = new NodeList();
        /// <summary>
        /// Result of the rule that matched the currently open matched element, empty when none is
        /// open. While it is non-empty, nested elements are not matched again.
        /// </summary>
        private TextBuilder matchResult = new TextBuilder();

        /// <summary>
        /// ResetState is virtual, so in a subclass this call runs the most derived override. An
        /// EdiException from it is caught and ignored so that construction still completes.
        /// </summary>
        public EdiReader(object owner, object context) : base(owner, context)
        {
            try
            {
                ResetState();
            }
            catch (EdiException)
            {
            }
        }

        /// <summary>
        /// Drops any previous rules, then builds one resolver per comma-separated entry. CheckRules
        /// tests them in list order, so the first entry has priority.
        /// </summary>
        public void LoadRules(string ruleList)
        {
            StringList parts = new StringList();
            this.Split(ruleList, ",", parts);
            rules.Clear();
            int index = 0;
            for (; index < parts.Size(); index++)
            {
                NamespaceResolver rule = new NamespaceResolver();
                rule.Resolve(parts.Get(index));
                rules.Add(rule);
            }
        }

        public void SetMode(int value)
        {
            mode = value;
        }

        public int GetElementCount()
        {
            int count = elements.Count;
            return count;
        }

        /// <summary>
        /// Looks the path up only on the innermost element; with no open element it returns the
        /// text of the just-cleared output buffer.
        /// </summary>
        public string ResolveValue(string path)
        {
            output.Clear();
            if (elements.Count > 0)
            {
                ElementNode element = this.GetLastElement();
                element.LookupValue(path, output);
            }
            string result = output.GetText();
            return result;
        }

        /// <summary>
        /// Walks outwards from the innermost element, or from its parent when includeCurrent is
        /// false, and returns the first hit. With three open elements the search starts at index 2
        /// or at index 1. If nothing matches, whatever text is left in output is returned.
        /// </summary>
        public string FindLast(string path, bool includeCurrent)
        {
            output.Clear();
            int start = (includeCurrent == true) ? elements.Count - 1 : elements.Count - 2;
            int index = start;
            while (index >= 0)
            {
                ElementNode element = (ElementNode)elements[index];
                if (element.TryLookupValue(path, output) == true)
                {
                    string found = output.GetText();
                    return found;
                }
                index = index - 1;
            }
            string result = output.GetText();
            return result;
        }

        /// <summary>
        /// Works like FindLast but starts at an index the caller chooses, which must be below the
        /// current element count.
        /// </summary>
        public string FindFrom(string path, int start)
        {
            output.Clear();
            int index = start;
            while (index >= 0)
            {
                ElementNode element = (ElementNode)elements[index];
                if (element.TryLookupValue(path, output) == true)
                {
                    string found = output.GetText();
                    return found;
                }
                index = index - 1;
            }
            string result = output.GetText();
            return result;
        }

        /// <summary>
        /// Applies the values to every open element except the innermost, from its parent back to
        /// the root. With fewer than two open elements nothing happens.
        /// </summary>
        public void ApplyToElements(StringList values)
        {
            int index = elements.Count - 2;
            while (index >= 0)
            {
                ElementNode element = (ElementNode)elements[index];
                element.ApplyValues(values, true);
                index = index - 1;
            }
        }

        public ElementNode GetLastElement()
        {
            if (elements.Count == 0)
            {
                return null;
            }
            return (ElementNode)global::CollectionUtil.GetLast(elements);
        }

        /// <summary>
        /// Returns null only when the stack is empty; otherwise the index must lie within the
        /// stack.
        /// </summary>
        public ElementNode GetElementAt(int index)
        {
            if (elements.Count == 0)
            {
                return null;
            }
            return (ElementNode)elements[index];
        }

        /// <summary>
        /// Resets the base first and then the mode; the rules and the element stack are left as
        /// they are.
        /// </summary>
        public override void ResetState()
        {
            base.ResetState();
            mode = 0;
        }

        /// <summary>
        /// Fills the two lists in parallel from the current attributes. Each name is written as
        /// prefix:localName, or as localName alone when the prefix is empty, so prefix xs with
        /// local name element gives xs:element.
        /// </summary>
        private void CollectAttributes(StringList names, StringList values)
        {
            int count = attributes.Count;
            int index = 0;
            while (index < count)
            {
                TextBuilder name = new TextBuilder();
                AttributeNode attribute = (AttributeNode)attributes[index];
                string prefix = attribute.GetPrefix();
                string localName = attribute.GetLocalName();
                string value = attribute.GetValue();
                name.Assign(prefix);
                if (name.GetLength() > 0)
                {
                    name.Append(":");
                }
                name.Append(localName);
                names.Append(name.GetText());
                values.Append(value);
                index = index + 1;
            }
        }

        /// <summary>
        /// Names the node, then uses IsNamespaceDeclaration to file each collected attribute either
        /// as a namespace declaration or as an ordinary attribute.
        /// </summary>
        private void InitElement(ElementNode element, string name)
        {
            StringList names = new StringList();
            StringList values = new StringList();
            element.SetName(name);
            this.CollectAttributes(names, values);
            int index = 0;
            while (index < names.Size())
            {
                string attributeName = names.Get(index);
                string value = values.Get(index);
                if (IsNamespaceDeclaration(attributeName, "") == true)
                {
                    element.AddNamespace(attributeName, value);
                }
                else
                {
                    element.AddAttribute(attributeName, value);
                }
                index = index + 1;
            }
        }

        /// <summary>
        /// First lets every rule update itself through Replace, given the new element and its
        /// parent (the stack entry just below it, or null at the root). If a match is already open
        /// it returns false, so nested elements are never marked. Otherwise the first rule whose
        /// Matches succeeds records its result and wins.
        /// </summary>
        private bool CheckRules(ElementNode element)
        {
            int index = 0;
            while (index < rules.Count)
            {
                ElementNode parent = null;
                if (elements.Count >= 2)
                {
                    parent = (ElementNode)elements[elements.Count - 2];
                }
                NamespaceResolver rule = (NamespaceResolver)rules[index];
                rule.Replace(parent, element);
                index = index + 1;
            }
            if (matchResult.GetLength() > 0)
            {
                return false;
            }
            index = 0;
            while (index < rules.Count)
            {
                NamespaceResolver rule = (NamespaceResolver)rules[index];
                if (rule.Matches(element) == true)
                {
                    matchResult.Assign(rule.GetResult());
                    return true;
                }
                index = index + 1;
            }
            return false;
        }

        /// <summary>
        /// With no rules loaded, nothing is suppressed.
        /// </summary>
        private bool IsSuppressed()
        {
            if (rules.Count > 0)
            {
                switch (mode)
                {
                    case 2:
                        return false;

                    case 1:
                        return matchResult.GetLength() > 0;

                    case 0:
                        return matchResult.GetLength() == 0;
                }
            }
            return false;
        }

        /// <summary>
        /// Event type 1 is a start and 2 is an end; any other type passes through the same filter
        /// without touching the stack.
        /// </summary>
        protected internal override void HandleEvent(int eventType, string namespaceUri, string localName, string qualifiedName, string value)
        {
            if (eventType == 1)
            {
                ElementNode added = new ElementNode();
                elements.Add(added);
                ElementNode current = this.GetLastElement();
                this.InitElement(current, qualifiedName);

                // Matching happens before the filter check, so in mode 0 the start event of a
                // matched element is already forwarded.
                if (this.CheckRules(current) == true)
                {
                    current.SetMatched(true);
                }

                if (this.IsSuppressed() == false)
                {
                    ForwardEvent(eventType, namespaceUri, localName, qualifiedName, value);
                }
            }
            else if (eventType == 2)
            {
                // The filter is checked before the match is cleared, so a matched element's end
                // event gets the same decision as its start event.
                if (this.IsSuppressed() == false)
                {
                    ForwardEvent(eventType, namespaceUri, localName, qualifiedName, value);
                }
                ElementNode current = this.GetLastElement();
                if (current.IsMatched() == true)
                {
                    // Only the matched element itself clears the result, because nested elements
                    // are never marked.
                    matchResult.Clear();
                }
                // Popping comes after forwarding, so the forwarded end event runs while this
                // element is still the innermost entry.
                elements.RemoveAt(elements.Count - 1);
            }
            else
            {
                if (this.IsSuppressed() == false)
                {
                    ForwardEvent(eventType, namespaceUri, localName, qualifiedName, value);
                }
            }
        }
    }
}
