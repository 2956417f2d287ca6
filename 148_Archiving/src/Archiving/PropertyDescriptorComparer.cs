/*
 * Orders property descriptors by Category and then by Name, reads a descriptor's Name, and reports
 * a bad property index or name as a NotSupported error. A static table lists the eighteen known
 * property names in a fixed order.
 */
using System;

namespace Archiving {
    internal class PropertyDescriptorComparer : IndexedList<IConfigSource> {
        public override int Compare(IConfigSource left, IConfigSource right) {
            if (left != null && right != null) {
                string[] array = new string[]
                {
                    "Category",
                    "Name"
                };
                int num = 0;
                try {
                    int num2 = 0;
                    // Example: Category A with Name z against Category A with Name b gives 0 on
                    // Category, then a positive result from comparing z with b. A LogException
                    // from pi leaves the last result in place.
                    while (num2 < array.Length && (num = left.pi(array[num2]).CompareTo(right.pi(array[num2]))) == 0) {
                        num2++;
                    }
                } catch (LogException) {
                }
                return num;
            }
            return 0;
        }

        /// <summary>
        /// Returns an empty string instead of failing when the Name lookup throws LogException.
        /// </summary>
        protected internal override string GetDescriptorName(IConfigSource source) {
            string result;
            try {
                result = source.pi("Name");
            } catch (LogException) {
                result = "";
            }
            return result;
        }

        protected internal override void ThrowInvalidIndex(int index) {
            throw ErrorFactory3.I(ErrorCode.NotSupported, "Invalid porperty index [{0}].", new object[]
            {
                index
            });
        }

        protected internal override void ThrowInvalidName(string name) {
            throw ErrorFactory3.I(ErrorCode.NotSupported, "Invalid property name '{0}'.", new object[]
            {
                name
            });
        }

        /// <summary>
        /// Positions are fixed: index 0 is Name and index 5 is Category, so reordering the entries
        /// changes which name each index refers to.
        /// </summary>
        static PropertyDescriptorComparer() {
            string[] array = new string[18];
            array[0] = "Name";
            array[1] = "ShortDescription";
            array[2] = "Type";
            array[3] = "Values";
            array[4] = "Default";
            array[5] = "Category";
            array[6] = "Required";
            array[7] = "Value";
            array[8] = "IsSessionProperty";
            array[9] = "Sensitivity";
            array[10] = "PropertyName";
            array[11] = "Ordinal";
            array[12] = "CatOrdinal";
            array[13] = "Hierarchy";
            array[14] = "alias";
            array[15] = "display";
            array[16] = "placeholder";
            array[17] = "usercredential";
            PropertyDescriptorComparer.PropertyNames = array;
        }

        internal static readonly string[] PropertyNames;
    }
}
