/*
 * Creates a PlanBuilderBase through CreateOperation.
 */
namespace DataProvider
{
	internal interface IDocumentSource
	{
		PlanBuilderBase CreateOperation();
	}
}
