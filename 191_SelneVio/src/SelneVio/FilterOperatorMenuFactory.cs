/*
 * Supplies the filter operator menu items shown for a column type code, and converts between an
 * operator and its menu text. The five item arrays are built together on first use and then shared
 * by every caller. Each item carries its FilterOperators value in Tag, and every array starts with
 * the empty item tagged NONE. Both lookups pick the array from the type code and search it in
 * order.
 */
using System;
using System.Windows.Forms;
using SqlDialect;

namespace SelneVio {
    internal static class FilterOperatorMenuFactory
    {

        /// <summary>
        /// All five arrays stay null until InitMenuItems runs; only this one is tested, since
        /// InitMenuItems assigns all of them together.
        /// </summary>
        private static ToolStripItem[] MENUS_DATE_TIME;
        private static ToolStripItem[] MENUS_TEXT;
        private static ToolStripItem[] MENUS_BOOL;
        private static ToolStripItem[] MENUS_NUMERIC;
        private static ToolStripItem[] MENUS_DEFAULT;

        /// <summary>
        /// Codes 2, 7, 8, 10, 11, 12 and 15 get the numeric menus, 5 and 6 the date and time menus,
        /// 16 the text menus, 3 the Boolean menus, and any other code the default menus. The same
        /// array instance is returned on every call for a type.
        /// </summary>
        public static ToolStripItem[] GetFilterOperatorMenus(int typeCode) {
            if (MENUS_DATE_TIME == null) {
                InitMenuItems();
            }

            ToolStripItem[] v = null;

            switch (typeCode) {
                case 2:
                case 7:
                case 8:
                case 10:
                case 11:
                case 12:
                case 15:
                    v = MENUS_NUMERIC;
                    break;
                case 5:
                case 6:
                    v = MENUS_DATE_TIME;
                    break;
                case 16:
                    v = MENUS_TEXT;
                    break;
                case 3:
                    v = MENUS_BOOL;
                    break;
                default:
                    v = MENUS_DEFAULT;
                    break;
            }

            return v;
        }

        /// <summary>
        /// Labels depend on the type code: SMALLER reads as the IsBefore label for code 5 but as
        /// the IsLessThan label for code 2. An operator absent from the chosen array, such as LIKE
        /// for code 3, gives an empty string.
        /// </summary>
        public static String GetFilterOperatorText(int typeCode, FilterOperators filterOperator) {
            ToolStripItem[] menus = GetFilterOperatorMenus(typeCode);
            if (menus != null) {
                for (int i = 0; i < menus.Length; i++) {
                    if ((FilterOperators)menus[i].Tag == filterOperator) {
                        return menus[i].Text;
                    }
                }
            }

            return "";
        }

        /// <summary>
        /// Text is compared through Stringz.equalsIgnoreCase, and the first matching item wins.
        /// Unknown text returns NONE, the same result as picking the empty item, so callers cannot
        /// tell the two apart from the return value.
        /// </summary>
        public static FilterOperators GetFilterOperator(int typeCode, String filterOperator) {
            ToolStripItem[] menus = GetFilterOperatorMenus(typeCode);
            if (menus != null) {
                for (int i = 0; i < menus.Length; i++) {
                    if (Stringz.equalsIgnoreCase(menus[i].Text, filterOperator)) {
                        return (FilterOperators)menus[i].Tag;
                    }
                }
            }

            return FilterOperators.NONE;
        }

        /// <summary>
        /// The resource text becomes the visible label, and the operator is boxed into Tag, which
        /// the lookups unbox.
        /// </summary>
        private static ToolStripMenuItem CreateMenuItem(String textResource, FilterOperators comparisonType) {

            ToolStripMenuItem menuItem = new ToolStripMenuItem(textResource) { Tag = comparisonType };

            return menuItem;

        }

        /// <summary>
        /// Array order is the order the items appear in a menu. Text menus label LIKE and NOT_LIKE
        /// as contains and does not contain, and the Boolean and default arrays hold only NONE,
        /// EQUAL and NOT_EQUAL.
        /// </summary>
        private static void InitMenuItems() {

            // DateAndTime
            MENUS_DATE_TIME = new ToolStripItem[]{
                CreateMenuItem(TextResource.FilterOperatorEmpty, FilterOperators.NONE),
                CreateMenuItem(TextResource.FilterOperatorEquals, FilterOperators.EQUAL),
                CreateMenuItem(TextResource.FilterOperatorDoesNotEqual, FilterOperators.NOT_EQUAL),
                CreateMenuItem(TextResource.FilterOperatorIsBefore, FilterOperators.SMALLER),
                CreateMenuItem(TextResource.FilterOperatorIsBeforeOrEqualTo, FilterOperators.SMALLER_EQUAL),
                CreateMenuItem(TextResource.FilterOperatorIsAfter, FilterOperators.BIGGER),
                CreateMenuItem(TextResource.FilterOperatorIsAfterOrEqualTo, FilterOperators.BIGGER_EQUAL)
            };

            // Text
            MENUS_TEXT = new ToolStripItem[] {
                CreateMenuItem(TextResource.FilterOperatorEmpty, FilterOperators.NONE),
                CreateMenuItem(TextResource.FilterOperatorEquals, FilterOperators.EQUAL),
                CreateMenuItem(TextResource.FilterOperatorDoesNotEqual, FilterOperators.NOT_EQUAL),
                CreateMenuItem(TextResource.FilterOperatorBeginsWith, FilterOperators.BEGIN_WITH),
                CreateMenuItem(TextResource.FilterOperatorDoesNotBeginWith, FilterOperators.NOT_BEGIN_WITH),
                CreateMenuItem(TextResource.FilterOperatorEndsWith, FilterOperators.END_WITH),
                CreateMenuItem(TextResource.FilterOperatorDoesNotEndWith, FilterOperators.NOT_END_WITH),
                CreateMenuItem(TextResource.FilterOperatorContains, FilterOperators.LIKE),
                CreateMenuItem(TextResource.FilterOperatorDoesNotContain, FilterOperators.NOT_LIKE)
            };

            // Boolean
            MENUS_BOOL = new ToolStripItem[]{
                CreateMenuItem(TextResource.FilterOperatorEmpty, FilterOperators.NONE),
                CreateMenuItem(TextResource.FilterOperatorEquals, FilterOperators.EQUAL),
                CreateMenuItem(TextResource.FilterOperatorDoesNotEqual, FilterOperators.NOT_EQUAL)
            };

            // Numeric
            MENUS_NUMERIC = new ToolStripItem[]{
                CreateMenuItem(TextResource.FilterOperatorEmpty, FilterOperators.NONE),
                CreateMenuItem(TextResource.FilterOperatorEquals, FilterOperators.EQUAL),
                CreateMenuItem(TextResource.FilterOperatorDoesNotEqual, FilterOperators.NOT_EQUAL),
                CreateMenuItem(TextResource.FilterOperatorIsGreaterThan, FilterOperators.BIGGER),
                CreateMenuItem(TextResource.FilterOperatorIsGreaterThanOrEqualTo, FilterOperators.BIGGER_EQUAL),
                CreateMenuItem(TextResource.FilterOperatorIsLessThan, FilterOperators.SMALLER),
                CreateMenuItem(TextResource.FilterOperatorIsLessThanOrEqualTo, FilterOperators.SMALLER_EQUAL)
            };

            // OBJECT
            MENUS_DEFAULT = new ToolStripItem[] {
                CreateMenuItem(TextResource.FilterOperatorEmpty, FilterOperators.NONE),
                CreateMenuItem(TextResource.FilterOperatorEquals, FilterOperators.EQUAL),
                CreateMenuItem(TextResource.FilterOperatorDoesNotEqual, FilterOperators.NOT_EQUAL)
            };
        }

    }

}
