/*
 * Declares a sealed ExceptionFormatter subtype whose constructor hands its code and message
 * unchanged to the base constructor.
 */
namespace ODataConnector {
    internal sealed class NamedEntity : ExceptionFormatter {
        public NamedEntity(int code, string message) : base(code, message) { }
    }
}
