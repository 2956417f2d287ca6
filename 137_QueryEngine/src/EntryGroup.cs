/*
 * TextHolder whose GetText returns its label instead of the base text, paired with a replaceable
 * list of GridRow entries.
 */
using System.Collections.Generic;

namespace QueryEngine
{
    class EntryGroup : TextHolder
    {

        private string label;

        private IList<GridRow> entries;

        public string GetLabel() => this.label;

        public IList<GridRow> GetEntries() => entries;

        public void SetEntries(IList<GridRow> value)
        {
            entries = value;
        }

        public override string GetText() => this.label;
    }
}
