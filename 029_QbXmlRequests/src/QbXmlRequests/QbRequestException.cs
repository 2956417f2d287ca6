/*
 * Exception type for request and SDK errors, built on QbSdkException. Two static tables convert
 * codes. MapErrorCode turns incoming numeric codes into this library's codes, and GetErrorText
 * turns a library code into a message, which the code-only constructor uses. The other
 * constructors take an explicit message, optionally with a Detail string.
 */
using System;


namespace QbXmlRequests
{
	internal sealed class QbRequestException : QbSdkException
	{

		/// <summary>
		/// Maps an incoming code to a library code. 3130 and 3140 both give 808, 3101 gives 106,
		/// and any unlisted code, including 0, gives 899. Of the results, only 106 and 651 to 655
		/// have entries in GetErrorText; the rest get "Unknown." there.
		/// </summary>
		internal static int MapErrorCode(int code)
		{
			int result;
			switch (code)
			{
			case 1000:
				result = 801;
				break;
			case 1010:
				result = 802;
				break;
			case 2000:
				result = 651;
				break;
			case 2010:
				result = 652;
				break;
			case 2020:
				result = 653;
				break;
			case 2030:
				result = 654;
				break;
			case 2040:
				result = 655;
				break;
			case 3000:
				result = 803;
				break;
			case 3090:
				result = 804;
				break;
			case 3100:
				result = 805;
				break;
			case 3101:
				result = 106;
				break;
			case 3120:
				result = 807;
				break;
			case 3130:
			case 3140:
				result = 808;
				break;
			case 3170:
				result = 819;
				break;
			case 3175:
				result = 809;
				break;
			case 3180:
				result = 810;
				break;
			case 3200:
				result = 811;
				break;
			case 3205:
				result = 812;
				break;
			case 3220:
				result = 813;
				break;
			case 3231:
				result = 814;
				break;
			case 3240:
				result = 815;
				break;
			case 3250:
				result = 816;
				break;
			case 3260:
				result = 817;
				break;
			case 3280:
				result = 818;
				break;
			default:
				result = 899;
				break;
			}
			return result;
		}

		/// <summary>
		/// Returns the fixed text for a library code, or "Unknown." for any code not listed; for
		/// example 201 gives "Required field unspecified.", though PriceLevelPerItem raises 201
		/// with its own message.
		/// </summary>
		internal static string GetErrorText(int code)
		{
			string result;
			switch (code)
			{
			case 0:
				result = "No error.";
				break;
			case 101:
				result = "String too long.";
				break;
			case 102:
				result = "Tax identity must be in format ##-#######. (If working with the Canadian edition please set QBXMLVersion first.)";
				break;
			case 103:
				result = "Invalid date format.";
				break;
			case 104:
				result = "Invalid value for enumerated field.";
				break;
			case 105:
				result = "Invalid integer.";
				break;
			case 106:
				result = "Invalid dollar amount.";
				break;
			case 107:
				result = "Invalid boolean value (must be 'true' or 'false').";
				break;
			case 108:
				result = "Invalid number.";
				break;
			case 109:
				result = "Valid US address with City, State, Zip must be specified for 1099 Vendors.";
				break;
			case 110:
				result = "Bad string format.";
				break;
			case 201:
				result = "Required field unspecified.";
				break;
			case 301:
				result = "Array line count must be nonnegative.";
				break;
			case 302:
				result = "Array index out of bounds.";
				break;
			case 303:
				result = "Invalid field index.";
				break;
			case 304:
				result = "Unknown query field.";
				break;
			case 401:
				result = "Field not accessible as a special field.";
				break;
			case 402:
				result = "Write access attempted of readonly field.";
				break;
			case 403:
				result = "Read access attempted of writeonly field.";
				break;
			case 501:
				result = "Only one of BalanceMinimum and BalanceMaximum may be specified.";
				break;
			case 601:
				result = "Could not access QuickBooks.";
				break;
			case 602:
				result = "Could not open specified file.";
				break;
			case 603:
				result = "The version of QuickBooks currently being used is not supported.";
				break;
			case 604:
				result = "QuickBooks has not been installed properly.";
				break;
			case 605:
				result = "The specified file was of an incorrect version.";
				break;
			case 606:
				result = "Could not start QuickBooks. (Possible solution: If QuickBooks is not running you must specify a CompanyFile.)";
				break;
			case 607:
				result = "QuickBooks is open in a mode different than the one requested.";
				break;
			case 608:
				result = "QuickBooks cannot currently be accessed.";
				break;
			case 609:
				result = "An application name must be specified.";
				break;
			case 610:
				result = "A file name must be specified if one is not currently open in QuickBooks.";
				break;
			case 611:
				result = "Access denied.";
				break;
			case 612:
				result = "QuickBooks is busy and cannot open your application in the mode requested.";
				break;
			case 613:
				result = "A company file must be open for this operation.";
				break;
			case 699:
				result = "The connection to QuickBooks has failed for an unknown reason.";
				break;
			case 701:
				result = "QuickBooks does not have a record of the specified message.";
				break;
			case 702:
				result = "The object requested does not exist in QuickBooks.";
				break;
			case 651:
				result = "Authentication failed.";
				break;
			case 652:
				result = "Access not authorized.";
				break;
			case 653:
				result = "Session authentication is required before connecting.";
				break;
			case 654:
				result = "Unsupported signon version.";
				break;
			case 655:
				result = "An internal QuickBooks Online error has occurred.";
				break;
			default:
				result = "Unknown.";
				break;
			}
			return result;
		}

		/// <summary>
		/// Extra detail text; it stays empty unless the three-argument constructor is used.
		/// </summary>
		internal string Detail = "";

		/// <summary>
		/// The default code 999 is not listed in GetErrorText, which matches the "Unknown." message
		/// given here.
		/// </summary>
		public QbRequestException() : base(999, "Unknown.")
		{
		}

		public QbRequestException(int code, string message) : base(code, message)
		{
		}

		public QbRequestException(int code, string message, string detail) : base(code, message)
		{
			this.Detail = detail;
		}

		/// <summary>
		/// Takes its message from GetErrorText, so new QbRequestException(302) carries "Array index
		/// out of bounds.".
		/// </summary>
		public QbRequestException(int code) : base(code, QbRequestException.GetErrorText(code))
		{
		}
	}
}
