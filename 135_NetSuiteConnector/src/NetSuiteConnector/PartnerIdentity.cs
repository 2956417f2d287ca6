/*
 * Holds a partner identifier and its type as strings. Clear empties both, and IsEmpty is true only
 * when EdiText.IsEmpty holds for both.
 */
namespace NetSuiteConnector {
    using System;

    internal sealed class PartnerIdentity : SchemaReaderBase {

      public PartnerIdentity() {
      }

      private String identifier = "";

      private String identifierType = "";

      public void SetIdentifier(String text) {
        identifier = text;
      }

      public void SetIdentifierType(String text) {
        identifierType = text;
      }

      public void Clear() {
        identifier = "";
        identifierType = "";
      }

      public Boolean IsEmpty() {
        bool result = EdiText.IsEmpty(identifier) && EdiText.IsEmpty(identifierType);
        return result;
      }
    }
}
