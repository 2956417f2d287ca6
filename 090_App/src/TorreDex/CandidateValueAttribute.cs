using System;

namespace TorreDex {
    /// <summary>
    /// Holds the comma-separated choices that AuthorizeDotNetConnectionStringBuilderConverter shows as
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
