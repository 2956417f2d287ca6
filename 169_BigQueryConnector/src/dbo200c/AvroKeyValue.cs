/*
 * Holds a key string, a value string and an integer schema id next to an _unknownFields holder;
 * the copy constructor copies all four, and sW uses it to clone.
 */
using System;

namespace dbo200c
{
	internal sealed partial class AvroKeyValue : TTw<AvroKeyValue>, TTI, System.IEquatable<AvroKeyValue>, TTv<AvroKeyValue>
	{
		private static readonly TTZ<AvroKeyValue> _parser = new TTZ<AvroKeyValue>(() => new AvroKeyValue());
		private Tkk _unknownFields;
		private int schemaId_;

		public static TTZ<AvroKeyValue> Parser {
			get { return _parser; }
		}

		public static TDk Descriptor {
			// Index 1 of the Tww.J().y() list; the other types here use 0 and 2 to 6, so each type
			// has its own slot.
			get { return Tww.J().y()[1]; }
		}

		TDk TTI.r() {
			return Descriptor;
		}

		private string key_ = "";
		private string value_ = "";

		public AvroKeyValue() {
		}

		public AvroKeyValue(AvroKeyValue other) : this() {
			key_ = other.key_;
			value_ = other.value_;
			schemaId_ = other.schemaId_;
			_unknownFields = Tkk.x(other._unknownFields);
		}

		public AvroKeyValue sW() {
			return new AvroKeyValue(this);
		}

		public string Key {
			get { return key_; }
			set {
				key_ = TkN.v(value, "value");
			}
		}

		public string Value {
			get { return value_; }
			set {
				value_ = TkN.v(value, "value");
			}
		}

		public int SchemaId {
			get { return schemaId_; }
			set {
				schemaId_ = value;
			}
		}

		public override bool Equals(object other) {
			// An argument that is not an AvroKeyValue becomes null through as, and that null is
			// what the typed overload receives.
			return Equals(other as AvroKeyValue);
		}

		public override string ToString() {
			return TTg.w(this);
		}
	}
}
