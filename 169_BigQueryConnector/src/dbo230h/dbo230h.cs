/*
 * Defines message classes that hold named string maps, entry definitions, grouped member lists,
 * usage entries and named counter sets. Most of them can copy themselves, compare, hash, write
 * their fields to a KlY output, report their encoded size, and fill themselves from a Klv input or
 * from another instance. The reading loops dispatch on numeric tags and keep unrecognized tags in
 * unknownFields. The writing and sizing methods visit the same fields with the same tags, so the
 * size a class reports matches the bytes it writes. Where a static constructor is present, it
 * builds the parser from a Create factory and the codecs for repeated and map fields before first
 * use.
 */
using System;
using System.Collections.Generic;
namespace dbo230h {
    /// <summary>
    /// Holds a Name string and a string-to-string map. The map uses tag 18 and the name uses tag
    /// 26, and every method below handles both of them.
    /// </summary>
    internal sealed class NamedAttributes : Klm<NamedAttributes>, Klj, IEquatable<NamedAttributes>, Klt<NamedAttributes> {
        /// <summary>
        /// Built once in the static constructor from parserFactory and shared by all instances.
        /// </summary>
        private static readonly Kva<NamedAttributes> parser;
        /// <summary>
        /// Holds tags the reading loop did not recognize. It stays null until the first such tag.
        /// Every method checks for null first, so an object without extra tags adds nothing to its
        /// size or hash.
        /// </summary>
        private Kvv unknownFields;
        /// <summary>
        /// Shared map codec. Its outer tag 18 must match the case 18 in the reading loop, or map
        /// entries would be parsed as unknown fields.
        /// </summary>
        private static readonly Kvi<string, string>.Ke attributesCodec;
        /// <summary>
        /// Assigned in the static constructor only if it is still null, and only then used to
        /// create the parser.
        /// </summary>
        private static Func<NamedAttributes> parserFactory;
        public static Kva<NamedAttributes> Parser { get {
            return parser;
        }
        }
        public static Kfv Descriptor { get {
            // Index 1 selects this message's entry from the file object returned by Kjv.s(). If
            // that list is reordered, this property returns a different descriptor.
            return Kjv.s().G()[1];
        }
        }
        [System.Runtime.CompilerServices.SpecialName]
        Kfv Klj.v() {
            return Descriptor;
        }
        /// <summary>
        /// Starts as an empty string rather than null, so the Name.Length checks below can read the
        /// length without a null check.
        /// </summary>
        private string name = "";
        /// <summary>
        /// Declared readonly, but the copy constructor can still replace it because constructors
        /// may assign readonly fields.
        /// </summary>
        private readonly Kvi<string, string> attributes = new Kvi<string, string>();
        public NamedAttributes() {
        }
        /// <summary>
        /// Copies field by field. The name string is shared because strings are immutable. The map
        /// is passed through its own LS and the unknown fields through Kvv.X instead of being
        /// assigned directly.
        /// </summary>
        public NamedAttributes(NamedAttributes other) : this() {
            name = other.name;
            attributes = other.attributes.LS();
            unknownFields = Kvv.X(other.unknownFields);
        }
        /// <summary>
        /// Clone entry point. It delegates to the copy constructor, so fields added later must also
        /// be copied there.
        /// </summary>
        public NamedAttributes LS() {
            return new NamedAttributes(this);
        }
        public string Name { get {
            return name;
        }
            set {
                // Passes the incoming value to Kvu.k together with the parameter name "value" and
                // stores whatever that call returns.
                name = Kvu.k<string>(value, "value");
            }
        }
        public Kvi<string, string> Attributes { get {
            return attributes;
        }
        }
        /// <summary>
        /// The as-cast turns an object of any other type into null, and the typed overload answers
        /// null with false.
        /// </summary>
        public override bool Equals(object other) {
            return Equals(other as NamedAttributes);
        }
        /// <summary>
        /// Checks identity first, then Name, the map and the unknown fields in that order, and
        /// returns false at the first difference.
        /// </summary>
        public bool Equals(NamedAttributes other) {
            if (ReferenceEquals(other, null)) {
                return false;
            }
            if (ReferenceEquals(other, this)) {
                return true;
            }
            if (Name != other.Name) {
                return false;
            }
            if (!Attributes.Equals(other.Attributes)) {
                return false;
            }
            // object.Equals counts two null unknownFields as equal, so two messages without extra
            // tags can still compare equal.
            return object.Equals(unknownFields, other.unknownFields);
        }
        public override int GetHashCode() {
            // Starts at 1 and XORs in each part. An empty Name is skipped, so a fresh instance
            // hashes to 1 ^ Attributes.GetHashCode(). An instance whose Name was set back to an
            // empty string hashes the same way.
            int hash = 1;
            if (Name.Length != 0) {
                hash ^= Name.GetHashCode();
            }
            hash ^= Attributes.GetHashCode();
            if (unknownFields != null) {
                hash ^= unknownFields.GetHashCode();
            }
            return hash;
        }
        public override string ToString() {
            return Kvh.c((Klj)this);
        }
        /// <summary>
        /// Writes the map first, then tag 26 and the Name, then any unknown fields. An empty Name
        /// writes nothing, so default values cost no bytes.
        /// </summary>
        public void eS(KlY output) {
            attributes.B(output, attributesCodec);
            if (Name.Length != 0) {
                // Tag 26 is field 3 with wire type 2 (length-delimited) under the protocol-buffer
                // tag layout: (3 << 3) | 2 = 26.
                output.aW(26);
                output.hN(Name);
            }
            if (unknownFields != null) {
                unknownFields.J(output);
            }
        }
        /// <summary>
        /// Must add up exactly what eS writes: one byte for tag 26 (tags under 128 fit in one
        /// varint byte), KlY.O of the name, the map size from the same codec, and the unknown
        /// fields. For example, a Name of "ab" adds 1 + KlY.O("ab").
        /// </summary>
        public int Lq() {
            int size = 0;
            if (Name.Length != 0) {
                size += 1 + KlY.O(Name);
            }
            size += attributes.I(attributesCodec);
            if (unknownFields != null) {
                size += unknownFields.H();
            }
            return size;
        }
        /// <summary>
        /// Merges another message into this one. A null argument is ignored. A non-empty other.Name
        /// overwrites this one, but an empty one cannot clear it. The other map goes to
        /// attributes.c, and the unknown fields are combined through Kvv.Q.
        /// </summary>
        public void er(NamedAttributes other) {
            if (other == null) {
                return;
            }
            if (other.Name.Length != 0) {
                Name = other.Name;
            }
            attributes.c((IDictionary<string, string>)other.attributes);
            unknownFields = Kvv.Q(unknownFields, other.unknownFields);
        }
        /// <summary>
        /// Reads tags until input.c() returns 0. Tag 18 feeds the map and tag 26 replaces Name. Any
        /// other tag goes to unknownFields, which eS writes back out later.
        /// </summary>
        public void er(Klv input) {
            uint tag;
            while ((tag = input.c()) != 0u) {
                switch (tag) {
                    case 18:
                        attributes.P(input, attributesCodec);
                        break;
                    case 26:
                        // If tag 26 appears more than once, each occurrence overwrites the last,
                        // so the final name read wins.
                        Name = input.E();
                        break;
                    default:
                        unknownFields = Kvv.U(unknownFields, input);
                        break;
                }
            }
        }
        /// <summary>
        /// Runs once, before the first use of the type. It sets parserFactory, then builds the
        /// parser from it, then builds the map codec.
        /// </summary>
        static NamedAttributes() {
            if (parserFactory == null) {
                parserFactory = new Func<NamedAttributes>(Create);
            }
            parser = new Kva<NamedAttributes>(parserFactory);
            // Inside each map entry, tag 10 is field 1 and tag 18 is field 2, both
            // length-delimited strings. The third argument, 18, is the tag the map itself carries
            // in this message.
            attributesCodec = new Kvi<string, string>.Ke(Klf.X(10u), Klf.X(18u), 18u);
        }
        private static NamedAttributes Create() {
            return new NamedAttributes();
        }
    }
    /// <summary>
    /// Holds the file object whose G() list gives the descriptors for EntryDefinition,
    /// NamedProperties and ReferenceProperties.
    /// </summary>
    internal static class EntryReflection {
        private static Kfu descriptor;
        [System.Runtime.CompilerServices.SpecialName]
        public static Kfu GetFile() {
            return descriptor;
        }
    }
    /// <summary>
    /// Holds four strings, a repeated list of KjP items and a Kja mode. Judging by the tags, the
    /// field numbers are 1 Identifier, 2 Kind, 3 Location, 4 items, 5 Label and 7 Mode.
    /// </summary>
    internal sealed class EntryDefinition : Klm<EntryDefinition>, Klj, IEquatable<EntryDefinition>, Klt<EntryDefinition> {
        private static readonly Kva<EntryDefinition> parser;
        private Kvv unknownFields;
        private static readonly Kli<KjP> itemsCodec;
        private static Func<EntryDefinition> parserFactory;
        public static Kva<EntryDefinition> Parser { get {
            return parser;
        }
        }
        public static Kfv Descriptor { get {
            // Index 0 of EntryReflection's file. NamedProperties uses index 1 and
            // ReferenceProperties uses index 2 of the same file.
            return EntryReflection.GetFile().G()[0];
        }
        }
        [System.Runtime.CompilerServices.SpecialName]
        Kfv Klj.v() {
            return Descriptor;
        }
        /// <summary>
        /// All four string fields start empty, and every string check below tests their length
        /// without a null check.
        /// </summary>
        private string label = "";
        private string identifier = "";
        private string kind = "";
        private string location = "";
        private readonly Kvm<KjP> items = new Kvm<KjP>();
        /// <summary>
        /// Kja.b is the starting value. The hash, writer, sizer and merge all treat it as unset and
        /// skip it.
        /// </summary>
        private Kja mode = Kja.b;
        public EntryDefinition() {
        }
        /// <summary>
        /// Copies the strings and mode directly. The items list goes through its own LS and the
        /// unknown fields through Kvv.X.
        /// </summary>
        public EntryDefinition(EntryDefinition other) : this() {
            label = other.label;
            identifier = other.identifier;
            kind = other.kind;
            location = other.location;
            items = other.items.LS();
            mode = other.mode;
            unknownFields = Kvv.X(other.unknownFields);
        }
        public EntryDefinition LS() {
            return new EntryDefinition(this);
        }
        public string Label { get {
            return label;
        }
            set {
                label = Kvu.k<string>(value, "value");
            }
        }
        public string Identifier { get {
            return identifier;
        }
            set {
                identifier = Kvu.k<string>(value, "value");
            }
        }
        public string Kind { get {
            return kind;
        }
            set {
                kind = Kvu.k<string>(value, "value");
            }
        }
        public string Location { get {
            return location;
        }
            set {
                location = Kvu.k<string>(value, "value");
            }
        }
        public Kvm<KjP> Items { get {
            return items;
        }
        }
        public Kja Mode { get {
            return mode;
        }
            // Unlike the string setters, this stores the value without passing it through Kvu.k.
            set {
                mode = value;
            }
        }
        public override bool Equals(object other) {
            return Equals(other as EntryDefinition);
        }
        /// <summary>
        /// Compares the four strings, then items, then Mode, then the unknown fields, and returns
        /// false at the first mismatch.
        /// </summary>
        public bool Equals(EntryDefinition other) {
            if (ReferenceEquals(other, null)) {
                return false;
            }
            if (ReferenceEquals(other, this)) {
                return true;
            }
            if (Label != other.Label) {
                return false;
            }
            if (Identifier != other.Identifier) {
                return false;
            }
            if (Kind != other.Kind) {
                return false;
            }
            if (Location != other.Location) {
                return false;
            }
            if (!items.Equals(other.items)) {
                return false;
            }
            if (Mode != other.Mode) {
                return false;
            }
            return object.Equals(unknownFields, other.unknownFields);
        }
        public override int GetHashCode() {
            // XORs in only non-empty strings and a Mode other than Kja.b, plus the items and any
            // unknown fields. A fresh instance therefore hashes to 1 ^ items.GetHashCode().
            int hash = 1;
            if (Label.Length != 0) {
                hash ^= Label.GetHashCode();
            }
            if (Identifier.Length != 0) {
                hash ^= Identifier.GetHashCode();
            }
            if (Kind.Length != 0) {
                hash ^= Kind.GetHashCode();
            }
            if (Location.Length != 0) {
                hash ^= Location.GetHashCode();
            }
            hash ^= items.GetHashCode();
            if (Mode != Kja.b) {
                hash ^= Mode.GetHashCode();
            }
            if (unknownFields != null) {
                hash ^= unknownFields.GetHashCode();
            }
            return hash;
        }
        public override string ToString() {
            return Kvh.c((Klj)this);
        }
        /// <summary>
        /// Writes fields in ascending field number: Identifier (10), Kind (18), Location (26),
        /// items (34 through itemsCodec), Label (42), Mode (56), then the unknown fields. Empty
        /// strings and a Mode of Kja.b write nothing.
        /// </summary>
        public void eS(KlY output) {
            if (Identifier.Length != 0) {
                output.aW(10);
                output.hN(Identifier);
            }
            if (Kind.Length != 0) {
                output.aW(18);
                output.hN(Kind);
            }
            if (Location.Length != 0) {
                output.aW(26);
                output.hN(Location);
            }
            items.X(output, itemsCodec);
            if (Label.Length != 0) {
                output.aW(42);
                output.hN(Label);
            }
            if (Mode != Kja.b) {
                // Tag 56 is field 7 with wire type 0: (7 << 3) | 0 = 56. Mode is therefore written
                // as its integer value rather than as a length-prefixed string.
                output.aW(56);
                output.KF((int)Mode);
            }
            if (unknownFields != null) {
                unknownFields.J(output);
            }
        }
        /// <summary>
        /// Adds one tag byte plus the string size for each non-empty string, the items through the
        /// same itemsCodec eS uses, and 1 + KlY.uE for a non-default Mode. For example, Label "x"
        /// with Mode set adds (1 + KlY.O("x")) + (1 + KlY.uE((int)Mode)). This method must stay in
        /// step with eS.
        /// </summary>
        public int Lq() {
            int size = 0;
            if (Label.Length != 0) {
                size += 1 + KlY.O(Label);
            }
            if (Identifier.Length != 0) {
                size += 1 + KlY.O(Identifier);
            }
            if (Kind.Length != 0) {
                size += 1 + KlY.O(Kind);
            }
            if (Location.Length != 0) {
                size += 1 + KlY.O(Location);
            }
            size += items.v(itemsCodec);
            if (Mode != Kja.b) {
                size += 1 + KlY.uE((int)Mode);
            }
            if (unknownFields != null) {
                size += unknownFields.H();
            }
            return size;
        }
        /// <summary>
        /// Each non-empty string in other overwrites this one, and a non-default Mode does the
        /// same. Empty or default values leave this instance unchanged. The items are passed to
        /// items.Y, and the unknown fields are combined through Kvv.Q.
        /// </summary>
        public void er(EntryDefinition other) {
            if (other == null) {
                return;
            }
            if (other.Label.Length != 0) {
                Label = other.Label;
            }
            if (other.Identifier.Length != 0) {
                Identifier = other.Identifier;
            }
            if (other.Kind.Length != 0) {
                Kind = other.Kind;
            }
            if (other.Location.Length != 0) {
                Location = other.Location;
            }
            items.Y(other.items);
            if (other.Mode != Kja.b) {
                Mode = other.Mode;
            }
            unknownFields = Kvv.Q(unknownFields, other.unknownFields);
        }
        /// <summary>
        /// Reads tags until a zero tag. Each known tag maps to one field, and any other tag is kept
        /// in unknownFields.
        /// </summary>
        public void er(Klv input) {
            uint tag;
            while ((tag = input.c()) != 0u) {
                switch (tag) {
                    case 10:
                        Identifier = input.E();
                        break;
                    case 18:
                        Kind = input.E();
                        break;
                    case 26:
                        Location = input.E();
                        break;
                    case 34:
                        items.H(input, itemsCodec);
                        break;
                    case 42:
                        Label = input.E();
                        break;
                    case 56:
                        // Casts the integer it reads to Kja and assigns the backing field. A C#
                        // enum cast accepts any integer, so a value outside the named Kja members
                        // is stored as it is.
                        mode = (Kja)input.v();
                        break;
                    default:
                        unknownFields = Kvv.U(unknownFields, input);
                        break;
                }
            }
        }
        static EntryDefinition() {
            if (parserFactory == null) {
                parserFactory = new Func<EntryDefinition>(Create);
            }
            parser = new Kva<EntryDefinition>(parserFactory);
            // Pairs tag 34 with KjP.S. The tag matches case 34 in the reading loop and the items
            // written by eS.
            itemsCodec = Klf.X<KjP>(34u, KjP.S);
        }
        private static EntryDefinition Create() {
            return new EntryDefinition();
        }
    }
    internal sealed partial class NamedProperties : Klm<NamedProperties>, Klj, IEquatable<NamedProperties>, Klt<NamedProperties> {
        /// <summary>
        /// NamedProperties holds a Name under tag 10 and a string-to-string map under tag 18. In
        /// NamedAttributes the name uses tag 26 instead.
        /// </summary>
        private static readonly Kva<NamedProperties> parser;
        private Kvv unknownFields;
        private static readonly Kvi<string, string>.Ke propertiesCodec;
        private static Func<NamedProperties> parserFactory;
        public static Kva<NamedProperties> Parser { get {
            return parser;
        }
        }
        public static Kfv Descriptor { get {
            // Index 1 of EntryReflection's file, between EntryDefinition at 0 and
            // ReferenceProperties at 2.
            return EntryReflection.GetFile().G()[1];
        }
        }
        /// <summary>
        /// Starts empty rather than null. The reading loop replaces it on each tag 10.
        /// </summary>
        private string name = "";
        private readonly Kvi<string, string> properties = new Kvi<string, string>();
        public NamedProperties() {
        }
        public NamedProperties(NamedProperties other) : this() {
            name = other.name;
            // The map is passed through its LS rather than shared by reference.
            properties = other.properties.LS();
            unknownFields = Kvv.X(other.unknownFields);
        }
        public NamedProperties LS() {
            return new NamedProperties(this);
        }
        public string Name { get {
            return name;
        }
            set {
                name = Kvu.k<string>(value, "value");
            }
        }
        public Kvi<string, string> Properties { get {
            return properties;
        }
        }
        public override bool Equals(object other) {
            return Equals(other as NamedProperties);
        }
        public override string ToString() {
            return Kvh.c((Klj)this);
        }
        /// <summary>
        /// Reads until a zero tag. Tag 10 replaces Name, tag 18 adds to the map through
        /// propertiesCodec, and any other tag goes to unknownFields.
        /// </summary>
        public void er(Klv input) {
            uint tag;
            while ((tag = input.c()) != 0u) {
                switch (tag) {
                    case 10:
                        Name = input.E();
                        break;
                    case 18:
                        properties.P(input, propertiesCodec);
                        break;
                    default:
                        unknownFields = Kvv.U(unknownFields, input);
                        break;
                }
            }
        }
        static NamedProperties() {
            if (parserFactory == null) {
                parserFactory = new Func<NamedProperties>(Create);
            }
            parser = new Kva<NamedProperties>(parserFactory);
            // Same layout as the NamedAttributes codec: key tag 10, value tag 18, outer tag 18,
            // which matches case 18 in the reading loop.
            propertiesCodec = new Kvi<string, string>.Ke(Klf.X(10u), Klf.X(18u), 18u);
        }
        private static NamedProperties Create() {
            return new NamedProperties();
        }
    }
    internal sealed partial class ReferenceProperties : Klm<ReferenceProperties>, Klj, IEquatable<ReferenceProperties>, Klt<ReferenceProperties> {
        /// <summary>
        /// ReferenceProperties holds a KiY reference under tag 10 and a string-to-string map under
        /// tag 18.
        /// </summary>
        private static readonly Kva<ReferenceProperties> parser;
        private Kvv unknownFields;
        /// <summary>
        /// Stays null until it is assigned through the setter or tag 10 is read.
        /// </summary>
        private KiY reference;
        private static readonly Kvi<string, string>.Ke propertiesCodec;
        private static Func<ReferenceProperties> parserFactory;
        public static Kva<ReferenceProperties> Parser { get {
            return parser;
        }
        }
        public static Kfv Descriptor { get {
            // Index 2 of EntryReflection's file.
            return EntryReflection.GetFile().G()[2];
        }
        }
        private readonly Kvi<string, string> properties = new Kvi<string, string>();
        public ReferenceProperties() {
        }
        public ReferenceProperties LS() {
            return new ReferenceProperties(this);
        }
        public KiY Reference { get {
            return reference;
        }
            set {
                // Stores the value as given, null included.
                reference = value;
            }
        }
        public Kvi<string, string> Properties { get {
            return properties;
        }
        }
        public override bool Equals(object other) {
            return Equals(other as ReferenceProperties);
        }
        public override string ToString() {
            return Kvh.c((Klj)this);
        }
        /// <summary>
        /// Reads until a zero tag. Tag 10 fills the reference, tag 18 feeds the map, and any other
        /// tag goes to unknownFields.
        /// </summary>
        public void er(Klv input) {
            uint tag;
            while ((tag = input.c()) != 0u) {
                switch (tag) {
                    case 10:
                        // A KiY is created only on the first tag 10. Later tag 10 occurrences are
                        // read into the same instance through input.k instead of replacing it.
                        if (reference == null) {
                            reference = new KiY();
                        }
                        input.k(reference);
                        break;
                    case 18:
                        properties.P(input, propertiesCodec);
                        break;
                    default:
                        unknownFields = Kvv.U(unknownFields, input);
                        break;
                }
            }
        }
        static ReferenceProperties() {
            if (parserFactory == null) {
                parserFactory = new Func<ReferenceProperties>(Create);
            }
            parser = new Kva<ReferenceProperties>(parserFactory);
            // Key tag 10, value tag 18 and outer tag 18, matching the case 18 branch above.
            propertiesCodec = new Kvi<string, string>.Ke(Klf.X(10u), Klf.X(18u), 18u);
        }
        private static ReferenceProperties Create() {
            return new ReferenceProperties();
        }
    }
    /// <summary>
    /// Supplies the file object for GroupLists, which takes index 0 of its G() list.
    /// </summary>
    internal static class GroupReflection {
        private static Kfu descriptor;
        [System.Runtime.CompilerServices.SpecialName]
        public static Kfu GetFile() {
            return descriptor;
        }
    }
    internal sealed partial class GroupLists : Klm<GroupLists>, Klj, IEquatable<GroupLists>, Klt<GroupLists> {
        /// <summary>
        /// GroupLists holds two repeated lists of Group: the primary list under tag 10 and the
        /// secondary list under tag 18.
        /// </summary>
        private static readonly Kva<GroupLists> parser;
        private Kvv unknownFields;
        /// <summary>
        /// Each list has its own codec because the two lists use different tags.
        /// </summary>
        private static readonly Kli<GroupLists.Types.Group> primaryCodec;
        private static readonly Kli<GroupLists.Types.Group> secondaryCodec;
        private static Func<GroupLists> parserFactory;
        public static Kva<GroupLists> Parser { get {
            return parser;
        }
        }
        public static Kfv Descriptor { get {
            return GroupReflection.GetFile().G()[0];
        }
        }
        private readonly Kvm<GroupLists.Types.Group> primary = new Kvm<GroupLists.Types.Group>();
        private readonly Kvm<GroupLists.Types.Group> secondary = new Kvm<GroupLists.Types.Group>();
        public GroupLists() {
        }
        public GroupLists(GroupLists other) : this() {
            // Both lists go through their LS, and the unknown fields go through Kvv.X.
            primary = other.primary.LS();
            secondary = other.secondary.LS();
            unknownFields = Kvv.X(other.unknownFields);
        }
        public GroupLists LS() {
            return new GroupLists(this);
        }
        public Kvm<GroupLists.Types.Group> Primary { get {
            return primary;
        }
        }
        public Kvm<GroupLists.Types.Group> Secondary { get {
            return secondary;
        }
        }
        public override bool Equals(object other) {
            return Equals(other as GroupLists);
        }
        public bool Equals(GroupLists other) {
            if (ReferenceEquals(other, null)) {
                return false;
            }
            if (ReferenceEquals(other, this)) {
                return true;
            }
            // The primary list is compared before the secondary, and the unknown fields are
            // compared last.
            if (!primary.Equals(other.primary)) {
                return false;
            }
            if (!secondary.Equals(other.secondary)) {
                return false;
            }
            return object.Equals(unknownFields, other.unknownFields);
        }
        public override int GetHashCode() {
            int hash = 1;
            // Both lists are mixed in even when empty. The string fields in these classes are
            // different: they are skipped when empty.
            hash ^= primary.GetHashCode();
            hash ^= secondary.GetHashCode();
            if (unknownFields != null) {
                hash ^= unknownFields.GetHashCode();
            }
            return hash;
        }
        public override string ToString() {
            return Kvh.c((Klj)this);
        }
        /// <summary>
        /// Writes the primary list, then the secondary list, then the unknown fields, each list
        /// with its own codec.
        /// </summary>
        public void eS(KlY output) {
            primary.X(output, primaryCodec);
            secondary.X(output, secondaryCodec);
            if (unknownFields != null) {
                unknownFields.J(output);
            }
        }
        /// <summary>
        /// Sizes each list with the same codec that eS uses for it, so the total matches what eS
        /// writes.
        /// </summary>
        public int Lq() {
            int size = 0;
            size += primary.v(primaryCodec);
            size += secondary.v(secondaryCodec);
            if (unknownFields != null) {
                size += unknownFields.H();
            }
            return size;
        }
        /// <summary>
        /// A null argument is ignored. Each list merges with its counterpart through Y, and the
        /// unknown fields are combined through Kvv.Q.
        /// </summary>
        public void er(GroupLists other) {
            if (other == null) {
                return;
            }
            primary.Y(other.primary);
            secondary.Y(other.secondary);
            unknownFields = Kvv.Q(unknownFields, other.unknownFields);
        }
        /// <summary>
        /// Reads until a zero tag. Tag 10 goes to the primary list and tag 18 to the secondary
        /// list, and anything else is kept in unknownFields.
        /// </summary>
        public void er(Klv input) {
            uint tag;
            while ((tag = input.c()) != 0u) {
                switch (tag) {
                    case 10:
                        primary.H(input, primaryCodec);
                        break;
                    case 18:
                        secondary.H(input, secondaryCodec);
                        break;
                    default:
                        unknownFields = Kvv.U(unknownFields, input);
                        break;
                }
            }
        }
        /// <summary>
        /// Factory used to build new instances.
        /// </summary>
        private static GroupLists Create() {
            return new GroupLists();
        }
        public static partial class Types {
            public sealed partial class Group : Klm<GroupLists.Types.Group>, Klj, IEquatable<GroupLists.Types.Group>, Klt<GroupLists.Types.Group> {
                /// <summary>
                /// Group holds a Name under tag 10 and a repeated string list, Members, under tag
                /// 18.
                /// </summary>
                private static readonly Kva<GroupLists.Types.Group> parser;
                private Kvv unknownFields;
                /// <summary>
                /// A single codec serves the whole Members list. It is built in the static
                /// constructor.
                /// </summary>
                private static readonly Kli<string> membersCodec;
                private static Func<GroupLists.Types.Group> parserFactory;
                public static Kva<GroupLists.Types.Group> Parser { get {
                        return parser;
                    }
                }
                private string name = "";
                private readonly Kvm<string> members = new Kvm<string>();
                public Group() {
                }
                /// <summary>
                /// Shares the name string, passes the members list through its LS and the unknown
                /// fields through Kvv.X.
                /// </summary>
                public Group(GroupLists.Types.Group other) : this() {
                    name = other.name;
                    members = other.members.LS();
                    unknownFields = Kvv.X(other.unknownFields);
                }
                public GroupLists.Types.Group LS() {
                    return new GroupLists.Types.Group(this);
                }
                public string Name { get {
                        return name;
                    }
                    set {
                        name = Kvu.k<string>(value, "value");
                    }
                }
                public Kvm<string> Members { get {
                        return members;
                    }
                }
                public override bool Equals(object other) {
                    return Equals(other as GroupLists.Types.Group);
                }
                /// <summary>
                /// Compares identity first, then Name, then members, then the unknown fields.
                /// </summary>
                public bool Equals(GroupLists.Types.Group other) {
                    if (ReferenceEquals(other, null)) {
                        return false;
                    }
                    if (ReferenceEquals(other, this)) {
                        return true;
                    }
                    if (Name != other.Name) {
                        return false;
                    }
                    if (!members.Equals(other.members)) {
                        return false;
                    }
                    return object.Equals(unknownFields, other.unknownFields);
                }
                public override int GetHashCode() {
                    // An empty Name adds nothing to the hash. The members list is always mixed in,
                    // even when empty.
                    int hash = 1;
                    if (Name.Length != 0) {
                        hash ^= Name.GetHashCode();
                    }
                    hash ^= members.GetHashCode();
                    if (unknownFields != null) {
                        hash ^= unknownFields.GetHashCode();
                    }
                    return hash;
                }
                public override string ToString() {
                    return Kvh.c((Klj)this);
                }
                /// <summary>
                /// Writes tag 10 and the Name if it is non-empty, then the members through
                /// membersCodec, then the unknown fields.
                /// </summary>
                public void eS(KlY output) {
                    if (Name.Length != 0) {
                        output.aW(10);
                        output.hN(Name);
                    }
                    members.X(output, membersCodec);
                    if (unknownFields != null) {
                        unknownFields.J(output);
                    }
                }
                /// <summary>
                /// Adds 1 + KlY.O(Name) for a non-empty name, then the members size from the same
                /// codec eS uses, then the unknown fields.
                /// </summary>
                public int Lq() {
                    int size = 0;
                    if (Name.Length != 0) {
                        size += 1 + KlY.O(Name);
                    }
                    size += members.v(membersCodec);
                    if (unknownFields != null) {
                        size += unknownFields.H();
                    }
                    return size;
                }
                /// <summary>
                /// A non-empty other.Name overwrites this one, and an empty one leaves it
                /// unchanged. The members are passed to members.Y.
                /// </summary>
                public void er(GroupLists.Types.Group other) {
                    if (other == null) {
                        return;
                    }
                    if (other.Name.Length != 0) {
                        Name = other.Name;
                    }
                    members.Y(other.members);
                    unknownFields = Kvv.Q(unknownFields, other.unknownFields);
                }
                /// <summary>
                /// Tag 10 replaces Name, tag 18 adds members through membersCodec, and other tags
                /// go to unknownFields.
                /// </summary>
                public void er(Klv input) {
                    uint tag;
                    while ((tag = input.c()) != 0u) {
                        switch (tag) {
                            case 10:
                                Name = input.E();
                                break;
                            case 18:
                                members.H(input, membersCodec);
                                break;
                            default:
                                unknownFields = Kvv.U(unknownFields, input);
                                break;
                        }
                    }
                }
                /// <summary>
                /// Runs once. It sets parserFactory if it is null, builds the parser from it, and
                /// then builds the members codec.
                /// </summary>
                static Group() {
                    if (parserFactory == null) {
                        parserFactory = new Func<GroupLists.Types.Group>(Create);
                    }
                    parser = new Kva<GroupLists.Types.Group>(parserFactory);
                    // Tag 18 is field 2 with wire type 2 ((2 << 3) | 2). It must match case 18 in
                    // the reading loop.
                    membersCodec = Klf.X(18u);
                }
                private static GroupLists.Types.Group Create() {
                    return new GroupLists.Types.Group();
                }
            }
        }
    }
    /// <summary>
    /// Supplies the file object for UsageReport (index 0) and CounterSet (index 1).
    /// </summary>
    internal static class UsageReflection {
        private static Kfu descriptor;
        [System.Runtime.CompilerServices.SpecialName]
        public static Kfu GetFile() {
            return descriptor;
        }
    }
    internal sealed class UsageReport : Klm<UsageReport>, Klj, IEquatable<UsageReport>, Klt<UsageReport> {
        /// <summary>
        /// UsageReport holds a repeated Kbq list under tag 26 and a repeated CounterSet list under
        /// tag 34.
        /// </summary>
        private static readonly Kva<UsageReport> parser;
        private Kvv unknownFields;
        private static readonly Kli<Kbq> entriesCodec;
        private static readonly Kli<CounterSet> countersCodec;
        private static Func<UsageReport> parserFactory;
        public static Kva<UsageReport> Parser { get {
            return parser;
        }
        }
        public static Kfv Descriptor { get {
            return UsageReflection.GetFile().G()[0];
        }
        }
        [System.Runtime.CompilerServices.SpecialName]
        Kfv Klj.v() {
            return Descriptor;
        }
        /// <summary>
        /// Both lists are readonly and are created with the instance, so they are never null.
        /// </summary>
        private readonly Kvm<Kbq> entries = new Kvm<Kbq>();
        private readonly Kvm<CounterSet> counters = new Kvm<CounterSet>();
        public UsageReport() {
        }
        public UsageReport(UsageReport other) : this() {
            // Each list goes through its LS, and the unknown fields go through Kvv.X.
            entries = other.entries.LS();
            counters = other.counters.LS();
            unknownFields = Kvv.X(other.unknownFields);
        }
        public UsageReport LS() {
            return new UsageReport(this);
        }
        public Kvm<Kbq> Entries { get {
            return entries;
        }
        }
        public Kvm<CounterSet> Counters { get {
            return counters;
        }
        }
        public override bool Equals(object other) {
            return Equals(other as UsageReport);
        }
        /// <summary>
        /// Compares entries, then counters, then the unknown fields, and returns false at the first
        /// difference.
        /// </summary>
        public bool Equals(UsageReport other) {
            if (ReferenceEquals(other, null)) {
                return false;
            }
            if (ReferenceEquals(other, this)) {
                return true;
            }
            if (!entries.Equals(other.entries)) {
                return false;
            }
            if (!counters.Equals(other.counters)) {
                return false;
            }
            return object.Equals(unknownFields, other.unknownFields);
        }
        public override int GetHashCode() {
            int hash = 1;
            // Both lists are mixed in whether or not they are empty. The unknown fields count only
            // when present.
            hash ^= entries.GetHashCode();
            hash ^= counters.GetHashCode();
            if (unknownFields != null) {
                hash ^= unknownFields.GetHashCode();
            }
            return hash;
        }
        public override string ToString() {
            return Kvh.c((Klj)this);
        }
        /// <summary>
        /// Writes the entries, then the counters, then any unknown fields.
        /// </summary>
        public void eS(KlY output) {
            entries.X(output, entriesCodec);
            counters.X(output, countersCodec);
            if (unknownFields != null) {
                unknownFields.J(output);
            }
        }
        /// <summary>
        /// Uses the same two codecs as eS, so the size matches the bytes written.
        /// </summary>
        public int Lq() {
            int size = 0;
            size += entries.v(entriesCodec);
            size += counters.v(countersCodec);
            if (unknownFields != null) {
                size += unknownFields.H();
            }
            return size;
        }
        /// <summary>
        /// A null argument is ignored. Both lists are passed to Y, and the unknown fields are
        /// combined through Kvv.Q.
        /// </summary>
        public void er(UsageReport other) {
            if (other == null) {
                return;
            }
            entries.Y(other.entries);
            counters.Y(other.counters);
            unknownFields = Kvv.Q(unknownFields, other.unknownFields);
        }
        /// <summary>
        /// Only tags 26 and 34 have cases here. Any other tag, including 10 or 18, goes to
        /// unknownFields, and eS writes it back out later.
        /// </summary>
        public void er(Klv input) {
            uint tag;
            while ((tag = input.c()) != 0u) {
                switch (tag) {
                    case 26:
                        entries.H(input, entriesCodec);
                        break;
                    case 34:
                        counters.H(input, countersCodec);
                        break;
                    default:
                        unknownFields = Kvv.U(unknownFields, input);
                        break;
                }
            }
        }
        /// <summary>
        /// Factory used to build new instances.
        /// </summary>
        private static UsageReport Create() {
            return new UsageReport();
        }
    }
    internal sealed partial class CounterSet : Klm<CounterSet>, Klj, IEquatable<CounterSet>, Klt<CounterSet> {
        /// <summary>
        /// CounterSet holds a Name under tag 10 and a string-to-long map, Values, under tag 18.
        /// </summary>
        private static readonly Kva<CounterSet> parser;
        private Kvv unknownFields;
        /// <summary>
        /// The map codec reads and writes string keys with long values. It is built in the static
        /// constructor.
        /// </summary>
        private static readonly Kvi<string, long>.Ke valuesCodec;
        private static Func<CounterSet> parserFactory;
        public static Kva<CounterSet> Parser { get {
            return parser;
        }
        }
        public static Kfv Descriptor { get {
            return UsageReflection.GetFile().G()[1];
        }
        }
        [System.Runtime.CompilerServices.SpecialName]
        Kfv Klj.v() {
            return Descriptor;
        }
        private string name = "";
        /// <summary>
        /// Readonly and created with the instance, so callers change Values through the map itself.
        /// </summary>
        private readonly Kvi<string, long> values = new Kvi<string, long>();
        public CounterSet() {
        }
        public CounterSet(CounterSet other) : this() {
            name = other.name;
            // The map goes through its LS, and the unknown fields go through Kvv.X.
            values = other.values.LS();
            unknownFields = Kvv.X(other.unknownFields);
        }
        public CounterSet LS() {
            return new CounterSet(this);
        }
        public string Name { get {
            return name;
        }
            set {
                name = Kvu.k<string>(value, "value");
            }
        }
        public Kvi<string, long> Values { get {
            return values;
        }
        }
        public override bool Equals(object other) {
            return Equals(other as CounterSet);
        }
        public override string ToString() {
            return Kvh.c((Klj)this);
        }
        /// <summary>
        /// Writes tag 10 and the Name if it is non-empty, then the map through valuesCodec, then
        /// the unknown fields.
        /// </summary>
        public void eS(KlY output) {
            if (Name.Length != 0) {
                output.aW(10);
                output.hN(Name);
            }
            values.B(output, valuesCodec);
            if (unknownFields != null) {
                unknownFields.J(output);
            }
        }
        /// <summary>
        /// Adds 1 + KlY.O(Name) for a non-empty name and the map size from valuesCodec. The order
        /// of terms does not matter, but each part must match eS.
        /// </summary>
        public int Lq() {
            int size = 0;
            if (Name.Length != 0) {
                size += 1 + KlY.O(Name);
            }
            size += values.I(valuesCodec);
            if (unknownFields != null) {
                size += unknownFields.H();
            }
            return size;
        }
        /// <summary>
        /// A non-empty other.Name overwrites this one. Other's map is passed to values.c, and the
        /// unknown fields are combined through Kvv.Q.
        /// </summary>
        public void er(CounterSet other) {
            if (other == null) {
                return;
            }
            if (other.Name.Length != 0) {
                Name = other.Name;
            }
            values.c((IDictionary<string, long>)other.values);
            unknownFields = Kvv.Q(unknownFields, other.unknownFields);
        }
        /// <summary>
        /// Tag 10 replaces Name, tag 18 adds map entries through valuesCodec, and any other tag
        /// goes to unknownFields.
        /// </summary>
        public void er(Klv input) {
            uint tag;
            while ((tag = input.c()) != 0u) {
                switch (tag) {
                    case 10:
                        Name = input.E();
                        break;
                    case 18:
                        values.P(input, valuesCodec);
                        break;
                    default:
                        unknownFields = Kvv.U(unknownFields, input);
                        break;
                }
            }
        }
        static CounterSet() {
            if (parserFactory == null) {
                parserFactory = new Func<CounterSet>(Create);
            }
            parser = new Kva<CounterSet>(parserFactory);
            // Key tag 10 is field 1 with wire type 2, a length-delimited string. Value tag 16 is
            // field 2 with wire type 0 ((2 << 3) | 0), a varint that holds the long counts. The
            // map itself sits under outer tag 18.
            valuesCodec = new Kvi<string, long>.Ke(Klf.X(10u), Klf.I(16u), 18u);
        }
        /// <summary>
        /// Factory passed to the parser through parserFactory.
        /// </summary>
        private static CounterSet Create() {
            return new CounterSet();
        }
    }
}
