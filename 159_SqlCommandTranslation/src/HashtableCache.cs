/*
 * Holds one private static CloneableHashtable, created when the type is initialized.
 */
using System.Security.Cryptography;
using SqlCommandTranslation;
namespace SqlCommandTranslation {
    internal class HashtableCache {
        private static CloneableHashtable cache = new CloneableHashtable();
    }
}
