/*
 * Exception type on ODBCBaseException, built empty, from a message, or from code and message.
 */
namespace App.Records
{
	internal class FlexibleLabel : ODBCBaseException
	{
	#region Constructor(s)
		/// <summary>
		/// Passes zero as the sole base argument.
		/// </summary>
		public FlexibleLabel():base(0){}
		public FlexibleLabel(int code, string message):base(code, message){}

		public FlexibleLabel(string message):base(message){}



	#endregion //Constructor(s)	
	
	}
}
