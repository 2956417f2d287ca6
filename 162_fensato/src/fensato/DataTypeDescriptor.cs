/*
 * Describes one data type as a type name plus parallel slots, each holding a type code, a nested
 * descriptor and, when names were given, a field name. DecodeValue in EdJ reads slot 0 for list
 * and set elements, slots 0 and 1 for map keys and values, and every slot for named fields and
 * tuples.
 */
using System.Runtime.CompilerServices;



namespace fensato

{
    internal class DataTypeDescriptor

    {

        private readonly string name;

        private readonly string typeName;



        private readonly int count;



        private readonly int[] typeCodes;



        private readonly string[] fieldNames;



        private readonly DataTypeDescriptor[] elementTypes;



        /// <summary>
        /// Gives a descriptor with no slots and no field names, so e and Q both return 0.
        /// </summary>
        public DataTypeDescriptor(string javaName) : this(null, javaName, new int[0], new DataTypeDescriptor[0], null)

        {

        }



        /// <summary>
        /// Copies the first codes.Length entries of each input into new arrays, so elements and any
        /// given attributes need at least that many entries. A null attributes leaves fieldNames
        /// null.
        /// </summary>
        public DataTypeDescriptor(string typeLabel, string javaName, int[] codes, DataTypeDescriptor[] elements, string[] attributes)

        {

            name = typeLabel;

            typeName = javaName;

            count = codes.Length;

            typeCodes = new int[count];

            elementTypes = new DataTypeDescriptor[count];

            if (attributes != null)
            {

                fieldNames = new string[count];

            }
            else

            {

                fieldNames = null;

            }

            int index;

            for (index = 0; index < count; index++)

            {

                typeCodes[index] = codes[index];

                elementTypes[index] = elements[index];

                if (attributes != null)

                {

                    fieldNames[index] = attributes[index];

                }

            }

        }



        public string m()

        {

            return typeName;

        }



        public int e()

        {

            return count;

        }



        public int K(int index)

        {

            return typeCodes[index];

        }



        public DataTypeDescriptor j(int index)

        {

            return elementTypes[index];

        }



        /// <summary>
        /// Field names exist only when attributes was passed to the constructor; Q reports 0 when
        /// they were not.
        /// </summary>
        public string h(int index)

        {

            return fieldNames[index];

        }



        public int Q()

        {

            int result;

            if (fieldNames != null)

            {

                result = fieldNames.Length;

            }
            else

            {

                result = 0;

            }

            return result;

        }

    }

}
