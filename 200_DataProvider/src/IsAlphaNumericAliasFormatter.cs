/*
 * Inherits IsAlphaNumericFormatter's check unchanged under a second class name.
 */
namespace DataProvider
{
	class IsAlphaNumericAliasFormatter : IsAlphaNumericFormatter {

	}
}
