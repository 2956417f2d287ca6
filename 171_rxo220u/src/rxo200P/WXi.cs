/*
 * Streams a worksheet's XML and reports cells, rows, column styles and the used range to a WXj
 * sink. D sets a state on each element start, vM fills the current cell or column span from
 * attributes, HG gathers text only in state 4, and a emits on element ends. States are -1 initial,
 * 0 dimension, 1 cols, 2 row, 3 c, 4 v or t, 5 f.
 */
using System;
//custom using

namespace rxo200P
{
	sealed class WXi : WgU, Wgd, WXk, WgR
	{
		WXj sink;
		WAj reader;
		int state = -1;
		char[] buffer = new char[256];
		string prefix = null;	// "x:" "test:" "table:"
		WAq scratch;
		/// <summary>
		/// Reused for every cell. Row carries over between cells because only the row element's r
		/// attribute sets it.
		/// </summary>
		CellData cell = new CellData();
		ColumnSpan columnSpan = new ColumnSpan();

		public WXi(WXe source, object context, WXj target) : base(source, context)
		{
			sink = target;	//information
			reader = new WAj(this, context);
			reader.r(1);
			this.scratch = new WAq();
		}

		public void V(string value)
		{
			prefix = value;
		}

		public bool t()
		{
			bool result = diq.vO();
			return result;
		}

		public override void vC(string value)
		{
			reader.A(value);
		}

		public void ai(char[] chars, int start, int length)
		{
			reader.l(chars, start, length);
		}

		public override void HG(string value)
		{
			if (state == 4) {
				cell.Append(value);
			}
		}

		public override void D(string uri, string name, string qname, bool flag)
		{
			// Once V has set a prefix, that many leading characters are cut from every element
			// name before matching.
			if (prefix != null) {
				name = iPV.V(name, prefix.Length);
			}

			int length = name.Length;
			switch(length)
			{
			case 1:
				switch(name[0])
				{
				case 'c':
					state = 3;
					break;
				case 'v':
				case 't':
					state = 4;
					break;
				// f enters state 5, so formula text is not collected. Its end returns to state 3,
				// so a following v is still captured.
				case 'f':
					state = 5;
					break;
				case 'u':
				default: break;
				}
				break;
			case 3:
				if (name.Equals("row")) {
					state = 2;
				} else if (state == 1 && name.Equals("col")) {
					// Reset at each col start so a missing attribute never inherits the previous
					// col's value.
					columnSpan.Min = -1;
					columnSpan.Max = -1;
					columnSpan.Style = null;
				}
				break;
			case 4:
				if (name.Equals("cols")) {
					state = 1;
				}
				break;
			default:
				if (name.Equals("dimension")) {
					state = 0;
				}
				break;
			}
		}

		public override void a(string uri, string name, string qname, bool flag)
		{
			if (prefix != null) {
				name = iPV.V(name, prefix.Length);
			}
			if ((state == 4 || state == 3) && name.Equals("c")) {
				// Fires in state 3 (a cell with no v or t) as well as state 4; GetText then gives
				// null. Column, Style and Type are reset, but Row is kept for the next cell of the
				// same row.
				sink.Hw(cell.Row, cell.Column, cell.GetText(), cell.Style, cell.Type);
				cell.Clear();
				cell.Column = -1;
				cell.Style = null;
				cell.Type = null;
				state = 2;
			} else if (state == 2 && name.Equals("row")) {
				sink.vK(cell.Row);
			} else if (state == 1 && name.Equals("col")) {
				// Inclusive range: min="2" max="4" calls Eq for columns 2, 3 and 4 with one style.
				for (int i = this.columnSpan.Min; i <= this.columnSpan.Max; i++) {
					sink.Eq(i, this.columnSpan.Style);
				}
			} else if (state == 5 && name.Equals("f")) {
				state = 3;
			}
		}

		public override void vN()
		{
			// The base first disposes the parser and calls diq.vi; the reader is shut after that.
			base.vN();
			reader.r();
		}

		public void vM(string name)
		{
			int rowNumber;
			int[] bounds;

			switch(state)
			{
			case 3:
				if (name.Length == 1) {
					char c = name[0];
					switch(c)
					{
					case 'r' :
						int length = reader.r(this.buffer, 0, this.buffer.Length);
						int column = WAe.J(this.buffer, 0, length);
						cell.Column = column;
						break;
					case 't':
						cell.Type = reader.l(this.scratch);
						break;
					case 's':
						cell.Style = reader.l(this.scratch);
						break;
					default: break;
					}
				}
				break;
			case 1:
				if (LF.CQ("min", name)) {
					this.columnSpan.Min = int.Parse(reader.p());
				} else if (LF.CQ("max", name)) {
					this.columnSpan.Max = int.Parse(reader.p());
				} else if (LF.CQ("style", name)) {
					this.columnSpan.Style = reader.p();
				}
				break;
			case 2:
				if (IsSingleChar(name, 'r')) {
					rowNumber = ReadNumber();
					cell.Row = rowNumber;
					sink.vb( rowNumber );
				}
				break;
			case 0:
				if (LF.CQ("ref", name)) {
					bounds = WAe.k(reader.p());
					sink.ww(bounds[0], bounds[1], bounds[2], bounds[3]);
				}
				break;
			}
		}

		bool IsSingleChar(string name, char expected)
		{
			bool result = (name.Length == 1) && (name[0] == expected);
			return result;
		}

		/// <summary>
		/// Reads the attribute as unsigned ASCII decimal by subtracting '0' from each char. "123"
		/// gives 1, then 12, then 123. No sign or whitespace is handled.
		/// </summary>
		int ReadNumber()
		{
			int length = reader.r(this.buffer, 0, this.buffer.Length);
			int number = 0;
			for(int i = 0; i < length; i++)
			{
				int digit = this.buffer[i] - 48;
				number = number * 10 + digit;
			}

			int result = number;
			return result;
		}

		sealed class CellData
		{
			public int Row;
			public int Column;
			public string Type;
			public string Style;
			public iPT Builder;
			public string Text;

			public CellData(){}

			/// <summary>
			/// Folds any pending Text into Builder first, then returns the builder's content. Empty
			/// content gives null in both branches.
			/// </summary>
			public string GetText()
			{
				string result;
				if (this.Builder != null) {
					if (this.Text != null) {
						this.Builder.bz(Text);
						this.Text = null;
					}

					if (this.Builder.r() == 0) {
						result = null;
					}else{
						result = this.Builder.ToString();
					}

				}else{
					if (this.Text == null || this.Text.Length == 0) {
						result = null;
					}else{
						result = this.Text;
					}
				}
				return result;
			}

			/// <summary>
			/// The first piece is kept as a plain string, and only a second piece creates a builder
			/// sized for both. Example: "ab" then "c" leaves Builder with "abc" and Text null.
			/// </summary>
			public void Append(string value)
			{
				if (this.Builder != null) {
					this.Builder.bz(value);
				}else{
					if (this.Text == null) {
						this.Text = value;
					}else{
						this.Builder = new iPT(this.Text.Length + value.Length);
						this.Builder.bz(this.Text).bz(value);
						this.Text = null;
					}
				}
			}

			public void Clear()
			{
				this.Builder = null;
				this.Text = null;
			}
		}

		sealed class ColumnSpan
		{
			public int Min;
			public int Max;
			public string Style;

			public ColumnSpan(){}
		}
	}
}
