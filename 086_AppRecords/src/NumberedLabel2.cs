/*
 * Exception on ODBCBaseException, built only from a code and message.
 */
namespace App.Records
{
	internal class NumberedLabel2 : ODBCBaseException
	{
	#region Constructor(s)
		public NumberedLabel2(int code, string message):base(code, message){}

	#endregion //Constructor(s)
		
	}
}
