/*
 * Event arguments holding a source object, set in the constructor, and a labelled item list
 * exposed through getters.
 */
using System;
using System.Collections.Generic;

namespace QueryEngine
{
    class ItemsArgs<TSource, TItem> : EventArgs
    {
        private IList<TItem> items;
        private TSource source;
        private string label;
        public ItemsArgs(TSource source)
        {
            this.source = source;
        }
        public IList<TItem> GetItems() => items;

        public string GetLabel() => label;
    }

}
