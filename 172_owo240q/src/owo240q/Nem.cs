/*
 * Base for converters that turn a string into a value. The static q picks a subclass from a type
 * name, and each subclass's Ot uses the instance q to split the string at a separator into two
 * longs held in eny. The static values w, y, C and env feed the subclasses' formulas and are set
 * once in the static constructor.
 */
namespace owo240q
{
    
    using System;
    
    internal abstract class Nem
    {
        
        protected internal System.TimeZone enx;
        
        public abstract object Ot(string value);
        
        /// <summary>
        /// Tests typeName with JQ.IM against date, timestamp_ntz, timestamp_ltz, timestamp_tz and
        /// time, in that order. It returns a new NeR, Nef, NeN, NeG or NeO for the first name that
        /// holds. When none holds the result is null, so callers must check it.
        /// </summary>
        public static Nem q(string typeName)
        {
            Nem converter;
            bool notMatched;
            Nem timeConverter;
            notMatched = !JQ.IM(typeName, "date");
            if (!notMatched)
            {
                NeR dateConverter;
                dateConverter = new NeR();
                converter = dateConverter;
            }
            else
            {
                notMatched = !JQ.IM(typeName, "timestamp_ntz");
                if (!notMatched)
                {
                    Nef ntzConverter;
                    ntzConverter = new Nef();
                    converter = ntzConverter;
                }
                else
                {
                    notMatched = !JQ.IM(typeName, "timestamp_ltz");
                    if (!notMatched)
                    {
                        NeN ltzConverter;
                        ltzConverter = new NeN();
                        converter = ltzConverter;
                    }
                    else
                    {
                        notMatched = !JQ.IM(typeName, "timestamp_tz");
                        if (!notMatched)
                        {
                            NeG tzConverter;
                            tzConverter = new NeG();
                            converter = tzConverter;
                        }
                        else
                        {
                            notMatched = !JQ.IM(typeName, "time");
                            if (!notMatched)
                            {
                                NeO plainTimeConverter;
                                plainTimeConverter = new NeO();
                                timeConverter = plainTimeConverter;
                            }
                            else
                            {
                                timeConverter = null;
                            }
                            converter = timeConverter;
                        }
                    }
                }
            }
            return converter;
        }
        
        /// <summary>
        /// Two-slot buffer that every q call on this instance reuses.
        /// </summary>
        protected internal long[] eny;
        
        protected internal static readonly long w;
        
        protected internal static readonly long y;
        
        protected internal static readonly long C;
        
        protected static readonly System.DateTime env;
        
        protected internal static readonly int enw;
        
        protected internal Nem()
        {
            this.eny = new long[2];
            this.enx = System.TimeZone.CurrentTimeZone;
        }
        
        static Nem()
        {
            Nem.w = 621355968000000000L;
            Nem.y = 1000000000L;
            Nem.C = 100L;
            Nem.env = new System.DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Unspecified);
            Nem.enw = 1440;
        }
        
        /// <summary>
        /// Fills eny and returns that same array on every call, so a caller must read the parts
        /// before the next call on this instance overwrites them. With no separator, slot 0 gets
        /// JQ.v(text, 0, length) and slot 1 gets 0. With a separator, slot 0 covers the text before
        /// it and slot 1 starts one character past it. For "12.5" with length 4, that means
        /// JQ.v(text, 0, 1) and JQ.v(text, 2, 2).
        /// </summary>
        protected internal long[] q(string text, string separator, int length)
        {
            int separatorIndex;
            separatorIndex = text.IndexOf(separator);
            if ((separatorIndex < 0))
            {
                this.eny[0] = JQ.v(text, 0, length);
                this.eny[1] = 0;
            }
            else
            {
                int fractionStart;
                fractionStart = (separatorIndex + 1);
                this.eny[0] = JQ.v(text, 0, separatorIndex);
                this.eny[1] = JQ.v(text, fractionStart, (length - fractionStart));
            }
            long[] result;
            result = this.eny;
            return result;
        }
    }
}
