/*
 * List of items held in a TypeMappingList and read back as strings. GetItem and GetIntItem do not
 * throw for a bad index; they fall back to "" and 0. The add and set methods always return 0.
 */
using System;

namespace DataProvider {
    using System;

    internal class ValueList {
        private TypeMappingList items = new TypeMappingList();

        public string GetItem(int index)
{
            string result;
            // An index below 0 or not below GetCount's value, and a null item, both give ""; any
            // other item is returned through ToString.
            bool valid = (index >= 0) && (index < items.U());
            if (!valid) {
                result = "";
            } else {
                valid = !(items.U(index) == null);
                if (!valid) {
                    result = "";
                } else {
                    result = items.U(index).ToString();
                }
            }


            return result;
        }

        public int AddItem(string item)
{
            items.x(item);
            int result = 0;
            return result;
        }

        public int AddNumber(int number)
{
            items.j(number);
            int result = 0;
            return result;
        }

        public int SetItem(int index, string item)
{
            items.U((object)(item), index);
            int result = 0;
            return result;
        }

        public int GetCount()
{
            int result = items.U();
            return result;
        }

        public void ClearItems()
{
            items.j(0);
        }

        public int GetIntItem(int index)
{
            int number = 0;
            try {
                // int.Parse rejects the "" that GetItem gives for a missing item, so an
                // out-of-range index yields 0, as does any non-numeric item.
                number = int.Parse(GetItem(index));
            } catch (Exception) {
                int fallback = 0;
                return fallback;
            }

            int result = number;
            return result;
        }


    }

}
