namespace App {
    using System;

    /// <summary>
    /// Holds the comma-separated choices that ValueListConverter offers for a connection setting
    /// in the property grid. The setting itself still accepts any text.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, Inherited = false, AllowMultiple = false)]
    internal class AllowedValuesAttribute : Attribute {
        private string _values;

        public AllowedValuesAttribute(string values) {
            this._values = values;
        }

        public string Values {
            get {
                return this._values;
            }
        }
    }
}
