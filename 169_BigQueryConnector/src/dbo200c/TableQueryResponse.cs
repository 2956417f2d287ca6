/*
 * Holds a single Rows string with clone, equality, hash, write, size, merge and read logic around
 * it. The string travels under tag 10, and any unmatched tag is collected in _unknownFields.
 */
using System;

namespace dbo200c
{
	internal sealed class TableQueryResponse : TTw<TableQueryResponse>, TTI, System.IEquatable<TableQueryResponse>, TTv<TableQueryResponse>
	{
		private static readonly TTZ<TableQueryResponse> _parser = new TTZ<TableQueryResponse>(() => new TableQueryResponse());
		private Tkk _unknownFields;

		public static TTZ<TableQueryResponse> Parser {
			get { return _parser; }
		}

		public static TDk Descriptor {
			get { return Tww.J().y()[6]; }
		}

		TDk TTI.r() {
			return Descriptor;
		}

		private string rows_ = "";

		public TableQueryResponse() {
		}

		public TableQueryResponse(TableQueryResponse other) : this() {
			rows_ = other.rows_;
			_unknownFields = Tkk.x(other._unknownFields);
		}

		public TableQueryResponse sW() {
			return new TableQueryResponse(this);
		}

		public string Rows {
			get { return rows_; }
			set {
				rows_ = TkN.v(value, "value");
			}
		}

		public override bool Equals(object other) {
			return Equals(other as TableQueryResponse);
		}

		public bool Equals(TableQueryResponse other) {
			if (ReferenceEquals(other, null)) {
				return false;
			}
			if (ReferenceEquals(other, this)) {
				return true;
			}
			if (Rows != other.Rows) return false;
			return Equals(_unknownFields, other._unknownFields);
		}

		public override int GetHashCode() {
			int hash = 1;
			// An empty Rows adds nothing, so an instance with empty Rows and null _unknownFields
			// hashes to 1.
			if (Rows.Length != 0) hash ^= Rows.GetHashCode();
			if (_unknownFields != null) {
				hash ^= _unknownFields.GetHashCode();
			}
			return hash;
		}

		public override string ToString() {
			return TTg.w(this);
		}

		public void sX(TTB output) {
			if (Rows.Length != 0) {
				output.ry(10);
				output.rn(Rows);
			}
			if (_unknownFields != null) {
				_unknownFields.g(output);
			}
		}

		/// <summary>
		/// With empty Rows and null _unknownFields the result is 0. Otherwise 1 is added to the
		/// TTB.o value for Rows, in step with the branch in sX.
		/// </summary>
		public int sV() {
			int size = 0;
			if (Rows.Length != 0) {
				size += 1 + TTB.o(Rows);
			}
			if (_unknownFields != null) {
				size += _unknownFields.r();
			}
			return size;
		}

		public void sM(TableQueryResponse other) {
			if (other == null) {
				return;
			}
			// An empty Rows in other never clears a non-empty one here.
			if (other.Rows.Length != 0) {
				Rows = other.Rows;
			}
			_unknownFields = Tkk.T(_unknownFields, other._unknownFields);
		}

		public void sM(TTk input) {
			uint tag;
			// Reads until input.u() yields 0; if tag 10 appears twice, the later string wins.
			while ((tag = input.u()) != 0) {
				switch(tag) {
					default:
						_unknownFields = Tkk.n(_unknownFields, input);
						break;
					case 10: {
						Rows = input.Hc();
						break;
					}
				}
			}
		}
	}
}
