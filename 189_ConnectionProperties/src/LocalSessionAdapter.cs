/*
 * Ties the generic session base to ILocalSession and the writer interfaces, passing the storage
 * context through.
 */
namespace ConnectionProperties {

    internal sealed class LocalSessionAdapter : SessionBase<CopyRequest, CopyResponse, CopyResult>, ILocalSession, IExtendedValueWriter, IStringWriter, IValueWriter, IBlockWriter {


        public LocalSessionAdapter(StorageContext context) : base(context) {
            
        }
    }
}
