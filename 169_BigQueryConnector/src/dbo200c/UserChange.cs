/*
 * Holds a user id string, a nested KafkaSchema under Properties and a suppressed flag, using the
 * same tags 10, 18 and 24 as the first three fields of KafkaKeyValue. sX and sV skip default
 * values, and sM(TTk) fills the fields from those tags. sM(UserChange) merges another instance in
 * and recurses into Properties through KafkaSchema.sM.
 */
using System;

namespace dbo200c
{
	internal sealed class UserChange : TTw<UserChange>, TTI, System.IEquatable<UserChange>, TTv<UserChange>
	{
		private static readonly TTZ<UserChange> _parser = new TTZ<UserChange>(() => new UserChange());
		private Tkk _unknownFields;
		private KafkaSchema properties_;
		private bool suppressed_;

		public static TTZ<UserChange> Parser {
			get { return _parser; }
		}

		public static TDk Descriptor {
			get { return Tww.J().y()[4]; }
		}

		TDk TTI.r() {
			return Descriptor;
		}

		private string userId_ = "";

		public UserChange() {
		}

		public UserChange(UserChange other) : this() {
			userId_ = other.userId_;
			// Properties gets a new KafkaSchema from KafkaSchema.sW, so setting fields on the
			// clone's Properties does not touch the source's.
			Properties = other.properties_ != null ? other.Properties.sW() : null;
			suppressed_ = other.suppressed_;
			_unknownFields = Tkk.x(other._unknownFields);
		}

		public UserChange sW() {
			return new UserChange(this);
		}

		public string UserId {
			get { return userId_; }
			set {
				userId_ = TkN.v(value, "value");
			}
		}

		public KafkaSchema Properties {
			get { return properties_; }
			set {
				properties_ = value;
			}
		}

		public bool Suppressed {
			get { return suppressed_; }
			set {
				suppressed_ = value;
			}
		}

		public override bool Equals(object other) {
			return Equals(other as UserChange);
		}

		public bool Equals(UserChange other) {
			if (ReferenceEquals(other, null)) {
				return false;
			}
			if (ReferenceEquals(other, this)) {
				return true;
			}
			if (UserId != other.UserId) return false;
			if (!object.Equals(Properties, other.Properties)) return false;
			if (Suppressed != other.Suppressed) return false;
			return Equals(_unknownFields, other._unknownFields);
		}

		public override int GetHashCode() {
			int hash = 1;
			if (UserId.Length != 0) hash ^= UserId.GetHashCode();
			// Properties has no default other than null, so an empty but non-null KafkaSchema
			// still mixes its hash in.
			if (properties_ != null) hash ^= Properties.GetHashCode();
			if (Suppressed != false) hash ^= Suppressed.GetHashCode();
			if (_unknownFields != null) {
				hash ^= _unknownFields.GetHashCode();
			}
			return hash;
		}

		public override string ToString() {
			return TTg.w(this);
		}

		public void sX(TTB output) {
			if (UserId.Length != 0) {
				output.ry(10);
				output.rn(UserId);
			}
			// A non-null but empty Properties is still written, unlike an empty UserId, because
			// only null marks it absent.
			if (properties_ != null) {
				output.ry(18);
				output.rv(Properties);
			}
			if (Suppressed != false) {
				output.ry(24);
				output.rP(Suppressed);
			}
			if (_unknownFields != null) {
				_unknownFields.g(output);
			}
		}

		public int sV() {
			int size = 0;
			if (UserId.Length != 0) {
				size += 1 + TTB.o(UserId);
			}
			if (properties_ != null) {
				size += 1 + TTB.c(Properties);
			}
			if (Suppressed != false) {
				size += 1 + 1;
			}
			if (_unknownFields != null) {
				size += _unknownFields.r();
			}
			return size;
		}

		public void sM(UserChange other) {
			if (other == null) {
				return;
			}
			if (other.UserId.Length != 0) {
				UserId = other.UserId;
			}
			// When other has Properties, an empty one is created here if needed. KafkaSchema.sM
			// then copies only non-default values, so earlier values in this Properties stay
			// unless other sets them.
			if (other.properties_ != null) {
				if (properties_ == null) {
					properties_ = new KafkaSchema();
				}
				Properties.sM(other.Properties);
			}
			if (other.Suppressed != false) {
				Suppressed = other.Suppressed;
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
						UserId = input.Hc();
						break;
					}
					case 18: {
						// A second tag 18 reuses the Properties created by the first instead of
						// replacing it.
						if (properties_ == null) {
							properties_ = new KafkaSchema();
						}
						input.x(properties_);
						break;
					}
					case 24: {
						Suppressed = input.Hi();
						break;
					}
				}
			}
		}
	}
}
