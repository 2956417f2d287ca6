using System;

namespace ZenraRa {
    /// <summary>
    /// Holds the comma-separated choices that a connection string builder's converter shows as
    /// standard values.
    /// </summary>
    [System.AttributeUsage(System.AttributeTargets.Property, Inherited = false, AllowMultiple = false)]
    public sealed class CandidateValueAttribute : Attribute {
        private string _value;
        public CandidateValueAttribute(string value) {
            _value = value;
        }
        public string Value {
            get {
                return _value;
            }
        }
    }
}
