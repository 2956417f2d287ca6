/*
 * Keeps a list of open segments while markup events arrive and decides, through field rules and a
 * mode, whether each event is forwarded with eP. At a kind 1 event HandleEvent adds a segment,
 * fills it with the event name and attributes, lets every rule see it beside the segment before
 * it, and lets the first rule whose j test passes set matchedRule. At kind 2 it calls
 * matchedRule.s() when the segment that set it closes and drops the last list entry. The lookup
 * methods read values back from the open segments, newest first.
 */
using System;
using System.Net.Sockets;
using System.Diagnostics.CodeAnalysis;
using System.ComponentModel.Design;

namespace DataProvider
{
    internal class SegmentParserBase : ParserBase
    {
        /// <summary>
        /// Filtering mode read by IsFilteredOut; Reset sets 0 and SetMode changes it.
        /// </summary>
        private int mode;
        private ItemList segments = new ItemList();
        private ItemList rules = new ItemList();
        private TextBuilder matchedRule = new TextBuilder();
        public SegmentParserBase(Object owner, Object context)
            : base(owner, context)
        {
            try
            {
                this.Reset();
            }
            catch (ArchiveException Ex)
            {
            }
        }
        /// <summary>
        /// For each attribute in hcp, builds a name from GetIsDirectory and GetLocalName, with ":"
        /// between them when name.x() is positive after the first part, and collects GetValue
        /// alongside it, keeping both lists in the same order.
        /// </summary>
        private void CollectAttributes(StringList names, StringList values)
        {
            int count = hcp.Count;
            for (int i = 0; i < count; i++)
            {
                TextBuilder name = new TextBuilder();
                XmlAttribute attribute = hcp[i];
                String qName = attribute.GetIsDirectory();
                String val = attribute.GetLocalName();
                String path = attribute.GetValue();
                name.C(qName);
                if (name.x() > 0)
                    name.q(":");
                name.q(val);
                names.Add(name.E());
                values.Add(path);
            }
        }
        private void InitSegment(EdiSegment segment, String segmentName)
        {
            StringList names = new StringList();
            StringList values = new StringList();
            segment.r(segmentName);
            this.CollectAttributes(names, values);
            for (int i = 0; i < names.Count(); i++)
            {
                String name = names.GetItem(i);
                String val = values.GetItem(i);
                if (A(name, "") == false)
                    segment.q(name, val);
                else
                    segment.T(name, val);
            }
        }
        private bool ApplyRules(EdiSegment segment)
        {
            for (int i = 0; i < rules.Count; i++)
            {
                // The segment before the current one in the list goes to every rule; with fewer
                // than two segments it is null.
                EdiSegment other = (segments.Count < 2) ? null : (EdiSegment)segments[segments.Count - 2];
                FieldRule rule = (FieldRule)rules[i];
                rule.q(other, segment);
            }
            // New rules are tested only while matchedRule.x() is zero or less; the first rule
            // whose j returns true gives its r() to matchedRule.C, and the true result marks the
            // segment in HandleEvent.
            if (matchedRule.x() <= 0)
            {
                for (int i = 0; i < rules.Count; i++)
                {
                    FieldRule rule = (FieldRule)rules[i];
                    if (rule.j(segment) == true)
                    {
                        matchedRule.C(rule.r());
                        return true;
                    }
                }
                return false;
            }
            return false;
        }
        private bool IsFilteredOut()
        {
            // With no rules nothing is filtered. Mode 2 passes every event, mode 1 drops events
            // while matchedRule.x() is positive, mode 0 drops them while it is zero, and any other
            // mode passes everything.
            if (rules.Count > 0)
            {
                switch (mode)
                {
                    case (2):
                        return false;
                    case (1):
                        return (matchedRule.x() > 0);
                    case (0):
                        return (matchedRule.x() == 0);
                }
            }
            return false;
        }
        protected internal override void HandleEvent(int kind, String uri, String localName, String name, String value)
        {
            // The segment is tested before the forward decision, so a kind 1 event is judged with
            // this segment's own match already applied.
            if (kind == 1)
            {
                EdiSegment added = new EdiSegment();
                segments.Add(added);
                EdiSegment current = PopSegment();
                this.InitSegment(current, name);
                if (this.ApplyRules(current) == true)
                {
                    current.C(true);
                }
                if (this.IsFilteredOut() == false)
                    this.eP(kind, uri, localName, name, value);
            }
            else if (kind == 2)
            {
                // Forwarding comes before matchedRule.s(), so the closing event of the matching
                // segment is judged with its match still set.
                if (this.IsFilteredOut() == false)
                    this.eP(kind, uri, localName, name, value);
                EdiSegment current = PopSegment();
                // Only the segment marked at kind 1 calls matchedRule.s(), which keeps a match in
                // force for all segments nested inside it.
                if (current.C())
                {
                    matchedRule.s();
                }
                // Removes the last list entry, balancing the Add made for kind 1.
                segments.RemoveAt(segments.Count - 1);
            }
            else
            {
                if (this.IsFilteredOut() == false)
                    this.eP(kind, uri, localName, name, value);
            }
        }
        /// <summary>
        /// Replaces all rules: the text is split on commas by base.d and each part becomes one
        /// FieldRule through g.
        /// </summary>
        public void SplitFields(string text)
        {
            StringList parts = new StringList();
            base.d(text, ",", parts);
            rules.Clear();
            for (int i = 0; i < parts.Count(); i++)
            {
                FieldRule rule = new FieldRule();
                rule.g(parts.GetItem(i));
                rules.Add(rule);
            }
        }
        public void SetMode(int value)
        {
            mode = value;
        }
        public int SegmentCount()
        {
            int count = segments.Count;
            return count;
        }
        public String Lookup(String name)
        {
            u.s();
            if (segments.Count > 0)
            {
                EdiSegment segment = this.PopSegment();
                segment.m(name, u);
            }
            return u.E();
        }
        /// <summary>
        /// Searches from the newest segment, or from the one before it when includeCurrent is
        /// false, down to the first; the first segment whose o call returns true ends the search,
        /// and the text of u is returned either way.
        /// </summary>
        public String FindBackward(String name, bool includeCurrent)
        {
            u.s();
            for (int i = (includeCurrent == true) ? segments.Count - 1 : segments.Count - 2; i >= 0; i--)
            {
                EdiSegment segment = (EdiSegment)segments[i];
                if (segment.o(name, u))
                    return u.E();
            }
            return u.E();
        }
        /// <summary>
        /// Same search as FindBackward but starting at the given index; an index below 0 searches
        /// nothing.
        /// </summary>
        public String Lookup(String name, int index)
        {
            u.s();
            for (int i = index; i >= 0; i--)
            {
                EdiSegment segment = (EdiSegment)segments[i];
                if (segment.o(name, u))
                    return u.E();
            }
            return u.E();
        }
        /// <summary>
        /// Passes values to every segment except the newest, from newest to oldest.
        /// </summary>
        public void ApplyValues(StringList values)
        {
            for (int i = segments.Count - 2; i >= 0; i--)
            {
                EdiSegment segment = (EdiSegment)segments[i];
                segment.I(values, true);
            }
        }
        public EdiSegment PopSegment()
        {
            EdiSegment segment;
            // Returns null when no segment is open.
            if (segments.Count == 0)
                segment = null;
            else
                segment = (EdiSegment)StackUtil.q(segments);
            return segment;
        }
        public EdiSegment SegmentAt(int index)
        {
            EdiSegment segment;
            if (segments.Count == 0)
                segment = null;
            else
                segment = (EdiSegment)segments[index];
            return segment;
        }
        public override void Reset()
        {
            base.Reset();
            mode = 0;
        }
    }
}
