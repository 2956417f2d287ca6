/*
 * Holds one bucketed-distribution record and reads it from protocol buffer wire format. The record
 * is a long, two doubles, an optional min/max pair (uQ), an optional bucket layout (uF), a list of
 * bucket counts and a list of exemplars (ui). TSw.sM(TTk) parses the outer fields and creates
 * nested messages only when their tags appear. uF holds at most one of three layouts in a single
 * shared slot, tagged by uD: uH (linear), uS (exponential) or ue (explicit bounds). Each layout
 * class can copy, compare, hash, size, write and merge itself, and each sV must count the same
 * bytes its sX writes. Tags that a switch does not match are kept in that message's unknownFields.
 */
using System;

namespace dbo200c
{
    internal sealed partial class TSw : TTw<TSw>, TTI, IEquatable<TSw>, TTv<TSw>
    {
        /// <summary>
        /// The factory lambda lets TTZ produce a fresh, empty TSw. G exposes this single static
        /// instance.
        /// </summary>
        private static readonly TTZ<TSw> parser = new TTZ<TSw>(() => new TSw());
        /// <summary>
        /// 58 is field 7 in length-delimited form ((7 &lt;&lt; 3) | 2). It matches the packed case
        /// in sM, and the same codec also serves tag 56, the same field sent as separate varints.
        /// </summary>
        private static readonly TTP<long> bucketCountsCodec = TTD.w(58u);
        /// <summary>
        /// 82 is field 10, length-delimited ((10 &lt;&lt; 3) | 2). Each exemplar entry is built
        /// with ui's own static uP.ui.o.
        /// </summary>
        private static readonly TTP<uP.ui> exemplarsCodec = TTD.k<uP.ui>(82u, uP.ui.o);

        /// <summary>
        /// Collects every tag the parse switch has no case for, so those fields stay with the
        /// message. It is null by default.
        /// </summary>
        private Tkk unknownFields;
        private long count;
        private double mean;
        private double sumOfSquaredDeviation;
        /// <summary>
        /// Null until it is set or until tag 34 is read. sM reuses an existing instance instead of
        /// replacing it.
        /// </summary>
        private uP.uQ range;
        /// <summary>
        /// Null until it is set or until tag 50 is read. As with range, sM only creates a uF when
        /// this is still null.
        /// </summary>
        private uP.uF bucketOptions;
        /// <summary>
        /// Readonly, so each instance keeps one list object and only its contents change. That is
        /// why BucketCounts has no setter, and why parsing hands this list the input and a codec
        /// instead of assigning a new list.
        /// </summary>
        private readonly Tkw<long> bucketCounts = new Tkw<long>();
        /// <summary>
        /// Same readonly pattern as bucketCounts, filled during parsing through exemplarsCodec.
        /// </summary>
        private readonly Tkw<uP.ui> exemplars = new Tkw<uP.ui>();

        public static TTZ<TSw> G
        {
            get { return parser; }
        }

        public static TDk O
        {
            // Entry 0 of TSA.r().y(). The nested types take their entries from this object's YR()
            // list by position.
            get { return TSA.r().y()[0]; }
        }

        TDk TTI.r
        {
            get { return O; }
        }

        public TSw()
        {
        }

        /// <summary>
        /// Delegates copying to the constructor that takes a TSw.
        /// </summary>
        public TSw sW()
        {
            return new TSw(this);
        }

        public long v
        {
            get { return count; }
            set { count = value; }
        }

        public double c
        {
            get { return mean; }
            set { mean = value; }
        }

        public double P
        {
            get { return sumOfSquaredDeviation; }
            set { sumOfSquaredDeviation = value; }
        }

        /// <summary>
        /// Accepts null. sM treats null as "not yet present" and creates a new uQ the next time tag
        /// 34 arrives.
        /// </summary>
        public uP.uQ f
        {
            get { return range; }
            set { range = value; }
        }

        /// <summary>
        /// Accepts null. Tag 50 in sM then creates a new uF before reading into it.
        /// </summary>
        public uP.uF o
        {
            get { return bucketOptions; }
            set { bucketOptions = value; }
        }

        public Tkw<long> BucketCounts
        {
            get { return bucketCounts; }
        }

        public Tkw<uP.ui> T
        {
            get { return exemplars; }
        }

        public override bool Equals(object other)
        {
            return Equals(other as TSw);
        }

        public override string ToString()
        {
            return TTg.w(this);
        }

        /// <summary>
        /// Each tag is dispatched on its full value, which is (field &lt;&lt; 3) | wire type: 8 is
        /// field 1 as a varint, 17 and 25 are fields 2 and 3 as 64-bit values, 34 and 50 are fields
        /// 4 and 6 length-delimited, 56/58 are field 7 and 82 is field 10. When a scalar tag
        /// repeats, the later value overwrites the earlier one.
        /// </summary>
        public void sM(TTk input)
        {
            uint tag;
            // A zero tag ends the loop. No field can have tag 0, since field numbers start at 1.
            while ((tag = input.u()) != 0u)
            {
                switch (tag)
                {
                    case 8:
                        v = input.m();
                        break;
                    case 17:
                        c = input.n();
                        break;
                    case 25:
                        P = input.n();
                        break;
                    case 34:
                        // Lazy creation keeps range null when tag 34 never appears. If tag 34
                        // appears twice, both reads go into the same uQ instead of a fresh one, so
                        // the second read builds on the first.
                        if (range == null)
                        {
                            range = new uP.uQ();
                        }
                        input.x(range);
                        break;
                    case 50:
                        // Same lazy pattern as range. The existing uF receives the read, so a
                        // layout already held can be extended by a later occurrence of tag 50.
                        if (bucketOptions == null)
                        {
                            bucketOptions = new uP.uF();
                        }
                        input.x(bucketOptions);
                        break;
                    // Field 7 may arrive as separate varints (56) or as one length-delimited block
                    // (58). Both cases feed the same list with the codec built for 58, so either
                    // encoding is accepted.
                    case 56:
                    case 58:
                        bucketCounts.r(input, bucketCountsCodec);
                        break;
                    case 82:
                        // Every occurrence of tag 82 passes through exemplarsCodec into the one
                        // exemplars list.
                        exemplars.r(input, exemplarsCodec);
                        break;
                    default:
                        // Unmatched tags go to Tkk.n together with the current unknownFields, and
                        // the result replaces the field.
                        unknownFields = Tkk.n(unknownFields, input);
                        break;
                }
            }
        }

        public static partial class uP
        {
            public sealed partial class uQ : TTw<uQ>, TTI, IEquatable<uQ>, TTv<uQ>
            {
                /// <summary>
                /// Static instance whose factory gives TTZ an empty uQ. The property c returns it.
                /// </summary>
                private static readonly TTZ<uQ> parser = new TTZ<uQ>(() => new uQ());

                private Tkk unknownFields;
                /// <summary>
                /// Both bounds start at 0d until set or parsed.
                /// </summary>
                private double min;
                private double max;

                public static TTZ<uQ> c
                {
                    get { return parser; }
                }

                public static TDk o
                {
                    // Entry 0 of TSw's nested list; uF and ui use entries 1 and 2.
                    get { return TSw.O.YR()[0]; }
                }

                TDk TTI.r
                {
                    get { return o; }
                }

                public uQ()
                {
                }

                /// <summary>
                /// Both doubles are value types and are copied directly. unknownFields goes through
                /// Tkk.x rather than plain assignment.
                /// </summary>
                public uQ(uQ other) : this()
                {
                    min = other.min;
                    max = other.max;
                    unknownFields = Tkk.x(other.unknownFields);
                }

                public uQ sW()
                {
                    return new uQ(this);
                }

                public double M
                {
                    get { return min; }
                    set { min = value; }
                }

                public double p
                {
                    get { return max; }
                    set { max = value; }
                }

                public override bool Equals(object other)
                {
                    return Equals(other as uQ);
                }

                public override string ToString()
                {
                    return TTg.w(this);
                }

                /// <summary>
                /// 9 is field 1 and 17 is field 2, both with the 64-bit wire type ((n &lt;&lt; 3) |
                /// 1). A repeated tag overwrites the earlier value. Other tags go to unknownFields
                /// as in TSw.
                /// </summary>
                public void sM(TTk input)
                {
                    uint tag;
                    while ((tag = input.u()) != 0u)
                    {
                        switch (tag)
                        {
                            case 9:
                                M = input.n();
                                break;
                            case 17:
                                p = input.n();
                                break;
                            default:
                                unknownFields = Tkk.n(unknownFields, input);
                                break;
                        }
                    }
                }
            }

            public sealed class uF : TTw<uF>, TTI, IEquatable<uF>, TTv<uF>
            {
                /// <summary>
                /// Static instance for uF, exposed through o.
                /// </summary>
                private static readonly TTZ<uF> parser = new TTZ<uF>(() => new uF());

                private Tkk unknownFields;
                /// <summary>
                /// One slot shared by all three layouts; optionsCase records which type it holds.
                /// Each getter casts the slot only when its case matches, so a value stored under
                /// one case is never returned as another type.
                /// </summary>
                private object options;
                /// <summary>
                /// None means options holds nothing the getters will return.
                /// </summary>
                private uD optionsCase = uD.None;

                /// <summary>
                /// Cases 1 to 3 match the field numbers behind tags 10, 18 and 26, each being (n
                /// &lt;&lt; 3) | 2. GetHashCode mixes the numeric value of the active case into the
                /// hash.
                /// </summary>
                public enum uD
                {
                    None = 0,
                    LinearBuckets = 1,
                    ExponentialBuckets = 2,
                    ExplicitBuckets = 3
                }

                public static TTZ<uF> o
                {
                    get { return parser; }
                }

                public static TDk v
                {
                    // Entry 1 of TSw.O.YR(). uH, uS and ue in turn take entries 0, 1 and 2 of this
                    // object's YR().
                    get { return TSw.O.YR()[1]; }
                }

                TDk TTI.r
                {
                    get { return v; }
                }

                public uF()
                {
                }

                /// <summary>
                /// Only the active case is cloned, through that layout's sW, and the setter then
                /// restores the same case here. Example: if other holds ExponentialBuckets, O =
                /// other.O.sW() sets optionsCase to ExponentialBuckets. If other is at None, no
                /// setter runs and the copy stays at None.
                /// </summary>
                public uF(uF other) : this()
                {
                    switch (other.R)
                    {
                        case uD.LinearBuckets:
                            T = other.T.sW();
                            break;
                        case uD.ExponentialBuckets:
                            O = other.O.sW();
                            break;
                        case uD.ExplicitBuckets:
                            p = other.p.sW();
                            break;
                    }
                    unknownFields = Tkk.x(other.unknownFields);
                }

                public uF sW()
                {
                    return new uF(this);
                }

                /// <summary>
                /// The getter returns null unless the linear case is active. A non-null value
                /// switches the slot to LinearBuckets. Null clears the slot to None whichever case
                /// was active, because the slot is shared: with exponential buckets set, assigning
                /// T = null leaves R at None and O returning null.
                /// </summary>
                public ug.uH T
                {
                    get { return optionsCase == uD.LinearBuckets ? (ug.uH)options : null; }
                    set
                    {
                        options = value;
                        optionsCase = value == null ? uD.None : uD.LinearBuckets;
                    }
                }

                /// <summary>
                /// Same shared-slot rule for the exponential layout. Assigning here replaces
                /// whatever layout the slot held before.
                /// </summary>
                public ug.uS O
                {
                    get { return optionsCase == uD.ExponentialBuckets ? (ug.uS)options : null; }
                    set
                    {
                        options = value;
                        optionsCase = value == null ? uD.None : uD.ExponentialBuckets;
                    }
                }

                /// <summary>
                /// Same shared-slot rule for the explicit-bounds layout.
                /// </summary>
                public ug.ue p
                {
                    get { return optionsCase == uD.ExplicitBuckets ? (ug.ue)options : null; }
                    set
                    {
                        options = value;
                        optionsCase = value == null ? uD.None : uD.ExplicitBuckets;
                    }
                }

                public uD R
                {
                    get { return optionsCase; }
                }

                /// <summary>
                /// Resets the slot to hold no layout, so all three getters return null afterwards.
                /// </summary>
                public void m()
                {
                    optionsCase = uD.None;
                    options = null;
                }

                public override bool Equals(object other)
                {
                    return Equals(other as uF);
                }

                /// <summary>
                /// Each getter returns null for an inactive case, so comparing all three compares
                /// only the active payloads. Example: this holds linear x and other holds
                /// exponential y; T yields x against null, and the method returns false at the
                /// first payload check.
                /// </summary>
                public bool Equals(uF other)
                {
                    if (ReferenceEquals(other, null))
                    {
                        return false;
                    }
                    if (ReferenceEquals(other, this))
                    {
                        return true;
                    }
                    if (!object.Equals(T, other.T))
                    {
                        return false;
                    }
                    if (!object.Equals(O, other.O))
                    {
                        return false;
                    }
                    if (!object.Equals(p, other.p))
                    {
                        return false;
                    }
                    if (R != other.R)
                    {
                        return false;
                    }
                    return object.Equals(unknownFields, other.unknownFields);
                }

                /// <summary>
                /// Starts at 1, XORs in the hash of the active payload and then the case number.
                /// Example: at None with no unknown fields the result is 1 ^ 0 = 1. A linear layout
                /// gives 1 ^ T.GetHashCode() ^ 1.
                /// </summary>
                public override int GetHashCode()
                {
                    int hash = 1;
                    if (optionsCase == uD.LinearBuckets)
                    {
                        hash ^= T.GetHashCode();
                    }
                    if (optionsCase == uD.ExponentialBuckets)
                    {
                        hash ^= O.GetHashCode();
                    }
                    if (optionsCase == uD.ExplicitBuckets)
                    {
                        hash ^= p.GetHashCode();
                    }
                    hash ^= (int)optionsCase;
                    if (unknownFields != null)
                    {
                        hash ^= unknownFields.GetHashCode();
                    }
                    return hash;
                }

                public override string ToString()
                {
                    return TTg.w(this);
                }

                /// <summary>
                /// Emits at most one layout, the active case, passing its tag (10, 18 or 26) before
                /// the message. unknownFields is written last.
                /// </summary>
                public void sX(TTB output)
                {
                    if (optionsCase == uD.LinearBuckets)
                    {
                        output.ry(10);
                        output.rv(T);
                    }
                    if (optionsCase == uD.ExponentialBuckets)
                    {
                        output.ry(18);
                        output.rv(O);
                    }
                    if (optionsCase == uD.ExplicitBuckets)
                    {
                        output.ry(26);
                        output.rv(p);
                    }
                    if (unknownFields != null)
                    {
                        unknownFields.g(output);
                    }
                }

                /// <summary>
                /// Must count the same bytes sX writes. The 1 covers the single tag byte, since 10,
                /// 18 and 26 are all below 128, and TTB.c supplies the rest for the nested message.
                /// Adding a case to sX without adding it here would make the two disagree.
                /// </summary>
                public int sV()
                {
                    int size = 0;
                    if (optionsCase == uD.LinearBuckets)
                    {
                        size += 1 + TTB.c(T);
                    }
                    if (optionsCase == uD.ExponentialBuckets)
                    {
                        size += 1 + TTB.c(O);
                    }
                    if (optionsCase == uD.ExplicitBuckets)
                    {
                        size += 1 + TTB.c(p);
                    }
                    if (unknownFields != null)
                    {
                        size += unknownFields.r();
                    }
                    return size;
                }

                /// <summary>
                /// The case held by other decides what happens. If this already holds the same
                /// case, the getter returns the existing layout and other's values merge into it.
                /// If this holds a different case, the getter returns null, and the new empty
                /// instance's setter switches the case and drops the old layout. Example: this
                /// linear, other explicit gives a fresh ue filled from other.p. If other is at
                /// None, only unknownFields are merged.
                /// </summary>
                public void sM(uF other)
                {
                    if (other == null)
                    {
                        return;
                    }
                    switch (other.R)
                    {
                        case uD.LinearBuckets:
                            if (T == null)
                            {
                                T = new ug.uH();
                            }
                            T.sM(other.T);
                            break;
                        case uD.ExponentialBuckets:
                            if (O == null)
                            {
                                O = new ug.uS();
                            }
                            O.sM(other.O);
                            break;
                        case uD.ExplicitBuckets:
                            if (p == null)
                            {
                                p = new ug.ue();
                            }
                            p.sM(other.p);
                            break;
                    }
                    unknownFields = Tkk.T(unknownFields, other.unknownFields);
                }

                /// <summary>
                /// Each tag builds a new instance. It is seeded from the current one only when that
                /// case is already active, handed to input.x, and then stored through the setter.
                /// So a repeated tag 10 builds on the earlier linear layout, while tag 18 after tag
                /// 10 replaces the layout and switches the case.
                /// </summary>
                public void sM(TTk input)
                {
                    uint tag;
                    while ((tag = input.u()) != 0u)
                    {
                        switch (tag)
                        {
                            case 10:
                                ug.uH linear = new ug.uH();
                                if (optionsCase == uD.LinearBuckets)
                                {
                                    linear.sM(T);
                                }
                                input.x(linear);
                                T = linear;
                                break;
                            case 18:
                                ug.uS exponential = new ug.uS();
                                if (optionsCase == uD.ExponentialBuckets)
                                {
                                    exponential.sM(O);
                                }
                                input.x(exponential);
                                O = exponential;
                                break;
                            case 26:
                                ug.ue explicitBounds = new ug.ue();
                                if (optionsCase == uD.ExplicitBuckets)
                                {
                                    explicitBounds.sM(p);
                                }
                                input.x(explicitBounds);
                                p = explicitBounds;
                                break;
                            default:
                                unknownFields = Tkk.n(unknownFields, input);
                                break;
                        }
                    }
                }

                public static class ug
                {
                    public sealed class uH : TTw<uH>, TTI, IEquatable<uH>, TTv<uH>
                    {
                        /// <summary>
                        /// Static instance for uH, exposed through M.
                        /// </summary>
                        private static readonly TTZ<uH> parser = new TTZ<uH>(() => new uH());

                        private Tkk unknownFields;
                        /// <summary>
                        /// An int, unlike TSw's long field; it is parsed through input.a() rather
                        /// than input.m().
                        /// </summary>
                        private int numFiniteBuckets;
                        private double width;
                        private double offset;

                        public static TTZ<uH> M
                        {
                            get { return parser; }
                        }

                        public static TDk c
                        {
                            // Entry 0 of uF.v.YR().
                            get { return uF.v.YR()[0]; }
                        }

                        TDk TTI.r
                        {
                            get { return c; }
                        }

                        public uH()
                        {
                        }

                        /// <summary>
                        /// All three fields are value types and are copied directly. Only
                        /// unknownFields passes through Tkk.x.
                        /// </summary>
                        public uH(uH other) : this()
                        {
                            numFiniteBuckets = other.numFiniteBuckets;
                            width = other.width;
                            offset = other.offset;
                            unknownFields = Tkk.x(other.unknownFields);
                        }

                        public uH sW()
                        {
                            return new uH(this);
                        }

                        public int j_
                        {
                            get { return numFiniteBuckets; }
                            set { numFiniteBuckets = value; }
                        }

                        public double T
                        {
                            get { return width; }
                            set { width = value; }
                        }

                        public double s
                        {
                            get { return offset; }
                            set { offset = value; }
                        }

                        public override bool Equals(object other)
                        {
                            return Equals(other as uH);
                        }

                        /// <summary>
                        /// The int is compared with != and the doubles through TkI.n().Equals;
                        /// unknownFields must also be equal.
                        /// </summary>
                        public bool Equals(uH other)
                        {
                            if (ReferenceEquals(other, null))
                            {
                                return false;
                            }
                            if (ReferenceEquals(other, this))
                            {
                                return true;
                            }
                            if (j_ != other.j_)
                            {
                                return false;
                            }
                            if (!TkI.n().Equals(T, other.T))
                            {
                                return false;
                            }
                            if (!TkI.n().Equals(s, other.s))
                            {
                                return false;
                            }
                            return object.Equals(unknownFields, other.unknownFields);
                        }

                        /// <summary>
                        /// Zero values are skipped, so a default instance with null unknownFields
                        /// hashes to 1. This matches sX, which also treats zero as absent.
                        /// </summary>
                        public override int GetHashCode()
                        {
                            int hash = 1;
                            if (j_ != 0)
                            {
                                hash ^= j_.GetHashCode();
                            }
                            if (T != 0d)
                            {
                                hash ^= TkI.n().GetHashCode(T);
                            }
                            if (s != 0d)
                            {
                                hash ^= TkI.n().GetHashCode(s);
                            }
                            if (unknownFields != null)
                            {
                                hash ^= unknownFields.GetHashCode();
                            }
                            return hash;
                        }

                        public override string ToString()
                        {
                            return TTg.w(this);
                        }

                        /// <summary>
                        /// Writes only non-zero fields: tag 8 (field 1, varint) for the int, and
                        /// tags 17 and 25 (fields 2 and 3, 64-bit) for the doubles. A zero writes
                        /// nothing, so a reader sees the default.
                        /// </summary>
                        public void sX(TTB output)
                        {
                            if (j_ != 0)
                            {
                                output.ry(8);
                                output.rg(j_);
                            }
                            if (T != 0d)
                            {
                                output.ry(17);
                                output.rD(T);
                            }
                            if (s != 0d)
                            {
                                output.ry(25);
                                output.rD(s);
                            }
                            if (unknownFields != null)
                            {
                                unknownFields.g(output);
                            }
                        }

                        /// <summary>
                        /// Mirrors sX field by field. 1 + TTB.F(j_) is the tag byte plus the int's
                        /// encoding, and each 9 is one tag byte plus the eight bytes of a double.
                        /// Change this together with sX.
                        /// </summary>
                        public int sV()
                        {
                            int size = 0;
                            if (j_ != 0)
                            {
                                size += 1 + TTB.F(j_);
                            }
                            if (T != 0d)
                            {
                                size += 9;
                            }
                            if (s != 0d)
                            {
                                size += 9;
                            }
                            if (unknownFields != null)
                            {
                                size += unknownFields.r();
                            }
                            return size;
                        }

                        /// <summary>
                        /// Only non-zero values in other overwrite, so a merge can never reset a
                        /// field to 0. Example: this {3, 2.5, 1.0} merged with other {0, 4.0, 0}
                        /// becomes {3, 4.0, 1.0}.
                        /// </summary>
                        public void sM(uH other)
                        {
                            if (other == null)
                            {
                                return;
                            }
                            if (other.j_ != 0)
                            {
                                j_ = other.j_;
                            }
                            if (other.T != 0d)
                            {
                                T = other.T;
                            }
                            if (other.s != 0d)
                            {
                                s = other.s;
                            }
                            unknownFields = Tkk.T(unknownFields, other.unknownFields);
                        }

                        /// <summary>
                        /// Uses the same tag layout sX writes. A repeated tag overwrites, and any
                        /// other tag goes to unknownFields.
                        /// </summary>
                        public void sM(TTk input)
                        {
                            uint tag;
                            while ((tag = input.u()) != 0u)
                            {
                                switch (tag)
                                {
                                    case 8:
                                        j_ = input.a();
                                        break;
                                    case 17:
                                        T = input.n();
                                        break;
                                    case 25:
                                        s = input.n();
                                        break;
                                    default:
                                        unknownFields = Tkk.n(unknownFields, input);
                                        break;
                                }
                            }
                        }
                    }

                    public sealed class uS : TTw<uS>, TTI, IEquatable<uS>, TTv<uS>
                    {
                        /// <summary>
                        /// Static instance for uS, exposed through o.
                        /// </summary>
                        private static readonly TTZ<uS> parser = new TTZ<uS>(() => new uS());

                        private Tkk unknownFields;
                        /// <summary>
                        /// Same three-field shape as uH, an int followed by two doubles, on the
                        /// same tags 8, 17 and 25.
                        /// </summary>
                        private int numFiniteBuckets;
                        private double growthFactor;
                        private double scale;

                        public static TTZ<uS> o
                        {
                            get { return parser; }
                        }

                        public static TDk h
                        {
                            // Entry 1 of uF.v.YR().
                            get { return uF.v.YR()[1]; }
                        }

                        TDk TTI.r
                        {
                            get { return h; }
                        }

                        public uS()
                        {
                        }

                        /// <summary>
                        /// Copies the int and both doubles by value; unknownFields goes through
                        /// Tkk.x.
                        /// </summary>
                        public uS(uS other) : this()
                        {
                            numFiniteBuckets = other.numFiniteBuckets;
                            growthFactor = other.growthFactor;
                            scale = other.scale;
                            unknownFields = Tkk.x(other.unknownFields);
                        }

                        public uS sW()
                        {
                            return new uS(this);
                        }

                        public int V
                        {
                            get { return numFiniteBuckets; }
                            set { numFiniteBuckets = value; }
                        }

                        public double d
                        {
                            get { return growthFactor; }
                            set { growthFactor = value; }
                        }

                        public double w
                        {
                            get { return scale; }
                            set { scale = value; }
                        }

                        public override bool Equals(object other)
                        {
                            return Equals(other as uS);
                        }

                        /// <summary>
                        /// Like uH: the int is compared directly, the doubles through
                        /// TkI.n().Equals, and unknownFields last.
                        /// </summary>
                        public bool Equals(uS other)
                        {
                            if (ReferenceEquals(other, null))
                            {
                                return false;
                            }
                            if (ReferenceEquals(other, this))
                            {
                                return true;
                            }
                            if (V != other.V)
                            {
                                return false;
                            }
                            if (!TkI.n().Equals(d, other.d))
                            {
                                return false;
                            }
                            if (!TkI.n().Equals(w, other.w))
                            {
                                return false;
                            }
                            return object.Equals(unknownFields, other.unknownFields);
                        }

                        /// <summary>
                        /// Zeros contribute nothing, so a default uS with no unknown fields hashes
                        /// to 1, the same as a default uH.
                        /// </summary>
                        public override int GetHashCode()
                        {
                            int hash = 1;
                            if (V != 0)
                            {
                                hash ^= V.GetHashCode();
                            }
                            if (d != 0d)
                            {
                                hash ^= TkI.n().GetHashCode(d);
                            }
                            if (w != 0d)
                            {
                                hash ^= TkI.n().GetHashCode(w);
                            }
                            if (unknownFields != null)
                            {
                                hash ^= unknownFields.GetHashCode();
                            }
                            return hash;
                        }

                        public override string ToString()
                        {
                            return TTg.w(this);
                        }

                        /// <summary>
                        /// A field equal to 0 or 0d is not written. The tag values match those
                        /// checked in sM(TTk) below.
                        /// </summary>
                        public void sX(TTB output)
                        {
                            if (V != 0)
                            {
                                output.ry(8);
                                output.rg(V);
                            }
                            if (d != 0d)
                            {
                                output.ry(17);
                                output.rD(d);
                            }
                            if (w != 0d)
                            {
                                output.ry(25);
                                output.rD(w);
                            }
                            if (unknownFields != null)
                            {
                                unknownFields.g(output);
                            }
                        }

                        /// <summary>
                        /// Must stay in step with sX: the tag byte plus TTB.F(V) for the int, and 9
                        /// bytes for each non-zero double.
                        /// </summary>
                        public int sV()
                        {
                            int size = 0;
                            if (V != 0)
                            {
                                size += 1 + TTB.F(V);
                            }
                            if (d != 0d)
                            {
                                size += 9;
                            }
                            if (w != 0d)
                            {
                                size += 9;
                            }
                            if (unknownFields != null)
                            {
                                size += unknownFields.r();
                            }
                            return size;
                        }

                        /// <summary>
                        /// A zero in other leaves this value unchanged. Example: other {V = 0, d =
                        /// 2.0, w = 0} changes only d.
                        /// </summary>
                        public void sM(uS other)
                        {
                            if (other == null)
                            {
                                return;
                            }
                            if (other.V != 0)
                            {
                                V = other.V;
                            }
                            if (other.d != 0d)
                            {
                                d = other.d;
                            }
                            if (other.w != 0d)
                            {
                                w = other.w;
                            }
                            unknownFields = Tkk.T(unknownFields, other.unknownFields);
                        }

                        /// <summary>
                        /// Reads V through input.a() and both doubles through input.n(). Later
                        /// occurrences of a tag overwrite earlier ones.
                        /// </summary>
                        public void sM(TTk input)
                        {
                            uint tag;
                            while ((tag = input.u()) != 0u)
                            {
                                switch (tag)
                                {
                                    case 8:
                                        V = input.a();
                                        break;
                                    case 17:
                                        d = input.n();
                                        break;
                                    case 25:
                                        w = input.n();
                                        break;
                                    default:
                                        unknownFields = Tkk.n(unknownFields, input);
                                        break;
                                }
                            }
                        }
                    }

                    public sealed class ue : TTw<ue>, TTI, IEquatable<ue>, TTv<ue>
                    {
                        /// <summary>
                        /// Static instance for ue, exposed through X.
                        /// </summary>
                        private static readonly TTZ<ue> parser = new TTZ<ue>(() => new ue());
                        /// <summary>
                        /// 10 is field 1 length-delimited ((1 &lt;&lt; 3) | 2), the packed form
                        /// used when writing.
                        /// </summary>
                        private static readonly TTP<double> boundsCodec = TTD.I(10u);

                        private Tkk unknownFields;
                        /// <summary>
                        /// Readonly, yet the copy constructor assigns it; this is allowed because
                        /// the assignment happens inside a constructor.
                        /// </summary>
                        private readonly Tkw<double> bounds = new Tkw<double>();

                        public static TTZ<ue> X
                        {
                            get { return parser; }
                        }

                        public static TDk c
                        {
                            // Entry 2 of uF.v.YR().
                            get { return uF.v.YR()[2]; }
                        }

                        TDk TTI.r
                        {
                            get { return c; }
                        }

                        public ue()
                        {
                        }

                        /// <summary>
                        /// bounds is set from other.bounds.sW() before the readonly field is
                        /// sealed, and unknownFields goes through Tkk.x.
                        /// </summary>
                        public ue(ue other) : this()
                        {
                            bounds = other.bounds.sW();
                            unknownFields = Tkk.x(other.unknownFields);
                        }

                        public ue sW()
                        {
                            return new ue(this);
                        }

                        public Tkw<double> f
                        {
                            get { return bounds; }
                        }

                        public override bool Equals(object other)
                        {
                            return Equals(other as ue);
                        }

                        /// <summary>
                        /// Compares the two bounds lists through Tkw's Equals, then unknownFields.
                        /// </summary>
                        public bool Equals(ue other)
                        {
                            if (ReferenceEquals(other, null))
                            {
                                return false;
                            }
                            if (ReferenceEquals(other, this))
                            {
                                return true;
                            }
                            if (!bounds.Equals(other.bounds))
                            {
                                return false;
                            }
                            return object.Equals(unknownFields, other.unknownFields);
                        }

                        /// <summary>
                        /// bounds is hashed unconditionally, unlike the zero checks on scalars in
                        /// uH and uS.
                        /// </summary>
                        public override int GetHashCode()
                        {
                            int hash = 1;
                            hash ^= bounds.GetHashCode();
                            if (unknownFields != null)
                            {
                                hash ^= unknownFields.GetHashCode();
                            }
                            return hash;
                        }

                        public override string ToString()
                        {
                            return TTg.w(this);
                        }

                        /// <summary>
                        /// No tag is passed directly here. The list is written through bounds.T
                        /// with boundsCodec, which was built for tag 10.
                        /// </summary>
                        public void sX(TTB output)
                        {
                            bounds.T(output, boundsCodec);
                            if (unknownFields != null)
                            {
                                unknownFields.g(output);
                            }
                        }

                        /// <summary>
                        /// Counts the list through bounds.I with the same codec sX uses, so the two
                        /// stay consistent.
                        /// </summary>
                        public int sV()
                        {
                            int size = 0;
                            size += bounds.I(boundsCodec);
                            if (unknownFields != null)
                            {
                                size += unknownFields.r();
                            }
                            return size;
                        }

                        /// <summary>
                        /// Hands other.bounds to bounds.b every time. Unlike the scalar merges,
                        /// this does not depend on other holding a non-default value.
                        /// </summary>
                        public void sM(ue other)
                        {
                            if (other == null)
                            {
                                return;
                            }
                            bounds.b(other.bounds);
                            unknownFields = Tkk.T(unknownFields, other.unknownFields);
                        }

                        public void sM(TTk input)
                        {
                            uint tag;
                            while ((tag = input.u()) != 0u)
                            {
                                switch (tag)
                                {
                                    // 9 is field 1 as a single 64-bit value and 10 is the same
                                    // field as a packed block. Both go through boundsCodec, so
                                    // either encoding is read.
                                    case 9:
                                    case 10:
                                        bounds.r(input, boundsCodec);
                                        break;
                                    default:
                                        unknownFields = Tkk.n(unknownFields, input);
                                        break;
                                }
                            }
                        }
                    }
                }
            }

            public sealed partial class ui : TTw<ui>, TTI, IEquatable<ui>, TTv<ui>
            {
                private static readonly TTZ<ui> parser = new TTZ<ui>(() => new ui());
                /// <summary>
                /// 26 is field 3 length-delimited ((3 &lt;&lt; 3) | 2). Each attachment is built
                /// with TDe.V.
                /// </summary>
                private static readonly TTP<TDe> attachmentsCodec = TTD.k<TDe>(26u, TDe.V);

                private Tkk unknownFields;
                /// <summary>
                /// 0d until set. The property v writes it as this.value because the setter's
                /// implicit parameter is also named value.
                /// </summary>
                private double value;
                /// <summary>
                /// Null by default; the Timestamp property stores whatever it is given, including
                /// null.
                /// </summary>
                private TPI timestamp;
                /// <summary>
                /// Readonly list, so S exposes the same object for the life of the instance.
                /// </summary>
                private readonly Tkw<TDe> attachments = new Tkw<TDe>();

                public static TTZ<ui> o
                {
                    get { return parser; }
                }

                public static TDk c
                {
                    // Entry 2 of TSw.O.YR(), after uQ at 0 and uF at 1.
                    get { return TSw.O.YR()[2]; }
                }

                TDk TTI.r
                {
                    get { return c; }
                }

                public ui()
                {
                }

                public ui sW()
                {
                    return new ui(this);
                }

                public double v
                {
                    get { return value; }
                    // Without this., the assignment would set the setter parameter to itself and
                    // leave the field unchanged.
                    set { this.value = value; }
                }

                public TPI Timestamp
                {
                    get { return timestamp; }
                    set { timestamp = value; }
                }

                public Tkw<TDe> S
                {
                    get { return attachments; }
                }

                public override bool Equals(object other)
                {
                    return Equals(other as ui);
                }

                public override string ToString()
                {
                    return TTg.w(this);
                }
            }
        }
    }
}
