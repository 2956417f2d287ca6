/*
 * Exposes its TemplateSource and renders into an ExecutionContext.
 */
namespace DataProvider
{
	internal interface TemplateInfo
	{
		TemplateSource GetSource();
		void Render(ExecutionContext context);
	}
}
