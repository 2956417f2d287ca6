/*
 * Decides whether the attribute value, read as a path, lies at or below the path given as the
 * first argument. Both strings are wrapped in PathSeparators and normalised, then compared as a
 * prefix. The optional second and third arguments replace the default "true" and "false".
 */
using System;

namespace DataProvider
{
	class IsChildPathFormatter : AttributeFormatterBase, IPathResolver {


		 public string GetRootName() 
        {            
            string info = "<rsb:info title='[rss:attr | " + StringUtil.GetTypeName(this) + "(path[, ifchild][, ifnotchild])]' desc='Returns true (or ifchild) if the parameter value is a child of the path represented by the attribute value, false (or ifnotchild) otherwise.'>"  
                  +"<ns prefix='Path'           name='http://www.melmetro.com/formatters/path' />"  
                  +"<input name='path' desc='The path to compare with the path represented by the attribute value.' required='true' />"  
                  +"<input name='ifchild'    desc='The optional value returned if the parameter value is a child of the path represented by the attribute value.' default='true'  />"  
                  +"<input name='ifnotchild' desc='The optional value returned if the parameter value is not a child of the path represented by the attribute value.' default='false' />"  
                  +"<output desc='The string true/false or ifchild/ifnotchild as described.'/>"  
                  +"</rsb:info>";
            return info;
        }

		public override string Apply(string value/*the given value */, string[] args/* any additional arguments*/) 
		{
            
			// The parent path is required; an empty args array throws.
			if(args.Length < 1) 
			{
				throw new DetailedException(StringUtil.GetTypeName(this), "You must set one parameter.");
			}
			
			// The attribute value is the candidate child and args[0] the parent. These
			// constructors run outside the try, so only failures in GetNormalizedPath or the
			// comparison are mapped to not-a-child.
			PathSeparators path = new PathSeparators(value);
		    PathSeparators parentPath = new PathSeparators(args[0]);

			bool isChild = false;		
			try 
			{
                // This is a prefix test on the normalised paths that must end at a folder boundary.
                // Any error while normalising counts as not a child.
                string child = path.GetNormalizedPath();
                // Trimming trailing separators makes "C:\data\" and "C:\data" act as the same
                // parent.
                string parent = parentPath.GetNormalizedPath().TrimEnd('\\', '/');
                // Example: with parent "C:\data", the child "C:\data\x" passes, "C:\data2" fails
                // at the boundary check, and "C:\data" itself passes because the lengths are
                // equal. StartsWith here is the culture-sensitive, case-sensitive overload applied
                // to the normalised strings.
                isChild = child.StartsWith(parent)
                  && (child.Length == parent.Length || child[parent.Length] == '\\' || child[parent.Length] == '/');
                
			} 
			catch(Exception) 
			{
				isChild = false;
			}

			// The result strings are chosen only after the test, and a failed normalisation still
			// returns ifFalse.
			string ifTrue = (args != null && args.Length > 1) ? args[1] : "true";
			string ifFalse = (args != null && args.Length > 2) ? args[2] : "false";			
			string result = isChild?ifTrue:ifFalse;

			return result;
		}


	}
}
