/*
 * Fixes the file settings to an empty first value, "X12" and "edi.dat".
 */
namespace DataProvider.Metadata {
  using System.Data.SqlTypes;
  using System.Data.Common;

  internal sealed class X12Config : EdiFileBase {
    public X12Config() : base("", "X12", "edi.dat") {}
  }
}
