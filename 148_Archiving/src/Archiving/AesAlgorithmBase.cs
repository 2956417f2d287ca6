/*
 * Keeps an algorithm name in AlgorithmUri and classifies it as AES. The GCM names count as AES
 * too, so subclasses can branch on IsAesAlgorithm alone and only test IsAesGcmAlgorithm for GCM
 * settings.
 */
namespace Archiving {
	/// <summary>
	/// Recognizes AES algorithm names.
	/// </summary>
	internal class AesAlgorithmBase : TraceWriterBase {
        protected internal TextBuffer AlgorithmUri= new TextBuffer();

		public AesAlgorithmBase(object owner, object context) : base(owner, context) {
		}
		
		protected internal bool IsAesAlgorithm() {
			return s(AlgorithmUri.y(), "AES128") || s(AlgorithmUri.y(), "AES192") || s(AlgorithmUri.y(), "AES256") || this.IsAesGcmAlgorithm();
		}

		protected internal bool IsAesGcmAlgorithm()	{
			return (s(AlgorithmUri.y(), "AES128GCM") || s(AlgorithmUri.y(), "AES192GCM") || s(AlgorithmUri.y(), "AES256GCM"));
		}
	}
}
