/*
 * One parsed FlattenArrays group: the name or "*" in F and its integer in D.
 */
namespace dgp220H {
    internal sealed class FlattenArraysEntry {
        public string F;
        public int D;
    }
}
