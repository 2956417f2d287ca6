/*
 * Holds a private ArrayList and a count field, both of which start empty.
 */
using System.Collections;
namespace SqlCommandTranslation {
    internal class ObjectPool<T> {
        private ArrayList items = new ArrayList();
        private int count = 0;
        public ObjectPool() {
        }

    }
}
