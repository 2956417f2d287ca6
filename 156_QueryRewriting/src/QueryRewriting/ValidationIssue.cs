/*
 * Plain holder for one reported problem: error code, description, level, segment and element
 * references, source, text, index and position, all defaulting to zero or empty.
 */
using System;

namespace QueryRewriting
{
    internal sealed class ValidationIssue
    {
        internal int ErrorCode = 0;
        internal string Description = "";
        internal int Level = 0;
        internal string SegmentTag = "";
        internal string ElementRef = "";
        internal string Source = "";
        internal string Text = "";
        internal int Index = 0;
        internal int Line = 0;
        internal int Column = 0;
    }
}
