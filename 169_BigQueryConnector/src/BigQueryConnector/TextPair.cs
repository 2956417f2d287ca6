/*
 * Message with two string fields, Name under tag 10 and Text under tag 18, plus unrecognised
 * fields. Parsing loops until a zero tag, the setters pass values through Preconditions.A, and the
 * descriptor is entry 5 of DescriptorRegistry2.A().W().
 */
using System;

namespace BigQueryConnector
{
	internal sealed partial class TextPair : IMessage<TextPair>, IHasDescriptor, IEquatable<TextPair>, IDeepCloneable<TextPair> {
		private static readonly MessageParser<TextPair> _parser = new MessageParser<TextPair>(() => new TextPair());
		private UnknownFieldSet _unknownFields;

		public static MessageParser<TextPair> Parser {
			get { return _parser; }
		}

		public static Descriptor Descriptor {
			get { return DescriptorRegistry2.A().W()[5]; }
		}

		Descriptor IHasDescriptor.r() {
			return Descriptor;
		}

		private string _name = "";
		private string _text = "";

		public TextPair() {
		}

		/// <summary>
		/// Strings are immutable, so sharing Name and Text with other is a full copy; only the
		/// unknown fields pass through UnknownFieldSet.b.
		/// </summary>
		public TextPair(TextPair other) : this() {
			_name = other._name;
			_text = other._text;
			_unknownFields = UnknownFieldSet.b(other._unknownFields);
		}

		public TextPair Clone() {
			return new TextPair(this);
		}

		public string Name {
			get { return _name; }
			set { _name = Preconditions.A<string>(value, "value"); }
		}

		public string Text {
			get { return _text; }
			set { _text = Preconditions.A<string>(value, "value"); }
		}

		public override bool Equals(object other) {
			return Equals(other as TextPair);
		}

		public override string ToString() {
			return MessageFormatter.D(this);
		}

		public void MergeFrom(CodedInput input) {
			uint tag;
			// A tag that appears twice overwrites the earlier value; an unmatched tag replaces
			// _unknownFields with the result of UnknownFieldSet.E.
			while ((tag = input.s()) != 0u) {
				switch (tag) {
					case 10:
						Name = input.bn();
						break;
					case 18:
						Text = input.bn();
						break;
					default:
						_unknownFields = UnknownFieldSet.E(_unknownFields, input);
						break;
				}
			}
		}
	}
}
