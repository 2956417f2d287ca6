/*
 * Inherits IsDigitFormatter's digit check unchanged under a second class name.
 */
using System.Web;

namespace DataProvider
{
	class IsDigitAliasFormatter : IsDigitFormatter {

	}
}
