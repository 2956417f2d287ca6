/*
 * Classifies the cipher name held in AlgorithmName as AES and, separately, as AES-GCM, for
 * subclasses that pick an engine from that name.
 */
using System.Security.Cryptography;

namespace QueryRewriting
{
	internal class AesAlgorithmBase : CipherProcessorBase
	{
		protected internal TextBuilder2 AlgorithmName = new TextBuilder2();

		public AesAlgorithmBase(object owner, object state)
			: base(owner, state)
		{
		}

		protected internal bool IsAesAlgorithm()
		{
			// The GCM names also count as AES here, so a caller that tests IsAesAlgorithm first
			// sends every GCM name down its AES path.
			int result = l(this.AlgorithmName.b(), "AES128") || l(this.AlgorithmName.b(), "AES192") || (l(this.AlgorithmName.b(), "AES256") || this.IsAesGcmAlgorithm()) ? 1 : 0;
			return result != 0;
		}

		protected internal bool IsAesGcmAlgorithm()
		{
			int result = l(this.AlgorithmName.b(), "AES128GCM") || l(this.AlgorithmName.b(), "AES192GCM") || l(this.AlgorithmName.b(), "AES256GCM") ? 1 : 0;
			return result != 0;
		}
	}
}
