/*
 * Keeps an ordered list of name/value pairs as two parallel lists that share indexes, plus a
 * namespace URI. The index-based accessors treat out-of-range positions as absent instead of
 * failing.
 */
namespace NetSuiteConnector {
    using System;

    internal sealed class EbmsPropertyList : SchemaReaderBase {

      private ObjectList names = new ObjectList();
      private ObjectList values = new ObjectList();
      private String namespaceUri = "";

      public EbmsPropertyList() {
      }

      /// <summary>
      /// The URI is a fixed ebMS core namespace prefix with "initiator" or "responder" appended.
      /// The no-argument constructor leaves it empty.
      /// </summary>
      public EbmsPropertyList(Boolean initiator) {
        namespaceUri = "http://docs.oasis-open.org/ebxml-msg/ebms/v3.0/ns/core/200704/";
        namespaceUri += (initiator ? "initiator" : "responder");
      }

      public String GetFirstName() {
        String result = (names.Count > 0) ? (String) names[0] : "";
        return result;
      }

      /// <summary>
      /// Appending to both lists together keeps name i paired with value i. A duplicate name
      /// becomes a separate entry.
      /// </summary>
      public void Add(String name, String value) {
        names.Add(name);
        values.Add(value);
      }

      public String GetFirstValue() {
        String result = (values.Count > 0) ? (String) values[0] : "";
        return result;
      }

      public String GetNamespaceUri() {
        String result = namespaceUri;
        return result;
      }

      public void SetNamespaceUri(String text) {
        namespaceUri = text;
      }

      public int GetCount() {
        int result = names.Count;
        return result;
      }

      public void RemoveAt(int index) {
        names.SetCount(index);
        values.SetCount(index);
      }

      /// <summary>
      /// Returns "" for a negative index or one at or past the count; SetName and SetValue likewise
      /// ignore such indexes.
      /// </summary>
      public String GetName(int index) {
        String result = ((index < 0) || (index >= names.Count)) ? "" : (String) names[index];
        return result;
      }

      public void SetName(int index, String name) {
        if (index >= 0 && index < names.Count) {
          names.ReplaceAt(name, index);
        }
      }

      public String GetValue(int index) {
        String result = ((index < 0) || (index >= values.Count)) ? "" : (String) values[index];
        return result;
      }

      public void SetValue(int index, String value) {
        if (index >= 0 && index < values.Count) {
          values.ReplaceAt(value, index);
        }
      }

      /// <summary>
      /// Also empties the namespace URI, not just the pairs.
      /// </summary>
      public void Clear() {
        names.Clear();
        values.Clear();
        namespaceUri = "";
      }
    }
}
