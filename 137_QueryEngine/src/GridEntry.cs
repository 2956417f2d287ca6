/*
 * TextHolder for one grid entry, carrying a name, title, category and tooltip fixed at
 * construction. It also holds replaceable lists of child GridRows and ValueBag details. GetText
 * returns the category, not the base text.
 */
using System.Collections.Generic;

namespace QueryEngine
{
    class GridEntry : TextHolder
    {

        private string name;

        private string title;
        private string category;
        private string tooltip;
        private IList<GridRow> children;
        private IList<ValueBag> details;
        public override string GetText()
        {
            return category;
        }


        public string GetName()
        {
            return name;
        }

        public string GetTitle() => title;

        public string GetCategory() => category;

        public string GetTooltip()
        {
            return tooltip;
        }
        public IList<GridRow> GetChildren() => children;
        public void SetChildren(IList<GridRow> value)
        {
            children = value;
        }

        public IList<ValueBag> GetDetails()
        {
            return details;
        }
        public void SetDetails(IList<ValueBag> value)
        {
            details = value;
        }
        public GridEntry(string name, string title, string category, string tooltip)
        {
            this.name = name;
            this.title = title;
            this.category = category;
            this.tooltip = tooltip;
            // Both lists start null until SetChildren or SetDetails is called, so readers get
            // null, not an empty list.
            SetChildren(null);
            SetDetails(null);
        }
    }
}
