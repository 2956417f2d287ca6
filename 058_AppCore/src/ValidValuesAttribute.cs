namespace App {
    using System;

    /// <summary>
    /// The choices of a connection setting under the name some builders give them; read by
    /// ValueListConverter like AllowedValues.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, Inherited = false, AllowMultiple = false)]
    internal sealed class ValidValuesAttribute : AllowedValuesAttribute {
        public ValidValuesAttribute(string values) : base(values) {
        }
    }
}
