/*
 * Keeps the algorithm name that cipher subclasses share and sorts it into groups.
 * IsAesGcmAlgorithm tests the name with z against the three GCM names. IsAesAlgorithm tests the
 * three plain AES names and then asks IsAesGcmAlgorithm, so every GCM name also counts as AES.
 * Subclasses must set algorithmName before either check is used.
 */
namespace QueryRewriting
{
	/// <summary>
	///	The AesCipherBase class.
	/// </summary>
	/// ----------------------------------------------------------------------------------
	internal class AesCipherBase : ProcessorBase
	{
		protected internal TextBuffer algorithmName = new TextBuffer();
		
		public AesCipherBase(object owner, object state) : base(owner, state)
		{
		}
		
		protected internal bool IsAesAlgorithm()
		{
			bool result = ProcessorBase.z(this.algorithmName.L(), "AES128") || ProcessorBase.z(this.algorithmName.L(), "AES192") || ProcessorBase.z(this.algorithmName.L(), "AES256") || this.IsAesGcmAlgorithm();
			return result;
		}
		
		protected internal bool IsAesGcmAlgorithm()
		{
			bool result = ProcessorBase.z(this.algorithmName.L(), "AES128GCM") || ProcessorBase.z(this.algorithmName.L(), "AES192GCM") || ProcessorBase.z(this.algorithmName.L(), "AES256GCM");
			return result;
		}
	} // class AesCipherBase
} // namespace QueryRewriting
