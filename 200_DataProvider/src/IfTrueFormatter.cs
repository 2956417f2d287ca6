/*
 * Maps the attribute value to one of two strings by reading it as a boolean. It returns ifTrue or
 * ifFalse, which default to "true" and "false" and can be set by the first two arguments.
 */
using System;

namespace DataProvider
{
	class IfTrueFormatter : BooleanFormatterBase, IPathResolver {
        public string GetRootName() 
        {
            string info = "<rsb:info title='[rss:attr | " + StringUtil.GetTypeName(this) + "([iftrue][, iffalse])]' desc='Checks the attribute value and returns true (or iftrue) if true and false (or iffalse) if false.'>"  
                +"<ns prefix=String         name=http://www.melmetro.com/formatters/string />"  
                +"<input name='iftrue' desc='The optional value returned if the attribute value is true.' default= 'true' />"  
                +"<input name='iffalse' desc='The optional value returned if the attribute value is false.' default= 'false' />"  
                +"<output desc='The string true/false or iftrue/iffalse as described.'/>"  
                +"</rsb:info>";
            return info;
        }

		public override string Apply(string value/*the given value */, string[] args/* any additional arguments*/) 
		{
			string ifTrue = "true";
			string ifFalse = "false";
			string result;

			if(args.Length > 0) ifTrue = args[0];
			if(args.Length > 1) ifFalse = args[1];
			
			try
			{
				// ToBool is called with false as its default, and if it throws, the catch below
				// also yields ifFalse. So an unreadable value never escapes as an exception.
				// Example: args {"Y"} with a value ToBool reads as true gives "Y".
				result = StringUtil.ToBool(value, false)?ifTrue:ifFalse;
			}
			catch(Exception)
			{
				result = ifFalse;
			}
			return result;
		}
	}
}
