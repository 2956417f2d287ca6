/*
 * Turns a row into a flat list that alternates name and value, for example [a, 1, b, 2]. Names
 * come from Pn() keys when PS() is true, and from Ph() otherwise. A name is left out when
 * StringUtil.Ot rejects it, when it is in the excluded list, or when Ot rejects its qX(name, 0)
 * value.
 */
using System.Collections;

using System.Collections.Generic;



namespace NetSuiteConnector

{

    sealed class NamePairCollector

    {

        private readonly string[] excludedNames;



        public NamePairCollector(string[] excludedNames)

        {

            this.excludedNames = excludedNames;

        }



        /// <summary>
        /// Returns null rather than an empty list when no pair qualifies. On the Hashtable path the
        /// pair order follows Hashtable enumeration, which has no defined order.
        /// </summary>
        public List<string> CollectNames(SearchRow row)

        {

            ItemList<string> pairs = new ItemList<string>(30);

            if (row.PS())

            {

                Hashtable values = row.Pn();

                foreach (object key in values.Keys)

                {

                    AddPair(pairs, row, (string)key, excludedNames);

                }

            }

            else

            {

                string[] array = row.Ph();

                for (int i = 0; i < array.Length; i++)

                {

                    AddPair(pairs, row, array[i], excludedNames);

                }

            }

            List<string> result;

            if (pairs.cc() <= 0)

            {

                result = null;

            }

            else

            {

                result = pairs;

            }

            return result;

        }



        /// <summary>
        /// Name and value are added together, so the list length is always even.
        /// </summary>
        private static void AddPair(ItemList<string> pairs, SearchRow row, string name, string[] excluded)

        {

            if (!StringUtil.Ot(name))

            {

                if (!StringUtil.yr(excluded, name))

                {

                    string text = row.qX(name, 0);

                    if (!StringUtil.Ot(text))

                    {

                        pairs.Add(name);

                        pairs.Add(text);

                    }

                }

            }

        }

    }

}
