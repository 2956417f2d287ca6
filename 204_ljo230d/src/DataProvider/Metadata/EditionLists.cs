/*
 * Holds the lowercase edition names that EditionResolver accepts, split into a CRM list and an ERP
 * list.
 */
namespace DataProvider.Metadata {
  class EditionLists : PlaceholderMetadata {
    public static string[] CrmEditions;
    public static string[] ErpEditions;
    public EditionLists() {}
    /// <summary>
    /// Fills five CRM names and four ERP names before first use; lookups compare them against
    /// lowercased input.
    /// </summary>
    static EditionLists() {
      string[] editions = new string[5];
      editions[0] = "customerservice";
      editions[1] = "fieldservice";
      editions[2] = "marketing";
      editions[3] = "projectoperations";
      editions[4] = "sales";
      CrmEditions = editions;
      editions = new string[4];
      editions[0] = "finopsonline";
      editions[1] = "finopsonpremise";
      editions[2] = "humanresources";
      editions[3] = "commerce";
      ErpEditions = editions;
    }
  }
}
