/*
 * Defines message types that parse themselves from a tag-driven input, and several of them also
 * copy, compare, hash, size, write and merge themselves. It also defines Avro schema node classes
 * and a writer, ToL, that turns nested names into keyed output entries. Each message keeps one
 * static parser built in its static constructor and finds its descriptor by index in a shared
 * descriptor source: TLu.E() for entries 8 to 12 and ToN.H() for entries 0 and 1. Unrecognised
 * tags go into an unknown-field set through Tkk.n; copy, merge, equality, hashing and output all
 * carry that set along. ToB maps each ToJ kind to its Avro type name, and ToL tracks nesting depth
 * and a path so values inside nested records get prefixed keys.
 */
using System;
using System.Runtime.InteropServices;
namespace dbo200c {
    internal sealed partial class TLc:TTw<TLc>,TTI,System.IEquatable<TLc>,TTv<TLc>{
        public static TTZ<TLc> V{
            get{
                return parser;
            }
        }
        /// <summary>
        /// Looks up entry 8 of the list returned by TLu.E().y(); the sibling messages below use
        /// entries 9, 10, 11 and 12 of the same list.
        /// </summary>
        public static TDk p{
            get{
                return TLu.E().y()[8];
            }
        }
        
        /// <summary>
        /// Explicit interface implementation, so callers holding only a TTI get the same descriptor
        /// as the static property.
        /// </summary>
        TDk TTI.r(){
            return p;
        }
        
        public TLc(){
        }
        /// <summary>
        /// Clones through the copy constructor rather than returning this, so changes to the result
        /// do not reach the source.
        /// </summary>
        public TLc sW(){
            return new TLc(this);
        }
        public TLe R{
            get{
                return message;
            }
            set{
                message=value;
            }
        }
        public int X{
            get{
                return number;
            }
            set{
                number=value;
            }
        }
        
        
        
        public override bool Equals(object other){
            return Equals(other as TLc);
        }
        public override string ToString(){
            return TTg.w(this);
        }
        /// <summary>
        /// Reads tags until input.u() returns 0, which ends the loop. Tag 10 is field 1 with wire
        /// type 2 (1&lt;&lt;3|2 = 10), and tag 16 is field 2 with wire type 0 (2&lt;&lt;3|0 = 16).
        /// </summary>
        public void sM(TTk input){
            uint tag;
            while((tag=input.u())!=0){
                switch(tag){
                    case 10:{
                        // The nested message is created only on first sight and is then read into,
                        // so a second tag 10 in the same input is merged into the existing value
                        // instead of replacing it.
                        if(null==message){
                            message=new TLe();
                        }
                        input.x(message);
                        break;
                    }
                    case 16:{
                        number = input.a();
                        break;
                    }
                    default:{
                        // Any other tag is kept in unknownFields rather than dropped, so it can be
                        // carried through later handling of this message.
                        unknownFields=Tkk.n(unknownFields,input);
                        break;
                    }
                }
            }
        }
        
        private static readonly TTZ<TLc> parser;
        private Tkk unknownFields;
        private TLe message;
        private int number;
        /// <summary>
        /// The factory delegate gives the parser a fresh empty instance each time it needs one.
        /// </summary>
        static TLc(){parser=new TTZ<TLc>(delegate {return new TLc();});}
    }
    internal sealed class TLq:TTw<TLq>,TTI,System.IEquatable<TLq>,TTv<TLq>{
        public static TTZ<TLq> r{
            get{
                return parser;
            }
        }
        public static TDk Descriptor{
            get{
                return TLu.E().y()[9];
            }
        }
        
        /// <summary>
        /// Readonly, yet the copy constructor can still assign it because it runs inside a
        /// constructor.
        /// </summary>
        private readonly Tkw<TLw> items=new Tkw<TLw>();
        public TLq(){
        }
        /// <summary>
        /// Chains to the default constructor first, then replaces the empty list with a copy made
        /// by items.sW(), so the two instances do not share one list.
        /// </summary>
        public TLq(TLq other):this(){
            items=other.items.sW();
            unknownFields=Tkk.x(other.unknownFields);
        }
        public TLq sW(){
            return new TLq(this);
        }
        public Tkw<TLw> Items{
            get{
                return items;
            }
        }

        public override bool Equals(object other){
            return Equals(other as TLq);
        }
        /// <summary>
        /// Null compares unequal and the same reference compares equal without walking the list;
        /// otherwise the items and the unknown fields must both match.
        /// </summary>
        public bool Equals(TLq other){
            if(object.ReferenceEquals(other,null)){
                return false;
            }
            if(object.ReferenceEquals(other,this)){
                return true;
            }
            if(!items.Equals(other.items)){
                return false;
            }
            return object.Equals(unknownFields,other.unknownFields);
        }
        /// <summary>
        /// Starts at 1 and XORs in the parts; unknown fields count only when present, so a null set
        /// and an absent set hash the same.
        /// </summary>
        public override int GetHashCode(){
            int hash=1;
            hash^=items.GetHashCode();
            if(null!=unknownFields){
                hash^=unknownFields.GetHashCode();
            }
            return hash;
        }
        public override string ToString(){
            return TTg.w(this);
        }
        /// <summary>
        /// Writes every item with itemsCodec and then appends the unknown fields after the known
        /// ones.
        /// </summary>
        public void sX(TTB output){
            items.T(output,itemsCodec);
            if(null!=unknownFields){
                unknownFields.g(output);
            }
        }
        /// <summary>
        /// Adds up the same parts that sX writes, in the same order; the two methods must stay in
        /// step or the computed size will not match the bytes written.
        /// </summary>
        public int sV(){
            int size=0;
            size+=items.I(itemsCodec);
            if(null!=unknownFields){
                size+=unknownFields.r();
            }
            return size;
        }
        /// <summary>
        /// A null argument is ignored. The other message's items are added through items.b, so
        /// merging adds entries and never clears the ones already held.
        /// </summary>
        public void sM(TLq other){
            if(other==null){
                return;
            }
            items.b(other.items);
            unknownFields=Tkk.T(unknownFields,other.unknownFields);
        }
        public void sM(TTk input){
            uint tag;
            while((tag=input.u())!=0){
                switch(tag){
                    case 10:{
                        // Each tag 10 reads entries through the codec, so an item list spread over
                        // several tag occurrences is gathered into one list.
                        items.r(input,itemsCodec);
                        break;
                    }
                    default:{
                        unknownFields=Tkk.n(unknownFields,input);
                        break;
                    }
                }
            }
        }
        
        private static readonly TTZ<TLq> parser;
        private Tkk unknownFields;
        /// <summary>
        /// The codec is bound to tag 10, the same tag the reader switches on, and builds its
        /// elements through TLw.S.
        /// </summary>
        private static readonly TTP<TLw> itemsCodec=TTD.k<TLw>(10,TLw.S);
static TLq(){parser=new TTZ<TLq>(delegate {return new TLq();});}
    }
    internal sealed class TLm:TTw<TLm>,TTI,System.IEquatable<TLm>,TTv<TLm>{
        public static TTZ<TLm> r{
            get{
                return parser;
            }
        }
        public static TDk G{
            get{
                return TLu.E().y()[10];
            }
        }
        
        TDk TTI.r(){
            return G;
        }
        
        public TLm(){
        }
        public TLm(TLm other):this(){
            // The nested message is cloned only when the source holds one, so a null in the source
            // stays null in the copy and a non-null value is never shared.
            h=other.item!=null?other.h.sW():null;
            unknownFields=Tkk.x(other.unknownFields);
        }
        public TLm sW(){
            return new TLm(this);
        }
        public TLw h{
            get{
                return item;
            }
            set{
                item=value;
            }
        }

        public override bool Equals(object other){
            return Equals(other as TLm);
        }
        /// <summary>
        /// object.Equals on the nested message treats two nulls as equal and a null against a set
        /// value as unequal.
        /// </summary>
        public bool Equals(TLm other){
            if(object.ReferenceEquals(other,null)){
                return false;
            }
            if(object.ReferenceEquals(other,this)){
                return true;
            }
            if(!object.Equals(h,other.h)){
                return false;
            }
            return object.Equals(unknownFields,other.unknownFields);
        }
        public override int GetHashCode(){
            int hash=1;
            if(null!=item){
                hash^=h.GetHashCode();
            }
            if(null!=unknownFields){
                hash^=unknownFields.GetHashCode();
            }
            return hash;
        }
        public override string ToString(){
            return TTg.w(this);
        }
        /// <summary>
        /// The nested message is written only when set: first tag 18 (field 2, wire type 2:
        /// 2&lt;&lt;3|2 = 18), then the message through output.rv.
        /// </summary>
        public void sX(TTB output){
            if(null!=item){
                output.ry(18);
                output.rv(h);
            }
            if(null!=unknownFields){
                unknownFields.g(output);
            }
        }
        public int sV(){
            int size=0;
            if(null!=item){
                // One byte covers tag 18, since any tag below 128 fits in a single varint byte;
                // TTB.c supplies the size of the nested part.
                size+=1 + TTB.c(h);
            }
            if(null!=unknownFields){
                size+=unknownFields.r();
            }
            return size;
        }
        /// <summary>
        /// When the other message holds a nested value, an empty local one is created if needed and
        /// the other's value is merged into it, so fields already set locally survive unless the
        /// other message overrides them.
        /// </summary>
        public void sM(TLm other){
            if(other==null){
                return;
            }
            if(other.item!=null){
                if(item==null){
                    item=new TLw();
                }
                h.sM(other.h);
            }
            unknownFields=Tkk.T(unknownFields,other.unknownFields);
        }
        public void sM(TTk input){
            uint tag;
            while((tag=input.u())!=0){
                switch(tag){
                    // As in the reader above, an existing nested value is read into, not replaced,
                    // when tag 18 repeats.
                    case 18:{
                        if(null==item){
                            item=new TLw();
                        }
                        input.x(item);
                        break;
                    }
                    default:{
                        unknownFields=Tkk.n(unknownFields,input);
                        break;
                    }
                }
            }
        }
        private static readonly TTZ<TLm> parser;
        private Tkk unknownFields;
        private TLw item;
static TLm(){parser=new TTZ<TLm>(delegate {return new TLm();});}
    }
    internal sealed partial class TLZ:TTw<TLZ>,TTI,System.IEquatable<TLZ>,TTv<TLZ>{
        public static TTZ<TLZ> r{
            get{
                return parser;
            }
        }
        /// <summary>
        /// Entry 11 of the shared descriptor list.
        /// </summary>
        public static TDk Descriptor{
            get{
                return TLu.E().y()[11];
            }
        }

        public TLZ(){
        }
        public TLZ sW(){
            return new TLZ(this);
        }
        public TLw Message{
            get{
                return message;
            }
            set{
                message=value;
            }
        }
        /// <summary>
        /// Plain float field with no checks on its range.
        /// </summary>
        public float Amount{
            get{
                return amount;
            }
            set{
                amount=value;
            }
        }

        public override bool Equals(object other){
            return Equals(other as TLZ);
        } 
        public override string ToString(){
            return TTg.w(this);
        }

        private static readonly TTZ<TLZ> parser;
        private Tkk unknownFields;
        private TLw message;
        private float amount;
static TLZ(){parser=new TTZ<TLZ>(delegate {return new TLZ();});}
    }
    internal sealed partial class Tor:TTw<Tor>,TTI,System.IEquatable<Tor>,TTv<Tor>{
        public static TTZ<Tor> r{
            get{
                return parser;
            }
        }
        /// <summary>
        /// Entry 12 of the shared descriptor list.
        /// </summary>
        public static TDk Descriptor{
            get{
                return TLu.E().y()[12];
            }
        }
        
        public Tor(){
        }
        public Tor sW(){
            return new Tor(this);
        }
        public TLw First{
            get{
                return first;
            }
            set{
                first=value;
            }
        }
        /// <summary>
        /// Exposes the field named second.
        /// </summary>
        public TLw N{
            get{
                return second;
            }
            set{
                second=value;
            }
        }
        
        public override bool Equals(object other){
            return Equals(other as Tor);
        }
        public override string ToString(){
            return TTg.w(this);
        }
        /// <summary>
        /// Tag 10 fills first and tag 18 fills second; each is created on first sight and merged
        /// into after that.
        /// </summary>
        public void sM(TTk input){
            uint tag;
            while((tag=input.u())!=0){
                switch(tag){
                    case 10:{
                        if(null==first){
                            first=new TLw();
                        }
                        input.x(first);
                        break;
                    }
                    case 18:{
                        if(null==second){
                            second=new TLw();
                        }
                        input.x(second);
                        break;
                    }
                    default:{
                        unknownFields=Tkk.n(unknownFields,input);
                        break;
                    }
                }
            }
        }
        
        private static readonly TTZ<Tor> parser;
        private Tkk unknownFields;
        private TLw first;
        private TLw second;
        static Tor(){parser=new TTZ<Tor>(delegate {return new Tor();});}
    }
    /// <summary>
    /// Holds the second descriptor source. Tof and ToT read entries 0 and 1 of it through H().y().
    /// </summary>
    internal static class ToN{
        public static TDN H(){
            return descriptor;
        }
        
        private static TDN descriptor;
    }
    internal sealed class Tof:TTw<Tof>,TTI,System.IEquatable<Tof>,TTv<Tof>{
        public static TTZ<Tof> r{
            get{
                return parser;
            }
        }
        public static TDk Descriptor{
            get{
                return ToN.H().y()[0];
            }
        }
        
        public Tof(){
        }
        /// <summary>
        /// Copies the three strings by reference, which is enough because .NET strings are
        /// immutable.
        /// </summary>
        public Tof(Tof other):this(){
            first=other.first;
            second=other.second;
            third=other.third;
            unknownFields=Tkk.x(other.unknownFields);
        }
        public Tof sW(){ 
            return new Tof(this);
        }
        /// <summary>
        /// Every setter passes the value through TkN.v with the parameter name "value" before
        /// storing it.
        /// </summary>
        public string d{
            get{
                return first;
            }
            set{
                first=TkN.v<string>(value,"value");
            }
        }
        public string w{
            get{
                return second;    
            } 
            set{
                second=TkN.v<string>(value,"value");
            }   
        }
        public string O{
            get{
                return third;
            }
            set{
                third=TkN.v<string>(value,"value");
            }
        }

        public override bool Equals(object other){
            return Equals(other as Tof);
        }
        /// <summary>
        /// Compares the three strings by value with the string operator, then the unknown fields.
        /// </summary>
        public bool Equals(Tof other){
            if(object.ReferenceEquals(other,null)){
                return false;
            }
            if(object.ReferenceEquals(other,this)){
                return true;
            }
            if(d!=other.d){
                return false;
            }
            if(w!=other.w){
                return false;
            }
            if(O!=other.O){
                return false;
            }
            return object.Equals(unknownFields,other.unknownFields);
        }
        /// <summary>
        /// Empty strings add nothing, so an instance whose strings are all empty and which has no
        /// unknown fields hashes to 1.
        /// </summary>
        public override int GetHashCode(){
            int hash=1;
            if(d.Length!=0){
                hash^=d.GetHashCode();
            }
            if(w.Length!=0){
                hash^=w.GetHashCode();
            }
            if(O.Length!=0){
                hash^=O.GetHashCode();
            }
            if (null!=unknownFields){
                hash^=unknownFields.GetHashCode();
            }
            return hash;
        }
        public override string ToString(){
            return TTg.w(this);
        }
        /// <summary>
        /// Only non-empty strings are written: tag 10 for field 1, tag 18 for field 2 and tag 26
        /// for field 3 (3&lt;&lt;3|2 = 26). An empty string therefore produces no bytes at all.
        /// </summary>
        public void sX(TTB output){
            if(d.Length!=0){
                output.ry(10);
                output.rn(d);
            }
            if(w.Length!=0){
                output.ry(18);
                output.rn(w);
            }
            if(O.Length!=0){
                output.ry(26);
                output.rn(O);
            }
            if (null!=unknownFields){
                unknownFields.g(output);
            }
        }
        /// <summary>
        /// Each non-empty string costs one tag byte plus TTB.o of the string. The checks mirror sX
        /// so the size matches what is written.
        /// </summary>
        public int sV(){
            int size=0;
            if(d.Length!=0){
                size+=1 + TTB.o(d);
            }
            if(w.Length!=0){
                size+=1 + TTB.o(w);
            }
            if(O.Length!=0){
                size+=1 + TTB.o(O);
            }
            if(unknownFields!=null){
                size+=unknownFields.r();
            }
            return size;
        }
        /// <summary>
        /// Only non-empty values overwrite, so merging in a message whose strings are empty can
        /// never clear a field here.
        /// </summary>
        public void sM(Tof other){
            if(other==null){
                return;
            }
            if(other.d.Length!=0){
                d=other.d;
            }
            if(other.w.Length!=0){
                w=other.w;
            }
            if(other.O.Length!=0){
                O=other.O;
            }
            unknownFields=Tkk.T(unknownFields,other.unknownFields);
        }
        public void sM(TTk input){
            uint tag;
            // A repeated tag simply reassigns the field, so the last occurrence in the input wins.
            while((tag=input.u())!=0){
                switch(tag){
                    case 10:{
                        d=input.Hc();
                        break;
                    }
                    case 18:{
                        w=input.Hc();
                        break;
                    }
                    case 26:{
                        O=input.Hc();
                        break;
                    }
                    default:{
                        unknownFields=Tkk.n(unknownFields,input);
                        break;
                    }
                }
            }
        }
        
        private static readonly TTZ<Tof> parser;
        private Tkk unknownFields;
        /// <summary>
        /// Starting at "" lets the Length checks above run on a fresh instance.
        /// </summary>
        private string first="";
        private string second="";
        private string third="";
static Tof(){parser=new TTZ<Tof>(delegate {return new Tof();});}
    }
    internal sealed partial class ToT:TTw<ToT>,TTI,System.IEquatable<ToT>,TTv<ToT>{
        public static TTZ<ToT> r{
            get{
                return parser;
            }
        }
        public static TDk Descriptor{
            get{
                return ToN.H().y()[1];
            }
        }
        
        public ToT(){
        }
        public ToT sW(){
            return new ToT(this);
        }
        /// <summary>
        /// Nested content of type TPI. The reader creates it on first sight of tag 10 and merges
        /// into it after that.
        /// </summary>
        public TPI Content{
            get{
                return content;
            }
            set{
                content=value;
            }
        }
        public override bool Equals(object other){
            return Equals(other as ToT);
        }
        public override string ToString(){
            return TTg.w(this);
        }
        public void sM(TTk input){
            uint tag;
            while((tag=input.u())!=0){
                switch(tag){
                    case 10:{
                        if(null==content){
                            content=new TPI();
                        }
                        input.x(content);
                        break;
                    }
                    default:{
                        unknownFields=Tkk.n(unknownFields,input);
                        break;
                    }
                }
            }
        }
        
        private static readonly TTZ<ToT> parser;
        private Tkk unknownFields;
        private TPI content;
        static ToT(){parser=new TTZ<ToT>(delegate {return new ToT();});}
    }
    /// <summary>
    /// Base of the schema nodes. eez holds the kind, and m holds the Avro type name looked up for
    /// that kind when the node is built.
    /// </summary>
    internal abstract class ToB{
        public readonly ToJ eez;
        public readonly string m;
        /// <summary>
        /// Maps 14 kinds to names, covering the primitive and complex types. The logical type names
        /// from w onward are not in this table.
        /// </summary>
        private static fNL<ToJ, string> CreateTypeNames() {
            fNL<ToJ, string> names = new fNL<ToJ,string>();
            names.L(ToJ.Null, r);
            names.L(ToJ.Boolean, N);
            names.L(ToJ.Int, f);
            names.L(ToJ.Long, T);
            names.L(ToJ.Float, k);
            names.L(ToJ.Double, B);
            names.L(ToJ.Bytes, D);
            names.L(ToJ.String, P);
            names.L(ToJ.Record, x);
            names.L(ToJ.Enum, S);
            names.L(ToJ.Array, I);
            names.L(ToJ.Map, u);
            names.L(ToJ.Fixed, v);
            names.L(ToJ.Union, A);
            return names;
        }
        /// <summary>
        /// Each check calls Equals on the constant, so a null typeName matches nothing and ends in
        /// the exception. For example, "long" returns the shared LongSchema, while "record" throws
        /// because only the eight primitive names are accepted.
        /// </summary>
        public static ToB Ys(string typeName) {
            if (r.Equals(typeName)) {
                return NullSchema;
            }
            if (N.Equals(typeName)) {
                return BooleanSchema;
            }
            if (f.Equals(typeName)) {
                return IntSchema;
            }
            if (T.Equals(typeName)) {
                return LongSchema;
            }
            if (k.Equals(typeName)) {
                return FloatSchema;
            }
            if (B.Equals(typeName)) {
                return DoubleSchema;
            }
            if (D.Equals(typeName)) {
                return BytesSchema;
            }
            if (P.Equals(typeName)) {
                return StringSchema;
            }
            throw new System.Exception(typeName + " is not primitive avro data type.");
        }
        
        /// <summary>
        /// Reads typeNames, so that table must already be filled whenever a node is built.
        /// </summary>
        protected internal ToB(ToJ type) {
            eez = type;
            this.m = typeNames.E(eez);
        }
        /// <summary>
        /// The first fourteen names feed CreateTypeNames; the remaining ten are logical type names.
        /// </summary>
        public static readonly string r = "null", N = "boolean", f = "int", T = "long", k = "float", B = "double", D = "bytes", P = "string", x = "record", S = "enum", I = "array", u = "map", v = "fixed", A = "union", w = "decimal", J = "uuid", e = "date", Y = "timestamp-micros", g = "timestamp-millis", L = "local-timestamp-millis", o = "local-timestamp-micros", H = "time-micros", c = "time-millis", q = "duration";
        private static readonly fNL<ToJ, string> typeNames = CreateTypeNames();
        /// <summary>
        /// Eight shared primitive nodes. Ys hands these same instances out, so callers share them.
        /// </summary>
        private static readonly ToB NullSchema = new ToD(ToJ.Null), BooleanSchema = new ToD(ToJ.Boolean), IntSchema = new ToD(ToJ.Int), LongSchema = new ToD(ToJ.Long), FloatSchema = new ToD(ToJ.Float), DoubleSchema = new ToD(ToJ.Double), BytesSchema = new ToD(ToJ.Bytes), StringSchema = new ToD(ToJ.String);
        }
    /// <summary>
    /// Primitive schema node that carries nothing beyond its kind.
    /// </summary>
    internal sealed class ToD:ToB{
        public ToD(ToJ type):base(type){
        }
    }
    /// <summary>
    /// Record node. Its name r is fixed at construction, and eff holds its fields as Tox entries.
    /// </summary>
    internal sealed class ToP:ToB{
        public readonly string r;
        public string N, f;
        public Nkw<string> efe = new Nkw<string>();
        public Nkw<Tox> eff = new Nkw<Tox>();
        public ToP (string name):base (ToJ.Record){
            r = name;
        }
    }
    /// <summary>
    /// A single field entry of a record. Its name r is fixed at construction, and v holds the
    /// field's schema.
    /// </summary>
    internal sealed class Tox{
        public readonly string r;
        public string N;
        public Tok efh = default(Tok);
        public ToB v;
        public Nkw<string> c = new Nkw<string>();
        public object efg;
        public string f;
        public int efi, Y;
        public Tox (string name){
            r = name;
        }
    }
    /// <summary>
    /// Map node whose r holds the value schema. The protected constructor lets ToI reuse the same
    /// slot with ToJ.Array, where r is the item schema.
    /// </summary>
    internal class ToS:ToB{
        public ToS (ToB valueType):this (ToJ.Map, valueType){
        }
        protected internal ToS (ToJ type,ToB itemType):base (type){
            this.r = itemType;
        }
        public readonly ToB r;
    }
    internal sealed class ToI:ToS{
        public ToI (ToB itemType):base (ToJ.Array, itemType){
        }
    }
    /// <summary>
    /// Enum node with a fixed name r and two string lists.
    /// </summary>
    internal sealed class Tou:ToB{
        public readonly string r;
        public string N, f, T;
        public Nkw<string> v = new Nkw<string>(), Y = new Nkw<string>();
        public Tou(string name):base (ToJ.Enum){
            r = name;
        }
    }
    /// <summary>
    /// Fixed node. Both the name T and the size g are set once in the constructor.
    /// </summary>
    internal sealed class Tov:ToB{
        public Tov (string name,int size):base (ToJ.Fixed){
            T = name;
            g = size;
        }
        public readonly string T;
        public string s;
        public Nkw<string> c = new Nkw<string>();
        public readonly int g;
    }
    /// <summary>
    /// Union node whose G lists the branch schemas.
    /// </summary>
    internal sealed class ToA:ToB{
        public Nkw<ToB> G = new Nkw<ToB>();
        public ToA ():base (ToJ.Union){
        }
    }
    internal class Tow{
        public Tow(){
        }
    }
    internal class Toe{
        public Toe(){
        }
    }
    internal class ToY{
        /// <summary>
        /// The text form is whatever buffer.n() returns.
        /// </summary>
        public override string ToString (){
            return buffer.n();
        }

        static byte[] Magic = new byte[]{79, 98, 106, 1};
        Dx buffer;
    }
    /// <summary>
    /// Writer that builds keyed entries from nested record, array and map names, keeping a depth
    /// count and a path string.
    /// </summary>
    internal class ToL:Tog{
        /// <summary>
        /// Increments depth on every record start. The outermost call adds no path segment, so
        /// top-level record names never appear in keys.
        /// </summary>
        public void Ys (string name){
            depth++;
            if (depth <= 1)
                return;
            // The segment handed to pathStack.k is currentPath + name + "_". For example,
            // currentPath "a_" and name "b" give "a_b_", and currentPath is then reset from
            // pathStack.k().
            pathStack.k (currentPath + name + "_");
            currentPath = pathStack.k ();
        }
        /// <summary>
        /// Ends a record. Every call decrements depth, and the stack is touched only while it has
        /// entries, so closing the outermost level on an empty stack does no harm.
        /// </summary>
        public void CA (){
            depth--;
            if (pathStack.g () > 0)
                pathStack.q ();
            // With no entries left, currentPath falls back to "", which keeps later keys from
            // carrying a stale prefix.
            currentPath = pathStack.g () == 0 ? "" : pathStack.k ();
            // Only the close that brings depth back to 0 hands output to the sink, or calls
            // output.ij() when there is no sink.
            if (depth == 0){
                try{
                    if (sink != null)
                        sink.lh (output.iO ());
                    else
                        output.ij ();
                }
                catch (Bu ex){
                    // Failures of type Bu are kept in lastError instead of being thrown, so the
                    // caller has to check lastError to see them.
                    lastError = ex;
                }
            }
        }
        /// <summary>
        /// Resets the counter so each array numbers its values from 0: three values get 0, 1 and 2.
        /// </summary>
        public void YY (string name){
            arrayName = name;
            arrayIndex = 0;
        }
        /// <summary>
        /// Clears only the name; YY resets the index when the next array starts.
        /// </summary>
        public void CB (){
            arrayName = null;
        }
        /// <summary>
        /// While a map name is set, As writes every value in map form, even inside an array.
        /// </summary>
        public void YC (string name){
            mapName = name;
        }
        public void CD (){
            mapName = null;
        }
        /// <summary>
        /// Writes one leaf value under a key built from the root prefix, the current path and the
        /// name. A map name takes precedence over an array name, so a value inside a map inside an
        /// array is keyed as "map:name" and does not consume an array index. Byte arrays are
        /// encoded through DZ.QC, not ToString. Null values are dropped on every branch.
        /// </summary>
        public void As (string name,ToJ type,Tok kind,object value){
            // The prefix is built before the null check. For example, rootPrefix "r_", currentPath
            // "a_" and name "x" give "r_a_x", and the map case then writes the key "m:r_a_x" for a
            // map named "m".
            name = rootPrefix + currentPath + name;
            if (value == null)
                return;
            try{
                if (!DZ.Kn (mapName))
                    output.iO ().OY (mapName + ":" + name, value.ToString ());
                else if (!DZ.Kn (arrayName))
                    output.iO ().DC (arrayName, value.ToString (), arrayIndex++);
                else if (value is byte[])
                    output.iO ().OY (name, DZ.QC ((byte[]) value));
                else if (value == null)
                    return;
                else
                    output.iO ().OY (name, value.ToString ());
            }
            catch (Bu ex){
                // As in CA, a Bu failure is recorded rather than thrown, and the method returns
                // normally.
                lastError = ex;
            }
            return;
        }
        public void Ye (ToB schema){
        }
        string arrayName;
        int arrayIndex;
        string mapName;
        /// <summary>
        /// Counts open records; it returns to 0 only after every Ys has been matched by a CA.
        /// </summary>
        int depth;
        fwc<string> pathStack;
        /// <summary>
        /// Prefix for leaf keys; it is the empty string at the outer level.
        /// </summary>
        string currentPath;
        Bu lastError;
        fIf output;
        gu sink;
        /// <summary>
        /// Put in front of every key built by As, ahead of currentPath.
        /// </summary>
        string rootPrefix;
    }
}
