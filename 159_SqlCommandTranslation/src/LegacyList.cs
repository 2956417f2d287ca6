/*
 * An ArrayList subclass that adds only a public parameterless constructor.
 */
using System.Collections;
namespace SqlCommandTranslation {
    internal class LegacyList : ArrayList {
        public LegacyList() {
        }
    }
}
