/*
 * Ties the generic session base to IGoogleSession and three writer interfaces, passing the storage
 * context through.
 */
namespace ConnectionProperties {

    internal sealed class GoogleSessionAdapter : SessionBase<CopyRequest, CopyResponse, CopyResult>, IGoogleSession, IStringWriter, IValueWriter, IBlockWriter {

        public GoogleSessionAdapter(StorageContext context) : base(context) {
            
        }
    }
}
