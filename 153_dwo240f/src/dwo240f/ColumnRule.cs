/*
 * Empty base type from which VEu, VEM and VEN derive.
 */
namespace dwo240f {
    internal class ColumnRule {

    }
}
