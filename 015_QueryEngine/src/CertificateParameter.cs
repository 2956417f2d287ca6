/*
 * A sealed subclass of Crv that adds nothing to its base.
 */
namespace QueryEngine
{
    internal sealed class CertificateParameter : Crv
    {
    }
}
