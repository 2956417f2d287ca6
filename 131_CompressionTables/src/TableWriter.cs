/*
 * Stores two ints and a symbol as a new entry in state.E, or passes the symbol to NH once the
 * counter reaches 100.
 */
using System.Data.Common;
using System.Data.Odbc;

namespace Compression.Tables {
internal partial class TableWriter {

private static void PushEntry(TableState state, int first, int second, Symbol symbol) {
	TableEntry entry = new TableEntry();
	// The counter advances before the check, even on calls that store nothing, so each entry goes
	// at the new count.
	state.g++;
	bool hasRoom = (state.g < 100);
	if (!hasRoom) {
	NH(state, symbol);
	} else {
	state.E[state.g] = entry;
	entry.S = first;
	entry.O = second;
	entry.p = symbol;
	}
}


} // TableWriter
} // Compression.Tables
