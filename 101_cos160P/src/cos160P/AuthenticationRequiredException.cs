/*
 * Rewraps a MelmeTroException as a separate type that keeps its code, message and details.
 */
namespace cos160P {
internal sealed class AuthenticationRequiredException : MelmeTroException
{
    internal AuthenticationRequiredException( MelmeTroException inner )
        : base (inner.GetCode(), inner.GetMessage(), inner.GetDetails())
    {
    }
}
}
