/*
 * Holds one value of type T, set at construction and replaceable only by subclasses.
 */
namespace DataProvider {
    internal abstract class ValueHolder3<T> {
        private T value;

        protected ValueHolder3(T single) {
            value = single;
        }

        public T GetValue() {
            return value;
        }

        protected void SetValue(T value) {
            this.value = value;
        }
    }
}
