/*
 * Message type with two string fields, Host under tag 10 and Path under tag 18, plus unrecognised
 * fields; an empty string counts as unset when hashing, writing, sizing and merging.
 */
using System;

namespace BigQueryConnector
{
	internal sealed class Header : IMessage<Header>, IHasDescriptor, IEquatable<Header>, IDeepCloneable<Header> {
		private static readonly MessageParser<Header> _parser = new MessageParser<Header>(() => new Header());
		private UnknownFieldSet _unknownFields;

		public static MessageParser<Header> Parser {
			get { return _parser; }
		}

		public static Descriptor Descriptor {
			get { return DescriptorRegistry2.A().W()[8]; }
		}

		Descriptor IHasDescriptor.r() {
			return Descriptor;
		}

		private string _host = "";
		private string _path = "";

		public Header() {
		}

		/// <summary>
		/// Host and Path are immutable strings, so sharing them with other is enough; only the
		/// unknown fields go through UnknownFieldSet.b.
		/// </summary>
		public Header(Header other) : this() {
			_host = other._host;
			_path = other._path;
			_unknownFields = UnknownFieldSet.b(other._unknownFields);
		}

		public Header Clone() {
			return new Header(this);
		}

		public string Host {
			get { return _host; }
			set { _host = Preconditions.A<string>(value, "value"); }
		}

		public string Path {
			get { return _path; }
			set { _path = Preconditions.A<string>(value, "value"); }
		}

		public override bool Equals(object other) {
			return Equals(other as Header);
		}

		public bool Equals(Header other) {
			if (ReferenceEquals(other, null)) {
				return false;
			}
			if (ReferenceEquals(other, this)) {
				return true;
			}
			if (Host != other.Host) {
				return false;
			}
			if (Path != other.Path) {
				return false;
			}
			// Two instances with no unknown fields both hold null here, which object.Equals treats
			// as equal.
			return object.Equals(_unknownFields, other._unknownFields);
		}

		public override int GetHashCode() {
			int hash = 1;
			if (Host.Length != 0) {
				hash ^= Host.GetHashCode();
			}
			if (Path.Length != 0) {
				hash ^= Path.GetHashCode();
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
			// Host is written first under tag 10, then Path under tag 18; CalculateSize must count
			// the same fields under the same conditions.
			if (Host.Length != 0) {
				output.ww(10);
				output.Mc(Host);
			}
			if (Path.Length != 0) {
				output.ww(18);
				output.Mc(Path);
			}
			if (_unknownFields != null) {
				_unknownFields.O(output);
			}
		}

		public int CalculateSize() {
			int size = 0;
			if (Host.Length != 0) {
				// The 1 is the one-byte tag, since 10 and 18 are both below 128.
				size += 1 + CodedOutput.c(Host);
			}
			if (Path.Length != 0) {
				size += 1 + CodedOutput.c(Path);
			}
			if (_unknownFields != null) {
				size += _unknownFields.t();
			}
			return size;
		}

		public void MergeFrom(Header other) {
			if (other == null) {
				return;
			}
			// An empty Path in other leaves this Path as it is.
			if (other.Host.Length != 0) {
				Host = other.Host;
			}
			if (other.Path.Length != 0) {
				Path = other.Path;
			}
			_unknownFields = UnknownFieldSet.Q(_unknownFields, other._unknownFields);
		}

		public void MergeFrom(CodedInput input) {
			uint tag;
			// Reading stops at tag 0; a repeated tag overwrites the earlier value, so the last one
			// wins.
			while ((tag = input.s()) != 0u) {
				switch (tag) {
					case 10:
						Host = input.bn();
						break;
					case 18:
						Path = input.bn();
						break;
					default:
						_unknownFields = UnknownFieldSet.E(_unknownFields, input);
						break;
				}
			}
		}
	}
}
