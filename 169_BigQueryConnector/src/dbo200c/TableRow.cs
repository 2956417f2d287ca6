/*
 * Holds one Id string. sX writes it under tag 10 only when it is non-empty, and sM(TTk) reads it
 * back under the same tag, routing any other tag through Tkk.n into _unknownFields.
 */
using System;

namespace dbo200c
{
	internal sealed class TableRow : TTw<TableRow>, TTI, System.IEquatable<TableRow>, TTv<TableRow>
	{
		private static readonly TTZ<TableRow> _parser = new TTZ<TableRow>(() => new TableRow());
		private Tkk _unknownFields;

		public static TTZ<TableRow> Parser {
			get { return _parser; }
		}

		public static TDk Descriptor {
			// Index 3 of the shared Tww.J().y() list; each type here uses its own index.
			get { return Tww.J().y()[3]; }
		}

		TDk TTI.r() {
			return Descriptor;
		}

		private string id_ = "";

		public TableRow() {
		}

		public TableRow(TableRow other) : this() {
			id_ = other.id_;
			_unknownFields = Tkk.x(other._unknownFields);
		}

		public TableRow sW() {
			return new TableRow(this);
		}

		public string Id {
			get { return id_; }
			set {
				id_ = TkN.v(value, "value");
			}
		}

		public override bool Equals(object other) {
			return Equals(other as TableRow);
		}

		public bool Equals(TableRow other) {
			if (ReferenceEquals(other, null)) {
				return false;
			}
			if (ReferenceEquals(other, this)) {
				return true;
			}
			// Ids are compared with string ==, which is ordinal and case-sensitive. The
			// unknown-field holders are then compared with the static object.Equals.
			if (Id != other.Id) return false;
			return Equals(_unknownFields, other._unknownFields);
		}

		public override int GetHashCode() {
			int hash = 1;
			if (Id.Length != 0) hash ^= Id.GetHashCode();
			if (_unknownFields != null) {
				hash ^= _unknownFields.GetHashCode();
			}
			return hash;
		}

		public override string ToString() {
			return TTg.w(this);
		}

		public void sX(TTB output) {
			if (Id.Length != 0) {
				output.ry(10);
				output.rn(Id);
			}
			if (_unknownFields != null) {
				_unknownFields.g(output);
			}
		}

		public int sV() {
			int size = 0;
			if (Id.Length != 0) {
				size += 1 + TTB.o(Id);
			}
			if (_unknownFields != null) {
				size += _unknownFields.r();
			}
			return size;
		}

		public void sM(TableRow other) {
			if (other == null) {
				return;
			}
			// Id is copied only when other's is non-empty, so merging a row with a blank Id keeps
			// the current one.
			if (other.Id.Length != 0) {
				Id = other.Id;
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
						// Assigns through the Id setter, so the value read here also passes
						// through TkN.v.
						Id = input.Hc();
						break;
					}
				}
			}
		}
	}
}
