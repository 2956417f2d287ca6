/*
 * Holds a key string, a nested KafkaSchema, a suppressed flag and a nested TPr, and moves them to
 * and from a tag-based stream. sX writes a field only when it differs from its default (empty,
 * false or null), and sV has one term for each of those writes. sM(TTk) reads the same tags back
 * into the matching fields. sM(KafkaKeyValue) folds another instance into this one and recurses
 * into the nested values. The copy constructor behind sW gives the copy new nested objects from
 * their own sW.
 */
using System;

namespace dbo200c
{
	internal sealed class KafkaKeyValue : TTw<KafkaKeyValue>, TTI, System.IEquatable<KafkaKeyValue>, TTv<KafkaKeyValue>
	{
		private static readonly TTZ<KafkaKeyValue> _parser = new TTZ<KafkaKeyValue>(() => new KafkaKeyValue());
		private Tkk _unknownFields;
		private KafkaSchema value_;
		private bool suppressed_;
		private TPr avroValue_;

		public static TTZ<KafkaKeyValue> Parser {
			get { return _parser; }
		}

		public static TDk Descriptor {
			get { return Tww.J().y()[5]; }
		}

		TDk TTI.r() {
			return Descriptor;
		}

		private string key_ = "";

		public KafkaKeyValue() {
		}

		public KafkaKeyValue(KafkaKeyValue other) : this() {
			key_ = other.key_;
			// Value gets a new KafkaSchema from KafkaSchema.sW, so the copy owns its own schema; a
			// null Value stays null.
			Value = other.value_ != null ? other.Value.sW() : null;
			suppressed_ = other.suppressed_;
			AvroValue = other.avroValue_ != null ? other.AvroValue.sW() : null;
			_unknownFields = Tkk.x(other._unknownFields);
		}

		public KafkaKeyValue sW() {
			return new KafkaKeyValue(this);
		}

		public string Key {
			get { return key_; }
			set {
				key_ = TkN.v(value, "value");
			}
		}

		public KafkaSchema Value {
			get { return value_; }
			set {
				value_ = value;
			}
		}

		public bool Suppressed {
			get { return suppressed_; }
			set {
				suppressed_ = value;
			}
		}

		public TPr AvroValue {
			get { return avroValue_; }
			set {
				avroValue_ = value;
			}
		}

		public override bool Equals(object other) {
			return Equals(other as KafkaKeyValue);
		}

		public bool Equals(KafkaKeyValue other) {
			if (ReferenceEquals(other, null)) {
				return false;
			}
			if (ReferenceEquals(other, this)) {
				return true;
			}
			if (Key != other.Key) return false;
			if (!object.Equals(Value, other.Value)) return false;
			if (Suppressed != other.Suppressed) return false;
			if (!object.Equals(AvroValue, other.AvroValue)) return false;
			return Equals(_unknownFields, other._unknownFields);
		}

		public override int GetHashCode() {
			// The hash starts at 1 and XORs in only non-default fields, so an instance with all
			// defaults and no unknown fields hashes to 1. Equals treats all such instances as
			// equal, so the two agree.
			int hash = 1;
			if (Key.Length != 0) hash ^= Key.GetHashCode();
			if (value_ != null) hash ^= Value.GetHashCode();
			if (Suppressed != false) hash ^= Suppressed.GetHashCode();
			if (avroValue_ != null) hash ^= AvroValue.GetHashCode();
			if (_unknownFields != null) {
				hash ^= _unknownFields.GetHashCode();
			}
			return hash;
		}

		public override string ToString() {
			return TTg.w(this);
		}

		public void sX(TTB output) {
			if (Key.Length != 0) {
				output.ry(10);
				output.rn(Key);
			}
			if (value_ != null) {
				output.ry(18);
				output.rv(Value);
			}
			if (Suppressed != false) {
				output.ry(24);
				output.rP(Suppressed);
			}
			if (avroValue_ != null) {
				output.ry(34);
				output.rv(AvroValue);
			}
			if (_unknownFields != null) {
				_unknownFields.g(output);
			}
		}

		/// <summary>
		/// Each branch follows the same condition as its branch in sX. For example, an instance
		/// with only Suppressed set to true gives 1 + 1 = 2.
		/// </summary>
		public int sV() {
			int size = 0;
			if (Key.Length != 0) {
				size += 1 + TTB.o(Key);
			}
			if (value_ != null) {
				size += 1 + TTB.c(Value);
			}
			if (Suppressed != false) {
				size += 1 + 1;
			}
			if (avroValue_ != null) {
				size += 1 + TTB.c(AvroValue);
			}
			if (_unknownFields != null) {
				size += _unknownFields.r();
			}
			return size;
		}

		/// <summary>
		/// Scalars are copied only when other holds a non-default value, so a merge can never clear
		/// Key or reset Suppressed to false. Nested values are created here if absent and then
		/// passed to their own sM.
		/// </summary>
		public void sM(KafkaKeyValue other) {
			if (other == null) {
				return;
			}
			if (other.Key.Length != 0) {
				Key = other.Key;
			}
			if (other.value_ != null) {
				if (value_ == null) {
					value_ = new KafkaSchema();
				}
				Value.sM(other.Value);
			}
			if (other.Suppressed != false) {
				Suppressed = other.Suppressed;
			}
			if (other.avroValue_ != null) {
				if (avroValue_ == null) {
					avroValue_ = new TPr();
				}
				AvroValue.sM(other.AvroValue);
			}
			_unknownFields = Tkk.T(_unknownFields, other._unknownFields);
		}

		public void sM(TTk input) {
			uint tag;
			// Reading stops when input.u() yields 0. A tag seen twice overwrites Key or
			// Suppressed, while tags 18 and 34 reuse the instance created the first time.
			while ((tag = input.u()) != 0) {
				switch(tag) {
					default:
						_unknownFields = Tkk.n(_unknownFields, input);
						break;
					case 10: {
						Key = input.Hc();
						break;
					}
					case 18: {
						if (value_ == null) {
							value_ = new KafkaSchema();
						}
						input.x(value_);
						break;
					}
					case 24: {
						Suppressed = input.Hi();
						break;
					}
					case 34: {
						if (avroValue_ == null) {
							avroValue_ = new TPr();
						}
						input.x(avroValue_);
						break;
					}
				}
			}
		}
	}
}
