/*
 * Builds JSON text incrementally for nested values. isFirst decides whether a comma goes before
 * the next item. Wrapper objects that open right after another object, or whose name starts with
 * "__", are "INTERVAL" or "RANGE", are collapsed. scopeStack records which object starts actually
 * wrote a brace.
 */
using System;
namespace BigQueryConnector {
	internal sealed class JsonTextWriter {
		private TextBuilder builder;
		private bool isFirst;
		private bool justOpened;
		private IntStack scopeStack;

        public JsonTextWriter() {
			builder=new TextBuilder();
			isFirst=true;
			justOpened=false;
			scopeStack=new IntStack();
		}

		public string GetText() {
			string text=builder.ToString();
			return text;
		}

		public void Reset() {
			isFirst=true;
			builder.m(0);
			justOpened=false;
			scopeStack.L();
		}

		public void WriteArrayStart(string name) {
			if (!isFirst) {
				builder.YH(",");
			}
			if (name!=null) {
				builder.YH("\"").YH(name).YH("\":");
			}
			builder.YH("[");
			isFirst=true;
			justOpened=false;
		}

		public void WriteArrayEnd() {
			builder.YH("]");
			isFirst=false;
			justOpened=false;
		}

		/// <summary>
		/// A wrapper directly after an opened object writes nothing and records 0; for example, "a"
		/// followed by "__x" produces only "{".
		/// </summary>
		public void WriteObjectStart(string name) {
			bool isWrapper=name!=null&&(JsonRowBuilder.IsInternalName(name)||name.Equals("INTERVAL")||name.Equals("RANGE"));
			if (justOpened&&isWrapper) {
				scopeStack.O(0);
				justOpened=false;
				return;
			}
			scopeStack.O(1);
			justOpened=true;
			if (!isFirst) {
				builder.YH(",");
			}
			if (name!=null&&!isWrapper) {
				builder.YH("\"").YH(name).YH("\":");
			}
			builder.YH("{");
			isFirst=true;
		}

		/// <summary>
		/// Only object starts that recorded 1 write a closing brace, so collapsed wrappers stay
		/// balanced.
		/// </summary>
		public void WriteObjectEnd() {
			if (scopeStack.N()==1) {
				builder.YH("}");
				isFirst=false;
				justOpened=false;
			}
		}

		public void WriteFieldValue(string name, AvroSchema schema, object value) {
			if (!isFirst) {
				builder.YH(",");
			}
			isFirst=false;
			justOpened=false;
			if (name!=null) {
				builder.YH("\"").YH(name).YH("\":");
			}
			if (schema.Kind==AvroTypeKind.Null||value==null) {
				builder.YH("null");
			} else if (schema.Kind==AvroTypeKind.Bytes) {
				try {
					builder.YH("\"").YH(StringHelpers.bz((byte[])value)).YH("\"");
				} catch (Exception) {
					builder.YH("null");
				}
			} else if (schema.Kind==AvroTypeKind.String) {
				// Strings go through StringHelpers.Di, and other non-null values are written with
				// ToString.
				StringHelpers.Di(value.ToString(), true, builder);
			} else {
				builder.YH(value.ToString());
			}
		}
	}
}
