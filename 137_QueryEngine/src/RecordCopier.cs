/*
 * Copies one document node into another. After the two preparatory calls on the target, it walks
 * each name from source.Nb() and each index below source.Gu(name), writing the value at that name
 * and index into the target at the same position.
 */
namespace QueryEngine {
    internal class RecordCopier {
        public static void CopyRow(IDocumentNode source, IDocumentNode target) {
            target.Gw(null);
            target.Gc(source.ND());
            string[] names = source.Nb();
            for (int i = 0; i < names.Length; i++) {
                string name = names[i];
                for (int index = 0; index < source.Gu(name); index++) {
                    target.sm(name, source.Dw(name, index), index);
                }
            }
        }
    }
}
