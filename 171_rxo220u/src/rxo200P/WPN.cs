using System;
using rxo200P;

namespace rxo200P
{
  /// <summary>
  /// Constants used to facilitate error handling mostly.
  /// </summary>
  internal class WPN
  {
    public static String[] w = { "/ErrorResponse/Error/Code" };
    public static String[] d = { "/ErrorResponse/Error/Message" };

    // Default Namespace used when data product is applied.
    public static String J = "<ns prefix='amz' name='http://www.melmetro.com/ns?AmazonOps/v1/'/>";

    /// <summary>
    /// Once data is loaded as XML document, then we can add this namespace for querying.
    /// </summary>
    public static String M = "<ns name='http://www.melmetro.com/ns?AmazonOps/v1/'/>";

    private WPN()
    {
    }
  }
}
