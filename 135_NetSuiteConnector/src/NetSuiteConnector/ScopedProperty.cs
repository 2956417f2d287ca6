/*
 * Holds a name, value and scope that are fixed at construction, with getters and a compact string
 * form.
 */
namespace NetSuiteConnector {
    using System;

    internal sealed class ScopedProperty : SchemaReaderBase {

      private String name = "";

      private String value = "";

      private String scope = "";

      public ScopedProperty() {
      }

      public ScopedProperty(String propertyName, String propertyValue) : this(propertyName, propertyValue, "") {
      }

      public ScopedProperty(String propertyName, String propertyValue, String propertyScope) {
        name = propertyName;
        value = propertyValue;
        this.scope = propertyScope;
      }

      public String GetName() {
        String result = name;
        return result;
      }

      public String GetScope() {
        String result = this.scope;
        return result;
      }

      public String GetValue() {
        String result = value;
        return result;
      }

      /// <summary>
      /// The format is "{[scope]name=value}": name a, value 1 and scope s give "{[s]a=1}". The
      /// two-argument constructor's empty scope gives "{[]a=1}".
      /// </summary>
      public override String ToString() {
        String result = "{[" + this.scope + "]" + name + "=" + value + '}';
        return result;
      }
    }
}
