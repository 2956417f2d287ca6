/*
 * Wraps a ContextHandler that loads its source at construction and applies a schema only when a
 * default namespace is given. It exposes the loaded data stream as its data source.
 */
namespace NetSuiteConnector {
    using System;

    internal sealed class MimePart : ContextHandler {

      public MimePart() : this("", "", "") {
      }

      public MimePart(String source) : this(source, "", "") {
      }

      public MimePart(String source, String defaultNamespace, String name) {
        load(source);
        if (defaultNamespace.Length > 0) {
          setSchema(defaultNamespace);
        }

        setElementName(name);
      }

      public MimePart(Boolean a1, ContextBase a2) : base(a1, a2) {
      }

      public ByteSink GetDataSource() {
        ByteSink result = this.GetDataStream();
        return result;
      }
    }
}
