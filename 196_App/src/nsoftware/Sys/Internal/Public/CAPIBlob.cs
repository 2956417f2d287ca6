/*
 * Wraps one CryptoBlob that the constructor creates and this object keeps for its life.
 * Allocation, name encoding and blob retrieval are all forwarded to that one instance unchanged.
 */
using nsoftware.Sys.Internal;
using nsoftware.Sys.Internal.Public;
using App.Networking;

namespace nsoftware.Sys.Internal.Public{
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    internal sealed class CAPIBlob{
        CryptoBlob blob = null;

        public CAPIBlob(){
            blob = new CryptoBlob();
        }

        public void Allocate (int size){
            blob.Allocate(size);
        }

        public CRYPT_BLOB GetBlob(){
            return blob.GetBlob();
        }

        public void EncodeName(string name){
            blob.EncodeName(name);
        }
    }
}
