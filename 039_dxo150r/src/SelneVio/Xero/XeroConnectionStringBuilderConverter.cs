namespace SelneVio.Xero {
  /// <summary>
  /// Lets the string settings of XeroConnectionStringBuilder that carry a CandidateValueAttribute
  /// offer its comma-separated values as a drop-down in the property grid, as the DynamicsNAV
  /// builder's converter does.
  /// </summary>
  public class XeroConnectionStringBuilderConverter : SelneVio.DynamicsNAV.DynamicsNAVConnectionStringBuilderConverter {
  }
}
