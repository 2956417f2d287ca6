/*
 * Maps path strings onto inherited members with the same steps as HWM, under the method names X,
 * n, k, o and A(path, overwrite). Each method splits the path through HFT.W into a bucket holder
 * and a second holder, and checks the bucket with SetBucket. It then calls gv, gM or gs, or runs a
 * paged loop. The loops depend on settings applied before lX, so the order of calls inside them
 * matters. Q(oldName, newName) always throws error 601.
 */
namespace rxo200P
{
    internal sealed class HWj : HWV
    {
        HWq options;

        public HWj(object owner, object settings, HWq extraOptions)
            : base( owner, settings ) {
            options = extraOptions;
        }

        /// <summary>
        /// Returns false only when gK throws eAA; a normal return means true, and any other
        /// exception escapes.
        /// </summary>
        bool ItemExists(string name) {
            bool exists;
            try {
                gK( name );
                exists = true;
            }
            catch( eAA ) {
                exists = false;
            }
            return exists;
        }
        /// <summary>
        /// Error 604 stops every caller except k(path, recursive), which calls lU when the bucket
        /// is empty and never reaches this check.
        /// </summary>
        void SetBucket(HVi bucket) {
            bool hasBucket = !( bucket.h() == 0 );
            if ( !hasBucket ) {
                throw new eAA( 604, "RemotePath must be specified." );
            }
            A( bucket.n() );
        }
        public void X(string path) {
            HVi bucket = new HVi();
            HVi key = new HVi();
            HFT.W( path, bucket, key, true );
            SetBucket( bucket );
            gv( key.n() );
        }
        public void n(string path) {
            HVi bucket = new HVi();
            HVi key = new HVi();
            HFT.W( path, bucket, key, true );
            SetBucket( bucket );
            gM( key.n() );
        }
        /// <summary>
        /// A non-recursive call sets r("/"). A non-empty prefix is passed through g("/") unless
        /// cc("/") is already true, then given to Q, and gt(true) is set.
        /// </summary>
        public void k(string path, bool recursive) {
            HVi bucket = new HVi();
            HVi prefix = new HVi();
            HFT.W( path, bucket, prefix, true );
            bool condition = !( bucket.h() == 0 );
            if ( !condition ) {
                lU();
            }
            else {
                A( bucket.n() );
                condition = recursive;
                if ( !condition ) {
                    r( "/" );
                }
                condition = prefix.h() <= 0;
                if ( !condition ) {
                    condition = prefix.cc("/");
                    if ( !condition ) {
                        prefix.g("/");
                    }
                    Q( prefix.n() );
                    gt( true );
                }
                // The paging continues while base.o(Y()) is positive. The finally block restores
                // r, Q, base.U and gt to empty or false whether or not lX or base.o throws.
                try {
                    do {
                        lX();
                        condition = ( base.o( Y() ) > 0 );
                    } while( condition );
                }
                finally {
                    r( "" );
                    Q( "" );
                    base.U( "" );
                    gt( false );
                }
            }
        }
        /// <summary>
        /// Behaves like HWM.F: an empty folder calls lG, and any other folder is given "/" if
        /// cc("/") is false before gs.
        /// </summary>
        public void k(string path) {
            HVi bucket = new HVi();
            HVi folder = new HVi();
            HFT.W( path, bucket, folder, true );
            SetBucket( bucket );
            bool hasFolder = !( folder.h() == 0 );
            if ( !hasFolder ) {
                lG();
            }
            else {
                hasFolder = folder.cc("/");
                if ( !hasFolder ) {
                    folder.g("/");
                }
                gs( folder.n() );
            }
        }
        /// <summary>
        /// With an empty folder, entries are read from the shared HfM list after each lX and before
        /// base.o(Y()) decides whether another page follows. lj runs only after the last page.
        /// </summary>
        public void o(string path) {
            HVi bucket = new HVi();
            HVi folder = new HVi();
            HFT.W( path, bucket, folder, true );
            SetBucket( bucket );
            int index;
            bool condition = !( folder.h() == 0 );
            if ( !condition ) {
                do {
                    lX();
                    for ( index = 0; index < HfM().I(); index++ ) {
                        gv( ( (HeF)HfM().g( index ) ).c() );
                    }
                } while( base.o( Y() ) > 0 );
                lj();
            }
            else {
                condition = folder.cc("/");
                if ( !condition ) {
                    folder.g("/");
                }
                gv( folder.n() );
            }
        }
        public void Q(string oldName, string newName) {
            throw new eAA( 601, "RenameFile is not supported for IBMStorage." );
        }
        /// <summary>
        /// Unlike k(path), this method passes the folder to gs without adding "/". Error 608 is
        /// thrown only when overwrite is false and ItemExists returns true.
        /// </summary>
        public void A(string path, bool overwrite) {
            HVi bucket = new HVi();
            HVi folder = new HVi();
            HFT.W( path, bucket, folder, true );
            SetBucket( bucket );
            bool allowed = overwrite || !( ItemExists( folder.n() ) );
            if ( !allowed ) {
                throw new eAA( 608, "Item with the same name already exists." );
            }
            gs( folder.n() );
        }
    }
}
