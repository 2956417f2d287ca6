/*
 * Ties the generic session base to IAzureSession and the writer interfaces, passing the storage
 * context through.
 */
namespace ConnectionProperties {
    internal sealed class AzureSessionAdapter : SessionBase<CopyRequest, CopyResponse, CopyResult>, IAzureSession, IExtendedValueWriter, IStringWriter, IValueWriter, IBlockWriter {
        public AzureSessionAdapter(StorageContext context) : base(context) {
        }
    }
}
