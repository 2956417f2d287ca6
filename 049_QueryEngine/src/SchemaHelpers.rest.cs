/*
 * Declares no members, and its private constructor keeps other code from creating instances.
 */
using QueryEngine;

namespace QueryEngine {
  class SchemaHelpers  {

    private SchemaHelpers() {}

  }
}
