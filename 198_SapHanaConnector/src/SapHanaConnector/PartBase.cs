/*
 * Common base that lets ColumnReader store either a ValuePart or a PartCollection per column.
 */
namespace SapHanaConnector {
    internal abstract class PartBase {
        protected PartBase() {
        }
    }
}
