/*
 * Builds a fixed table of id, kind and value entries and answers lookups by id. The constructor
 * appends every entry in order through Add. Most values are literals; the rest come from static
 * helpers that turn a list of names into an int bit mask. g then scans that list for the first
 * entry whose id matches. Each mask helper gets its names from a fixed array, from a WiC.g.V
 * string passed with "," to KO.KG, or from H.X(), and ORs one bit per recognised name. The
 * internal static methods build the same kind of mask, or a Y/N string, from an ef options object,
 * and the constructor does not call them.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace rho230R
{
#nullable enable

    internal sealed class VAV
    {
        /// <summary>
        /// Entries in insertion order; created on the first Add, so after the constructor runs it
        /// is never null.
        /// </summary>
        private List<VAt>? infos;

        /// <summary>
        /// Appends one entry per call, and g returns the first match, so the order of these calls
        /// decides the winner if an id were ever added twice. Helper results are computed once,
        /// here, and stored boxed. Later changes to whatever the helpers read do not reach this
        /// instance. Kinds 3 and 4 carry numbers, and kind 2 carries "Y" or "N" strings.
        /// </summary>
        public VAV()
        {
            this.Add((VAW)0x12, (VAL)1, (object)A.e);
            this.Add((VAW)0x74, (VAL)3, (object)0);
            this.Add((VAW)0x2725, (VAL)4, (object)0);
            this.Add((VAW)0x78, (VAL)4, (object)0);
            this.Add((VAW)0x79, (VAL)4, (object)0);
            this.Add((VAW)0x87, (VAL)4, (object)0);
            this.Add((VAW)0x4C, (VAL)4, (object)0);
            this.Add((VAW)5, (VAL)4, (object)0);
            this.Add((VAW)6, (VAL)1, (object)A.W);
            this.Add((VAW)0x4D, (VAL)1, (object)A.J);
            this.Add((VAW)7, (VAL)1, (object)A.b);
            this.Add((VAW)0x90, (VAL)4, (object)0);
            this.Add((VAW)0x91, (VAL)4, (object)0);
            this.Add((VAW)0x92, (VAL)4, (object)1);
            this.Add((VAW)0x93, (VAL)4, (object)0);
            this.Add((VAW)0x54, (VAL)3, (object)0);
            this.Add((VAW)0x51, (VAL)4, (object)15);
            this.Add((VAW)0x95, (VAL)4, (object)0);
            this.Add((VAW)0x96, (VAL)4, (object)0);
            this.Add((VAW)0x97, (VAL)4, (object)0);
            this.Add((VAW)0x2726, (VAL)4, (object)0);
            this.Add((VAW)1, (VAL)3, (object)0);
            this.Add((VAW)0, (VAL)3, (object)0);
            this.Add((VAW)0x98, (VAL)4, (object)1);
            this.Add((VAW)0xA, (VAL)1, (object)A.g);
            this.Add((VAW)0x99, (VAL)4, (object)2);
            this.Add((VAW)0x9A, (VAL)4, (object)3);
            this.Add((VAW)0xB, (VAL)1, (object)"N");
            this.Add((VAW)0xE, (VAL)1, (object)"\\");
            this.Add((VAW)0xA7, (VAL)4, (object)0);
            this.Add((VAW)0xA8, (VAL)4, (object)0);
            this.Add((VAW)0x14, (VAL)1, (object)"N");
            this.Add((VAW)0x13, (VAL)1, (object)"N");
            this.Add((VAW)0x52, (VAL)4, (object)0);
            this.Add((VAW)0x2714, (VAL)1, (object)"");
            this.Add((VAW)0x16, (VAL)3, (object)0);
            this.Add((VAW)0x17, (VAL)3, (object)2);
            this.Add((VAW)0x18, (VAL)3, (object)2);
            this.Add((VAW)0x2711, (VAL)4, (object)0);
            this.Add((VAW)0x2712, (VAL)1, (object)"N");
            this.Add((VAW)0x24, (VAL)1, (object)"N");
            this.Add((VAW)0x25, (VAL)1, (object)"N");
            this.Add((VAW)0x6F, (VAL)1, (object)"N");
            this.Add((VAW)0x55, (VAL)3, (object)4);
            this.Add((VAW)0x2C, (VAL)4, (object)1);
            this.Add((VAW)0x48, (VAL)4, (object)15);
            this.Add((VAW)0x75, (VAL)4, (object)0);
            this.Add((VAW)0x56, (VAL)4, (object)39403);
            this.Add((VAW)0x72, (VAL)3, (object)1);
            this.Add((VAW)0x29, (VAL)1, (object)".");
            this.Add((VAW)0x57, (VAL)2, (object)"Y");
            this.Add((VAW)0x4A, (VAL)3, (object)2);
            this.Add((VAW)0x7F, (VAL)4, (object)0);
            this.Add((VAW)0x80, (VAL)4, (object)0);
            this.Add((VAW)0x81, (VAL)4, (object)0);
            this.Add((VAW)0x82, (VAL)4, (object)0);
            this.Add((VAW)0x83, (VAL)4, (object)0);
            this.Add((VAW)0x84, (VAL)4, (object)1);
            this.Add((VAW)0x85, (VAL)4, (object)0);
            this.Add((VAW)0xAA, (VAL)4, (object)0);
            this.Add((VAW)0x88, (VAL)4, (object)0);
            this.Add((VAW)0x89, (VAL)4, (object)0);
            this.Add((VAW)0x8A, (VAL)4, (object)0);
            this.Add((VAW)0x8B, (VAL)4, (object)0);
            this.Add((VAW)0x8C, (VAL)4, (object)0);
            this.Add((VAW)0x8D, (VAL)4, (object)1);
            this.Add((VAW)0x8E, (VAL)4, (object)0);
            this.Add((VAW)0x8F, (VAL)4, (object)1);
            this.Add((VAW)0x1B, (VAL)2, (object)"N");
            this.Add((VAW)0x1C, (VAL)3, (object)4);
            this.Add((VAW)0x94, (VAL)4, (object)0);
            this.Add((VAW)0xAC, (VAL)4, (object)7);
            this.Add((VAW)0x49, (VAL)2, (object)"N");
            this.Add((VAW)0x59, (VAL)1, (object)"");
            this.Add((VAW)0x71, (VAL)2, (object)"Y");
            this.Add((VAW)0x4B, (VAL)3, (object)1);
            this.Add((VAW)0x76, (VAL)4, (object)1);
            // This value is boxed as a long (7L), not an int, so a reader must unbox it as long;
            // an (int) unbox of this object throws InvalidCastException.
            this.Add((VAW)0x77, (VAL)4, (object)7L);
            this.Add((VAW)90, (VAL)2, (object)"Y");
            this.Add((VAW)0x26, (VAL)2, (object)"Y");
            this.Add((VAW)0x15, (VAL)2, (object)"Y");
            this.Add((VAW)0x5D, (VAL)3, (object)4);
            this.Add((VAW)0x5E, (VAL)1, (object)"$");
            // GetUnionFlags yields 0, 1 or 3 depending on the two A.H checks.
            this.Add((VAW)0x60, (VAL)4, (object)GetUnionFlags());
            this.Add((VAW)0x70, (VAL)4, (object)0);
            this.Add((VAW)0x6C, (VAL)4, (object)0);
            this.Add((VAW)0x61, (VAL)3, (object)0);
            this.Add((VAW)0x62, (VAL)3, (object)0);
            this.Add((VAW)0x63, (VAL)3, (object)0);
            this.Add((VAW)0x64, (VAL)3, (object)0);
            this.Add((VAW)0x65, (VAL)3, (object)0);
            this.Add((VAW)0x1F, (VAL)3, (object)0);
            this.Add((VAW)0x2715, (VAL)3, (object)0);
            this.Add((VAW)0x66, (VAL)4, (object)0);
            this.Add((VAW)0x21, (VAL)3, (object)0);
            this.Add((VAW)0x68, (VAL)4, (object)0);
            this.Add((VAW)0x67, (VAL)1, (object)"N");
            this.Add((VAW)0x69, (VAL)4, (object)0);
            this.Add((VAW)0x6A, (VAL)3, (object)0);
            this.Add((VAW)0x6B, (VAL)3, (object)0);
            this.Add((VAW)0x30, (VAL)4, (object)2);
            // The next three masks are rebuilt from strings read through WiC.g.V when the
            // constructor runs, or from built-in name lists when those strings are null or empty.
            this.Add((VAW)0x31, (VAL)4, (object)GetNumericFunctions());
            this.Add((VAW)0x32, (VAL)4, (object)GetStringFunctions());
            this.Add((VAW)0x33, (VAL)4, (object)GetSystemFunctions());
            // Both this entry and the next get the same all-intervals mask, 0x1FF.
            this.Add((VAW)0x6D, (VAL)4, (object)GetAllIntervals());
            this.Add((VAW)0x6E, (VAL)4, (object)GetAllIntervals());
            this.Add((VAW)0x34, (VAL)4, (object)GetTimeDateFunctions());
            this.Add((VAW)0x4E, (VAL)4, (object)0);
            this.Add((VAW)9, (VAL)3, (object)1);
            this.Add((VAW)0xF, (VAL)3, (object)1);
            this.Add((VAW)0x4F, (VAL)4, (object)1);
            this.Add((VAW)80, (VAL)4, (object)0);
            this.Add((VAW)0x2B, (VAL)4, (object)1);
            this.Add((VAW)0x53, (VAL)4, (object)0);
            // The SQL-92 masks below, apart from the predicate mask, test fixed name arrays, so
            // they do not vary between runs.
            this.Add((VAW)0x9B, (VAL)4, (object)GetSql92DateTimeFunctions());
            this.Add((VAW)0x9C, (VAL)4, (object)0);
            this.Add((VAW)0x9D, (VAL)4, (object)0);
            this.Add((VAW)0x9E, (VAL)4, (object)0);
            this.Add((VAW)0x9F, (VAL)4, (object)GetSql92NumericValueFunctions());
            this.Add((VAW)160, (VAL)4, (object)GetSql92Predicates());
            this.Add((VAW)0xA1, (VAL)4, (object)0x35a);
            this.Add((VAW)0xA2, (VAL)4, (object)0);
            this.Add((VAW)0xA3, (VAL)4, (object)0);
            this.Add((VAW)0xA4, (VAL)4, (object)GetSql92StringFunctions());
            this.Add((VAW)0xA5, (VAL)4, (object)GetSql92ValueExpressions());
            this.Add((VAW)0x6D6, (VAL)4, (object)0);
        }

        /// <summary>
        /// Linear search comparing vAt.g() with the id cast to int; returns the first hit, or null
        /// when no entry matches or the list was never created. Cost grows with the entry count,
        /// since there is no index.
        /// </summary>
        public VAt? g(VAW id)
        {
            VAt vAt;
            if (this.infos != null)
            {
                int i = 0;
                while (true)
                {
                    if (i < this.infos.Count)
                    {
                        vAt = this.infos[i];
                        if (vAt.g() != (int)id)
                        {
                            i++;
                            continue;
                        }
                        return vAt;
                    }

                    // Reached once i passes the last entry without a match.
                    return null;
                }
            }

            return null;
        }

        /// <summary>
        /// Lazily creates the list, then appends; the enum id is stored as its int value, which is
        /// what g compares against.
        /// </summary>
        private void Add(VAW id, VAL kind, object value)
        {
            if (this.infos == null)
            {
                this.infos = new List<VAt>();
            }

            this.infos.Add(new VAt((int)id, kind, value));
        }

        /// <summary>
        /// Builds an aggregate mask from options: AVG 1, COUNT 2, MAX 4, MIN 8, SUM 0x10, DISTINCT
        /// 0x20. With neither option set, the array stays empty and the result is 0.
        /// </summary>
        internal static int J(ef options)
        {
            string[] array = new string[0];
            // Only when options.bW("aggs") is true are the six names available to match; otherwise
            // every ContainsName check below sees an empty array.
            if (options.bW("aggs"))
            {
                string[] array2 = new string[6] { "AVG", "COUNT", "MAX", "MIN", "SUM", "DISTINCT" };
                array = array2;
            }

            int num = 0;
            if (ContainsName(array, "AVG"))
            {
                num |= 1;
            }

            if (ContainsName(array, "COUNT"))
            {
                num |= 2;
            }

            if (ContainsName(array, "MAX"))
            {
                num |= 4;
            }

            if (ContainsName(array, "MIN"))
            {
                num |= 8;
            }

            if (ContainsName(array, "SUM"))
            {
                num |= 0x10;
            }

            if (ContainsName(array, "DISTINCT"))
            {
                num |= 0x20;
            }

            // Checked on its own, regardless of "aggs". It ORs in all six bits plus 0x40, giving
            // 0x7F (127), whatever the name checks produced.
            if (options.bW("aggsfull"))
            {
                num |= 1;
                num |= 2;
                num |= 4;
                num |= 8;
                num |= 0x10;
                num |= 0x20;
                num |= 0x40;
            }

            return num;
        }

        /// <summary>
        /// Builds a group-by mask from options: EQUALS_SELECT 1, COLLATE 4, and NO_RELATION sets 3.
        /// Example: "groupby" and "groupbycollate" true, "groupbynorelation" false, gives
        /// EQUALS_SELECT and COLLATE, so 1|4 = 5 if both names match.
        /// </summary>
        internal static int y(ef options)
        {
            ArrayList arrayList = new ArrayList();
            // All group-by names depend on this option; "groupbycollate" and "groupbynorelation"
            // are ignored without it, giving 0.
            if (options.bW("groupby"))
            {
                // Exactly one of NO_RELATION or EQUALS_SELECT is added whenever "groupby" is set.
                if (options.bW("groupbynorelation"))
                {
                    arrayList.Add("NO_RELATION");
                }
                else
                {
                    arrayList.Add("EQUALS_SELECT");
                }

                if (options.bW("groupbycollate"))
                {
                    arrayList.Add("COLLATE");
                }
            }

            // ToArray(typeof(string)) returns an Array whose runtime type is string[], which is
            // why the cast succeeds; an empty list yields an empty array.
            string[] names = (string[])arrayList.ToArray(typeof(string));
            int num = 0;
            if (ContainsName(names, "COLLATE"))
            {
                num |= 4;
            }

            if (ContainsName(names, "CONTAINS_SELECT"))
            {
                num |= 2;
            }

            if (ContainsName(names, "EQUALS_SELECT"))
            {
                num |= 1;
            }

            if (ContainsName(names, "NO_RELATION"))
            {
                num |= 3;
            }

            return num;
        }

        /// <summary>
        /// Builds a join mask from options: LEFT 1, RIGHT 2, FULL 4, INNER 0x20, NOT_ORDERED 0x10,
        /// ALL_COMPARISON_OPS 0x40. If each name matches its own check, "joins" gives 0x27 (39) and
        /// "joinsfull" gives 0x77 (119).
        /// </summary>
        internal static int r(ef options)
        {
            string[] array = new string[0];
            // "joins" wins: "joinsfull" is only consulted when "joins" is false, so setting both
            // yields the shorter list.
            if (options.bW("joins"))
            {
                string[] array2 = new string[4] { "LEFT", "RIGHT", "FULL", "INNER" };
                array = array2;
            }
            else if (options.bW("joinsfull"))
            {
                string[] array3 = new string[6] { "LEFT", "RIGHT", "FULL", "INNER", "NOT_ORDERED", "ALL_COMPARISON_OPS" };
                array = array3;
            }

            int num = 0;
            if (ContainsName(array, "LEFT"))
            {
                num |= 1;
            }

            if (ContainsName(array, "RIGHT"))
            {
                num |= 2;
            }

            if (ContainsName(array, "FULL"))
            {
                num |= 4;
            }

            if (ContainsName(array, "INNER"))
            {
                num |= 0x20;
            }

            if (ContainsName(array, "NESTED"))
            {
                num |= 8;
            }

            if (ContainsName(array, "NOT_ORDERED"))
            {
                num |= 0x10;
            }

            if (ContainsName(array, "ALL_COMPARISON_OPS"))
            {
                num |= 0x40;
            }

            return num;
        }

        /// <summary>
        /// Builds a subquery mask from options: COMPARISON 1, EXISTS 2, IN 4, QUANTIFIED 8,
        /// CORRELATED_SUBQUERIES 0x10. If each name matches its own check, "subqueries" gives 7 and
        /// "subqueriesfull" gives 0x1F (31).
        /// </summary>
        internal static int e(ef options)
        {
            string[] array = new string[0];
            // As in r, the short list takes precedence; "subqueriesfull" is read only when
            // "subqueries" is false.
            if (options.bW("subqueries"))
            {
                string[] array2 = new string[3] { "COMPARISON", "EXISTS", "IN" };
                array = array2;
            }
            else if (options.bW("subqueriesfull"))
            {
                string[] array3 = new string[5] { "COMPARISON", "EXISTS", "IN", "CORRELATED_SUBQUERIES", "QUANTIFIED" };
                array = array3;
            }

            int num = 0;
            if (ContainsName(array, "CORRELATED_SUBQUERIES"))
            {
                num |= 0x10;
            }

            if (ContainsName(array, "COMPARISON"))
            {
                num |= 1;
            }

            if (ContainsName(array, "EXISTS"))
            {
                num |= 2;
            }

            if (ContainsName(array, "IN"))
            {
                num |= 4;
            }

            if (ContainsName(array, "QUANTIFIED"))
            {
                num |= 8;
            }

            return num;
        }

        /// <summary>
        /// Returns 1 when A.H("union") is true, 3 when A.H("unionall") is true as well, and 0
        /// otherwise.
        /// </summary>
        private static int GetUnionFlags()
        {
            int num = 0;
            if (A.H("union"))
            {
                num |= 1;
                // Nested so that "unionall" alone, without "union", still yields 0.
                if (A.H("unionall"))
                {
                    num |= 2;
                }

                return num;
            }

            return 0;
        }

        /// <summary>
        /// Maps string-function names to one bit each, from CONCAT 0x1 up to POSITION 0x800000, so
        /// the result fits in 24 bits.
        /// </summary>
        private static int GetStringFunctions()
        {
            string[] array;
            string text = WiC.g.V((LzG)140);
            // A null or empty string selects the built-in list below; any other text is handed to
            // KO.KG with "," and its result used as the names.
            if (!string.IsNullOrEmpty(text))
            {
                array = KO.KG(text, ",");
            }
            else
            {
                array = new string[14]
                {
                    "CONCAT",
                    "LEFT",
                    "LTRIM",
                    "LOCATE",
                    "LCASE",
                    "REPLACE",
                    "RIGHT",
                    "RTRIM",
                    "SUBSTRING",
                    "UCASE",
                    "ASCII",
                    "CHAR",
                    "SOUNDEX",
                    "SPACE"
                };
            }

            // With the fallback list, if each name sets only its own bit, the result is 0x67F6D
            // (425837). The checks for INSERT, LENGTH, REPEAT, DIFFERENCE, LOCATE_2 and the
            // length/position names add nothing unless the configured text supplies them.
            int num = 0;
            if (ContainsName(array, "CONCAT"))
            {
                num |= 1;
            }

            if (ContainsName(array, "INSERT"))
            {
                num |= 2;
            }

            if (ContainsName(array, "LEFT"))
            {
                num |= 4;
            }

            if (ContainsName(array, "LTRIM"))
            {
                num |= 8;
            }

            if (ContainsName(array, "LENGTH"))
            {
                num |= 0x10;
            }

            if (ContainsName(array, "LOCATE"))
            {
                num |= 0x20;
            }

            if (ContainsName(array, "LCASE"))
            {
                num |= 0x40;
            }

            if (ContainsName(array, "REPEAT"))
            {
                num |= 0x80;
            }

            if (ContainsName(array, "REPLACE"))
            {
                num |= 0x100;
            }

            if (ContainsName(array, "RIGHT"))
            {
                num |= 0x200;
            }

            if (ContainsName(array, "RTRIM"))
            {
                num |= 0x400;
            }

            if (ContainsName(array, "SUBSTRING"))
            {
                num |= 0x800;
            }

            if (ContainsName(array, "UCASE"))
            {
                num |= 0x1000;
            }

            if (ContainsName(array, "ASCII"))
            {
                num |= 0x2000;
            }

            if (ContainsName(array, "CHAR"))
            {
                num |= 0x4000;
            }

            if (ContainsName(array, "DIFFERENCE"))
            {
                num |= 0x8000;
            }

            if (ContainsName(array, "LOCATE_2"))
            {
                num |= 0x10000;
            }

            if (ContainsName(array, "SOUNDEX"))
            {
                num |= 0x20000;
            }

            if (ContainsName(array, "SPACE"))
            {
                num |= 0x40000;
            }

            if (ContainsName(array, "BIT_LENGTH"))
            {
                num |= 0x80000;
            }

            if (ContainsName(array, "CHAR_LENGTH"))
            {
                num |= 0x100000;
            }

            if (ContainsName(array, "CHARACTER_LENGTH"))
            {
                num |= 0x200000;
            }

            if (ContainsName(array, "OCTET_LENGTH"))
            {
                num |= 0x400000;
            }

            if (ContainsName(array, "POSITION"))
            {
                num |= 0x800000;
            }

            return num;
        }

        /// <summary>
        /// Maps system-function names to bits: USERNAME 1, DATABASE 2, IFNULL 4.
        /// </summary>
        private static int GetSystemFunctions()
        {
            string[] array;
            string text = WiC.g.V((LzG)162);
            if (!string.IsNullOrEmpty(text))
            {
                array = KO.KG(text, ",");
            }
            else
            {
                // Unlike the other readers, the fallback here is empty, so an unset or empty
                // string gives 0.
                array = new string[0];
            }

            int num = 0;
            if (ContainsName(array, "USERNAME"))
            {
                num |= 1;
            }

            if (ContainsName(array, "DATABASE"))
            {
                num |= 2;
            }

            if (ContainsName(array, "IFNULL"))
            {
                num |= 4;
            }

            return num;
        }

        /// <summary>
        /// Maps numeric-function names to one bit each, ABS 0x1 through TRUNCATE 0x800000, with the
        /// list read the same way as in GetStringFunctions.
        /// </summary>
        private static int GetNumericFunctions()
        {
            string[] array;
            string text = WiC.g.V((LzG)77);
            if (!string.IsNullOrEmpty(text))
            {
                array = KO.KG(text, ",");
            }
            else
            {
                array = new string[23]
                {
                    "ABS",
                    "ACOS",
                    "ASIN",
                    "ATAN",
                    "ATAN2",
                    "CEILING",
                    "COS",
                    "COT",
                    "EXP",
                    "FLOOR",
                    "LOG",
                    "MOD",
                    "SIGN",
                    "SIN",
                    "SQRT",
                    "TAN",
                    "PI",
                    "RAND",
                    "DEGREES",
                    "LOG10",
                    "POWER",
                    "RADIANS",
                    "ROUND"
                };
            }

            // The fallback list holds the first 23 names in bit order, all but TRUNCATE. If each
            // sets only its own bit, the result is 0x7FFFFF (8388607).
            int num = 0;
            if (ContainsName(array, "ABS"))
            {
                num |= 1;
            }

            if (ContainsName(array, "ACOS"))
            {
                num |= 2;
            }

            if (ContainsName(array, "ASIN"))
            {
                num |= 4;
            }

            if (ContainsName(array, "ATAN"))
            {
                num |= 8;
            }

            if (ContainsName(array, "ATAN2"))
            {
                num |= 0x10;
            }

            if (ContainsName(array, "CEILING"))
            {
                num |= 0x20;
            }

            if (ContainsName(array, "COS"))
            {
                num |= 0x40;
            }

            if (ContainsName(array, "COT"))
            {
                num |= 0x80;
            }

            if (ContainsName(array, "EXP"))
            {
                num |= 0x100;
            }

            if (ContainsName(array, "FLOOR"))
            {
                num |= 0x200;
            }

            if (ContainsName(array, "LOG"))
            {
                num |= 0x400;
            }

            if (ContainsName(array, "MOD"))
            {
                num |= 0x800;
            }

            if (ContainsName(array, "SIGN"))
            {
                num |= 0x1000;
            }

            if (ContainsName(array, "SIN"))
            {
                num |= 0x2000;
            }

            if (ContainsName(array, "SQRT"))
            {
                num |= 0x4000;
            }

            if (ContainsName(array, "TAN"))
            {
                num |= 0x8000;
            }

            if (ContainsName(array, "PI"))
            {
                num |= 0x10000;
            }

            if (ContainsName(array, "RAND"))
            {
                num |= 0x20000;
            }

            if (ContainsName(array, "DEGREES"))
            {
                num |= 0x40000;
            }

            if (ContainsName(array, "LOG10"))
            {
                num |= 0x80000;
            }

            if (ContainsName(array, "POWER"))
            {
                num |= 0x100000;
            }

            if (ContainsName(array, "RADIANS"))
            {
                num |= 0x200000;
            }

            if (ContainsName(array, "ROUND"))
            {
                num |= 0x400000;
            }

            if (ContainsName(array, "TRUNCATE"))
            {
                num |= 0x800000;
            }

            return num;
        }

        /// <summary>
        /// Maps time/date-function names to bits NOW 0x1 through EXTRACT 0x100000, from the WiC.g.V
        /// string or a 12-name fallback.
        /// </summary>
        private static int GetTimeDateFunctions()
        {
            int num = 0;
            string text = WiC.g.V((LzG)164);
            // Same rule as the other readers: null or empty text selects the fallback array. If
            // each fallback name sets only its own bit, the result is 0x7DFC (32252); NOW,
            // CURDATE, CURTIME and the later names come only from configured text.
            string[] array = ((!string.IsNullOrEmpty(text)) ? KO.KG(text, ",") : new string[12] { "DAYOFMONTH", "DAYOFWEEK", "DAYOFYEAR", "MONTH", "QUARTER", "WEEK", "YEAR", "HOUR", "MINUTE", "SECOND", "TIMESTAMPADD", "TIMESTAMPDIFF" });
            if (ContainsName(array, "NOW"))
            {
                num |= 1;
            }

            if (ContainsName(array, "CURDATE"))
            {
                num |= 2;
            }

            if (ContainsName(array, "DAYOFMONTH"))
            {
                num |= 4;
            }

            if (ContainsName(array, "DAYOFWEEK"))
            {
                num |= 8;
            }

            if (ContainsName(array, "DAYOFYEAR"))
            {
                num |= 0x10;
            }

            if (ContainsName(array, "MONTH"))
            {
                num |= 0x20;
            }

            if (ContainsName(array, "QUARTER"))
            {
                num |= 0x40;
            }

            if (ContainsName(array, "WEEK"))
            {
                num |= 0x80;
            }

            if (ContainsName(array, "YEAR"))
            {
                num |= 0x100;
            }

            if (ContainsName(array, "CURTIME"))
            {
                num |= 0x200;
            }

            if (ContainsName(array, "HOUR"))
            {
                num |= 0x400;
            }

            if (ContainsName(array, "MINUTE"))
            {
                num |= 0x800;
            }

            if (ContainsName(array, "SECOND"))
            {
                num |= 0x1000;
            }

            if (ContainsName(array, "TIMESTAMPADD"))
            {
                num |= 0x2000;
            }

            if (ContainsName(array, "TIMESTAMPDIFF"))
            {
                num |= 0x4000;
            }

            if (ContainsName(array, "DAYNAME"))
            {
                num |= 0x8000;
            }

            if (ContainsName(array, "MONTHNAME"))
            {
                num |= 0x10000;
            }

            if (ContainsName(array, "CURRENT_DATE"))
            {
                num |= 0x20000;
            }

            if (ContainsName(array, "CURRENT_TIME"))
            {
                num |= 0x40000;
            }

            if (ContainsName(array, "CURRENT_TIMESTAMP"))
            {
                num |= 0x80000;
            }

            if (ContainsName(array, "EXTRACT"))
            {
                num |= 0x100000;
            }

            return num;
        }

        /// <summary>
        /// Builds a predicate mask from the strings returned by H.X(). Unlike the other helpers, it
        /// matches by exact dictionary key rather than ContainsName. A null or empty array gives 0.
        /// </summary>
        private static int GetSql92Predicates()
        {
            int num = 0;
            string[] array = H.X();
            Dictionary<string, bool> dictionary = new Dictionary<string, bool>();
            if (array != null && array.Length != 0)
            {
                string[] array2 = array;
                foreach (string text in array2)
                {
                    // Keys are trimmed and upper-cased (current culture), so " like " and "LIKE"
                    // count as one key.
                    string key = text.Trim().ToUpper();
                    // The ContainsKey check skips repeats after normalisation; Dictionary.Add
                    // would otherwise throw ArgumentException on a duplicate key.
                    if (!dictionary.ContainsKey(key))
                    {
                        dictionary.Add(key, value: true);
                    }
                }
            }

            // Any ordering comparison sets 0x800. Each negated form below shares its positive
            // form's bit. Example: keys "=", "LIKE" and "IN" give 0x1000|0x200|0x400 = 0x1600.
            if (dictionary.ContainsKey(">") || dictionary.ContainsKey("<") || dictionary.ContainsKey(">=") || dictionary.ContainsKey("<="))
            {
                num |= 0x800;
            }

            if (dictionary.ContainsKey("<>") || dictionary.ContainsKey("!=") || dictionary.ContainsKey("="))
            {
                num |= 0x1000;
            }

            if (dictionary.ContainsKey("EXISTS") || dictionary.ContainsKey("NOT EXISTS"))
            {
                num |= 1;
            }

            if (dictionary.ContainsKey("IN") || dictionary.ContainsKey("NOT IN"))
            {
                num |= 0x400;
            }

            // IS NOT NULL (2) and IS NULL (4) are tested separately and set different bits.
            if (dictionary.ContainsKey("IS NOT NULL"))
            {
                num |= 2;
            }

            if (dictionary.ContainsKey("IS NULL"))
            {
                num |= 4;
            }

            if (dictionary.ContainsKey("LIKE") || dictionary.ContainsKey("NOT LIKE"))
            {
                num |= 0x200;
            }

            if (dictionary.ContainsKey("ANY") || dictionary.ContainsKey("ALL"))
            {
                num |= 0x2000;
            }

            return num;
        }

        /// <summary>
        /// Tests a fixed two-name array, so only the CASE (1) and CAST (2) checks can be met; if
        /// both match, the result is 3.
        /// </summary>
        private static int GetSql92ValueExpressions()
        {
            int num = 0;
            string[] array = new string[2] { "CASE", "CAST" };
            if (ContainsName(array, "CASE"))
            {
                num |= 1;
            }

            if (ContainsName(array, "CAST"))
            {
                num |= 2;
            }

            if (ContainsName(array, "COALESCE"))
            {
                num |= 4;
            }

            if (ContainsName(array, "NULLIF"))
            {
                num |= 8;
            }

            return num;
        }

        /// <summary>
        /// Fixed array of LOWER and UPPER; if both match their own checks, the result is 2|4 = 6.
        /// </summary>
        private static int GetSql92StringFunctions()
        {
            string[] array = new string[2] { "LOWER", "UPPER" };
            int num = 0;
            if (ContainsName(array, "CONVERT"))
            {
                num |= 1;
            }

            if (ContainsName(array, "LOWER"))
            {
                num |= 2;
            }

            if (ContainsName(array, "UPPER"))
            {
                num |= 4;
            }

            if (ContainsName(array, "SUBSTRING"))
            {
                num |= 8;
            }

            if (ContainsName(array, "TRANSLATE"))
            {
                num |= 0x10;
            }

            if (ContainsName(array, "TRIM"))
            {
                num |= 0x20;
            }

            // TRIM and TRIM_BOTH both map to 0x20, so either name gives the same bit.
            if (ContainsName(array, "TRIM_BOTH"))
            {
                num |= 0x20;
            }

            if (ContainsName(array, "TRIM_LEADING"))
            {
                num |= 0x40;
            }

            if (ContainsName(array, "TRIM_TRAILING"))
            {
                num |= 0x80;
            }

            return num;
        }

        /// <summary>
        /// Fixed array; if CURRENT_DATE and CURRENT_TIMESTAMP match, the result is 1|4 = 5.
        /// </summary>
        private static int GetSql92DateTimeFunctions()
        {
            string[] array = new string[2] { "CURRENT_DATE", "CURRENT_TIMESTAMP" };
            int num = 0;
            if (ContainsName(array, "CURRENT_DATE"))
            {
                num |= 1;
            }

            if (ContainsName(array, "CURRENT_TIME"))
            {
                num |= 2;
            }

            if (ContainsName(array, "CURRENT_TIMESTAMP"))
            {
                num |= 4;
            }

            return num;
        }

        /// <summary>
        /// Fixed array; if CHAR_LENGTH and OCTET_LENGTH match, the result is 2|0x10 = 0x12 (18).
        /// </summary>
        private static int GetSql92NumericValueFunctions()
        {
            string[] array = new string[2] { "CHAR_LENGTH", "OCTET_LENGTH" };
            int num = 0;
            if (ContainsName(array, "BIT_LENGTH"))
            {
                num |= 1;
            }

            if (ContainsName(array, "CHAR_LENGTH"))
            {
                num |= 2;
            }

            if (ContainsName(array, "CHARACTER_LENGTH"))
            {
                num |= 4;
            }

            if (ContainsName(array, "EXTRACT"))
            {
                num |= 8;
            }

            if (ContainsName(array, "OCTET_LENGTH"))
            {
                num |= 0x10;
            }

            if (ContainsName(array, "POSITION"))
            {
                num |= 0x20;
            }

            return num;
        }

        /// <summary>
        /// Sets the nine low bits unconditionally, returning 0x1FF (511); nothing is read.
        /// </summary>
        private static int GetAllIntervals()
        {
            int num = 0;
            num |= 1;
            num |= 2;
            num |= 4;
            num |= 8;
            num |= 0x10;
            num |= 0x20;
            num |= 0x40;
            num |= 0x80;
            return num | 0x100;
        }

        /// <summary>
        /// Returns "Y" if either the "limit" or "top" option test is true, else "N"; it never
        /// returns null despite the nullable return type.
        /// </summary>
        internal static string? s(ef options)
        {
            return (options.bW("limit") || options.bW("top")) ? "Y" : "N";
        }

        /// <summary>
        /// Returns true at the first element for which KO.RE(element, name) is true and stops
        /// scanning. An empty array returns false, which is how the empty fallbacks produce 0.
        /// </summary>
        private static bool ContainsName(string[] names, string name)
        {
            string[] array = names;
            foreach (string text in array)
            {
                if (KO.RE(text, name))
                {
                    return true;
                }
            }

            return false;
        }
    }
}
