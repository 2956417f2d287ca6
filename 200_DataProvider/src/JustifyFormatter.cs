/*
 * Empty subclass, so just pads exactly like LeftJustifyFormatter, including for negative widths.
 */
using DataProvider;
namespace DataProvider {
class JustifyFormatter : LeftJustifyFormatter {
}
}
