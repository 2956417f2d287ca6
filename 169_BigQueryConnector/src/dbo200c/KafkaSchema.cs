/*
 * Holds a schema description: Type, Schema and Name strings, a VersionFormat enum, a KskArn
 * string, a skip flag and two nested TPI values, with clone, equality, hash, write, size, merge
 * and read logic over them. Writing, sizing, hashing and merging all skip default values: empty
 * strings, false, Unspecified and null. sX and sM(TTk) use one tag per field, and sV has one term
 * for each branch of sX under the same condition. KafkaKeyValue and UserChange embed this type,
 * and SchemaBatch keeps a list of it.
 */
using System;

namespace dbo200c
{
	internal sealed class KafkaSchema : TTw<KafkaSchema>, TTI, System.IEquatable<KafkaSchema>, TTv<KafkaSchema>
	{
		private static readonly TTZ<KafkaSchema> _parser = new TTZ<KafkaSchema>(() => new KafkaSchema());
		private Tkk _unknownFields;

		public static TTZ<KafkaSchema> Parser {
			get { return _parser; }
		}

		public static TDk Descriptor {
			get { return Tww.J().y()[0]; }
		}

		TDk TTI.r() {
			return Descriptor;
		}

		private string type_ = "";
		private string schema_ = "";
		private string name_ = "";
		/// <summary>
		/// Unspecified is the zero member, so a fresh instance starts in the state that sX, sV,
		/// GetHashCode and sM treat as absent.
		/// </summary>
		private global::dbo200c.KafkaSchema.Types.VersionFormat schemaVersionFormat_ = global::dbo200c.KafkaSchema.Types.VersionFormat.Unspecified;
		private string kskArn_ = "";
		private bool kskIsSkipped_;
		private TPI glueSchemaVersion_;
		private TPI glueSchemaVersionMetadata_;

		public KafkaSchema() {
		}

		public KafkaSchema(KafkaSchema other) : this() {
			type_ = other.type_;
			schema_ = other.schema_;
			name_ = other.name_;
			schemaVersionFormat_ = other.schemaVersionFormat_;
			kskArn_ = other.kskArn_;
			kskIsSkipped_ = other.kskIsSkipped_;
			// Both TPI values are replaced by the result of their own sW, and null stays null. The
			// strings above are shared, which is enough because strings are immutable.
			GlueSchemaVersion = other.glueSchemaVersion_ != null ? other.GlueSchemaVersion.sW() : null;
			GlueSchemaVersionMetadata = other.glueSchemaVersionMetadata_ != null ? other.GlueSchemaVersionMetadata.sW() : null;
			_unknownFields = Tkk.x(other._unknownFields);
		}

		public KafkaSchema sW() {
			return new KafkaSchema(this);
		}

		public string Type {
			get { return type_; }
			set {
				type_ = TkN.v(value, "value");
			}
		}

		public string Schema {
			get { return schema_; }
			set {
				schema_ = TkN.v(value, "value");
			}
		}

		public string Name {
			get { return name_; }
			set {
				name_ = TkN.v(value, "value");
			}
		}

		public global::dbo200c.KafkaSchema.Types.VersionFormat SchemaVersionFormat {
			get { return schemaVersionFormat_; }
			set {
				schemaVersionFormat_ = value;
			}
		}

		public string KskArn {
			get { return kskArn_; }
			set {
				kskArn_ = TkN.v(value, "value");
			}
		}

		public bool KskIsSkipped {
			get { return kskIsSkipped_; }
			set {
				kskIsSkipped_ = value;
			}
		}

		public TPI GlueSchemaVersion {
			get { return glueSchemaVersion_; }
			set {
				glueSchemaVersion_ = value;
			}
		}

		public TPI GlueSchemaVersionMetadata {
			get { return glueSchemaVersionMetadata_; }
			set {
				glueSchemaVersionMetadata_ = value;
			}
		}

		public override bool Equals(object other) {
			return Equals(other as KafkaSchema);
		}

		public bool Equals(KafkaSchema other) {
			if (ReferenceEquals(other, null)) {
				return false;
			}
			if (ReferenceEquals(other, this)) {
				return true;
			}
			// Every field is compared, defaults included. The unknown-field holders are then
			// compared through the static object.Equals, which also counts two nulls as equal.
			if (Type != other.Type) return false;
			if (Schema != other.Schema) return false;
			if (Name != other.Name) return false;
			if (SchemaVersionFormat != other.SchemaVersionFormat) return false;
			if (KskArn != other.KskArn) return false;
			if (KskIsSkipped != other.KskIsSkipped) return false;
			if (!object.Equals(GlueSchemaVersion, other.GlueSchemaVersion)) return false;
			if (!object.Equals(GlueSchemaVersionMetadata, other.GlueSchemaVersionMetadata)) return false;
			return Equals(_unknownFields, other._unknownFields);
		}

		public override int GetHashCode() {
			// Because XOR ignores order, swapping the values of Type and Name leaves the hash
			// unchanged even though Equals then returns false.
			int hash = 1;
			if (Type.Length != 0) hash ^= Type.GetHashCode();
			if (Schema.Length != 0) hash ^= Schema.GetHashCode();
			if (Name.Length != 0) hash ^= Name.GetHashCode();
			if (SchemaVersionFormat != global::dbo200c.KafkaSchema.Types.VersionFormat.Unspecified) hash ^= SchemaVersionFormat.GetHashCode();
			if (KskArn.Length != 0) hash ^= KskArn.GetHashCode();
			if (KskIsSkipped != false) hash ^= KskIsSkipped.GetHashCode();
			if (glueSchemaVersion_ != null) hash ^= GlueSchemaVersion.GetHashCode();
			if (glueSchemaVersionMetadata_ != null) hash ^= GlueSchemaVersionMetadata.GetHashCode();
			if (_unknownFields != null) {
				hash ^= _unknownFields.GetHashCode();
			}
			return hash;
		}

		public override string ToString() {
			return TTg.w(this);
		}

		public void sX(TTB output) {
			if (Type.Length != 0) {
				output.ry(10);
				output.rn(Type);
			}
			if (Schema.Length != 0) {
				output.ry(26);
				output.rn(Schema);
			}
			if (Name.Length != 0) {
				output.ry(42);
				output.rn(Name);
			}
			// The enum goes out as its int value, so V2 is written as 1 and V1 as 2.
			if (SchemaVersionFormat != global::dbo200c.KafkaSchema.Types.VersionFormat.Unspecified) {
				output.ry(48);
				output.rX((int) SchemaVersionFormat);
			}
			if (KskArn.Length != 0) {
				output.ry(66);
				output.rn(KskArn);
			}
			if (KskIsSkipped != false) {
				output.ry(72);
				output.rP(KskIsSkipped);
			}
			if (glueSchemaVersion_ != null) {
				output.ry(82);
				output.rv(GlueSchemaVersion);
			}
			if (glueSchemaVersionMetadata_ != null) {
				output.ry(90);
				output.rv(GlueSchemaVersionMetadata);
			}
			if (_unknownFields != null) {
				_unknownFields.g(output);
			}
		}

		/// <summary>
		/// Keeps one term for each branch of sX under the same condition, so the two methods must
		/// change together.
		/// </summary>
		public int sV() {
			int size = 0;
			if (Type.Length != 0) {
				size += 1 + TTB.o(Type);
			}
			if (Schema.Length != 0) {
				size += 1 + TTB.o(Schema);
			}
			if (Name.Length != 0) {
				size += 1 + TTB.o(Name);
			}
			if (SchemaVersionFormat != global::dbo200c.KafkaSchema.Types.VersionFormat.Unspecified) {
				size += 1 + TTB.w((int) SchemaVersionFormat);
			}
			if (KskArn.Length != 0) {
				size += 1 + TTB.o(KskArn);
			}
			if (KskIsSkipped != false) {
				size += 1 + 1;
			}
			if (glueSchemaVersion_ != null) {
				size += 1 + TTB.c(GlueSchemaVersion);
			}
			if (glueSchemaVersionMetadata_ != null) {
				size += 1 + TTB.c(GlueSchemaVersionMetadata);
			}
			if (_unknownFields != null) {
				size += _unknownFields.r();
			}
			return size;
		}

		/// <summary>
		/// A merge only overwrites with non-default values. Merging an instance whose KskIsSkipped
		/// is false leaves a true flag here untouched, and an Unspecified format leaves the current
		/// one.
		/// </summary>
		public void sM(KafkaSchema other) {
			if (other == null) {
				return;
			}
			if (other.Type.Length != 0) {
				Type = other.Type;
			}
			if (other.Schema.Length != 0) {
				Schema = other.Schema;
			}
			if (other.Name.Length != 0) {
				Name = other.Name;
			}
			if (other.SchemaVersionFormat != global::dbo200c.KafkaSchema.Types.VersionFormat.Unspecified) {
				SchemaVersionFormat = other.SchemaVersionFormat;
			}
			if (other.KskArn.Length != 0) {
				KskArn = other.KskArn;
			}
			if (other.KskIsSkipped != false) {
				KskIsSkipped = other.KskIsSkipped;
			}
			// A nested value is allocated only when this side has none; otherwise the existing
			// instance is kept and given to its sM rather than replaced.
			if (other.glueSchemaVersion_ != null) {
				if (glueSchemaVersion_ == null) {
					glueSchemaVersion_ = new TPI();
				}
				GlueSchemaVersion.sM(other.GlueSchemaVersion);
			}
			if (other.glueSchemaVersionMetadata_ != null) {
				if (glueSchemaVersionMetadata_ == null) {
					glueSchemaVersionMetadata_ = new TPI();
				}
				GlueSchemaVersionMetadata.sM(other.GlueSchemaVersionMetadata);
			}
			_unknownFields = Tkk.T(_unknownFields, other._unknownFields);
		}

		public void sM(TTk input) {
			uint tag;
			while ((tag = input.u()) != 0) {
				switch(tag) {
					default:
						_unknownFields = Tkk.n(_unknownFields, input);
						break;
					case 10: {
						Type = input.Hc();
						break;
					}
					case 26: {
						Schema = input.Hc();
						break;
					}
					case 42: {
						Name = input.Hc();
						break;
					}
					case 48: {
						// The cast does no range check, so a number outside 0 to 2 is stored as an
						// unnamed VersionFormat value. Being nonzero, it is passed to rX again by
						// sX.
						schemaVersionFormat_ = (global::dbo200c.KafkaSchema.Types.VersionFormat) input.Hu();
						break;
					}
					case 66: {
						KskArn = input.Hc();
						break;
					}
					case 72: {
						KskIsSkipped = input.Hi();
						break;
					}
					case 82: {
						if (glueSchemaVersion_ == null) {
							glueSchemaVersion_ = new TPI();
						}
						input.x(glueSchemaVersion_);
						break;
					}
					case 90: {
						if (glueSchemaVersionMetadata_ == null) {
							glueSchemaVersionMetadata_ = new TPI();
						}
						input.x(glueSchemaVersionMetadata_);
						break;
					}
				}
			}
		}

		public static class Types {
			public enum VersionFormat
			{
				/// <summary>
				/// The numeric order runs opposite to the names. These numbers are what sX writes
				/// and what case 48 casts back.
				/// </summary>
				[TDx("VERSION_FORMAT_UNSPECIFIED")] Unspecified = 0,
				[TDx("V2")] V2 = 1,
				[TDx("V1")] V1 = 2,
			}
		}
	}
}
