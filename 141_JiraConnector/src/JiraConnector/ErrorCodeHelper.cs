/*
 * Shifts out the low 16 bits, so code 0x40001 gives 4.
 */
namespace JiraConnector
{
	class ErrorCodeHelper
	{
		//' Public Methods ' 
		public static int ExtractSeverity( int code)
		{
			return (((code >> 16) & (65535)));
		}
	}
}
