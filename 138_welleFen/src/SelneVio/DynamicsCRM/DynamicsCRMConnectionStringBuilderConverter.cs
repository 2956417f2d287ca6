namespace SelneVio.DynamicsCRM {
  /// <summary>
  /// Lets the string settings of DynamicsCRMConnectionStringBuilder that carry a CandidateValueAttribute
  /// offer its comma-separated values as a drop-down in the property grid, as the DynamicsNAV
  /// builder's converter does.
  /// </summary>
  public class DynamicsCRMConnectionStringBuilderConverter : SelneVio.DynamicsNAV.DynamicsNAVConnectionStringBuilderConverter {
  }
}
