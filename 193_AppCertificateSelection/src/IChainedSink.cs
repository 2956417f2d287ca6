/*
 * Extends IByteWriter with mE, which takes another IByteWriter.
 */
namespace App.CertificateSelection {
  interface IChainedSink : IByteWriter {
    
    void mE(IByteWriter gZip);
  }
}
