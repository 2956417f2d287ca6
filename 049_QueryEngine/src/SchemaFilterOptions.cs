/*
 * Declares an options type with no members beyond an empty constructor.
 */
namespace QueryEngine {
internal class SchemaFilterOptions {
   public SchemaFilterOptions() {
   }
}
}
