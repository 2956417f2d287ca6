/*
 * Renders a vsD value tree as text in one of two styles. With the first constructor flag set,
 * typed values use extended JSON wrappers such as { "$oid": ... }; otherwise they use shell
 * constructor calls such as ObjectId("..."). gx clears the shared writer and walks the tree
 * through SelectColumn, which writes objects and arrays itself and hands each scalar to m, then
 * stores the text for Yr. The static wrapper helpers are public and write into any vkk, so other
 * formatters produce exactly these forms.
 */
using System;

namespace dgp230B
{
    internal sealed class vHO : vHe
    {
        /// <summary>
        /// Set from the first constructor argument: true selects extended JSON wrappers, false
        /// selects shell constructor calls.
        /// </summary>
        private readonly bool enableLenientTypes;
        private string converted;

        /// <summary>
        /// Only affects dates: when both flags are true, a date value is written into { "$date":
        /// ... } as it stands, without formatting.
        /// </summary>
        private bool allowRestrictedTypes = false;

        private readonly vkk writer;
        private readonly jbX dateFormatInfo;

        public vHO(bool command, bool sqlspeedandnativestate, jbX dateFormatInfo)
        {
            this.enableLenientTypes = command;
            this.allowRestrictedTypes = sqlspeedandnativestate;
            this.writer = new vkk();
            this.dateFormatInfo = dateFormatInfo;
        }

        public void gx(vsD resultColumn)
        {
            // D(0) resets the writer so text from an earlier gx call does not stay in front of the
            // new value.
            this.writer.D(0);
            this.SelectColumn(this.writer, resultColumn, false);
            this.converted = this.writer.ToString();
        }

        public object Yr()
        {
            object value = this.converted;
            return value;
        }

        private void internalGetObject(vkk reader, vsD field)
        {
            if (null == field)
            {
                return;
            }
            else if (null != field.dpm)
            {
                reader.PV("\"").PV(field.dpm).PV("\"").PV(": ");
            }

            this.SelectColumn(reader, field, true);
        }

        // Conversion routines

        public static void J(vkk reader, string val)
        {
            reader.PV("{ \"$oid\": \"").PV(val).PV("\" }");
        }
        public static void D(vkk reader, long val)
        {
            reader.PV("{ \"$numberLong\": \"").PV(Ga.Um(val)).PV("\" }");
        }
        public static void i(vkk reader, Object val)
        {
            reader.PV("{ \"$numberDecimal\": \"").PV(Ga.Ui(val)).PV("\" }");
        }
        public static void G(vkk reader, Object val)
        {
            reader.PV("{ \"$date\": \"").PV(val).PV("\" }");
        }
        public static void NB(vkk reader, int val, int ord)
        {
            reader.PV("{ \"$timestamp\": { \"t\": ").PV(val).PV(", \"i\": ").PV(ord).PV(" } }");
        }
        public static void NZ(vkk reader, String val, int binSubType)
        {
            reader.PV("{ \"$binary\": \"").PV(val).PV("\", \"$type\": \"").PV(binSubType).PV("\" }");
        }

        private void SelectColumn(vkk reader, vsD resultColumn, bool isInsideObject)
        {
            // The branch is chosen by the low byte of dpo; scalar types pass the unmasked dpo, the
            // subtype c and the value dpn on to m.
            int baseType = resultColumn.dpo & 255;
            switch (baseType)
            {
                case 1:
                case 2:
                case 5:
                case 6:
                case 7:
                case 8:
                case 9:
                case 10:
                case 11:
                case 12:
                case 13:
                case 14:
                case 15:
                case 16:
                case 17:
                case 18:
                case 19:
                case 127:
                case 255:
                case 65535:
                    this.m(reader, resultColumn.dpo, resultColumn.c, resultColumn.dpn, isInsideObject);
                    break;

                // Objects write their children as "key": value pairs, separated by ", ", between
                // braces; an object with no children renders as {}.
                case 3:
                    reader.PV("{");

                    bool flag = true;

                    int i = 0;
                    while (i < resultColumn.v())
                    {
                        if (!flag)
                        {
                            reader.PV(", ");
                        }

                        this.internalGetObject(reader, resultColumn.v(i));
                        flag = false;
                        i++;
                    }

                    reader.PV("}");
                    break;

                // Array elements go to SelectColumn directly, so they carry no key even when a
                // name is set.
                case 4:
                    reader.PV("[");

                    bool flag2 = true;

                    int j = 0;
                    while (j < resultColumn.v())
                    {
                        if (!flag2)
                        {
                            reader.PV(", ");
                        }

                        this.SelectColumn(reader, resultColumn.v(j), true);
                        flag2 = false;
                        j++;
                    }

                    reader.PV("]");
                    break;
            }
        }

        public void m(vkk reader, int basicType, int subType, object val, bool isInsideObject)
        {
            // Types 3 and 4 have no case here, so m writes nothing for containers; they are
            // handled only through SelectColumn.
            int type = basicType;

            switch (type)
            {
                // Strings and type 65535 share one path: null gives null, an empty string gives
                // "", and other text goes through Ga.WA with the isInsideObject flag; a non-string
                // value makes the cast throw.
                case 2:
                case 65535:
                    if (null == val)
                    {
                        reader.PV("null");
                    }
                    else if (((String)val).Length == 0)
                    {
                        reader.PV("\"\"");
                    }
                    else
                    {
                        Ga.WA((string)val, isInsideObject, reader);
                    }
                    break;

                // ObjectId
                case 7:
                    // Lenient form { "$oid": "abc" }; shell form ObjectId("abc"), quoted because
                    // isInsideObject is true.
                    if (this.enableLenientTypes)
                    {
                        vHO.J(reader, (String)val);
                    }
                    else
                    {
                        vHO.uI(reader, vHO.b, val, true);
                    }
                    break;

                // In lenient mode the value must be a boxed long, since the unboxing cast fails
                // for any other type; the shell form goes through Ga.Ui instead.
                case 18:
                    if (this.enableLenientTypes)
                    {
                        vHO.D(reader, (long)val);
                    }
                    else
                    {
                        vHO.uI(reader, vHO.O, Ga.Ui(val), true);
                    }
                    break;

                case 19:
                    if (this.enableLenientTypes)
                    {
                        vHO.i(reader, val);
                    }
                    else
                    {
                        vHO.uI(reader, vHO.e, Ga.Ui(val), true);
                    }
                    break;

                case 9:
                    if (this.allowRestrictedTypes && this.enableLenientTypes)
                    {
                        vHO.G(reader, val);
                    }
                    else
                    {
                        // Outside the pass-through case the date must be a boxed long.
                        // Non-negative values are formatted by vsM.m with dateFormatInfo; in
                        // lenient mode, negative ones are written as the raw number inside $date.
                        long lval = (long)val;
                        if (this.enableLenientTypes)
                        {
                            if (0 <= lval)
                            {
                                reader.PV("{ \"$date\": \"");
                                try
                                {
                                    reader.PV(vsM.m(lval, this.dateFormatInfo));
                                }
                                catch (Exception ex)
                                {
                                    Exception ex2 = ex;
                                    // A formatting failure is rethrown as a plain Exception with
                                    // no message, keeping the cause as its inner exception.
                                    throw new Exception(null, ex2);
                                }
                                reader.PV("\" }");
                            }
                            else
                            {
                                vHO.G(reader, lval);
                            }
                        }
                        else
                        {
                            vHO.HK(reader, vHO.f, true);
                            try
                            {
                                reader.PV(vsM.m(lval, this.dateFormatInfo));
                            }
                            catch (Exception ex3)
                            {
                                Exception ex4 = ex3;
                                throw new Exception(null, ex4);
                            }
                            vHO.q(reader, true);
                        }
                    }
                    break;

                case 17:
                    long val2 = (long)val;
                    // y splits the 64-bit value into its high and low words; for example (5L <<
                    // 32) | 3 gives 5 and 3, written as { "$timestamp": { "t": 5, "i": 3 } } or as
                    // Timestamp(5, 3).
                    int[] convert = vHO.y(val2);
                    if (this.enableLenientTypes)
                    {
                        vHO.NB(reader, convert[0], convert[1]);
                    }
                    else
                    {
                        vHO.uI(reader, vHO.u, convert[0] + ", " + convert[1], false);
                    }
                    break;

                case 5:
                    int subtype = subType;
                    string bytes = (string)val;
                    if (this.enableLenientTypes)
                    {
                        vHO.NZ(reader, bytes, subtype);
                    }
                    else
                    {
                        // The shell binary form puts the subtype first and the quoted data second,
                        // as in BinData(0, "data"); isInsideObject is false, so no extra quotes
                        // surround the pair.
                        vHO.uI(reader, vHO.a, subtype + ", \"" + bytes + "\"", false);
                    }
                    break;

                // Type 10 always writes null, whatever val holds.
                case 10:
                    reader.PV("null");
                    break;

                case 1:
                    if (null == val)
                    {
                        reader.PV("null");
                    }
                    else
                    {
                        reader.PV(Ga.Ui(val));
                    }
                    break;

                case 16:
                    reader.PV(Ga.Ui(val));
                    break;

                // Native values
                case 6:
                case 8:
                case 11:
                case 12:
                case 13:
                case 14:
                case 15:
                case 127:
                case 255:
                    // These types are written as the value itself through PV, with no wrapper or
                    // quoting added here.
                    reader.PV(val);
                    break;
            }
        }

        /// <summary>
        /// With isInsideObject true the opened call also opens a quote, so uI gives ObjectId("x");
        /// with false it gives Timestamp(x), for values that bring their own formatting.
        /// </summary>
        public static void HK(vkk writer, string type, bool isInsideObject)
        {
            if (isInsideObject)
            {
                writer.PV(type).PV("(\"");
            }
            else
            {
                writer.PV(type).PV("(");
            }
        }

        public static void q(vkk writer, bool isInsideObject)
        {
            if (isInsideObject)
            {
                writer.PV("\")");
            }
            else
            {
                writer.PV(")");
            }
        }

        public static void uI(vkk writer, string type, object val, bool isInsideObject)
        {
            vHO.HK(writer, type, isInsideObject);
            writer.PV(val);
            vHO.q(writer, isInsideObject);
        }

        public static string Hu(string type, string val, bool isInsideObject)
        {
            vkk scratch = new vkk();
            vHO.uI(scratch, type, val, isInsideObject);
            string sQLFormatString = scratch.ToString();
            return sQLFormatString;
        }

        public static int[] y(long val)
        {
            // The shift keeps the sign bits, so the mask limits the result to the high word; the
            // cast to int wraps in the default unchecked context, so a word of 0xFFFFFFFF becomes
            // -1.
            int a = (int)(val >> 32 & 4294967295L);
            int a2 = (int)(val & 4294967295L);
            int[] array;
            int[] b = new int[]
			{
				a,
				a2
			};
            array = b;
            return array;
        }

        /// <summary>
        /// These are the constructor names of the shell form; they are static and not readonly, so
        /// assigning one changes the output of every caller.
        /// </summary>
        public static string b = "ObjectId";
        public static string f = "ISODate";
        public static string u = "Timestamp";
        public static string O = "NumberLong";
        public static string S = "NumberInt";
        public static string a = "BinData";
        public static string e = "NumberDecimal";
    }
}
