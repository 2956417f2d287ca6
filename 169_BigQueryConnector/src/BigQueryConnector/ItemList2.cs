/*
 * Message holding one repeated field, Items, whose elements are nested Item messages with a Title
 * and a Text string. The list field is readonly and reachable only through the Items getter, so
 * callers change its contents rather than replace it. WriteTo, CalculateSize and
 * MergeFrom(CodedInput) all pass the same _itemsCodec to the list. Item parses Title under tag 10
 * and Text under tag 18, and its Descriptor is taken from ItemList2.Descriptor at index 0.
 */
using System;

namespace BigQueryConnector
{
	internal sealed partial class ItemList2 : IMessage<ItemList2>, IHasDescriptor, IEquatable<ItemList2>, IDeepCloneable<ItemList2> {
		private static readonly MessageParser<ItemList2> _parser;
		private UnknownFieldSet _unknownFields;
		private static readonly FieldCodec<ItemList2.ItemTypes.Item> _itemsCodec;
		private static Func<ItemList2> _factory;

		public static MessageParser<ItemList2> Parser {
			get { return _parser; }
		}

		public static Descriptor Descriptor {
			get { return DescriptorRegistry2.A().W()[7]; }
		}

		Descriptor IHasDescriptor.r() {
			return Descriptor;
		}

		private readonly RepeatedField<ItemList2.ItemTypes.Item> _items = new RepeatedField<ItemList2.ItemTypes.Item>();

		public ItemList2() {
		}

		public ItemList2(ItemList2 other) : this() {
			// A readonly field may be assigned in a constructor, so the result of
			// other._items.lB() replaces the empty list made by the initializer.
			_items = other._items.lB();
			_unknownFields = UnknownFieldSet.b(other._unknownFields);
		}

		public ItemList2 Clone() {
			return new ItemList2(this);
		}

		public RepeatedField<ItemList2.ItemTypes.Item> Items {
			get { return _items; }
		}

		public override bool Equals(object other) {
			return Equals(other as ItemList2);
		}

		public bool Equals(ItemList2 other) {
			if (ReferenceEquals(other, null)) {
				return false;
			}
			if (ReferenceEquals(other, this)) {
				return true;
			}
			// The lists decide first; unknown fields are compared only when the lists match.
			if (!_items.Equals(other._items)) {
				return false;
			}
			return object.Equals(_unknownFields, other._unknownFields);
		}

		public override int GetHashCode() {
			int hash = 1;
			// The list's hash is mixed in even when the list is empty.
			hash ^= _items.GetHashCode();
			if (_unknownFields != null) {
				hash ^= _unknownFields.GetHashCode();
			}
			return hash;
		}

		public override string ToString() {
			return MessageFormatter.D(this);
		}

		public void WriteTo(CodedOutput output) {
			_items.W(output, _itemsCodec);
			if (_unknownFields != null) {
				_unknownFields.O(output);
			}
		}

		public int CalculateSize() {
			int size = 0;
			size += _items.f(_itemsCodec);
			if (_unknownFields != null) {
				size += _unknownFields.t();
			}
			return size;
		}

		public void MergeFrom(ItemList2 other) {
			if (other == null) {
				return;
			}
			_items.D(other._items);
			_unknownFields = UnknownFieldSet.Q(_unknownFields, other._unknownFields);
		}

		public void MergeFrom(CodedInput input) {
			uint tag;
			while ((tag = input.s()) != 0u) {
				// Tag 10 is field 1 with wire type 2 (1 times 8 plus 2), so each length-delimited
				// item is read with _itemsCodec; every other tag goes to the unknown fields.
				if (tag == 10u) {
					_items.t(input, _itemsCodec);
				} else {
					_unknownFields = UnknownFieldSet.E(_unknownFields, input);
				}
			}
		}

		private static ItemList2 CreateInstance() {
			return new ItemList2();
		}

		public static partial class ItemTypes {
			public sealed partial class Item : IMessage<Item>, IHasDescriptor, IEquatable<Item>, IDeepCloneable<Item> {
				private static readonly MessageParser<Item> _parser = new MessageParser<Item>(() => new Item());
				private UnknownFieldSet _unknownFields;

				public static MessageParser<Item> Parser {
					get { return _parser; }
				}

				public static Descriptor Descriptor {
					get { return ItemList2.Descriptor.X()[0]; }
				}

				Descriptor IHasDescriptor.r() {
					return Descriptor;
				}

				private string _title = "";
				private string _text = "";

				public Item() {
				}

				/// <summary>
				/// Copies both strings and the unknown fields from other; Title and Text start as
				/// empty strings, never null.
				/// </summary>
				public Item(Item other) : this() {
					_title = other._title;
					_text = other._text;
					_unknownFields = UnknownFieldSet.b(other._unknownFields);
				}

				public Item Clone() {
					return new Item(this);
				}

				public string Title {
					get { return _title; }
					set { _title = Preconditions.A<string>(value, "value"); }
				}

				public string Text {
					get { return _text; }
					set { _text = Preconditions.A<string>(value, "value"); }
				}

				public override bool Equals(object other) {
					return Equals(other as Item);
				}

				public override string ToString() {
					return MessageFormatter.D(this);
				}

				public void MergeFrom(CodedInput input) {
					uint tag;
					// Reads until tag 0: Title under 10, Text under 18, and any other tag into
					// _unknownFields; a tag seen twice keeps its last value.
					while ((tag = input.s()) != 0u) {
						switch (tag) {
							case 10:
								Title = input.bn();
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
	}
}
