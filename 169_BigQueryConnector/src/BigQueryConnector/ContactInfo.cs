/*
 * Message type with four string fields, Name, Email, Phone and Address, plus a set of fields it
 * did not recognise. Every string starts empty, and an empty string counts as unset: it is skipped
 * when hashing, writing, sizing and merging. WriteTo and CalculateSize check the same fields in
 * the same order under the same conditions, so a change to one needs the same change to the other.
 */
using System;

namespace BigQueryConnector
{
	internal sealed class ContactInfo : IMessage<ContactInfo>, IHasDescriptor, IEquatable<ContactInfo>, IDeepCloneable<ContactInfo> {
		private static readonly MessageParser<ContactInfo> _parser = new MessageParser<ContactInfo>(() => new ContactInfo());
		private UnknownFieldSet _unknownFields;

		public static MessageParser<ContactInfo> Parser {
			get { return _parser; }
		}

		public static Descriptor Descriptor {
			get { return DescriptorRegistry2.A().W()[6]; }
		}

		Descriptor IHasDescriptor.r() {
			return Descriptor;
		}

		private string _name = "";
		private string _email = "";
		private string _phone = "";
		private string _address = "";

		public ContactInfo() {
		}

		/// <summary>
		/// Strings are immutable, so sharing the four references is a full copy; only the unknown
		/// fields pass through UnknownFieldSet.b.
		/// </summary>
		public ContactInfo(ContactInfo other) : this() {
			_name = other._name;
			_email = other._email;
			_phone = other._phone;
			_address = other._address;
			_unknownFields = UnknownFieldSet.b(other._unknownFields);
		}

		public ContactInfo Clone() {
			return new ContactInfo(this);
		}

		public string Name {
			get { return _name; }
			set { _name = Preconditions.A<string>(value, "value"); }
		}

		public string Email {
			get { return _email; }
			set { _email = Preconditions.A<string>(value, "value"); }
		}

		public string Phone {
			get { return _phone; }
			set { _phone = Preconditions.A<string>(value, "value"); }
		}

		public string Address {
			get { return _address; }
			set { _address = Preconditions.A<string>(value, "value"); }
		}

		public override bool Equals(object other) {
			return Equals(other as ContactInfo);
		}

		public bool Equals(ContactInfo other) {
			if (ReferenceEquals(other, null)) {
				return false;
			}
			if (ReferenceEquals(other, this)) {
				return true;
			}
			if (Name != other.Name) {
				return false;
			}
			if (Email != other.Email) {
				return false;
			}
			if (Phone != other.Phone) {
				return false;
			}
			if (Address != other.Address) {
				return false;
			}
			// object.Equals treats two null sets as equal, so two messages with no unknown fields
			// compare equal at this step.
			return object.Equals(_unknownFields, other._unknownFields);
		}

		public override int GetHashCode() {
			// Starts at 1 and XORs in only non-empty fields, so a default instance with no unknown
			// fields hashes to 1.
			int hash = 1;
			if (Name.Length != 0) {
				hash ^= Name.GetHashCode();
			}
			if (Email.Length != 0) {
				hash ^= Email.GetHashCode();
			}
			if (Phone.Length != 0) {
				hash ^= Phone.GetHashCode();
			}
			if (Address.Length != 0) {
				hash ^= Address.GetHashCode();
			}
			if (_unknownFields != null) {
				hash ^= _unknownFields.GetHashCode();
			}
			return hash;
		}

		public override string ToString() {
			return MessageFormatter.D(this);
		}

		public void WriteTo(CodedOutput output) {
			// Each tag is the field number times 8 plus wire type 2 for strings: Name, field 1,
			// gives 10; Email gives 18, Phone 26 and Address 34.
			if (Name.Length != 0) {
				output.ww(10);
				output.Mc(Name);
			}
			if (Email.Length != 0) {
				output.ww(18);
				output.Mc(Email);
			}
			if (Phone.Length != 0) {
				output.ww(26);
				output.Mc(Phone);
			}
			if (Address.Length != 0) {
				output.ww(34);
				output.Mc(Address);
			}
			if (_unknownFields != null) {
				_unknownFields.O(output);
			}
		}

		public int CalculateSize() {
			int size = 0;
			if (Name.Length != 0) {
				// The 1 counts the tag; every tag here is below 128, so each takes one byte.
				size += 1 + CodedOutput.c(Name);
			}
			if (Email.Length != 0) {
				size += 1 + CodedOutput.c(Email);
			}
			if (Phone.Length != 0) {
				size += 1 + CodedOutput.c(Phone);
			}
			if (Address.Length != 0) {
				size += 1 + CodedOutput.c(Address);
			}
			if (_unknownFields != null) {
				size += _unknownFields.t();
			}
			return size;
		}

		public void MergeFrom(ContactInfo other) {
			if (other == null) {
				return;
			}
			// Only non-empty strings are copied, so merging never clears a field that is already
			// set.
			if (other.Name.Length != 0) {
				Name = other.Name;
			}
			if (other.Email.Length != 0) {
				Email = other.Email;
			}
			if (other.Phone.Length != 0) {
				Phone = other.Phone;
			}
			if (other.Address.Length != 0) {
				Address = other.Address;
			}
			_unknownFields = UnknownFieldSet.Q(_unknownFields, other._unknownFields);
		}

		public void MergeFrom(CodedInput input) {
			uint tag;
			// Reads tags until a zero tag. A field seen twice keeps its last value, and any other
			// tag replaces _unknownFields with the result of UnknownFieldSet.E.
			while ((tag = input.s()) != 0u) {
				switch (tag) {
					case 10:
						Name = input.bn();
						break;
					case 18:
						Email = input.bn();
						break;
					case 26:
						Phone = input.bn();
						break;
					case 34:
						Address = input.bn();
						break;
					default:
						_unknownFields = UnknownFieldSet.E(_unknownFields, input);
						break;
				}
			}
		}
	}
}
