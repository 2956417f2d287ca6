/*
 * Returns one of two strings depending on whether WildcardMatcher.MatchCore matches the attribute
 * value against the first argument. The optional second and third arguments replace the default
 * "true" and "false".
 */
using System;

namespace DataProvider
{
	class IfMatchesFormatter : AttributeFormatterBase, IPathResolver {
        public string GetRootName() 
        {
            string info = "<rsb:info title='[rss:attr | ifmatches(value[, ifmatch][, ifnotmatch])]' desc='Returns true (or ifmatch) if the attribute value matches the first parameter, otherwise false (or ifnotmatch).'>"  
                +"<ns prefix=String         name=http://www.melmetro.com/formatters/string />" 
                +"<input name='value'      desc='The value that will be compared with the attribute value.' required='true' />"  
                +"<input name='ifmatch'    desc='The optional value returned if the attribute value matches the parameter value.' default='true'  />"  
                +"<input name='ifnotmatch' desc='The optional value returned if the attribute value does not match the parameter value.' default='false' />"  
                +"<output desc='The result of the match.'/>"  
                +"</rsb:info>";


            return info;
        }

		public override string Apply(string value/*the given value */, string[] args/* any additional arguments*/) 
		{
			string ifMatch = "true";
			string ifNotMatch = "false";
			string result;
			
			// The comparison value is required, so an empty args array throws DetailedException.
			if(args.Length < 1) 
			{
				throw new DetailedException(StringUtil.GetTypeName(this), "You must set at least one parameter.");
			}
			
			if (args.Length > 1) ifMatch = args[1];
			if (args.Length > 2) ifNotMatch = args[2];
			// Example: args {"abc", "yes"} returns "yes" when MatchCore reports a match and the
			// default "false" otherwise; a third argument would replace that "false".
			result = WildcardMatcher.MatchCore(value,args[0])?ifMatch:ifNotMatch;
			
			return result;
		}
	}
}
