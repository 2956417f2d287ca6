/*
 * Holds column metadata in public fields and converts it into an mRk column description. The
 * public q first calls the private q, which reads the type text in Q and sets typeName, size and
 * scale, and may build an "sf_internaltype" property pair. It then passes those derived values,
 * together with the raw fields, to the mRk constructor. Because the derived fields persist between
 * calls, a branch that does not set one of them leaves whatever an earlier call stored.
 */
namespace owo240q
{
    using System;
    using JQ = NBN;

    internal class NBQ
    {
        public string x;
        public string F;
        public string W;
        public string P;
        public int k;
        public int m;
        public int w;
        public string Q;
        public bool emq;
        public string i;
        public int emr;
        /// <summary>
        /// Written only by the private q. The type name is turned into the mRk type through eOB.v.
        /// </summary>
        private int size;
        private int scale;
        private string typeName;

        /// <summary>
        /// The private overload must run first, because the constructor call below reads typeName,
        /// size and scale, which that overload sets.
        /// </summary>
        public mRk q(int ordinal, bool mapFixedTypes, bool narrowIntegers)
        {
            epX<string> properties = q(mapFixedTypes, narrowIntegers);
            // P is passed twice and x is passed twice. The derived properties list goes last, and
            // it is null for every type except date, time, timestamp and variant.
            mRk column = new mRk(ordinal, F, W, P, P, x, x, eOB.v(typeName), 0, size, w, scale, false, false, false, emq, false, false, false, "", null, properties);
            return column;
        }

        /// <summary>
        /// Tests Q in a fixed order: fixed, integer, real, boolean, text, then the rest. The first
        /// match decides the result, and any type text that nothing matches falls back to string
        /// with size emr.
        /// </summary>
        private epX<string> q(bool mapFixedTypes, bool narrowIntegers)
        {
            epX<string> properties = null;
            if (!JQ.IM(Q, "fixed"))
            {
                if (!JQ.IM(Q, "integer"))
                {
                    if (!JQ.IM(Q, "real"))
                    {
                        if (!JQ.IM(Q, "boolean"))
                        {
                            // For text, size comes from emr. Boolean, above, keeps Q as its type
                            // name and leaves size and scale unchanged.
                            if (JQ.IM(Q, "text"))
                            {
                                typeName = "string";
                                size = emr;
                            }
                            else
                            {
                                // Date and time keep Q itself as the type name and record the
                                // original text under "sf_internaltype".
                                if (JQ.IM(Q, "date") || JQ.IM(Q, "time"))
                                {
                                    typeName = Q;
                                    properties = new epX<string>();
                                    properties.Add("sf_internaltype");
                                    properties.Add(Q);
                                }
                                else if (Q.ToLower().StartsWith("timestamp"))
                                {
                                    typeName = "timestamp";
                                    properties = new epX<string>();
                                    properties.Add("sf_internaltype");
                                    properties.Add(Q);
                                }
                                else if (JQ.IM(Q, "binary"))
                                {
                                    typeName = "binary";
                                    size = k;
                                }
                                else if (JQ.IM(Q, "variant"))
                                {
                                    typeName = "variant";
                                    properties = new epX<string>();
                                    properties.Add("sf_internaltype");
                                    properties.Add(Q);
                                }
                                else
                                {
                                    typeName = "string";
                                    size = emr;
                                }
                            }
                        }
                        else
                        {
                            typeName = Q;
                        }
                    }
                    else
                    {
                        typeName = "real";
                        size = 8;
                    }
                }
                else
                {
                    // For integer, scale comes from m and size comes from w.
                    typeName = "integer";
                    scale = m;
                    size = w;
                }
            }
            else
            {
                // Without mapFixedTypes, every fixed column becomes decimal. With it, a zero m
                // picks an integer type, and a nonzero m stays decimal.
                if (!mapFixedTypes)
                {
                    typeName = "decimal";
                }
                else if (m == 0)
                {
                    // Chooses the type name by w. For example, w = 7 gives "int", w = 15 gives
                    // "bigint" and w = 20 gives "decimal". When narrowIntegers is false, the
                    // result is bigint for any w.
                    if (narrowIntegers)
                    {
                        if (w <= 4)
                        {
                            typeName = "smallint";
                            scale = 0;
                            size = 5;
                        }
                        else if (w <= 9)
                        {
                            typeName = "int";
                            scale = 0;
                            size = 10;
                        }
                        else if (w <= 18)
                        {
                            typeName = "bigint";
                            m = 0;
                            size = 19;
                        }
                        else
                        {
                            typeName = "decimal";
                            m = 0;
                            size = 38;
                        }
                    }
                    else
                    {
                        typeName = "bigint";
                    }
                }
                else
                {
                    typeName = "decimal";
                }
                // Every fixed branch passes through here, so scale and size end up as m and w.
                scale = m;
                size = w;
            }
            return properties;
        }
    }
}
