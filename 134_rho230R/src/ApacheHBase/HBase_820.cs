/*
 * Defines Protocol Buffers message classes for a storage cluster status report and for a list of
 * table names, with binary encoding, decoding, merging, cloning and value equality.
 * StorageClusterStatus holds repeated Node messages for live nodes, plain strings for dead nodes,
 * and three scalar totals. Each Node in turn holds repeated Region messages. Every class follows
 * the same cycle: MergeFrom(CodedInputStream) reads tags until tag 0, WriteTo emits non-default
 * fields in field-number order, and CalculateSize mirrors WriteTo byte for byte so a caller can
 * size a buffer before writing.
 */
#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
#region Messages
namespace ApacheHBase {

  /// <summary>
  /// Top-level status message: decoded live nodes go into LiveNodes with their regions nested
  /// inside, dead nodes are only names, and Regions, Requests and AverageLoad are single values
  /// that a decoder or merge overwrites rather than accumulates.
  /// </summary>
  internal sealed class StorageClusterStatus : pb::IMessage<StorageClusterStatus>
  {
    /// <summary>
    /// One shared parser whose factory builds an empty message, which the parser then fills through
    /// MergeFrom(CodedInputStream).
    /// </summary>
    private static readonly pb::MessageParser<StorageClusterStatus> _parser = new pb::MessageParser<StorageClusterStatus>(() => new StorageClusterStatus());
    public static pb::MessageParser<StorageClusterStatus> Parser { get { return _parser; } }

    public static pbr::MessageDescriptor Descriptor {
      // The descriptor is looked up by position, so this index must stay in step with the order of
      // message types in the reflection descriptor; TableList uses position 2.
      get { return global::ApacheHBase.HBaseReflection.Descriptor.MessageTypes[1]; }
    }

    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    public StorageClusterStatus() {
    }

    /// <summary>
    /// Scalars are assigned directly, while both repeated fields get their own Clone, so adding to
    /// or removing from the copy's lists leaves the original's lists unchanged.
    /// </summary>
    public StorageClusterStatus(StorageClusterStatus other) : this() {
      liveNodes_ = other.liveNodes_.Clone();
      deadNodes_ = other.deadNodes_.Clone();
      regions_ = other.regions_;
      requests_ = other.requests_;
      averageLoad_ = other.averageLoad_;
    }

    public StorageClusterStatus Clone() {
      return new StorageClusterStatus(this);
    }

    /// <summary>
    /// Tag 10 is field 1 with wire type 2 (length-delimited): each live node is written as its own
    /// length-prefixed submessage.
    /// </summary>
    private static readonly pb::FieldCodec<global::ApacheHBase.StorageClusterStatus.Types.Node> _repeated_liveNodes_codec
        = pb::FieldCodec.ForMessage(10, global::ApacheHBase.StorageClusterStatus.Types.Node.Parser);
    private readonly pbc::RepeatedField<global::ApacheHBase.StorageClusterStatus.Types.Node> liveNodes_ = new pbc::RepeatedField<global::ApacheHBase.StorageClusterStatus.Types.Node>();
    public pbc::RepeatedField<global::ApacheHBase.StorageClusterStatus.Types.Node> LiveNodes {
      get { return liveNodes_; }
    }

    /// <summary>
    /// Tag 18 is field 2, length-delimited; each dead node name is one UTF-8 string entry, and an
    /// empty list writes nothing.
    /// </summary>
    private static readonly pb::FieldCodec<string> _repeated_deadNodes_codec
        = pb::FieldCodec.ForString(18);
    private readonly pbc::RepeatedField<string> deadNodes_ = new pbc::RepeatedField<string>();
    public pbc::RepeatedField<string> DeadNodes {
      get { return deadNodes_; }
    }

    /// <summary>
    /// Zero is the proto3 default, so a zero count is never written and cannot be told apart from
    /// an absent field after decoding.
    /// </summary>
    private int regions_;
    public int Regions {
      get { return regions_; }
      set {
        regions_ = value;
      }
    }

    private int requests_;
    public int Requests {
      get { return requests_; }
      set {
        requests_ = value;
      }
    }

    private double averageLoad_;
    public double AverageLoad {
      get { return averageLoad_; }
      set {
        averageLoad_ = value;
      }
    }

    public override bool Equals(object other) {
      return Equals(other as StorageClusterStatus);
    }

    /// <summary>
    /// Lists are compared element by element in order, so the same nodes in another order make the
    /// messages unequal; AverageLoad is compared with the double != operator.
    /// </summary>
    public bool Equals(StorageClusterStatus other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      if(!liveNodes_.Equals(other.liveNodes_)) return false;
      if(!deadNodes_.Equals(other.deadNodes_)) return false;
      if (Regions != other.Regions) return false;
      if (Requests != other.Requests) return false;
      if (AverageLoad != other.AverageLoad) return false;
      return true;
    }

    /// <summary>
    /// Starts at 1 and XORs in each field's hash; scalars equal to zero are skipped, matching how
    /// WriteTo omits them, so two messages that are equal also hash equally.
    /// </summary>
    public override int GetHashCode() {
      int hash = 1;
      hash ^= liveNodes_.GetHashCode();
      hash ^= deadNodes_.GetHashCode();
      if (Regions != 0) hash ^= Regions.GetHashCode();
      if (Requests != 0) hash ^= Requests.GetHashCode();
      if (AverageLoad != 0D) hash ^= AverageLoad.GetHashCode();
      return hash;
    }

    public override string ToString() {
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    /// <summary>
    /// Fields are written in ascending field number: the two lists first, then each scalar only
    /// when non-zero, each preceded by its one-byte tag.
    /// </summary>
    public void WriteTo(pb::CodedOutputStream output) {
      liveNodes_.WriteTo(output, _repeated_liveNodes_codec);
      deadNodes_.WriteTo(output, _repeated_deadNodes_codec);
      if (Regions != 0) {
        output.WriteRawTag(24);
        output.WriteInt32(Regions);
      }
      if (Requests != 0) {
        output.WriteRawTag(32);
        output.WriteInt32(Requests);
      }
      if (AverageLoad != 0D) {
        // Tag 41 is field 5 with wire type 1, a fixed 64-bit value, which is why AverageLoad
        // always costs exactly eight payload bytes.
        output.WriteRawTag(41);
        output.WriteDouble(AverageLoad);
      }
    }

    /// <summary>
    /// Must agree with WriteTo: each present scalar adds one tag byte plus its varint length, e.g.
    /// Regions = 300 adds 1 + 2 = 3 bytes, and a negative int32 takes ten varint bytes.
    /// </summary>
    public int CalculateSize() {
      int size = 0;
      size += liveNodes_.CalculateSize(_repeated_liveNodes_codec);
      size += deadNodes_.CalculateSize(_repeated_deadNodes_codec);
      if (Regions != 0) {
        size += 1 + pb::CodedOutputStream.ComputeInt32Size(Regions);
      }
      if (Requests != 0) {
        size += 1 + pb::CodedOutputStream.ComputeInt32Size(Requests);
      }
      if (AverageLoad != 0D) {
        // One tag byte plus the fixed eight bytes of a double, whatever its value.
        size += 1 + 8;
      }
      return size;
    }

    /// <summary>
    /// Lists from other are appended after the current entries, so merging a message into itself or
    /// twice duplicates nodes; scalars are copied only when non-zero, so a merge can never reset a
    /// value back to zero.
    /// </summary>
    public void MergeFrom(StorageClusterStatus other) {
      if (other == null) {
        return;
      }
      liveNodes_.Add(other.liveNodes_);
      deadNodes_.Add(other.deadNodes_);
      if (other.Regions != 0) {
        Regions = other.Regions;
      }
      if (other.Requests != 0) {
        Requests = other.Requests;
      }
      if (other.AverageLoad != 0D) {
        AverageLoad = other.AverageLoad;
      }
    }

    /// <summary>
    /// Reads until ReadTag returns 0 at the end of input; a scalar tag seen twice leaves the last
    /// value, and each list tag appends, so concatenated encodings decode like a merge.
    /// </summary>
    public void MergeFrom(pb::CodedInputStream input) {
      uint tag;
      while ((tag = input.ReadTag()) != 0) {
        switch(tag) {
          // Unknown tags are skipped and not stored, so a later WriteTo drops fields this class
          // does not know.
          default:
            input.SkipLastField();
            break;
          // Each occurrence of tag 10 carries one length-prefixed Node, parsed with Node.Parser
          // and appended to LiveNodes.
          case 10: {
            liveNodes_.AddEntriesFrom(input, _repeated_liveNodes_codec);
            break;
          }
          case 18: {
            deadNodes_.AddEntriesFrom(input, _repeated_deadNodes_codec);
            break;
          }
          case 24: {
            Regions = input.ReadInt32();
            break;
          }
          case 32: {
            Requests = input.ReadInt32();
            break;
          }
          case 41: {
            AverageLoad = input.ReadDouble();
            break;
          }
        }
      }
    }

    #region Nested types
    /// <summary>Container for nested types declared in the StorageClusterStatus message type.</summary>
    public static class Types {
      /// <summary>
      /// Per-region statistics carried inside a Node: an opaque byte name plus five int32 counts
      /// and sizes, all encoded as varints under tags 16 to 48.
      /// </summary>
      public sealed class Region : pb::IMessage<Region>
      {
        private static readonly pb::MessageParser<Region> _parser = new pb::MessageParser<Region>(() => new Region());
        public static pb::MessageParser<Region> Parser { get { return _parser; } }

        public static pbr::MessageDescriptor Descriptor {
          // Position 0 among StorageClusterStatus's nested types; Node uses position 1.
          get { return global::ApacheHBase.StorageClusterStatus.Descriptor.NestedTypes[0]; }
        }

        pbr::MessageDescriptor pb::IMessage.Descriptor {
          get { return Descriptor; }
        }

        public Region() {
        }

        /// <summary>
        /// Every field is an immutable value or a ByteString, so plain assignment is enough and
        /// nothing is cloned.
        /// </summary>
        public Region(Region other) : this() {
          name_ = other.name_;
          stores_ = other.stores_;
          storefiles_ = other.storefiles_;
          storefileSizeMB_ = other.storefileSizeMB_;
          memstoreSizeMB_ = other.memstoreSizeMB_;
          storefileIndexSizeMB_ = other.storefileIndexSizeMB_;
        }

        public Region Clone() {
          return new Region(this);
        }

        /// <summary>
        /// Bytes rather than text, so names are not required to be valid UTF-8; an empty ByteString
        /// is the default and is not written.
        /// </summary>
        private pb::ByteString name_ = pb::ByteString.Empty;
        public pb::ByteString Name {
          get { return name_; }
          set {
            // Passing null throws instead of storing it, so Name is never null and Name.Length
            // checks elsewhere are valid.
            name_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
          }
        }

        private int stores_;
        public int Stores {
          get { return stores_; }
          set {
            stores_ = value;
          }
        }

        private int storefiles_;
        public int Storefiles {
          get { return storefiles_; }
          set {
            storefiles_ = value;
          }
        }

        private int storefileSizeMB_;
        public int StorefileSizeMB {
          get { return storefileSizeMB_; }
          set {
            storefileSizeMB_ = value;
          }
        }

        private int memstoreSizeMB_;
        public int MemstoreSizeMB {
          get { return memstoreSizeMB_; }
          set {
            memstoreSizeMB_ = value;
          }
        }

        private int storefileIndexSizeMB_;
        public int StorefileIndexSizeMB {
          get { return storefileIndexSizeMB_; }
          set {
            storefileIndexSizeMB_ = value;
          }
        }

        public override bool Equals(object other) {
          return Equals(other as Region);
        }

        public bool Equals(Region other) {
          if (ReferenceEquals(other, null)) {
            return false;
          }
          if (ReferenceEquals(other, this)) {
            return true;
          }
          // ByteString equality compares the byte contents, not the references.
          if (Name != other.Name) return false;
          if (Stores != other.Stores) return false;
          if (Storefiles != other.Storefiles) return false;
          if (StorefileSizeMB != other.StorefileSizeMB) return false;
          if (MemstoreSizeMB != other.MemstoreSizeMB) return false;
          if (StorefileIndexSizeMB != other.StorefileIndexSizeMB) return false;
          return true;
        }

        /// <summary>
        /// Name contributes only when non-empty, following the same rule as WriteTo so equal
        /// regions produce equal hashes.
        /// </summary>
        public override int GetHashCode() {
          int hash = 1;
          if (Name.Length != 0) hash ^= Name.GetHashCode();
          if (Stores != 0) hash ^= Stores.GetHashCode();
          if (Storefiles != 0) hash ^= Storefiles.GetHashCode();
          if (StorefileSizeMB != 0) hash ^= StorefileSizeMB.GetHashCode();
          if (MemstoreSizeMB != 0) hash ^= MemstoreSizeMB.GetHashCode();
          if (StorefileIndexSizeMB != 0) hash ^= StorefileIndexSizeMB.GetHashCode();
          return hash;
        }

        public override string ToString() {
          return pb::JsonFormatter.ToDiagnosticString(this);
        }

        /// <summary>
        /// Each field is skipped at its default; a Region with all defaults encodes to zero bytes.
        /// </summary>
        public void WriteTo(pb::CodedOutputStream output) {
          if (Name.Length != 0) {
            output.WriteRawTag(10);
            output.WriteBytes(Name);
          }
          if (Stores != 0) {
            output.WriteRawTag(16);
            output.WriteInt32(Stores);
          }
          if (Storefiles != 0) {
            output.WriteRawTag(24);
            output.WriteInt32(Storefiles);
          }
          if (StorefileSizeMB != 0) {
            output.WriteRawTag(32);
            output.WriteInt32(StorefileSizeMB);
          }
          if (MemstoreSizeMB != 0) {
            output.WriteRawTag(40);
            output.WriteInt32(MemstoreSizeMB);
          }
          if (StorefileIndexSizeMB != 0) {
            output.WriteRawTag(48);
            output.WriteInt32(StorefileIndexSizeMB);
          }
        }

        public int CalculateSize() {
          int size = 0;
          if (Name.Length != 0) {
            // ComputeBytesSize includes the length prefix, e.g. a 5-byte name costs 1 tag + 1
            // length + 5 = 7 bytes.
            size += 1 + pb::CodedOutputStream.ComputeBytesSize(Name);
          }
          if (Stores != 0) {
            size += 1 + pb::CodedOutputStream.ComputeInt32Size(Stores);
          }
          if (Storefiles != 0) {
            size += 1 + pb::CodedOutputStream.ComputeInt32Size(Storefiles);
          }
          if (StorefileSizeMB != 0) {
            size += 1 + pb::CodedOutputStream.ComputeInt32Size(StorefileSizeMB);
          }
          if (MemstoreSizeMB != 0) {
            size += 1 + pb::CodedOutputStream.ComputeInt32Size(MemstoreSizeMB);
          }
          if (StorefileIndexSizeMB != 0) {
            size += 1 + pb::CodedOutputStream.ComputeInt32Size(StorefileIndexSizeMB);
          }
          return size;
        }

        /// <summary>
        /// Only non-default fields from other overwrite this one; with no repeated fields here,
        /// merging is pure overwrite.
        /// </summary>
        public void MergeFrom(Region other) {
          if (other == null) {
            return;
          }
          if (other.Name.Length != 0) {
            Name = other.Name;
          }
          if (other.Stores != 0) {
            Stores = other.Stores;
          }
          if (other.Storefiles != 0) {
            Storefiles = other.Storefiles;
          }
          if (other.StorefileSizeMB != 0) {
            StorefileSizeMB = other.StorefileSizeMB;
          }
          if (other.MemstoreSizeMB != 0) {
            MemstoreSizeMB = other.MemstoreSizeMB;
          }
          if (other.StorefileIndexSizeMB != 0) {
            StorefileIndexSizeMB = other.StorefileIndexSizeMB;
          }
        }

        /// <summary>
        /// Reads one Region from a stream limited to the submessage's length by the enclosing
        /// codec, so ReadTag returns 0 at the end of that region.
        /// </summary>
        public void MergeFrom(pb::CodedInputStream input) {
          uint tag;
          while ((tag = input.ReadTag()) != 0) {
            switch(tag) {
              default:
                input.SkipLastField();
                break;
              case 10: {
                Name = input.ReadBytes();
                break;
              }
              case 16: {
                Stores = input.ReadInt32();
                break;
              }
              case 24: {
                Storefiles = input.ReadInt32();
                break;
              }
              case 32: {
                StorefileSizeMB = input.ReadInt32();
                break;
              }
              case 40: {
                MemstoreSizeMB = input.ReadInt32();
                break;
              }
              case 48: {
                StorefileIndexSizeMB = input.ReadInt32();
                break;
              }
            }
          }
        }
      }

      /// <summary>
      /// One live node: string name, 64-bit StartCode, request count, heap sizes, and the regions
      /// it hosts, written last under field 6.
      /// </summary>
      public sealed class Node : pb::IMessage<Node>
      {
        private static readonly pb::MessageParser<Node> _parser = new pb::MessageParser<Node>(() => new Node());
        public static pb::MessageParser<Node> Parser { get { return _parser; } }

        public static pbr::MessageDescriptor Descriptor {
          get { return global::ApacheHBase.StorageClusterStatus.Descriptor.NestedTypes[1]; }
        }

        pbr::MessageDescriptor pb::IMessage.Descriptor {
          get { return Descriptor; }
        }

        public Node() {
        }

        /// <summary>
        /// Regions is cloned so the copy owns its own list; the other fields are assigned directly.
        /// </summary>
        public Node(Node other) : this() {
          name_ = other.name_;
          startCode_ = other.startCode_;
          requests_ = other.requests_;
          heapSizeMB_ = other.heapSizeMB_;
          maxHeapSizeMB_ = other.maxHeapSizeMB_;
          regions_ = other.regions_.Clone();
        }

        public Node Clone() {
          return new Node(this);
        }

        /// <summary>
        /// Text name written as UTF-8 under tag 10; defaults to an empty string and, like
        /// Region.Name, rejects null.
        /// </summary>
        private string name_ = "";
        public string Name {
          get { return name_; }
          set {
            name_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
          }
        }

        /// <summary>
        /// Encoded as an int64 varint under tag 16, so values that need more than 32 bits are kept
        /// intact.
        /// </summary>
        private long startCode_;
        public long StartCode {
          get { return startCode_; }
          set {
            startCode_ = value;
          }
        }

        private int requests_;
        public int Requests {
          get { return requests_; }
          set {
            requests_ = value;
          }
        }

        private int heapSizeMB_;
        public int HeapSizeMB {
          get { return heapSizeMB_; }
          set {
            heapSizeMB_ = value;
          }
        }

        private int maxHeapSizeMB_;
        public int MaxHeapSizeMB {
          get { return maxHeapSizeMB_; }
          set {
            maxHeapSizeMB_ = value;
          }
        }

        /// <summary>
        /// Tag 50 is field 6 with wire type 2; each region is written as its own length-prefixed
        /// Region message.
        /// </summary>
        private static readonly pb::FieldCodec<global::ApacheHBase.StorageClusterStatus.Types.Region> _repeated_regions_codec
            = pb::FieldCodec.ForMessage(50, global::ApacheHBase.StorageClusterStatus.Types.Region.Parser);
        private readonly pbc::RepeatedField<global::ApacheHBase.StorageClusterStatus.Types.Region> regions_ = new pbc::RepeatedField<global::ApacheHBase.StorageClusterStatus.Types.Region>();
        public pbc::RepeatedField<global::ApacheHBase.StorageClusterStatus.Types.Region> Regions {
          get { return regions_; }
        }

        public override bool Equals(object other) {
          return Equals(other as Node);
        }

        public bool Equals(Node other) {
          if (ReferenceEquals(other, null)) {
            return false;
          }
          if (ReferenceEquals(other, this)) {
            return true;
          }
          if (Name != other.Name) return false;
          if (StartCode != other.StartCode) return false;
          if (Requests != other.Requests) return false;
          if (HeapSizeMB != other.HeapSizeMB) return false;
          if (MaxHeapSizeMB != other.MaxHeapSizeMB) return false;
          // Region lists must match in length, order and per-element Equals.
          if(!regions_.Equals(other.regions_)) return false;
          return true;
        }

        public override int GetHashCode() {
          int hash = 1;
          if (Name.Length != 0) hash ^= Name.GetHashCode();
          if (StartCode != 0L) hash ^= StartCode.GetHashCode();
          if (Requests != 0) hash ^= Requests.GetHashCode();
          if (HeapSizeMB != 0) hash ^= HeapSizeMB.GetHashCode();
          if (MaxHeapSizeMB != 0) hash ^= MaxHeapSizeMB.GetHashCode();
          hash ^= regions_.GetHashCode();
          return hash;
        }

        public override string ToString() {
          return pb::JsonFormatter.ToDiagnosticString(this);
        }

        /// <summary>
        /// Regions go last because field 6 is the highest number; an empty list adds nothing.
        /// </summary>
        public void WriteTo(pb::CodedOutputStream output) {
          if (Name.Length != 0) {
            output.WriteRawTag(10);
            output.WriteString(Name);
          }
          if (StartCode != 0L) {
            output.WriteRawTag(16);
            output.WriteInt64(StartCode);
          }
          if (Requests != 0) {
            output.WriteRawTag(24);
            output.WriteInt32(Requests);
          }
          if (HeapSizeMB != 0) {
            output.WriteRawTag(32);
            output.WriteInt32(HeapSizeMB);
          }
          if (MaxHeapSizeMB != 0) {
            output.WriteRawTag(40);
            output.WriteInt32(MaxHeapSizeMB);
          }
          regions_.WriteTo(output, _repeated_regions_codec);
        }

        public int CalculateSize() {
          int size = 0;
          if (Name.Length != 0) {
            // ComputeStringSize counts UTF-8 bytes plus the length prefix, so non-ASCII names cost
            // more than their character count.
            size += 1 + pb::CodedOutputStream.ComputeStringSize(Name);
          }
          if (StartCode != 0L) {
            size += 1 + pb::CodedOutputStream.ComputeInt64Size(StartCode);
          }
          if (Requests != 0) {
            size += 1 + pb::CodedOutputStream.ComputeInt32Size(Requests);
          }
          if (HeapSizeMB != 0) {
            size += 1 + pb::CodedOutputStream.ComputeInt32Size(HeapSizeMB);
          }
          if (MaxHeapSizeMB != 0) {
            size += 1 + pb::CodedOutputStream.ComputeInt32Size(MaxHeapSizeMB);
          }
          size += regions_.CalculateSize(_repeated_regions_codec);
          return size;
        }

        /// <summary>
        /// Scalars overwrite only when non-zero or non-empty; regions from other are appended, not
        /// replaced or matched by name.
        /// </summary>
        public void MergeFrom(Node other) {
          if (other == null) {
            return;
          }
          if (other.Name.Length != 0) {
            Name = other.Name;
          }
          if (other.StartCode != 0L) {
            StartCode = other.StartCode;
          }
          if (other.Requests != 0) {
            Requests = other.Requests;
          }
          if (other.HeapSizeMB != 0) {
            HeapSizeMB = other.HeapSizeMB;
          }
          if (other.MaxHeapSizeMB != 0) {
            MaxHeapSizeMB = other.MaxHeapSizeMB;
          }
          regions_.Add(other.regions_);
        }

        /// <summary>
        /// Same loop as the other decoders; a repeated tag 10 keeps the last name, and unknown tags
        /// are skipped.
        /// </summary>
        public void MergeFrom(pb::CodedInputStream input) {
          uint tag;
          while ((tag = input.ReadTag()) != 0) {
            switch(tag) {
              default:
                input.SkipLastField();
                break;
              case 10: {
                Name = input.ReadString();
                break;
              }
              case 16: {
                StartCode = input.ReadInt64();
                break;
              }
              case 24: {
                Requests = input.ReadInt32();
                break;
              }
              case 32: {
                HeapSizeMB = input.ReadInt32();
                break;
              }
              case 40: {
                MaxHeapSizeMB = input.ReadInt32();
                break;
              }
              // Each tag 50 parses one nested Region with Region.Parser and appends it, so regions
              // stay in stream order.
              case 50: {
                regions_.AddEntriesFrom(input, _repeated_regions_codec);
                break;
              }
            }
          }
        }
      }
    }

    #endregion
  }

  /// <summary>
  /// A list of table names as repeated strings under field 1; with a single field, every operation
  /// just delegates to the RepeatedField.
  /// </summary>
  internal sealed class TableList : pb::IMessage<TableList>
  {
    private static readonly pb::MessageParser<TableList> _parser = new pb::MessageParser<TableList>(() => new TableList());
    public static pb::MessageParser<TableList> Parser { get { return _parser; } }

    public static pbr::MessageDescriptor Descriptor {
      get { return global::ApacheHBase.HBaseReflection.Descriptor.MessageTypes[2]; }
    }

    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    public TableList() {
    }

    /// <summary>
    /// The names list is cloned so later edits to either message do not affect the other.
    /// </summary>
    public TableList(TableList other) : this() {
      name_ = other.name_.Clone();
    }

    public TableList Clone() {
      return new TableList(this);
    }

    /// <summary>
    /// Tag 10 is field 1, length-delimited; each name is written as its own tagged UTF-8 string.
    /// </summary>
    private static readonly pb::FieldCodec<string> _repeated_name_codec
        = pb::FieldCodec.ForString(10);
    private readonly pbc::RepeatedField<string> name_ = new pbc::RepeatedField<string>();
    public pbc::RepeatedField<string> Name {
      get { return name_; }
    }

    public override bool Equals(object other) {
      return Equals(other as TableList);
    }

    public bool Equals(TableList other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      // Equal only when both lists hold the same names in the same order; duplicates count.
      if(!name_.Equals(other.name_)) return false;
      return true;
    }

    public override int GetHashCode() {
      int hash = 1;
      hash ^= name_.GetHashCode();
      return hash;
    }

    public override string ToString() {
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    public void WriteTo(pb::CodedOutputStream output) {
      name_.WriteTo(output, _repeated_name_codec);
    }

    public int CalculateSize() {
      int size = 0;
      size += name_.CalculateSize(_repeated_name_codec);
      return size;
    }

    /// <summary>
    /// Appends other's names after the current ones without removing duplicates; a null argument is
    /// ignored.
    /// </summary>
    public void MergeFrom(TableList other) {
      if (other == null) {
        return;
      }
      name_.Add(other.name_);
    }

    /// <summary>
    /// Every tag 10 appends one name, so names from several concatenated encodings accumulate in
    /// order.
    /// </summary>
    public void MergeFrom(pb::CodedInputStream input) {
      uint tag;
      while ((tag = input.ReadTag()) != 0) {
        switch(tag) {
          default:
            input.SkipLastField();
            break;
          case 10: {
            name_.AddEntriesFrom(input, _repeated_name_codec);
            break;
          }
        }
      }
    }
  }
}
#endregion
#endregion Designer generated code
