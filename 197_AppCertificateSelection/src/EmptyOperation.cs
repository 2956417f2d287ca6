/*
 * Operation with a null descriptor whose Execute only passes a new NoOpCommand to context.Ov.
 */
namespace App.CertificateSelection
{
	internal class EmptyOperation : ServiceOperation
	{
		public string GetDescriptor()
		{
			string result = null;
			return result;
		}

		public void Execute(ExecutionContext context)
		{
			context.Ov(new NoOpCommand());
		}
	}
}
