/*
 * Keeps an ordered list of EdiElement2 children behind index accessors: IsEnabled empties the
 * list, GetText returns how many entries it holds, and GetAt casts a stored entry back to
 * EdiElement2.
 */
using System.Collections;
namespace DataProvider {
    internal class ComponentCollection : BaseComponent {
        private IList items = new ArrayList();
        public ComponentCollection() {
        }
        public void IsEnabled() {
            items.Clear();
        }
        public int GetText() {
            int count = items.Count;
            return count;
        }
        public void Add(EdiElement2 comped) {
            items.Add(comped);
        }
        public EdiElement2 GetAt(int lcv3) {
            EdiElement2 item = (EdiElement2)items[lcv3];
            return item;
        }
        public void SetAt(EdiElement2 comped, int lcv3) {
            items[lcv3] = comped;
        }
    }
}
