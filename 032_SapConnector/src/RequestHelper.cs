/*
 * Chooses request parameters and decides whether a request carries data, with two behaviours
 * switched by the enabled flag, which starts false. PrepareRequest always returns the connection's
 * parameters; when enabled, it first calls VS(true) and then applies Cb of the caller's object to
 * them. HasPayload checks a different collection in each mode.
 */
using System;

namespace SapConnector {
internal class RequestHelper {
	public RequestHelper() : base() {
	}
	private bool enabled = false;
	protected internal bool IsEnabled() {
		bool result = this.enabled;
		return result;
	}
	protected internal static TableMap<string, TextBuilder> ToLowerKeys(TableMap<string, TextBuilder> source) {
		TableMap<string, TextBuilder> lowered = new TableMap<string, TextBuilder>();
		KeyEnumerator keys = source.H();
		while (keys.Cr()) {
			string key = (string)keys.CS();
			// Keys differing only in letter case collide under the same lowered key.
			lowered.w(key.ToLower(), source.a(key));
		}
		TableMap<string, TextBuilder> result = lowered;
		return result;
	}
	protected internal ColumnInfo2 PrepareRequest(ITableConnection connection, ColumnInfo2 parameters) {
		NameIndex saved = null;
		bool skip = !this.enabled;
		if (!skip) {
			saved = (NameIndex)parameters.Cb();
		}
		parameters = connection.GetParameters();
		skip = !this.enabled;
		if (!skip) {
			parameters.VS(true);
			parameters.Vr(saved);
		}
		ColumnInfo2 result = parameters;
		return result;
	}
	protected internal bool HasPayload(ColumnInfo2 parameters) {
		bool hasPayload = false;
		bool skip = !this.enabled;
		if (!skip) {
			ColumnIndex items = (ColumnIndex)parameters.CX();
			skip = items.w() <= 0;
			if (!skip) {
				hasPayload = true;
			}
		} else {
			skip = parameters.Cy().Length <= 0;
			if (!skip) {
				hasPayload = true;
			}
		}
		bool result = hasPayload;
		return result;
	}
}
}
