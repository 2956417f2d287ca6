/*
 * Builds JSON text by appending to an IndentBuilder. needsComma decides whether the next item gets
 * a leading comma, and a scope stack records which brackets are open. Nothing checks the
 * structure, so callers must alternate WriteProperty and a value inside objects.
 */
using System.Data.Common;
using System.Web;
using BigQueryConnector;

namespace BigQueryConnector{
	// Stupid little JSON writer
	internal class JsonRequestWriter{
		/// <summary>
		/// True after a value or a closed scope, false after an opening bracket or a property name.
		/// For example, WriteStartObject, WriteProperty(a), WriteString(x), WriteProperty(b),
		/// WriteBool(true) and CloseOpenScopes give { a : x , b : true }.
		/// </summary>
		bool needsComma;
		IndentBuilder buffer=new IndentBuilder();
		JsonScopeStack scopes=new JsonScopeStack();
		void WriteSeparator(){
			if (needsComma){
				buffer.YH(",");
			}
		}
		public JsonRequestWriter WriteStartObject(){
			WriteSeparator();
			needsComma=false;
			// Objects push 1 and WriteStartArray pushes 2; WriteEnd compares the popped value with
			// 1 to choose its bracket.
			scopes.O(1);
			buffer.YH("{");
			return this;
		}
		public JsonRequestWriter WriteStartArray(){
			WriteSeparator();
			needsComma=false;
			buffer.YH("[");
			scopes.O(2);
			return this;
		}
		/// <summary>
		/// Pops the innermost scope to choose "}" or "]". It sets needsComma, so an item
		/// written right after a closed object or array is preceded by a comma.
		/// </summary>
		public JsonRequestWriter WriteEnd(){
			if (scopes.N() == 1){
				buffer.YH("}");
			}else{
				buffer.YH("]");
			}
			needsComma=true;
			return this;
		}
		public JsonRequestWriter WriteProperty(string i){
			WriteSeparator();
			needsComma=false;
			StringUtils.Di(i,true,buffer);
			buffer.YH(":");
			return this;
		}
		public JsonRequestWriter WriteString(string i){
			WriteSeparator();
			needsComma=true;
			if (i == null){
				buffer.YH("null");
			}else{
				StringUtils.Di(i,true,buffer);
			}
			return this;
		}
		public JsonRequestWriter WriteBool(bool i){
			WriteSeparator();
			needsComma=true;
			buffer.YH(i ? "true" : "false");
			return this;
		}
		/// <summary>
		/// The text is appended unquoted and unescaped, so it must already be valid JSON.
		/// </summary>
		public JsonRequestWriter WriteRaw(string i){
			WriteSeparator();
			needsComma=true;
			buffer.YH(i);
			return this;
		}
		public void CloseOpenScopes(){
			// Calls WriteEnd while scopes.m() is false; each activity calls this once before
			// ToString.
			while (!scopes.m()){
				WriteEnd();
			}
		}
		public override string ToString(){
			string R=this.buffer.ToString();
			return R;
		}
	}

}
