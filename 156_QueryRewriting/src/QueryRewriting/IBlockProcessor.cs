namespace QueryRewriting
{
	/// <summary>
	/// Declares a byte processor fed whole arrays, offset/count ranges or a PgpException value,
	/// with reset, a flag setter and a finish step.
	/// </summary>
	internal interface IBlockProcessor
	{
		/// <summary>
		/// ProcessBlock is the only member here that returns a value, an int.
		/// </summary>
		int ProcessBlock(byte[] buffer, int offset, int count);

		void ProcessBlockRange(byte[] buffer, int offset, int count, int start, int length);

		void ProcessBytes(byte[] data);

		void ProcessSegment(PgpException segment);

		void ResetProcessor();

		void SetProcessorFlag(bool flag);

		void FinishProcessor();
	}
}
