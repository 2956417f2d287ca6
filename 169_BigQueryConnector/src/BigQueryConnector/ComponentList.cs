/*
 * Keeps an ordered, growable list of EdiElement children behind count, add, get, set and clear
 * calls, and EdiElement inherits it to hold its own child components. Positions are zero-based and
 * aren't range-checked here, so a bad position fails in the List indexer.
 */
namespace BigQueryConnector {
    using System.Collections;
    using System.Collections.Generic;
    using System.Data.Common;
    using System.Web;
    using System.Web.UI;
    using System.Web.UI.WebControls;
    using System.Windows.Forms;
    
    
    internal class ComponentList : SchemaItemBase {
        
        private System.Collections.Generic.IList<EdiElement> items;
        
        public ComponentList() {
            items = new System.Collections.Generic.List<EdiElement>();
        }
        
        public void ClearItems() {
            items.Clear();
        }
        
        public int GetCount() {
            int count;
            count = items.Count;
            return count;
        }
        
        public void AddItem(EdiElement item) {
            items.Add(item);
        }
        
        public EdiElement GetItem(int position) {
            EdiElement item;
            item = items[position];
            return item;
        }
        
        /// <summary>
        /// This replaces an existing slot and can't append, so position must already be below
        /// GetCount().
        /// </summary>
        public void SetItem(EdiElement item, int position) {
            items[position] = item;
        }
    }
}
