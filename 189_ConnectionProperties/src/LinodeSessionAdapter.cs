/*
 * Ties the generic session base to ILinodeSession and the writer interfaces, passing the storage
 * context through.
 */
namespace ConnectionProperties {

    internal sealed class LinodeSessionAdapter : SessionBase<CopyRequest, CopyResponse, CopyResult>, ILinodeSession, IExtendedValueWriter, IStringWriter, IValueWriter, IBlockWriter {

        public LinodeSessionAdapter(StorageContext context) : base(context) {
            
        }
    }
}
