/*
 * Holds a list of KafkaSchema entries and a BatchArn string. The list is written, sized and read
 * through one static codec built with 10 and KafkaSchema.Parser, while BatchArn uses tag 18.
 * Resources has no setter, so callers change the list in place.
 */
using System;

namespace dbo200c
{
	internal sealed class SchemaBatch : TTw<SchemaBatch>, TTI, System.IEquatable<SchemaBatch>, TTv<SchemaBatch>
	{
		private static readonly TTZ<SchemaBatch> _parser = new TTZ<SchemaBatch>(() => new SchemaBatch());
		private Tkk _unknownFields;
		/// <summary>
		/// The 10 given here is the same value that case 10 in sM(TTk) matches, so the two must be
		/// changed together.
		/// </summary>
		private static readonly TTP<KafkaSchema> _repeated_resources_codec = TTD.k<KafkaSchema>(10, KafkaSchema.Parser);

		public static TTZ<SchemaBatch> Parser {
			get { return _parser; }
		}

		public static TDk Descriptor {
			get { return Tww.J().y()[2]; }
		}

		TDk TTI.r() {
			return Descriptor;
		}

		private readonly Tkw<KafkaSchema> resources_ = new Tkw<KafkaSchema>();
		private string batchArn_ = "";

		public SchemaBatch() {
		}

		public SchemaBatch(SchemaBatch other) : this() {
			// resources_ is readonly but may still be assigned here because this is a constructor;
			// it takes the result of the other list's sW.
			resources_ = other.resources_.sW();
			batchArn_ = other.batchArn_;
			_unknownFields = Tkk.x(other._unknownFields);
		}

		public SchemaBatch sW() {
			return new SchemaBatch(this);
		}

		public Tkw<KafkaSchema> Resources {
			get { return resources_; }
		}

		public string BatchArn {
			get { return batchArn_; }
			set {
				batchArn_ = TkN.v(value, "value");
			}
		}

		public override bool Equals(object other) {
			return Equals(other as SchemaBatch);
		}

		public bool Equals(SchemaBatch other) {
			if (ReferenceEquals(other, null)) {
				return false;
			}
			if (ReferenceEquals(other, this)) {
				return true;
			}
			if(!resources_.Equals(other.resources_)) return false;
			if (BatchArn != other.BatchArn) return false;
			return Equals(_unknownFields, other._unknownFields);
		}

		public override int GetHashCode() {
			int hash = 1;
			// Unlike BatchArn, the list's hash is always mixed in, even when the list is empty.
			hash ^= resources_.GetHashCode();
			if (BatchArn.Length != 0) hash ^= BatchArn.GetHashCode();
			if (_unknownFields != null) {
				hash ^= _unknownFields.GetHashCode();
			}
			return hash;
		}

		public override string ToString() {
			return TTg.w(this);
		}

		public void sX(TTB output) {
			resources_.T(output, _repeated_resources_codec);
			if (BatchArn.Length != 0) {
				output.ry(18);
				output.rn(BatchArn);
			}
			if (_unknownFields != null) {
				_unknownFields.g(output);
			}
		}

		public int sV() {
			int size = 0;
			size += resources_.I(_repeated_resources_codec);
			if (BatchArn.Length != 0) {
				size += 1 + TTB.o(BatchArn);
			}
			if (_unknownFields != null) {
				size += _unknownFields.r();
			}
			return size;
		}

		public void sM(SchemaBatch other) {
			if (other == null) {
				return;
			}
			// The list is passed to b together with other's list. BatchArn is copied only when
			// non-empty, so an empty BatchArn in other leaves this one as it was.
			resources_.b(other.resources_);
			if (other.BatchArn.Length != 0) {
				BatchArn = other.BatchArn;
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
						resources_.r(input, _repeated_resources_codec);
						break;
					}
					case 18: {
						BatchArn = input.Hc();
						break;
					}
				}
			}
		}
	}
}
