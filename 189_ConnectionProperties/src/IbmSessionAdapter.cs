/*
 * Ties the generic session base to IIbmSession and the writer interfaces, passing the storage
 * context through.
 */
namespace ConnectionProperties {

    internal sealed class IbmSessionAdapter : SessionBase<CopyRequest, CopyResponse, CopyResult>, IIbmSession, IExtendedValueWriter, IStringWriter, IValueWriter, IBlockWriter {

        public IbmSessionAdapter(StorageContext context) : base(context) {
            
        }
    }
}
