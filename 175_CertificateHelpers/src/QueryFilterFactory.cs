/*
 * Hands out a new DelegatingQueryFilter on every CreateFilter call.
 */
namespace CertificateHelpers
{
  sealed class QueryFilterFactory : FilterFactoryBase
  {
    public override FilterBase CreateFilter()
    {
      FilterBase fqc = new DelegatingQueryFilter();
      return fqc;
    }
  }
}
