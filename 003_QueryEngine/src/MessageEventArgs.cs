/*
 * Event data holding a numeric id and a title, set only through the constructor.
 */
using System;

namespace QueryEngine {
	public class MessageEventArgs : EventArgs {
		private int id = 0;
		private string title = null;

		
		public MessageEventArgs(int id, string title) {
			this.id = id;
			this.title = title;
		}
	}
}
