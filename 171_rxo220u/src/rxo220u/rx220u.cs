using System;

namespace rxo220u {
internal class WVZ {
 private const int StateStart = 1;
 private const int StateOperator = 2;
 private const int StateOperand = 4;
 private const int StateArguments = 8;

 public void C()
  {
	}
 public void j(WcA logger) { log = logger;}
 public WVZ (WSl workbook) {
	    state = 0;
		book = workbook;
	} // end of construct body
 public WWu A(int sheet,int row,int column,string formula) {
		string token;
		WAV op;
		WJR error;
		WWu operand;
		bool raise;
		string text;
		int count;
		int index;
		WWu[] args;
		WAX function;
		int rows;
		int columns;
		int items;
		WAV sign;
		WJR errorItem;
		double[] number;
		object item;
		object[][] array;
		int line;
		int cell;
		string next;
	    if(formula == null || formula.Length <= 0) {
		    return null;
		} // end of if block
	    tokens = new WXW(formula);
		operands = new cup();
		operators = new cup();
		state = StateStart;
		// Whether errors are raised or returned is the inverse of book.v and holds for every WJO.b
		// call in this parse.
		raise = !book.v;
		if(log != null)
		log.tN("["+row+", "+column+"], Start : "+formula+"\r\n");
	while (((token = tokens.i()) != null)) {
		if(token.Equals("(")) {
			if(HasState(StateOperand)) {
				return WJO.b(raise, WJe.C, "Unexpected operand encountered. Offset: "+tokens.G(), formula, log);
			} // end of if block
			operators.Add(WAV.M);
			state = StateStart;
		}else if((token.ToUpper()).Equals("TRUE") || (token.ToUpper()).Equals("FALSE")) {
			operands.Add(new WAY((token.ToUpper()).Equals("TRUE"),book));
			state = StateOperand;
		}else if(WJO.T(token)) {
			text = cuZ.m(token,1,token.Length-1).Replace("\"\"","\"");
			operands.Add(new WAd(text,book));
			state = StateOperand;
		}else if(token.Equals(")")) {
			// An argument left empty before ")", as in "F(a,)", is filled with the placeholder
			// WWu.r so the argument count stays right.
			if(HasState(StateArguments) && HasState(StateOperator)) {
				operands.Add(WWu.r);
				state = StateOperand;
			} // end of if block
			if(HasState(StateOperator) && operators.O() > 0 && !(operators.V() is WAX)) {
				return WJO.b(raise, WJe.g, "Unexpected closing parenthesis encountered. Offset: "+tokens.G(), formula, log);
			} // end of if block
			// Reducing at the precedence of WAV.d folds pending operators down to the nearest
			// grouping marker; WAV.d itself is never pushed (see PushOperator).
			PushOperator(WAV.d,true);
			count = HasState(StateStart) ? 0 : 1;
			while(operators.O() > 0 && operators.V() is WVA) {
				operators.T(operators.O()-1);
				count++;
			} // end of while
			// Argument count: zero when ")" directly follows "(" (state still StateStart),
			// otherwise one plus one per comma separator popped here. For "F(a,b,c)" two
			// separators are popped, so count is 3.
			args = new WWu[0];
			if(count > 0) {
				args = new WWu[count];
				// Operands are popped in reverse, so args keeps source order; the operands.O()
				// guard leaves unfilled slots null instead of throwing when the stack runs short.
				for(index = 0; operands.O() > 0 && index < count; index++)
					args[count-index-1] = (WWu)Pop(operands);
			} // end of if block
			// Several comma-separated values inside parentheses are only valid as function
			// arguments.
			if(count > 1 && operators.Count > 0 && !(operators.V() is WAX)) {
				return WJO.b(raise, WJe.q, "Missing function name. Offset: "+tokens.G(), formula, log);
			} // end of if block
			if(operators.Count > 0 && operators.V() is WAX) {
				function = (WAX)Pop(operators);
				if(args.Length > function.Py()) {
					return WJO.b(raise, WJe.R, "Too much arguments. Offset: "+tokens.G(), formula, log);
				} // end of if block
				if(args.Length < function.Pa()) {
					return WJO.b(raise, WJe.j, "Missing arguments. Offset: "+tokens.G(), formula, log);
				} // end of if block
				operands.K(new WAS(function,args,book));
			}else {
				// Without a function, ")" must close a plain "(" group holding exactly one value;
				// the grouping marker is dropped and the value wrapped in WAW.
				if(operators.O() == 0 || (operators.Count > 0 && !(operators.V() is WVM)) || args.Length == 0) {
					return WJO.b(raise, WJe.g, "Unexpected closing parentheses. Offset: "+tokens.G(), formula, log);
				} // end of if block
				operators.T(operators.O()-1);
				operands.K(new WAW(args[0],book));
			} // end of if-else
			state = StateOperand;
		}else if(token.Equals(",")) {
			// An empty argument before a comma, as in "F(,b)" or "F(a,,b)", also gets the WWu.r
			// placeholder.
			if(HasState(StateArguments) && (HasState(StateOperator) || HasState(StateStart))) {
				operands.K(WWu.r);
				state = StateOperand;
			} // end of if block
			if(HasState(StateOperator)) {
				return WJO.b(raise, WJe.M, "Unexpected comma encountered. Offset: "+tokens.G(), formula, log);
			} // end of if block
			PushOperator(WAV.q,true);
			// After a comma the next token starts a new argument, so both flags are set: another
			// comma or ")" then marks an empty argument, and an operator is not yet allowed.
			state = StateArguments | StateOperator;
		}else if(token.Equals("{")) {
			if(HasState(StateOperand)) {
				return WJO.b(raise, WJe.C, "Unexpected operand encountered. Offset: "+tokens.G(), formula, log);
			} // end of if block
			rows = 0;
			columns = 0;
			items = 0;
			while(true) {
				if((token = tokens.i()) == null) {
					return WJO.b(raise, WJe.H, "Missing closing bracket for array constant. Offset: "+tokens.G(), formula, log);
				} // end of if block
				if((sign = WJO.R(token,1)) != null) {
					if((token = tokens.i()) == null) {
						return WJO.b(raise, WJe.H, "Missing closing bracket for array constant. Offset: "+tokens.G(), formula, log);
					} // end of if block
				} // end of if block
				if(WJO.E(token)) {
					number = new double[1];
					WSd.O(token,number);
					// Array constant items are staged on the operators stack, not the operands
					// stack, so they never mix with pending operands; they are popped back below
					// once the size is known.
					operators.K(number[0]);
				}else if(WJO.T(token)) {
					operators.K(cuZ.m(token,1,token.Length-1).Replace("\"\"","\""));
				}else if((errorItem = WJR.Y(token)) != null) {
					operators.K(errorItem);
				}else if(token.ToUpper().Equals("TRUE")) {
					operators.K(true);
				}else if(token.ToUpper().Equals("FALSE")) {
					operators.K(false);
				}else {
					return WJO.b(raise, WJe.H, "Invalid token encountered in array constant. Offset: "+tokens.G(), formula, log);
				} // end of if-else
				// A leading sign is only applied when it is WVc.U, and only to numbers; for
				// example {-1,2} stores -1 and 2, while a sign before a string is rejected.
				if(sign == WVc.U) {
					item = Pop(operators);
					if(!(item is double)) {
						return WJO.b(raise, WJe.H, "Invalid token encountered in array constant. Offset: "+tokens.G(), formula, log);
					} // end of if block
					operators.K(((double)item) * -1d);
				} // end of if block
				if((token = tokens.i()) == null) {
					return WJO.b(raise, WJe.H, "Invalid token encountered in array constant. Offset: "+tokens.G(), formula, log);
				} // end of if block
				if(token.Equals(",")) {
					items++;
				}else if(token.Equals(";")) {
					// ";" ends a row. The first row fixes the column count and every later row
					// must match it, so {1,2;3} is rejected.
					items++;
					rows++;
					if(columns == 0) {
						columns = items;
					}else if(items != columns) {
						return WJO.b(raise, WJe.y, "The number of items in the rows of the array constant are not consistent. Offset: "+tokens.G(), formula, log);
					} // end of if-else
					items = 0;
				}else if(token.Equals("}")) {
					rows++;
					items++;
					if(columns == 0) {
						columns = items;
					}else if(items != columns) {
						return WJO.b(raise, WJe.y, "The number of items in the rows of the array constant are not consistent. Offset: "+tokens.G(), formula, log);
					} // end of if-else
					break;
				} // end of if-else
			} // end of while
			// Items were pushed row by row, left to right, so they are popped from the last cell
			// backwards. For {1,2;3,4} the pops fill [1][1]=4, [1][0]=3, [0][1]=2, [0][0]=1.
			array = new object[rows][];
			for(line = rows-1; line >= 0; line--) {
				array[line] = new object[columns];
				for(cell = columns-1; cell >= 0; cell--) {
					array[line][cell] = Pop(operators);
				} // end of for
			} // end of for
			operands.K(new WAl(array,book));
			state = StateOperand;
		}else if(WJO.E(token)) {
			if(HasState(StateOperand)) {
				return WJO.b(raise, WJe.C, "Unexpected operand encountered. Offset: "+tokens.G(), formula, log);
			} // end of if block
			number = new double[1];
			WSd.O(token,number);
			operands.K(new WAc(number[0],book));
			state = StateOperand;
		}else if((error = WJR.Y(token)) != null) {
			if(HasState(StateOperand)) {
				return WJO.b(raise, WJe.C, "Unexpected operand encountered. Offset: "+tokens.G(), formula, log);
			} // end of if block
			operands.K(new WAJ(error,book));
			state = StateOperand;
		}else if(WJO.p(token) && (operand = book.n(token,sheet)) != null) {
			if(HasState(StateOperand)) {
				return WJO.b(raise, WJe.C, "Unexpected operand encountered. Offset: "+tokens.G(), formula, log);
			} // end of if block
			operands.K(operand);
			state = StateOperand;
		}else if(!HasState(StateOperand) && (op = WJO.R(token,1)) != null) {
			PushOperator(op,false);
			state = StateOperator;
		}else if((op = WJO.R(token,2)) != null) {
			if(!HasState(StateOperand)) {
				return WJO.b(raise, WJe.N, "Unexpected operator encountered. Offset: "+tokens.G(), formula, log);
			} // end of if block
			PushOperator(op,true);
			state = StateOperand;
		}else if((op = WJO.R(token,3)) != null) {
			if(!HasState(StateOperand)) {
				return WJO.b(raise, WJe.N, "Unexpected operator encountered. Offset: "+tokens.G(), formula, log);
			} // end of if block
			PushOperator(op,true);
			state = StateOperator;
		}else if((operand = O(token,sheet,row,column)) != null) {
			if(HasState(StateOperand)) {
				return WJO.b(raise, WJe.C, "Unexpected operand encountered. Offset: "+tokens.G(), formula, log);
			} // end of if block
			operands.K(operand);
			state = StateOperand;
		}else if((function = book.h().q(token)) != null) {
			if(HasState(StateOperand)) {
				return WJO.b(raise, WJe.C, "Unexpected operand encountered. Offset: "+tokens.G(), formula, log);
			} // end of if block
			// A function name must be followed by "(" right away. The peeked token is pushed back
			// with tokens.K() only so that the error offset points at it.
			next = tokens.i();
			if("(".Equals(next)) {
				operators.K(function);
				state = StateArguments | StateStart;
				continue;
			} // end of if block
			tokens.K();
			state = StateOperand;
			return WJO.b(raise, WJe.N, "Unexpected token encountered. Offset: "+tokens.G(), formula, log);
		}else {
			return WJO.b(raise, WJe.N, "Unexpected token encountered. Offset: "+tokens.G(), formula, log);
		} // end of if-else
	} // end of while
	// A formula ending in an operator, as in "1+", is rejected before the final reduce.
	if(HasState(StateOperator)) {
		return WJO.b(raise, WJe.N, "Unexpected operator encountered. Offset: "+tokens.G(), formula, log);
	} // end of if block
	Reduce(0);
	if(operators.Count > 0) {
		return WJO.b(raise, WJe.N, "Unexpected operator encountered. Offset: "+tokens.G(), formula, log);
	} // end of if block
	if(operands.Count > 1) {
		return WJO.b(raise, WJe.C, "Unexpected operand encountered. Offset: "+tokens.G(), formula, log);
	}else if(operands.Count > 0) {
		return (WWu)Pop(operands);
	}else {
		return WJO.b(raise, WJe.l, "Unrecognized formula.", formula, log);
	} // end of if-else
}
 /// <summary>
 /// Parses one A1 reference such as "Sheet1!$B$3". Relative parts are stored as offsets from
 /// baseRow and baseColumn. Returns null when the text is not a reference; allowPartial admits a
 /// row-only or column-only reference as part of a range.
 /// </summary>
 private WWu ParseA1 (string text,int baseRow,int baseColumn,bool allowPartial) {
		bool rowRelative;
		bool columnRelative;
		bool absolute;
		bool hasColumn;
		bool hasRow;
		string columnText;
		string rowText;
		int rowIndex;
		int columnIndex;
		int start;
		int pos;
		string sheetName;
		WJt rowRef;
		WJt columnRef;
		int sheetIndex;
		if(!(text.Length > 0)) {
		    return null;
		} // end of if block
		rowRelative = false;
		columnRelative = false;
		absolute = false;
		hasColumn = false;
		hasRow = false;
		columnText = null;
		rowText = null;
		rowIndex = -1;
		columnIndex = -1;
		start = -1;
		pos = 0;
		sheetName = null;
		if((pos = text.IndexOf('!')) > -1) {
			sheetName = cuZ.m(text,0,pos);
			text = pos+1 < text.Length ? cuZ.l(text,pos+1) : "";
		} // end of if block
		if(!(text.Length > 0)) {
		    return null;
		} // end of if block
		pos = 0;
		text = text.ToUpper();
		// A leading "$" makes the column absolute. Reading column letters clears the flag again,
		// so a later "$" before the row is accepted only when the column part was present.
		if(text[0] == '$') {
			pos++;
			absolute = true;
		} // end of if block
		if(pos < text.Length && WJO.U(text[pos])) {
			start = pos;
			// The column is relative only when its letters begin at position 0, that is, with no
			// leading "$".
			columnRelative = pos == 0;
			hasColumn = true;
			pos++;
			while(pos < text.Length && WJO.U(text[pos])) {
				pos++;
			} // end of while
			columnText = cuZ.m(text,start,pos);
			absolute = false;
		} // end of if block
		// Column text longer than three letters is not taken as a cell reference.
		if(columnText != null && columnText.Length > 3) {
			return null;
		} // end of if block
		if(pos < text.Length && text[pos] == '$') {
			if(absolute) {
				return null;
			} // end of if block
			pos++;
			absolute = true;
		} // end of if block
		if(pos < text.Length && WJO.b(text[pos])) {
			start = pos;
			pos++;
			hasRow = true;
			rowRelative = !absolute;
			while(pos < text.Length && WJO.b(text[pos])) {
				pos++;
			} // end of while
			rowText = cuZ.m(text,start,pos);
		} // end of if block
		if(pos != text.Length) {
		    return null;
		} // end of if block
		rowRef = null;
		columnRef = null;
		if(hasRow) {
			// Rows are 1-based in text and 0-based here. For row 5 read from base row 2 the offset
			// is 5-1-2 = 2.
			rowIndex = int.Parse(rowText)-1;
			if(rowRelative) {
				rowIndex -= baseRow;
			} // end of if block
			rowRef = new WJt(rowIndex,rowRelative);
		}else {
			if(!allowPartial) {
				return null;
			}else {
				rowRef = WJt.N;
			} // end of if-else
		} // end of if-else
		if(hasColumn) {
			columnIndex = WJO.h(columnText);
			if(columnRelative) {
				columnIndex -= baseColumn;
			} // end of if block
			columnRef = new WJt(columnIndex,columnRelative);
		}else {
			if(!allowPartial) {
				return null;
			}else {
				columnRef = WJt.N;
			} // end of if-else
		} // end of if-else
		sheetIndex = -1;
		if(sheetName != null) {
			if(sheetName.Length <= 0) {
				return null;
			} // end of if block
			sheetName = WJO.A(sheetName);
			sheetIndex = book.dvm.to(sheetName);
			// An unknown sheet name gives the WJR.e error value rather than null, so the caller
			// does not try to read the text as another kind of token.
			if(sheetIndex == -1) {
				return new WAJ(WJR.e,book);
			} // end of if block
		} // end of if block
		return new WAp(rowRef,columnRef,sheetIndex,book);
	}
 /// <summary>
 /// Parses an R1C1 reference. Bracketed parts such as R[-1] are relative offsets taken as written;
 /// plain parts such as R3 are absolute and 1-based, so R3 is stored as row 2. A bare R or C means
 /// offset 0.
 /// </summary>
 private WWu ParseR1C1 (string text,bool allowPartial) {
		bool rowBracket;
		bool columnBracket;
		bool hasColumn;
		bool hasRow;
		bool open;
		string columnText;
		string rowText;
		int rowIndex;
		int columnIndex;
		int start;
		int pos;
		string sheetName;
		WJt rowRef;
		WJt columnRef;
		int sheetIndex;
		if(!(text.Length > 0)) {
		    return null;
		} // end of if block
		rowBracket = false;
		columnBracket = false;
		hasColumn = false;
		hasRow = false;
		open = false;
		columnText = null;
		rowText = null;
		rowIndex = -1;
		columnIndex = -1;
		start = -1;
		pos = 0;
		sheetName = null;
		if((pos = text.IndexOf('!')) > -1) {
			sheetName = cuZ.m(text,0,pos);
			text = pos+1 < text.Length ? cuZ.l(text,pos+1) : "";
		} // end of if block
		if(!(text.Length > 0)) {
		    return null;
		} // end of if block
		pos = 0;
		text = text.ToUpper();
		if(text[0] == 'R') {
			pos++;
			hasRow = true;
			start = pos;
			if(pos < text.Length && text[pos] == '[') {
				pos++;
				start = pos;
				rowBracket = true;
				open = true;
				if(pos < text.Length && (text[pos] == '+' || text[pos] == '-')) {
					pos++;
				} // end of if block
			} // end of if block
			if(pos < text.Length && WJO.b(text[pos])) {
				pos++;
				while(pos < text.Length && WJO.b(text[pos])) {
					pos++;
				} // end of while
			} // end of if block
			rowText = cuZ.m(text,start,pos);
			if(pos < text.Length && text[pos] == ']' && open) {
				pos++;
				open = false;
			} // end of if block
		} // end of if block
		if(pos < text.Length && text[pos] == 'C') {
			pos++;
			hasColumn = true;
			start = pos;
			// The !open check means that when the row bracket was never closed, a "[" after C is
			// not opened; the leftover text then makes the pos check reject the reference.
			if(pos < text.Length && text[pos] == '[' && !open) {
				pos++;
				start = pos;
				open = true;
				columnBracket = true;
				if(pos < text.Length && (text[pos] == '+' || text[pos] == '-')) {
					pos++;
				} // end of if block
			} // end of if block
			if(pos < text.Length && WJO.b(text[pos])) {
				pos++;
				while(pos < text.Length && WJO.b(text[pos])) {
					pos++;
				} // end of while
			} // end of if block
			columnText = cuZ.m(text,start,pos);
			if(pos < text.Length && text[pos] == ']' && open) {
				pos++;
				open = false;
			} // end of if block
		} // end of if block
		if(pos != text.Length) {
		    return null;
		} // end of if block
		rowRef = null;
		columnRef = null;
		if(hasRow) {
			// "R[]" has brackets but no number and is rejected; a bare "R" is the current row.
			if(rowText.Equals("")) {
				if(!rowBracket) {
					rowRef = new WJt(0,true);
				}else {
					return null;
				} // end of if-else
			}else {
				if(!int.TryParse(rowText, out rowIndex)) {
					return null;
				} // end of if block
				if(!rowBracket) {
					rowIndex--;
				} // end of if block
				rowRef = new WJt(rowIndex,rowBracket);
			} // end of if-else
		}else {
			if(!allowPartial) {
				return null;
			}else {
				rowRef = WJt.N;
			} // end of if-else
		} // end of if-else
		if(hasColumn) {
			if(columnText.Equals("")) {
				if(!columnBracket) {
					columnRef = new WJt(0,true);
				}else {
					return null;
				} // end of if-else
			}else {
				if(!int.TryParse(columnText, out columnIndex)) {
					return null;
				} // end of if block
				if(!columnBracket) {
					columnIndex--;
				} // end of if block
				columnRef = new WJt(columnIndex,columnBracket);
			} // end of if-else
		}else {
			if(!allowPartial) {
				return null;
			}else {
				columnRef = WJt.N;
			} // end of if-else
		} // end of if-else
		sheetIndex = -1;
		if(sheetName != null) {
			if(sheetName.Length <= 0) {
				return null;
			} // end of if block
			sheetName = WJO.A(sheetName);
			sheetIndex = book.dvm.to(sheetName);
			if(sheetIndex == -1) {
				return new WAJ(WJR.e,book);
			} // end of if block
		} // end of if block
		return new WAp(rowRef,columnRef,sheetIndex,book);
	}
 /// <summary>
 /// Reads a single reference, or a range "a:b" whose ends may each be references or defined names.
 /// Returns null when the text is neither.
 /// </summary>
 internal WWu O (string text,int sheet,int row,int column) {
		int colon;
		string first;
		string second;
		WWu start;
		WWu end;
		WAp startCell;
		WAp endCell;
		WJt startRow,startColumn,endRow,endColumn;
		if(!(text.Length > 0)) {
		    return null;
		} // end of if block
		if((colon = text.IndexOf(':')) == -1) {
			return book.dvp ? ParseR1C1(text,false) : this.ParseA1(text,row,column,false);
		} // end of if block
		first = cuZ.m(text,0,colon).Trim();
		second = cuZ.l(text,colon+1).Trim();
		if(first.Length <= 0 || second.Length <= 0) {
			return null;
		} // end of if block
		start = book.dvp ? ParseR1C1(first,true) : this.ParseA1(first,row,column,true);
		if(start == null && WJO.p(first)) {
			start = book.n(first,sheet);
		} // end of if block
		end = book.dvp ? ParseR1C1(second,true) : this.ParseA1(second,row,column,true);
		if(end == null && WJO.p(second)) {
			end = book.n(second,sheet);
		} // end of if block
		if(start == null || end == null) {
		    return null;
		} // end of if block
		// An error from either end, such as an unknown sheet, is returned as the whole result.
		if(start is WAJ) {
		    return start;
		} // end of if block
		if(end is WAJ) {
		    return end;
		} // end of if block
		if((start is WAp) && (end is WAp)) {
			startCell = (WAp)start;
			endCell = (WAp)end;
			// Both ends naming different explicit sheets gives error WJR.F; -1 means no sheet was
			// given.
			if(startCell.j() != -1 && endCell.j() != -1 && startCell.j() != endCell.j()) {
				return new WAJ(WJR.F,book);
			} // end of if block
			startRow = startCell.f();
			startColumn = startCell.V();
			endRow = endCell.f();
			endColumn = endCell.V();
			// Both ends must agree per axis according to WJt.E; otherwise the text is not taken as
			// a range.
			if(!(WJt.E(startRow,endRow) && WJt.E(startColumn,endColumn))) {
				return null;
			} // end of if block
		} // end of if block
		return new WAB(start,end,book);
	}
 private bool HasState (int flags) {
		return (this.state & flags) != 0x00;
	}
 /// <summary>
 /// With reduce set, pending operators of equal or higher precedence are built first, which makes
 /// binary operators left-associative.
 /// </summary>
 private void PushOperator (WAV op,bool reduce) {
		if(reduce) {
			Reduce(op.PI());
		} // end of if block
		if(op != WAV.d) {
			operators.K(op);
		} // end of if block
	}
 private void Reduce (int precedence) {
 	    // Stops at the first marker on the stack that is not a WAV, such as a function or a staged
 	    // array item, so folding never crosses a "(" boundary.
 	    while(operators.Count > 0 && operators.V() is WAV && !(((WAV)(operators.V())).PI() < precedence)) {
			if(operators.V() is WVc) {
				WVc unary = (WVc)Pop(operators);
				operands.K(new WWk(unary,(WWu)Pop(operands),book));
			}else if(operators.V() is WVS) {
				WVS binary = (WVS)Pop(operators);
				WWu right,left;
				right = (WWu)Pop(operands);
				left = (WWu)Pop(operands);
				operands.K(new WWZ(binary,left,right,book));
			}else {
				break;
			} // end of if-else
		} // end of while
	}
 /// <summary>
 /// Returns null on an empty stack instead of throwing; callers that cast the result then get null
 /// operands.
 /// </summary>
 private object Pop (cup stack) {
	    object top = null;
		if(stack.O() > 0) {
			top = stack.V();
			stack.T(stack.O()-1);
		} // end of if block
		return top;
	}
 private cup operands;
 private cup operators;
 private WcA log;
 private int state;
 private WXW tokens;
 private WSl book;
} // end of block of WVZ
internal class WXY { 
 public void l () {
		entries.Clear();
	}
 public void h (WSl.Di key) {
		entries.Remove(key);
	}
 /// <summary>
 /// Registers a watcher under a key at most once; a null key is ignored.
 /// </summary>
 public void U (WSl.Di key,WSW watcher) {
	    JQl<WSW> list;
		int index;
		WSW current;
	    if(key == null) {
		    return;
		} // end of if block
		if(entries.ContainsKey(key)) {
			list = (JQl<WSW>)entries.U(key);
		}else {
			list = (JQl<WSW>)new System.Collections.Generic.List<WSW>();
			entries.E(key,list);
		} // end of if-else
		index = 0;
	while (index < list.Count) {
		current = list[index];
		if(current.Equals(watcher)) {
			break;
		} // end of if block
		index++;
	} // end of while
		if (index >= list.Count) {
			list.Add(watcher);
		} // end of if block
	}
 /// <summary>
 /// Returns every key with at least one watcher for which Y(sheet,row,column) is true, or null when
 /// nothing is registered. A key is added once for each matching watcher, so it can appear more
 /// than once.
 /// </summary>
 public JQl<WSl.Di> n (int sheet,int row,int column) {
	    JQl<WSl.Di> result;
		cuV keys;
		WSl.Di key;
		JQl<WSW> list;
		cue<WSW> cursor;
	    if(entries.G() == 0) {
		    return null;
		} // end of if block
		result = (JQl<WSl.Di>)new System.Collections.Generic.List<WSl.Di>();
		keys = entries.K();
	while (keys.Ft()) {
		key = (WSl.Di)keys.FB();
		list = (JQl<WSW>)entries.U(key);
		cursor = list.U();
		try {
			while (cursor.MoveNext()) {
				if(cursor.Current.Y(sheet,row,column)) {
					result.Add(key);
				} // end of if block
			} // end of while
		} finally {
			if(cursor != null) {
				((IDisposable)cursor).Dispose();
			} // end of if block
		} // end of try
	} // end of while
		return result;
	}
 public cut m () {
		return entries;
	}
 private cut entries = new cut();
} // end of block of WXY
internal class WXJ { 
 /// <summary>
 /// Builds the rich-text string once and caches it in S. Runs are numbered 0 to count inclusive, so
 /// count=2 gives three runs. When "count" is missing or negative, S stays null.
 /// </summary>
 public string Pv () {
	    int count;
		WXc builder;
		int index;
		string font;
		int fontIndex;
		int charset;
		string color;
		int colorIndex;
		int rgb;
	    if(S != null || this.M == null) {
		    return S;
		} // end of if block
		count = -1;
		if(this.M.ContainsKey("count")) {
			count = this.ParseInt((string)this.M.U("count"),-1);
		} // end of if block
		if(count >= 0) {
			builder = new WXc(context);
			for(index = 0; index <= count; index++) {
				font = Lookup(this.M,"rFont_"+index,null);
				fontIndex = -1;
				// The charset value is parsed twice: it defaults to -1 when passed to the run, and
				// to 0 when the font is registered.
				charset = this.ParseInt(Lookup(this.M,"charset_"+index,null),-1);
				if(font != null) {
					fontIndex = builder.Y(font,this.ParseInt(Lookup(this.M,"charset_"+index,null),0));
				} // end of if block
				color = Lookup(this.M,"color_rgb_"+index,null);
				colorIndex = -1;
				if(color != null) {
					// Only the low 24 bits are kept; for example 0xFF3366 splits into r=0xFF,
					// g=0x33, b=0x66.
					rgb = (int)((pO.YD(color) & 0xFFFFFF));
					colorIndex = builder.O((rgb>>16)&0xFF,(rgb>>8)&0xFF,rgb&0xFF);
				} // end of if block
				builder.X(Lookup(this.M,"t_"+index,null),fontIndex,colorIndex,charset,this.ParseInt(Lookup(this.M,"sz_"+index,null),0),this.ParseBool(Lookup(this.M,"b_"+index,null),false),this.ParseBool(Lookup(this.M,"i_"+index,null),false),this.ParseBool(Lookup(this.M,"strike_"+index,null),false),this.ParseBool(Lookup(this.M,"outline_"+index,null),false),this.ParseBool(Lookup(this.M,"shadow_"+index,null),false),Lookup(this.M,"u_"+index,null),Lookup(this.M,"vertAlign_"+index,null));
			} // end of for
			S = builder.w();
		} // end of if block
		return S;
	}
 private string Lookup (cut table,string key,string fallback) {
	    if(table.ContainsKey(key)) {
		    return (string)table.U(key);
		} // end of if block
		return fallback;
	}
 /// <summary>
 /// Null or empty text gives the fallback; any value other than TRUE or FALSE, in any case, throws.
 /// </summary>
 private bool ParseBool (string text,bool fallback) {
	    bool result;
	    if(text == null || text.Equals("")) {
		    return fallback;
		} // end of if block
		if(text.ToUpper().Equals("TRUE")) {
			result = true;
		}else if(text.ToUpper().Equals("FALSE")) {
			result = false;
		}else {
			throw new System.Exception("Error parsing boolean value ["+text+"].");
		} // end of if-else
		return result;
	}
 private int ParseInt (string text,int fallback) {
	    int value;
	    if(text == null || text.Equals("")) {
		    return fallback;
		} // end of if block
		if(!int.TryParse(text, out value)) {
		    throw new System.Exception("Error parsing long value ["+text+"].");
		} // end of if block
		return value;
	}
 public string o = "";
 protected internal cut M = new cut();
 protected internal string S;
 public WXJ (int a) {
		context = a;
	} // end of construct body
 private int context;
} // end of block of WXJ
} // end of block of rxo220u
