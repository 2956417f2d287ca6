/*
 * Builds a writable RecordItem over a new ResponseMessage and returns it as a ColumnSpec2.
 */
using QueryEngine;

namespace QueryEngine {
  class SchemaFactory  {
    public static ColumnSpec2 CreateReader() {
      ResponseMessage b = new ResponseMessage();
      RecordItem c = new RecordItem(b);
      c.SetWritable(true);
      ColumnSpec2 d = c;
      return d;
    }
  }
}
