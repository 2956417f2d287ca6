/*
 * Groups incoming pairs by key: the first element of each pair yields a key, and the second
 * element is added to the group stored under that key. kr builds the group table and stores it in
 * the shared state, and n folds each item into it.
 */
namespace lanmeTia
{
    internal sealed class MVS : Mre
    {
        public MVS( kVt context, MrV definition ) : base( context, definition ) { }

        protected override Mre.xI VQ( MrH source, MIk settings )
        {
            Mre.xI iterator = new MVS.GroupAccumulator( source.VT( -1, 1 ), settings );
            return iterator;
        }

        private sealed class GroupAccumulator : Mre.xI
        {
            public GroupAccumulator( Mkw source, MIk settings ) : base( source, settings ) { }

            public override MHt kr( Mpw rows, int index, bool flag )
            {
                MHt state = base.kr( rows, index, flag );
                // The group table is created only when index is at or past rows.Count (for example
                // 3 rows and index 3). Otherwise the state from the base call is returned as it
                // is.
                bool hasMore = rows.Count > index;
                if ( !hasMore )
                {
                    var seed = W();
                    MYa groups = new MYa( seed );
                    state.JJ( groups );
                }
                MHt result = state;
                return result;
            }

            public override MrF n( MHt state, MrF item, kFI<MrF> items, int position, bool last, int depth )
            {
                // Every item must be a pair, and the cast throws for any other type. Element 0
                // gives the key and element 1 the value.
                Mpp pair = ( Mpp )item;
                MrF keySource = pair.bg( 0 );
                MrF value = pair.bg( 1 );
                var key = MVC.x( keySource );
                // This reads back the table that kr stored in the state.
                MYa groups = ( MYa )state.aP();
                var group = groups.ro( key );
                // A key seen for the first time gets a new group, registered before the value is
                // added, so items that share a key end up in one group.
                bool isNew = group == null;
                if ( isNew )
                {
                    group = new MYb( 0, true, key );
                    groups.TT( key, group );
                }
                group.dg( value );
                MrF result = state;
                return result;
            }
        }
    }
}
