/*
 * Streams rows from a list of files as one result, and keeps its place across repeated calls in a
 * state object stored under "AggregateIterator". Exec builds that state once and opens files in
 * order through OpenFile. It copies each row's attributes to an output item with a running
 * "rows@next" counter, pushing at most Y rows per call. If reading a row or ValidateSchema throws,
 * SkipFailedFile ends the iterator, reports the file and opens the next one.
 */
using System;

using MelmeTro;

namespace dwo230R {
	internal class AggregateSelectOperation : QGx, MelmeTro.RSBOperation {
		public void Exec(MelmeTro.RSBContext d) {      
			this.U(d);
			BQx store = (BQx)d.GetObject("statestore");
			AggregateState state = (AggregateState)store.Vs("AggregateIterator");
			if(state == null) {
				S();
				state = new AggregateState();
				state.Files = b();
				// Returning here skips store.Oc, so no state is stored under the key.
				if(state.Files.Length == 0) {
					return;
				}
				OpenFile(state);
				store.Oc("AggregateIterator", state);
			}
			MelmeTro.RSBIterator iterator = state.Iterator;
			while(!iterator.HasNext() && state.Index < state.Files.Length) {
				iterator = OpenFile(state);
				if(!iterator.HasNext()) {
					state.Index++;
				}
			}
			if(state.Index >= state.Files.Length && !iterator.HasNext()) {
				return;
			}
			while(iterator.HasNext() && state.Count < Y) {
				MelmeTro.RSBItem output = d.GetOutputItem();
				output.UseVectorItem(true);
				output.ClearAttrs((string)null);
				MelmeTro.RSBItem row = null;
				try {
					row = iterator.Next();
					if(state.CheckSchema) {
						ValidateSchema(row);
						state.CheckSchema = false;
					}
				}
				catch(Exception ex) {
					SkipFailedFile(state, iterator, ex);
					return;
				}
				string[] names = row.ListAttrs();
				for(int index = 0; index < names.Length; index++) {
					string name = names[index];
					output.SetAttr(name, row.GetAttr(name));
				}
				output.SetAttr("rows@next", ""+state.Row++);
				d.PushItem();
				state.Count++;
			}
			// A short batch re-invokes a fresh instance to keep reading. After 100 such calls
			// Calls resets to 0 and this call ends without recursing.
			if(state.Count < Y) {
				state.Calls++;          
				if(state.Calls > 100) {
					state.Calls = 0;
				}
				else {
					d.Call(new AggregateSelectOperation(), l);
				}
			}
			state.Count = 0;
		}
		private void ValidateSchema(MelmeTro.RSBItem row) {
			BZN[] columns = Wa.M(J, k.v().X());
			foreach(BZN column in columns) {
				string columnName = column.A();
				if(!row.GetKeyIndex().ContainsKey(columnName)) {
					throw Qyx.I("500", "File does not match schema.");
				}
			}
			// The "rows@next" key and an empty-named key are not schema columns, so they are
			// subtracted before the count is compared. For example, 5 keys with both present must
			// match exactly 3 schema columns.
			int extra = 0;
			if(row.GetKeyIndex().ContainsKey("rows@next")) {
				extra++;
			}
			if(row.GetKeyIndex().ContainsKey("")) {
				extra++;
			}
			if((row.GetKeyIndex().Count-extra) != columns.Length) {
				throw Qyx.I("500", "File does not match schema.");
			}
		}
		private void SkipFailedFile(AggregateState state, MelmeTro.RSBIterator iterator, System.Exception error) {
			try {
				iterator.End();
			}
			catch(System.Exception) {}
			if(state.Index < state.Files.Length) {
				p(state.Files[state.Index], KK.BG(error));
			}
			state.Index++;
			if(state.Index < state.Files.Length) {
				OpenFile(state);
				J.Call(new AggregateSelectOperation(), l);
			}
		}
		/// <summary>
		/// Re-arms CheckSchema so that the first row read from every newly opened file is validated
		/// again.
		/// </summary>
		private MelmeTro.RSBIterator OpenFile(AggregateState state) {
			l.SetAttr("URI", state.Files[state.Index]);
			l.SetAttr("BASEURI", state.Files[state.Index]);
			l.SetAttr("@AggregateKey", ""+state.Index);
			state.Iterator = J.Iterate(new QTT(), l);
			state.Iterator.SetOverflowPolicy(1);
			state.CheckSchema = true;
			return state.Iterator;
		}
		public string Info() {
			return null;
		}
		public sealed class AggregateState : WI {
			public void rx() {
				Iterator.End();
			}
			public MelmeTro.RSBIterator Iterator;
			public int Count = 0;
			public String[] Files;
			public int Index = 0;
			public int Calls = 0;
			public int Row = 0;
			public bool CheckSchema;
		}
	}
}
