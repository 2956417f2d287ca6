/*
 * Extends IJoinContext with one setter that hands it an IBatchWriter.
 */
namespace QueryRewriting {
	internal interface IBatchSink : IJoinContext
	{
		void SetRecursionControl(IBatchWriter writer);
	}
}
