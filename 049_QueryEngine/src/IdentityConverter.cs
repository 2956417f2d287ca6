/*
 * Returns its input unchanged; MappedRowSet compares against the shared instance to detect this
 * case.
 */
namespace QueryEngine
{
	internal sealed class IdentityConverter : ValueCaster
	{
		public object Convert(object value, AlterOptions options)
		{
			return value;
		}
	}
}
