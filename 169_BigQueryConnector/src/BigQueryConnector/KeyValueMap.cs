/*
 * Message with a single repeated field, Entries, made of nested KeyValueEntry messages, each
 * holding a Key and a Value string. Entries is kept as a list, and nothing here checks for
 * duplicate keys, so MergeFrom(CodedInput) reads every tag-10 entry and MergeFrom(KeyValueMap)
 * hands the other list to _entries.D whatever keys it holds.
 */
using System;

namespace BigQueryConnector
{
	internal sealed partial class KeyValueMap : IMessage<KeyValueMap>, IHasDescriptor, IEquatable<KeyValueMap>, IDeepCloneable<KeyValueMap> {
		private static readonly MessageParser<KeyValueMap> _parser;
		private UnknownFieldSet _unknownFields;
		private static readonly FieldCodec<KeyValueMap.EntryTypes.KeyValueEntry> _entriesCodec;
		private static Func<KeyValueMap> _factory;

		public static MessageParser<KeyValueMap> Parser {
			get { return _parser; }
		}

		public static Descriptor Descriptor {
			get { return DescriptorRegistry2.A().W()[4]; }
		}

		/// <summary>
		/// Readonly, created empty and exposed only through the Entries getter, so code changes the
		/// list's contents instead of replacing the list.
		/// </summary>
		private readonly RepeatedField<KeyValueMap.EntryTypes.KeyValueEntry> _entries = new RepeatedField<KeyValueMap.EntryTypes.KeyValueEntry>();

		public KeyValueMap() {
		}

		public KeyValueMap(KeyValueMap other) : this() {
			// Assigning a readonly field is allowed in a constructor; this replaces the
			// initializer's empty list with the result of other._entries.lB().
			_entries = other._entries.lB();
			_unknownFields = UnknownFieldSet.b(other._unknownFields);
		}

		public KeyValueMap Clone() {
			return new KeyValueMap(this);
		}

		public RepeatedField<KeyValueMap.EntryTypes.KeyValueEntry> Entries {
			get { return _entries; }
		}

		public override bool Equals(object other) {
			return Equals(other as KeyValueMap);
		}

		public bool Equals(KeyValueMap other) {
			if (ReferenceEquals(other, null)) {
				return false;
			}
			if (ReferenceEquals(other, this)) {
				return true;
			}
			if (!_entries.Equals(other._entries)) {
				return false;
			}
			return object.Equals(_unknownFields, other._unknownFields);
		}

		public override int GetHashCode() {
			int hash = 1;
			// The entry list adds to the hash even when it is empty, so an empty map with no
			// unknown fields hashes to 1 XOR the empty list's hash.
			hash ^= _entries.GetHashCode();
			if (_unknownFields != null) {
				hash ^= _unknownFields.GetHashCode();
			}
			return hash;
		}

		public override string ToString() {
			return MessageFormatter.D(this);
		}

		public void WriteTo(CodedOutput output) {
			// Entries are written before unknown fields; CalculateSize counts the same two parts
			// with the same codec.
			_entries.W(output, _entriesCodec);
			if (_unknownFields != null) {
				_unknownFields.O(output);
			}
		}

		public int CalculateSize() {
			int size = 0;
			size += _entries.f(_entriesCodec);
			if (_unknownFields != null) {
				size += _unknownFields.t();
			}
			return size;
		}

		public void MergeFrom(KeyValueMap other) {
			if (other == null) {
				return;
			}
			_entries.D(other._entries);
			_unknownFields = UnknownFieldSet.Q(_unknownFields, other._unknownFields);
		}

		public void MergeFrom(CodedInput input) {
			uint tag;
			while ((tag = input.s()) != 0u) {
				// Tag 10, field 1 with wire type 2, is the only known tag; anything else is kept
				// in _unknownFields.
				if (tag == 10u) {
					_entries.t(input, _entriesCodec);
				} else {
					_unknownFields = UnknownFieldSet.E(_unknownFields, input);
				}
			}
		}

		private static KeyValueMap CreateInstance() {
			return new KeyValueMap();
		}

		public static partial class EntryTypes {
			public sealed partial class KeyValueEntry : IMessage<KeyValueEntry>, IHasDescriptor, IEquatable<KeyValueEntry>, IDeepCloneable<KeyValueEntry> {
				private static readonly MessageParser<KeyValueEntry> _parser = new MessageParser<KeyValueEntry>(() => new KeyValueEntry());
				private UnknownFieldSet _unknownFields;

				public static MessageParser<KeyValueEntry> Parser {
					get { return _parser; }
				}

				public static Descriptor Descriptor {
					get { return KeyValueMap.Descriptor.X()[0]; }
				}

				Descriptor IHasDescriptor.r() {
					return Descriptor;
				}

				private string _key = "";
				private string _value = "";

				public KeyValueEntry() {
				}

				/// <summary>
				/// Key and Value are immutable strings, so sharing the references copies them; the
				/// unknown fields go through UnknownFieldSet.b.
				/// </summary>
				public KeyValueEntry(KeyValueEntry other) : this() {
					_key = other._key;
					_value = other._value;
					_unknownFields = UnknownFieldSet.b(other._unknownFields);
				}

				public KeyValueEntry Clone() {
					return new KeyValueEntry(this);
				}

				public string Key {
					get { return _key; }
					set { _key = Preconditions.A<string>(value, "value"); }
				}

				public string Value {
					get { return _value; }
					set { _value = Preconditions.A<string>(value, "value"); }
				}

				public override bool Equals(object other) {
					return Equals(other as KeyValueEntry);
				}

				public override string ToString() {
					return MessageFormatter.D(this);
				}

				public void MergeFrom(CodedInput input) {
					uint tag;
					// Key arrives under tag 10 and Value under 18; reading ends at tag 0, and an
					// entry that sends a key twice keeps the last one.
					while ((tag = input.s()) != 0u) {
						switch (tag) {
							case 10:
								Key = input.bn();
								break;
							case 18:
								Value = input.bn();
								break;
							default:
								_unknownFields = UnknownFieldSet.E(_unknownFields, input);
								break;
						}
					}
				}
			}
		}
	}
}
