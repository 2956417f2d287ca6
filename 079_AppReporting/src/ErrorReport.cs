#region Using Directives

using System.Web;

#endregion

namespace App.Reporting
{
	   /// <summary>
	   /// A coded message describing an error.
	   /// </summary>
	   internal sealed class ErrorReport : CodedMessageBase
	   {
		  #region Constructor

		  /// <summary>
		  /// Adds no state or checks of its own; code and message go unchanged to CodedMessageBase.
		  /// </summary>
		  public ErrorReport(int code, string message)
			 : base(code, message)
		  {
		  }

		  #endregion

	   }
}
