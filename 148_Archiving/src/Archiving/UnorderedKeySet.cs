/*
 * Tuple key set: data type -99 turns off text normalization, so lookups and inserts use keys as
 * given.
 */
namespace Archiving {

    
    
    internal sealed class UnorderedKeySet : SortedKeySet {
        
        public UnorderedKeySet(QueryContext context) : 
                base(-99, context) {
        }

        public override bool ContainsKeyNormalized(IValue key) {
            bool found = this.ContainsKey(key);
            return found;
        }
    }
}
