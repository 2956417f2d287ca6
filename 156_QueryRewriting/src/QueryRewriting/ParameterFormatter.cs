/*
 * Adjusts the base options: U gets "?", b and m are turned off, and Y gets "`{0}`".
 */
using EvdeFen.Sql;

namespace QueryRewriting {
	class ParameterFormatter : TextFormatterBase {
		public override ParameterBuilder CreateFormatOptions(){
			ParameterBuilder builder = base.CreateFormatOptions();
			builder.U("?");
			builder.b(false);
			builder.m(false);
			builder.Y("`{0}`");
			ParameterBuilder result = builder;
			return result;
		}
	}
}
