/*
 * RenameResource renames a Dropbox item within its folder by turning the rename into a move. It
 * reads path and newName, builds to_path by replacing the last path segment, and passes from_path
 * and to_path with a new MoveResource to context.Xe. The success value of the first returned
 * record becomes the Success output.
 */
using System;

namespace DataProvider
{
    class RenameResource : IIdentified
    {
        private AttributeCollection2 input;
		
		private RequestContext context;

        internal string Path;

        internal string NewName;
		
        public void Accept(RequestContext ctx)
        {
           context = ctx;
           input = context.OQ();
           StringUtil.Uk(context.OR(), input, false);
           this.Path = input.Lf("path");
           this.NewName = input.Lf("newName");

           // Both inputs are required, and either being empty per vO throws before any request is
           // made.
           if (StringUtil.vO(this.Path) || StringUtil.vO(this.NewName))
           {
               throw new DetailedException("500", "The input newName and path need to be specified in order to use the RenameResource stored procedure");
           }

            input.XP("from_path", this.Path);            
            input.XP("to_path", BuildTargetPath());
            AttributeCollection2[] names = context.Xe(new MoveResource(), input);
            // Reads names[0], so at least one returned record is needed. MoveResource writes
            // success only on status 200.
            string success = names[0].Lf("success");
            ctx.OV().Nu("*");
            ctx.hS("Success", StringUtil.SZ(success));
            ctx.Oh();          
        }

        private string BuildTargetPath()
        {
            // Everything up to and including the last slash is kept, so /docs/a.txt with newName
            // b.txt gives /docs/b.txt. A path with no slash throws.
            int index = this.Path.LastIndexOf("/");
            if (index == -1)
            {
                throw new DetailedException("500", "Please enter a valid path!");
            }
            string filePath = this.Path.Substring(0, index + 1) + this.NewName;                   
            return filePath;
        }

        public string GetIdentifier()
        {
            string target = null;
            return target;
        }
    }
}
