/*
 * Supplies the base class with two integer values per tuple, both read from the FMS object that
 * the tuple's P() returns.
 */
namespace QuickBooksAdapter
{
    internal class FmsValueProvider : EdX
    {
        public FmsValueProvider(KOn object_relation, IDocumentBuilder tuple_comparator, ITableModel sorted_tuple_buffer) : base(object_relation, tuple_comparator, sorted_tuple_buffer)
        {
        }
        
        protected override int GetPrimaryValue(EBv<KOn> tuple)
        {
            // The cast goes through object so it compiles whatever P() is declared to return, and
            // throws InvalidCastException at run time if the result is not an FMS.
            FMS fMS = (FMS)(object)tuple.P();
            int v = fMS.E();
            return v;
        }
        
        protected override int GetSecondaryValue(EBv<KOn> tuple)
        {
            // Same cast as for the primary value; only the member read differs.
            FMS fMS = (FMS)(object)tuple.P();
            int v = fMS.v();
            return v;
        }
    }
}
