/*
 * Translates between attribute type names and small integer codes, and derives a value kind from a
 * name. p and g are exact inverses over the ten codes 0 to 9, and J chains p into q. x combines
 * two codes when either may be missing. Unknown input falls back to -1, "UNKNOWN" or "string"
 * rather than throwing.
 */
using System;


namespace dds200F
{
    class AttributeTypeMapper
    {
        public static int p(string typeName)
        {
            // -1 marks an unrecognised name. Matching is case-sensitive, so "ss" also gives -1,
            // and a null typeName throws on the first Equals call.
            int result = -1;
            if (typeName.Equals("SS"))
            {
                result = 1;
            }
            else if (typeName.Equals("S"))
            {
                result = 2;
            }
            else if (typeName.Equals("NS"))
            {
                result = 3;
            }
            else if (typeName.Equals("N"))
            {
                result = 8;
            }
            else if (typeName.Equals("BS"))
            {
                result = 4;
            }
            else if (typeName.Equals("B"))
            {
                result = 5;
            }
            else if (typeName.Equals("BOOL"))
            {
                result = 7;
            }
            else if (typeName.Equals("L"))
            {
                result = 0;
            }
            else if (typeName.Equals("M"))
            {
                result = 6;
            }
            else if(typeName.Equals("NULL"))
            {
                result = 9;
            }
            return result;
        }

        public static string g(Int32 typeCode)
        {
            // Any code outside 0 to 9 comes back as "UNKNOWN", including the -1 that p returns for
            // unknown names.
            string result = "UNKNOWN";
            if (typeCode == 1)
            {
                result = "SS";
            }
            else if (typeCode == 2)
            {
                result = "S";
            }
            else if (typeCode == 3)
            {
                result = "NS";
            }
            else if (typeCode == 8)
            {
                result = "N";
            }
            else if (typeCode == 4)
            {
                result = "BS";
            }
            else if (typeCode == 5)
            {
                result = "B";
            }
            else if (typeCode == 6)
            {
                result = "M";
            }
            else if (typeCode == 7)
            {
                result = "BOOL";
            }
            else if (typeCode == 0)
            {
                result = "L";
            }
            else if(typeCode == 9)
            {
                result = "NULL";
            }
            return result;
        }

        public static String J(String typeName)
        {
            // Example: "N" gives code 8 and so "decimal", and "BOOL" gives 7 and "boolean". "SS"
            // or an unknown name falls through to "string".
            return q(p(typeName));
        }

        public static string q(int typeCode)
        {
            string result = "string";
            if (typeCode == 7)
            {
                result = "boolean";
            }
            else if (typeCode == 8)
            {
                result = "decimal";
            }
            return result;
        }

        /// <summary>
        /// Returns the smaller code and treats -1 as absent: x(-1, 3) is 3, x(5, 2) is 2, and x(-1,
        /// -1) stays -1.
        /// </summary>
        public static int x(int first, int second)
        {
            int result;
            if (first == -1)
            {
                result = second;
            }
            else if (second == -1)
            {
                result = first;
            }
            else
            {
                result = first < second ? first : second;
            }
            return result;
        }
    }
}
