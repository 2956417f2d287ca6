/*
 * Ties the generic session base to IAwsSession and the writer interfaces, passing the storage
 * context through.
 */
namespace ConnectionProperties {

    internal sealed class AwsSessionAdapter : SessionBase<CopyRequest, CopyResponse, CopyResult>, IAwsSession, IExtendedValueWriter, IStringWriter, IValueWriter, IBlockWriter {

        public AwsSessionAdapter(StorageContext context) : base(context) {
            
        }
    }
}
