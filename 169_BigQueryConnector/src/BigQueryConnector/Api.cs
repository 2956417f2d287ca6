/*
 * Defines a set of binary-serializable message classes: a Snapshot holding a timestamp, distance,
 * heading, a location point, a geometry, a list of ids and a list of tracks, plus the nested
 * Point, Geometry (holding at most one of Circle, Segment or Polyline) and Track types. Every
 * message type builds its static parser from a factory delegate in its static constructor and
 * finds its Descriptor by a fixed index under its parent's Descriptor. Each type carries an
 * unknownFields set that its read loop fills with unrecognized input and that its write, size,
 * equality and hash code all include. WriteTo and CalculateSize skip the same zero-valued fields,
 * and MergeFrom(CodedInput) matches the same numeric values that WriteTo passes to the output.
 */
namespace BigQueryConnector
{
internal sealed partial class Snapshot : IMessage<Snapshot>, IHasDescriptor, System.IEquatable<Snapshot>, IDeepCloneable<Snapshot>
{
    /// <summary>
    /// Assigned once in the static constructor, after the factory delegate exists; every caller of
    /// Parser gets this one shared instance.
    /// </summary>
    private static readonly MessageParser<Snapshot> parser;
    public static MessageParser<Snapshot> Parser { get { return parser; } }
    /// <summary>
    /// Snapshot's Descriptor is element 0 of Xkn.y().W(). The nested Point, Geometry and Track
    /// types read their own descriptors by index from this one, so they all depend on it.
    /// </summary>
    public static Descriptor Descriptor { get { return Xkn.y().W()[0]; } }
    /// <summary>
    /// Explicit interface member that returns the same static Descriptor, so code holding only an
    /// IHasDescriptor reaches the type's shared descriptor.
    /// </summary>
    Descriptor IHasDescriptor.r()
    {
        return Descriptor;
    }

    /// <summary>
    /// Both lists are readonly and exposed only through getters, so callers add to or clear the
    /// existing lists and can never swap in a new one.
    /// </summary>
    private readonly RepeatedField<long> ids = new RepeatedField<long>();
    private readonly RepeatedField<Records.Track> tracks = new RepeatedField<Records.Track>();
    /// <summary>
    /// Holds input that the read loop did not recognize; it stays null until such input arrives.
    /// </summary>
    private UnknownFieldSet unknownFields;
    public Snapshot() { }
    /// <summary>
    /// Delegates to the constructor that takes a Snapshot, so the depth of the copy is whatever
    /// that constructor does.
    /// </summary>
    public Snapshot Clone()
    {
        return new Snapshot(this);
    }

    /// <summary>
    /// Scalar fields start at their defaults (0 or 0.0), and the message reads and writes these as
    /// their unset values.
    /// </summary>
    private long timestamp;
    public long Timestamp { get { return timestamp; } set { timestamp = value; } }
    private double distance;
    public double Distance { get { return distance; } set { distance = value; } }
    private double heading;
    public double Heading { get { return heading; } set { heading = value; } }
    /// <summary>
    /// Location and GeometryValue are references that stay null until assigned; their setters store
    /// whatever is passed in, including null.
    /// </summary>
    private Records.Point location;
    public Records.Point Location { get { return location; } set { location = value; } }
    private Records.Geometry geometryValue;
    public Records.Geometry GeometryValue { get { return this.geometryValue; } set { this.geometryValue = value; } }
    public RepeatedField<long> Ids { get { return ids; } }
    public RepeatedField<Records.Track> Tracks { get { return this.tracks; } }

    /// <summary>
    /// The `as` cast turns a null or a non-Snapshot argument into null, so the typed Equals
    /// overload handles every case.
    /// </summary>
    public override bool Equals(object other)
    {
        return Equals(other as Snapshot);
    }

    /// <summary>
    /// The text form comes from MessageFormatter.D given this instance as an IHasDescriptor, so it
    /// follows the descriptor and not the fields listed here.
    /// </summary>
    public override string ToString()
    {
        return MessageFormatter.D((IHasDescriptor)this);
    }

    /// <summary>
    /// Built once in the static constructor: IdsCodec from FieldCodecs.c with 58u, and TracksCodec
    /// from FieldCodecs.y with 82u and Track's parser, so it depends on Track's static parser.
    /// </summary>
    private static readonly FieldCodec<long> IdsCodec;
    private static readonly FieldCodec<Records.Track> TracksCodec;
    /// <summary>
    /// Order matters: the factory must be assigned before the parser is built, because the
    /// MessageParser constructor receives the delegate's value at that moment and would otherwise
    /// get null.
    /// </summary>
    static Snapshot()
    {
        if (factory == null)
        {
            factory = new System.Func<Snapshot>(CreateInstance);
        }
        parser = new MessageParser<Snapshot>(factory);
        IdsCodec = FieldCodecs.c(58u);
        TracksCodec = FieldCodecs.y<Records.Track>(82u, Records.Track.Parser);
    }

    /// <summary>
    /// Static field with no initializer, so it is null when the static constructor runs its null
    /// check and is then set to CreateInstance.
    /// </summary>
    private static System.Func<Snapshot> factory;
    /// <summary>
    /// The factory delegate points here, so every parser-created Snapshot starts from the
    /// parameterless constructor with empty lists and zero scalars.
    /// </summary>
    private static Snapshot CreateInstance()
    {
        return new Snapshot();
    }

    /// <summary>
    /// Static container that only groups the nested message types Point, Geometry and Track; it has
    /// no state of its own.
    /// </summary>
    public static class Records
    {
        /// <summary>
        /// Two-coordinate message with doubles X2 and Y. Zero coordinates are never written, and a
        /// zero in a merge source leaves the target unchanged.
        /// </summary>
        public sealed class Point : IMessage<Point>, IHasDescriptor, System.IEquatable<Point>, IDeepCloneable<Point>
        {
            private static readonly MessageParser<Point> parser;
            public static MessageParser<Point> Parser { get { return parser; } }
            /// <summary>
            /// Index 0 under Snapshot's Descriptor; Point, Geometry and Track use 0, 1 and 2, the
            /// order in which they are declared in Records.
            /// </summary>
            public static Descriptor Descriptor { get { return Snapshot.Descriptor.X()[0]; } }
            Descriptor IHasDescriptor.r()
            {
                return Descriptor;
            }

            private UnknownFieldSet unknownFields;
            public Point() { }
            /// <summary>
            /// Copies both doubles by value and passes the source's unknown-field set to
            /// UnknownFieldSet.b, so the copy keeps any unrecognized input the source held.
            /// </summary>
            public Point(Point other) : this()
            {
                x2 = other.x2;
                y = other.y;
                unknownFields = UnknownFieldSet.b(other.unknownFields);
            }

            public Point Clone()
            {
                return new Point(this);
            }

            private double x2;
            public double X2 { get { return x2; } set { x2 = value; } }
            private double y;
            public double Y { get { return y; } set { y = value; } }

            public override bool Equals(object other)
            {
                return Equals(other as Point);
            }

            /// <summary>
            /// Null gives false and the same reference gives true before any field is compared.
            /// Otherwise X2 and then Y are compared through Xts.W(), with false at the first
            /// mismatch, and unknownFields are compared last through object.Equals, which treats
            /// two nulls as equal.
            /// </summary>
            public bool Equals(Point other)
            {
                if (object.ReferenceEquals(other, null))
                {
                    return false;
                }
                if (object.ReferenceEquals(other, this))
                {
                    return true;
                }
                if (!Xts.W().Equals(X2, other.X2))
                {
                    return false;
                }
                if (!Xts.W().Equals(Y, other.Y))
                {
                    return false;
                }
                return object.Equals(unknownFields, other.unknownFields);
            }

            /// <summary>
            /// Starts at 1 and XORs in only nonzero coordinates and a non-null unknown set, so a
            /// default Point hashes to 1. Skipping zeros keeps this in step with Equals for
            /// default-valued fields.
            /// </summary>
            public override int GetHashCode()
            {
                int hash = 1;
                if (X2 != 0d)
                {
                    hash ^= Xts.W().GetHashCode(X2);
                }
                if (Y != 0d)
                {
                    hash ^= Xts.W().GetHashCode(Y);
                }
                if (unknownFields != null)
                {
                    hash ^= unknownFields.GetHashCode();
                }
                return hash;
            }

            public override string ToString()
            {
                return MessageFormatter.D((IHasDescriptor)this);
            }

            /// <summary>
            /// Each nonzero double is written as output.ww with a fixed value (9 for X2, 17 for Y)
            /// followed by output.Mf. Zero values emit nothing, so an all-zero Point with no
            /// unknown fields writes no bytes.
            /// </summary>
            public void WriteTo(CodedOutput output)
            {
                if (X2 != 0d)
                {
                    output.ww(9);
                    output.Mf(X2);
                }
                if (Y != 0d)
                {
                    output.ww(17);
                    output.Mf(Y);
                }
                if (unknownFields != null)
                {
                    unknownFields.O(output);
                }
            }

            /// <summary>
            /// Must mirror WriteTo's conditions. Example: X2 = 2.5, Y = 0 and no unknown fields
            /// gives 9; with both nonzero it gives 18; a default Point gives 0.
            /// </summary>
            public int CalculateSize()
            {
                int size = 0;
                if (X2 != 0d)
                {
                    size += 9;
                }
                if (Y != 0d)
                {
                    size += 9;
                }
                if (unknownFields != null)
                {
                    size += unknownFields.t();
                }
                return size;
            }

            /// <summary>
            /// A null source is ignored. Only nonzero source coordinates overwrite, so merging {X2
            /// = 0, Y = 5} into {X2 = 3, Y = 1} gives {X2 = 3, Y = 5}. The unknown sets are
            /// combined through UnknownFieldSet.Q, not replaced.
            /// </summary>
            public void MergeFrom(Point other)
            {
                if (other == null)
                {
                    return;
                }
                if (other.X2 != 0d)
                {
                    X2 = other.X2;
                }
                if (other.Y != 0d)
                {
                    Y = other.Y;
                }
                unknownFields = UnknownFieldSet.Q(unknownFields, other.unknownFields);
            }

            /// <summary>
            /// Reads values from input.s() until it returns 0. Each value selects a field. A
            /// repeated value overwrites the earlier one, so the last occurrence wins.
            /// </summary>
            public void MergeFrom(CodedInput input)
            {
                uint tag;
                while ((tag = input.s()) != 0u)
                {
                    switch (tag)
                    {
                    // 9 and 17 are the same values WriteTo passes to output.ww for X2 and Y. The
                    // two methods must change together, or written data will no longer read back
                    // into the same fields.
                    case 9u:
                        X2 = input.J();
                        break;
                    case 17u:
                        Y = input.J();
                        break;
                    // Any other value is passed with the input to UnknownFieldSet.E, and the
                    // result is stored in unknownFields, which WriteTo emits after the known
                    // fields.
                    default:
                        unknownFields = UnknownFieldSet.E(unknownFields, input);
                        break;
                    }
                }
            }

            /// <summary>
            /// Same order as Snapshot's static constructor: the factory is set first, then handed
            /// to the parser.
            /// </summary>
            static Point()
            {
                if (factory == null)
                {
                    factory = new System.Func<Point>(CreateInstance);
                }
                parser = new MessageParser<Point>(factory);
            }

            private static System.Func<Point> factory;
            private static Point CreateInstance()
            {
                return new Point();
            }
        }

        public sealed partial class Geometry : IMessage<Geometry>, IHasDescriptor, System.IEquatable<Geometry>, IDeepCloneable<Geometry>
        {
            /// <summary>
            /// Built in the static constructor from CreateInstance, like the other message types
            /// here.
            /// </summary>
            private static readonly MessageParser<Geometry> parser;
            public static MessageParser<Geometry> Parser { get { return parser; } }
            /// <summary>
            /// Index 1 under Snapshot's Descriptor. The Shapes types below take their own
            /// descriptors from this one.
            /// </summary>
            public static Descriptor Descriptor { get { return Snapshot.Descriptor.X()[1]; } }
            Descriptor IHasDescriptor.r()
            {
                return Descriptor;
            }

            private UnknownFieldSet unknownFields;
            /// <summary>
            /// kindCase and kind change together: kindCase names which shape kind currently holds,
            /// and None means kind is null. Every setter and Clear updates both fields.
            /// </summary>
            private KindOneofCase kindCase = KindOneofCase.None;
            private object kind;
            public Geometry() { }
            public Geometry Clone()
            {
                return new Geometry(this);
            }

            /// <summary>
            /// The getter casts kind only when kindCase is Circle, so a Segment or Polyline stored
            /// in kind reads back here as null, not as an invalid cast.
            /// </summary>
            public Shapes.Circle CircleValue
            {
                get { return kindCase == KindOneofCase.Circle ? (Shapes.Circle)kind : null; }
                // Setting any shape replaces whatever shape was held before. Example: assigning a
                // Segment after a Circle makes CircleValue null and Kind Segment. Assigning null
                // sets Kind to None, even if a different shape was held.
                set { kind = value; kindCase = value == null ? KindOneofCase.None : KindOneofCase.Circle; }
            }
            public Shapes.Segment SegmentValue
            {
                get { return kindCase == KindOneofCase.Segment ? (Shapes.Segment)kind : null; }
                set { kind = value; kindCase = value == null ? KindOneofCase.None : KindOneofCase.Segment; }
            }
            public Shapes.Polyline PolylineValue
            {
                get { return kindCase == KindOneofCase.Polyline ? (Shapes.Polyline)kind : null; }
                set { kind = value; kindCase = value == null ? KindOneofCase.None : KindOneofCase.Polyline; }
            }
            /// <summary>
            /// Read-only view of kindCase; the shape setters and Clear are the only ways it
            /// changes.
            /// </summary>
            public KindOneofCase Kind { get { return kindCase; } }
            /// <summary>
            /// Resets only the shape selection; unknownFields is left as it is.
            /// </summary>
            public void Clear()
            {
                kindCase = KindOneofCase.None;
                kind = null;
            }

            /// <summary>
            /// Casts with `as`, so null or any other type reaches the typed Equals overload as
            /// null.
            /// </summary>
            public override bool Equals(object other)
            {
                return Equals(other as Geometry);
            }

            public override string ToString()
            {
                return MessageFormatter.D((IHasDescriptor)this);
            }

            /// <summary>
            /// Builds the shared parser after setting the factory, in the same order as the other
            /// message types.
            /// </summary>
            static Geometry()
            {
                if (factory == null)
                {
                    factory = new System.Func<Geometry>(CreateInstance);
                }
                parser = new MessageParser<Geometry>(factory);
            }

            private static System.Func<Geometry> factory;
            private static Geometry CreateInstance()
            {
                return new Geometry();
            }

            /// <summary>
            /// Static container for the three shape messages that Geometry can hold. Each shape
            /// takes its descriptor by index 0, 1 or 2 from Geometry's Descriptor, in declaration
            /// order.
            /// </summary>
            public static class Shapes
            {
                /// <summary>
                /// Circle with an int Radius and double CenterX and CenterY. It uses the same write
                /// values (8, 17, 25) as Segment, so the two differ on the wire only by the
                /// descriptor they belong to.
                /// </summary>
                public sealed class Circle : IMessage<Circle>, IHasDescriptor, System.IEquatable<Circle>, IDeepCloneable<Circle>
                {
                    private static readonly MessageParser<Circle> parser;
                    public static MessageParser<Circle> Parser { get { return parser; } }
                    /// <summary>
                    /// Index 0 under Geometry's Descriptor, matching Circle's position as the first
                    /// shape declared.
                    /// </summary>
                    public static Descriptor Descriptor { get { return Records.Geometry.Descriptor.X()[0]; } }
                    Descriptor IHasDescriptor.r()
                    {
                        return Descriptor;
                    }

                    private int radius;
                    private UnknownFieldSet unknownFields;
                    public Circle() { }
                    /// <summary>
                    /// Copies all three values and the unknown set through UnknownFieldSet.b; none
                    /// of the fields are references.
                    /// </summary>
                    public Circle(Circle other) : this()
                    {
                        radius = other.radius;
                        centerX = other.centerX;
                        centerY = other.centerY;
                        unknownFields = UnknownFieldSet.b(other.unknownFields);
                    }

                    public Circle Clone()
                    {
                        return new Circle(this);
                    }

                    public int Radius { get { return radius; } set { radius = value; } }
                    private double centerX;
                    public double CenterX { get { return centerX; } set { centerX = value; } }
                    private double centerY;
                    public double CenterY { get { return centerY; } set { centerY = value; } }
                    public override bool Equals(object other)
                    {
                        return Equals(other as Circle);
                    }

                    /// <summary>
                    /// Radius is an int and is compared with !=, while the centres go through
                    /// Xts.W().Equals. The checks run in declaration order and stop at the first
                    /// mismatch; unknownFields are compared last.
                    /// </summary>
                    public bool Equals(Circle other)
                    {
                        if (object.ReferenceEquals(other, null))
                        {
                            return false;
                        }
                        if (object.ReferenceEquals(other, this))
                        {
                            return true;
                        }
                        if (Radius != other.Radius)
                        {
                            return false;
                        }
                        if (!Xts.W().Equals(CenterX, other.CenterX))
                        {
                            return false;
                        }
                        if (!Xts.W().Equals(CenterY, other.CenterY))
                        {
                            return false;
                        }
                        return object.Equals(unknownFields, other.unknownFields);
                    }

                    /// <summary>
                    /// Only nonzero members are mixed in, so a default Circle hashes to 1. Radius
                    /// uses int.GetHashCode and the doubles use Xts.W().
                    /// </summary>
                    public override int GetHashCode()
                    {
                        int hash = 1;
                        if (Radius != 0)
                        {
                            hash ^= Radius.GetHashCode();
                        }
                        if (CenterX != 0d)
                        {
                            hash ^= Xts.W().GetHashCode(CenterX);
                        }
                        if (CenterY != 0d)
                        {
                            hash ^= Xts.W().GetHashCode(CenterY);
                        }
                        if (unknownFields != null)
                        {
                            hash ^= unknownFields.GetHashCode();
                        }
                        return hash;
                    }

                    public override string ToString()
                    {
                        return MessageFormatter.D((IHasDescriptor)this);
                    }

                    /// <summary>
                    /// Writes Radius, CenterX and CenterY in that order, each after its own
                    /// output.ww value and only when nonzero. Radius goes through output.MI, the
                    /// doubles through output.Mf, and the unknown set comes last.
                    /// </summary>
                    public void WriteTo(CodedOutput output)
                    {
                        if (Radius != 0)
                        {
                            output.ww(8);
                            output.MI(Radius);
                        }
                        if (CenterX != 0d)
                        {
                            output.ww(17);
                            output.Mf(CenterX);
                        }
                        if (CenterY != 0d)
                        {
                            output.ww(25);
                            output.Mf(CenterY);
                        }
                        if (unknownFields != null)
                        {
                            unknownFields.O(output);
                        }
                    }

                    /// <summary>
                    /// Radius counts 1 plus CodedOutput.I(Radius), so its size depends on the
                    /// value, while each nonzero centre adds a fixed 9. Example: Radius = 0 with
                    /// both centres nonzero gives 18.
                    /// </summary>
                    public int CalculateSize()
                    {
                        int size = 0;
                        if (Radius != 0)
                        {
                            size += 1 + CodedOutput.I(Radius);
                        }
                        if (CenterX != 0d)
                        {
                            size += 9;
                        }
                        if (CenterY != 0d)
                        {
                            size += 9;
                        }
                        if (unknownFields != null)
                        {
                            size += unknownFields.t();
                        }
                        return size;
                    }

                    /// <summary>
                    /// Null is ignored. Nonzero source values overwrite, and zeros keep the
                    /// target's values; the unknown sets are combined through UnknownFieldSet.Q.
                    /// </summary>
                    public void MergeFrom(Circle other)
                    {
                        if (other == null)
                        {
                            return;
                        }
                        if (other.Radius != 0)
                        {
                            Radius = other.Radius;
                        }
                        if (other.CenterX != 0d)
                        {
                            CenterX = other.CenterX;
                        }
                        if (other.CenterY != 0d)
                        {
                            CenterY = other.CenterY;
                        }
                        unknownFields = UnknownFieldSet.Q(unknownFields, other.unknownFields);
                    }

                    /// <summary>
                    /// Loops until input.s() returns 0. Value 8 reads Radius through input.X(), and
                    /// 17 and 25 read the centres through input.J(); anything else is routed to the
                    /// unknown set.
                    /// </summary>
                    public void MergeFrom(CodedInput input)
                    {
                        uint tag;
                        while ((tag = input.s()) != 0u)
                        {
                            switch (tag)
                            {
                            case 8u:
                                Radius = input.X();
                                break;
                            case 17u:
                                CenterX = input.J();
                                break;
                            case 25u:
                                CenterY = input.J();
                                break;
                            default:
                                unknownFields = UnknownFieldSet.E(unknownFields, input);
                                break;
                            }
                        }
                    }

                    /// <summary>
                    /// Same factory-then-parser order as the other message types.
                    /// </summary>
                    static Circle()
                    {
                        if (factory == null)
                        {
                            factory = new System.Func<Circle>(CreateInstance);
                        }
                        parser = new MessageParser<Circle>(factory);
                    }

                    private static System.Func<Circle> factory;
                    private static Circle CreateInstance()
                    {
                        return new Circle();
                    }
                }

                /// <summary>
                /// Shape with an int Id and double Weight and Length. Its members are handled
                /// exactly as in Circle, with the same write values 8, 17 and 25.
                /// </summary>
                public sealed class Segment : IMessage<Segment>, IHasDescriptor, System.IEquatable<Segment>, IDeepCloneable<Segment>
                {
                    private static readonly MessageParser<Segment> parser;
                    public static MessageParser<Segment> Parser { get { return parser; } }
                    /// <summary>
                    /// Index 1 under Geometry's Descriptor, matching Segment's place as the second
                    /// shape.
                    /// </summary>
                    public static Descriptor Descriptor { get { return Records.Geometry.Descriptor.X()[1]; } }
                    Descriptor IHasDescriptor.r()
                    {
                        return Descriptor;
                    }

                    private int id;
                    private UnknownFieldSet unknownFields;
                    public Segment() { }
                    /// <summary>
                    /// Copies the three values and the unknown set, so the copy and the source
                    /// share no mutable state except whatever UnknownFieldSet.b returns.
                    /// </summary>
                    public Segment(Segment other) : this()
                    {
                        this.id = other.id;
                        weight = other.weight;
                        length = other.length;
                        unknownFields = UnknownFieldSet.b(other.unknownFields);
                    }

                    public Segment Clone()
                    {
                        return new Segment(this);
                    }

                    public int Id { get { return this.id; } set { this.id = value; } }
                    private double weight;
                    public double Weight { get { return weight; } set { weight = value; } }
                    private double length;
                    public double Length { get { return length; } set { length = value; } }
                    public override bool Equals(object other)
                    {
                        return Equals(other as Segment);
                    }

                    /// <summary>
                    /// Id is compared with !=, and Weight and Length through Xts.W(), in that
                    /// order. A mismatch in any of them, or in unknownFields, makes the result
                    /// false.
                    /// </summary>
                    public bool Equals(Segment other)
                    {
                        if (object.ReferenceEquals(other, null))
                        {
                            return false;
                        }
                        if (object.ReferenceEquals(other, this))
                        {
                            return true;
                        }
                        if (Id != other.Id)
                        {
                            return false;
                        }
                        if (!Xts.W().Equals(Weight, other.Weight))
                        {
                            return false;
                        }
                        if (!Xts.W().Equals(Length, other.Length))
                        {
                            return false;
                        }
                        return object.Equals(unknownFields, other.unknownFields);
                    }

                    /// <summary>
                    /// A default Segment hashes to 1 because zero members are skipped. Example: Id
                    /// = 0 with both doubles zero and no unknown fields also returns 1.
                    /// </summary>
                    public override int GetHashCode()
                    {
                        int hash = 1;
                        if (Id != 0)
                        {
                            hash ^= Id.GetHashCode();
                        }
                        if (Weight != 0d)
                        {
                            hash ^= Xts.W().GetHashCode(Weight);
                        }
                        if (Length != 0d)
                        {
                            hash ^= Xts.W().GetHashCode(Length);
                        }
                        if (unknownFields != null)
                        {
                            hash ^= unknownFields.GetHashCode();
                        }
                        return hash;
                    }

                    public override string ToString()
                    {
                        return MessageFormatter.D((IHasDescriptor)this);
                    }

                    /// <summary>
                    /// Write order is Id, Weight, Length, then unknown fields.
                    /// MergeFrom(CodedInput) accepts them in any order because it dispatches on
                    /// each value it reads.
                    /// </summary>
                    public void WriteTo(CodedOutput output)
                    {
                        if (Id != 0)
                        {
                            output.ww(8);
                            output.MI(Id);
                        }
                        if (Weight != 0d)
                        {
                            output.ww(17);
                            output.Mf(Weight);
                        }
                        if (Length != 0d)
                        {
                            output.ww(25);
                            output.Mf(Length);
                        }
                        if (unknownFields != null)
                        {
                            unknownFields.O(output);
                        }
                    }

                    /// <summary>
                    /// Kept in step with WriteTo: Id adds 1 plus CodedOutput.I(Id), and each
                    /// nonzero double adds 9.
                    /// </summary>
                    public int CalculateSize()
                    {
                        int size = 0;
                        if (Id != 0)
                        {
                            size += 1 + CodedOutput.I(Id);
                        }
                        if (Weight != 0d)
                        {
                            size += 9;
                        }
                        if (Length != 0d)
                        {
                            size += 9;
                        }
                        if (unknownFields != null)
                        {
                            size += unknownFields.t();
                        }
                        return size;
                    }

                    /// <summary>
                    /// Zero source values never clear the target, so merging cannot reset Id,
                    /// Weight or Length back to 0.
                    /// </summary>
                    public void MergeFrom(Segment other)
                    {
                        if (other == null)
                        {
                            return;
                        }
                        if (other.Id != 0)
                        {
                            Id = other.Id;
                        }
                        if (other.Weight != 0d)
                        {
                            Weight = other.Weight;
                        }
                        if (other.Length != 0d)
                        {
                            Length = other.Length;
                        }
                        unknownFields = UnknownFieldSet.Q(unknownFields, other.unknownFields);
                    }

                    /// <summary>
                    /// Same dispatch as Circle's read loop: 8 reads Id through input.X(), 17 and 25
                    /// read the doubles through input.J(), and any other value goes to the unknown
                    /// set.
                    /// </summary>
                    public void MergeFrom(CodedInput input)
                    {
                        uint tag;
                        while ((tag = input.s()) != 0u)
                        {
                            switch (tag)
                            {
                            case 8u:
                                Id = input.X();
                                break;
                            case 17u:
                                Weight = input.J();
                                break;
                            case 25u:
                                Length = input.J();
                                break;
                            default:
                                unknownFields = UnknownFieldSet.E(unknownFields, input);
                                break;
                            }
                        }
                    }

                    static Segment()
                    {
                        if (factory == null)
                        {
                            factory = new System.Func<Segment>(CreateInstance);
                        }
                        parser = new MessageParser<Segment>(factory);
                    }

                    private static System.Func<Segment> factory;
                    private static Segment CreateInstance()
                    {
                        return new Segment();
                    }
                }

                /// <summary>
                /// Shape that holds only a list of doubles. Unlike the other shapes, it writes and
                /// reads through a list codec rather than per-field checks.
                /// </summary>
                public sealed class Polyline : IMessage<Polyline>, IHasDescriptor, System.IEquatable<Polyline>, IDeepCloneable<Polyline>
                {
                    private static readonly MessageParser<Polyline> parser;
                    public static MessageParser<Polyline> Parser { get { return parser; } }
                    /// <summary>
                    /// Index 2 under Geometry's Descriptor, matching Polyline's place as the third
                    /// shape.
                    /// </summary>
                    public static Descriptor Descriptor { get { return Records.Geometry.Descriptor.X()[2]; } }
                    Descriptor IHasDescriptor.r()
                    {
                        return Descriptor;
                    }

                    /// <summary>
                    /// Starts empty; the copy constructor assigns it from other.points.lB(), which
                    /// is allowed because readonly fields can be assigned inside a constructor.
                    /// </summary>
                    private readonly RepeatedField<double> points = new RepeatedField<double>();
                    private UnknownFieldSet unknownFields;
                    public Polyline() { }
                    public Polyline(Polyline other) : this()
                    {
                        points = other.points.lB();
                        unknownFields = UnknownFieldSet.b(other.unknownFields);
                    }

                    public Polyline Clone()
                    {
                        return new Polyline(this);
                    }

                    public RepeatedField<double> Points { get { return points; } }
                    public override bool Equals(object other)
                    {
                        return Equals(other as Polyline);
                    }

                    /// <summary>
                    /// Compares the lists through RepeatedField.Equals and then the unknown sets;
                    /// there are no scalar fields to check.
                    /// </summary>
                    public bool Equals(Polyline other)
                    {
                        if (object.ReferenceEquals(other, null))
                        {
                            return false;
                        }
                        if (object.ReferenceEquals(other, this))
                        {
                            return true;
                        }
                        if (!points.Equals(other.points))
                        {
                            return false;
                        }
                        return object.Equals(unknownFields, other.unknownFields);
                    }

                    /// <summary>
                    /// The list hash is always mixed in, even when the list is empty, unlike scalar
                    /// fields, which are skipped at zero.
                    /// </summary>
                    public override int GetHashCode()
                    {
                        int hash = 1;
                        hash ^= points.GetHashCode();
                        if (unknownFields != null)
                        {
                            hash ^= unknownFields.GetHashCode();
                        }
                        return hash;
                    }

                    public override string ToString()
                    {
                        return MessageFormatter.D((IHasDescriptor)this);
                    }

                    /// <summary>
                    /// The list is handed to points.W with PointsCodec with no emptiness check
                    /// here, so what an empty list writes depends on that call.
                    /// </summary>
                    public void WriteTo(CodedOutput output)
                    {
                        points.W(output, PointsCodec);
                        if (unknownFields != null)
                        {
                            unknownFields.O(output);
                        }
                    }

                    /// <summary>
                    /// The list size comes from points.f with the same PointsCodec that WriteTo
                    /// uses, which keeps the two in step.
                    /// </summary>
                    public int CalculateSize()
                    {
                        int size = 0;
                        size += points.f(PointsCodec);
                        if (unknownFields != null)
                        {
                            size += unknownFields.t();
                        }
                        return size;
                    }

                    /// <summary>
                    /// Null is ignored. Otherwise the source list and unknown set are combined into
                    /// this instance through points.D and UnknownFieldSet.Q.
                    /// </summary>
                    public void MergeFrom(Polyline other)
                    {
                        if (other == null)
                        {
                            return;
                        }
                        points.D(other.points);
                        unknownFields = UnknownFieldSet.Q(unknownFields, other.unknownFields);
                    }

                    public void MergeFrom(CodedInput input)
                    {
                        uint tag;
                        while ((tag = input.s()) != 0u)
                        {
                            switch (tag)
                            {
                            // Both 9 and 10 go to the same points.t read with PointsCodec, so
                            // either form in the input is appended through one path. 10 is also
                            // the value PointsCodec was built with.
                            case 9u:
                            case 10u:
                                points.t(input, PointsCodec);
                                break;
                            default:
                                unknownFields = UnknownFieldSet.E(unknownFields, input);
                                break;
                            }
                        }
                    }

                    /// <summary>
                    /// Besides the parser, this builds PointsCodec with FieldCodecs.r(10u). Any
                    /// instance method that writes, sizes or reads the list uses it, so it must
                    /// exist before those methods run.
                    /// </summary>
                    static Polyline()
                    {
                        if (factory == null)
                        {
                            factory = new System.Func<Polyline>(CreateInstance);
                        }
                        parser = new MessageParser<Polyline>(factory);
                        PointsCodec = FieldCodecs.r(10u);
                    }

                    private static System.Func<Polyline> factory;
                    private static readonly FieldCodec<double> PointsCodec;
                    private static Polyline CreateInstance()
                    {
                        return new Polyline();
                    }
                }
            }
        }

        /// <summary>
        /// Track with a double Speed, an optional SchemaMessage Metadata and a list of ProtoAny
        /// samples. Metadata is the only nested message field, and it is merged in place rather
        /// than replaced.
        /// </summary>
        public sealed class Track : IMessage<Track>, IHasDescriptor, System.IEquatable<Track>, IDeepCloneable<Track>
        {
            private static readonly MessageParser<Track> parser;
            public static MessageParser<Track> Parser { get { return parser; } }
            /// <summary>
            /// Index 2 under Snapshot's Descriptor, after Point and Geometry.
            /// </summary>
            public static Descriptor Descriptor { get { return Snapshot.Descriptor.X()[2]; } }
            Descriptor IHasDescriptor.r()
            {
                return Descriptor;
            }

            /// <summary>
            /// Readonly list read and written through SamplesCodec. Snapshot's TracksCodec, in
            /// turn, handles whole Track instances through Track.Parser.
            /// </summary>
            private readonly RepeatedField<ProtoAny> samples = new RepeatedField<ProtoAny>();
            private UnknownFieldSet unknownFields;
            public Track() { }
            /// <summary>
            /// Metadata is copied through other.Metadata.lB() only when the source has one,
            /// otherwise it stays null. Samples are assigned from other.samples.lB(), and the
            /// unknown set through UnknownFieldSet.b.
            /// </summary>
            public Track(Track other) : this()
            {
                speed = other.speed;
                Metadata = other.metadata != null ? other.Metadata.lB() : null;
                this.samples = other.samples.lB();
                unknownFields = UnknownFieldSet.b(other.unknownFields);
            }

            public Track Clone()
            {
                return new Track(this);
            }

            private double speed;
            public double Speed { get { return speed; } set { speed = value; } }
            private SchemaMessage metadata;
            public SchemaMessage Metadata { get { return metadata; } set { metadata = value; } }
            public RepeatedField<ProtoAny> Samples { get { return this.samples; } }

            public override bool Equals(object other)
            {
                return Equals(other as Track);
            }

            /// <summary>
            /// Speed goes through Xts.W(), Metadata through object.Equals (two nulls count as
            /// equal), then the sample lists and finally the unknown sets; the first difference
            /// returns false.
            /// </summary>
            public bool Equals(Track other)
            {
                if (object.ReferenceEquals(other, null))
                {
                    return false;
                }
                if (object.ReferenceEquals(other, this))
                {
                    return true;
                }
                if (!Xts.W().Equals(Speed, other.Speed))
                {
                    return false;
                }
                if (!object.Equals(Metadata, other.Metadata))
                {
                    return false;
                }
                if (!this.samples.Equals(other.samples))
                {
                    return false;
                }
                return object.Equals(unknownFields, other.unknownFields);
            }

            /// <summary>
            /// Metadata and the unknown set are mixed in only when non-null, and the samples hash
            /// always is. A Track with no values set still XORs in the empty list's hash.
            /// </summary>
            public override int GetHashCode()
            {
                int hash = 1;
                if (Speed != 0d)
                {
                    hash ^= Xts.W().GetHashCode(Speed);
                }
                if (metadata != null)
                {
                    hash ^= Metadata.GetHashCode();
                }
                hash ^= this.samples.GetHashCode();
                if (unknownFields != null)
                {
                    hash ^= unknownFields.GetHashCode();
                }
                return hash;
            }

            public override string ToString()
            {
                return MessageFormatter.D((IHasDescriptor)this);
            }

            /// <summary>
            /// Writes Speed (value 9) when nonzero, then Metadata (value 18) through output.My when
            /// present, then the samples through SamplesCodec, then unknown fields.
            /// </summary>
            public void WriteTo(CodedOutput output)
            {
                if (Speed != 0d)
                {
                    output.ww(9);
                    output.Mf(Speed);
                }
                if (metadata != null)
                {
                    output.ww(18);
                    output.My(Metadata);
                }
                this.samples.W(output, SamplesCodec);
                if (unknownFields != null)
                {
                    unknownFields.O(output);
                }
            }

            /// <summary>
            /// Mirrors WriteTo: 9 for a nonzero Speed, 1 plus CodedOutput.y(Metadata) when Metadata
            /// is present, the samples through SamplesCodec, then the unknown set.
            /// </summary>
            public int CalculateSize()
            {
                int size = 0;
                if (Speed != 0d)
                {
                    size += 9;
                }
                if (metadata != null)
                {
                    size += 1 + CodedOutput.y(Metadata);
                }
                size += this.samples.f(SamplesCodec);
                if (unknownFields != null)
                {
                    size += unknownFields.t();
                }
                return size;
            }

            /// <summary>
            /// Null is ignored. A present source Metadata is merged into the target's existing
            /// SchemaMessage, or into a new one if the target has none, so the target's own
            /// Metadata values can survive the merge.
            /// </summary>
            public void MergeFrom(Track other)
            {
                if (other == null)
                {
                    return;
                }
                if (other.Speed != 0d)
                {
                    Speed = other.Speed;
                }
                if (other.metadata != null)
                {
                    if (metadata == null)
                    {
                        metadata = new SchemaMessage();
                    }
                    Metadata.go(other.Metadata);
                }
                this.samples.D(other.samples);
                unknownFields = UnknownFieldSet.Q(unknownFields, other.unknownFields);
            }

            /// <summary>
            /// Loops until input.s() returns 0, handling Speed, Metadata and samples by the same
            /// values WriteTo uses; any other value goes to the unknown set.
            /// </summary>
            public void MergeFrom(CodedInput input)
            {
                uint tag;
                while ((tag = input.s()) != 0u)
                {
                    switch (tag)
                    {
                    case 9u:
                        Speed = input.J();
                        break;
                    // Creates Metadata only if it is missing and then reads into it with input.N,
                    // so a second 18 in the same input reuses the existing instance instead of
                    // starting a new one.
                    case 18u:
                        if (metadata == null)
                        {
                            metadata = new SchemaMessage();
                        }
                        input.N(metadata);
                        break;
                    // 26 is the value SamplesCodec was built with, so the list read and the list
                    // write agree.
                    case 26u:
                        this.samples.t(input, SamplesCodec);
                        break;
                    default:
                        unknownFields = UnknownFieldSet.E(unknownFields, input);
                        break;
                    }
                }
            }

            /// <summary>
            /// Set in the static constructor from FieldCodecs.y with 26u and ProtoAny.f; used by
            /// the write, size and read paths for samples.
            /// </summary>
            private static readonly FieldCodec<ProtoAny> SamplesCodec;
            /// <summary>
            /// Sets the factory, then the parser, then SamplesCodec, all before any instance member
            /// that needs them can run.
            /// </summary>
            static Track()
            {
                if (factory == null)
                {
                    factory = new System.Func<Track>(CreateInstance);
                }
                parser = new MessageParser<Track>(factory);
                SamplesCodec = FieldCodecs.y<ProtoAny>(26u, ProtoAny.f);
            }

            private static System.Func<Track> factory;
            private static Track CreateInstance()
            {
                return new Track();
            }
        }
    }
}

/// <summary>
/// Static holder for a single FileDescriptor that is exposed through GetDescriptor.
/// </summary>
internal static class Descriptors
{
    private static FileDescriptor descriptor;
    /// <summary>
    /// Returns the static descriptor field as it is; nothing in this class assigns or builds it.
    /// </summary>
    public static FileDescriptor GetDescriptor()
    {
        return descriptor;
    }
}
}
