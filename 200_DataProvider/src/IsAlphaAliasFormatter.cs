/*
 * Inherits IsAlphaFormatter's letter check unchanged under a second class name.
 */
namespace DataProvider
{
	class IsAlphaAliasFormatter : IsAlphaFormatter {

	}
}
