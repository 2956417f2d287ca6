/*
 * Renames a resource by turning the path and newName inputs into from_path and to_path, then
 * running JZM, the move operation, as a feed over the copied input item. The single Success output
 * is taken from the first result's "success" attribute.
 */
using System;
using MelmeTro;
using RT;


namespace dwo240f
{
    internal class JZB : RSBOperation
{
		private RSBItem inputItem;
		private RSBContext callContext;
			
		internal System.String fromPath;
		internal System.String newName;
		
		public void Exec(RSBContext context)
		{
			this.callContext = context;
			this.inputItem = this.callContext.CreateItem();
			LA.bP(this.callContext.GetInputItem(), this.inputItem, false);
			
			this.fromPath = this.inputItem.GetAttr("path");
			this.newName = this.inputItem.GetAttr("newName");
			
			if (LA.Gh(this.fromPath) || LA.Gh(this.newName))
            {
			    throw new RSBException("500", "The input newName and path need to be specified in order to use the RenameResource stored procedure");
             }
			
			
			inputItem.SetAttr("from_path", this.fromPath);
			// Both attributes are written to the copied item, so JZM reads them as its from_path
			// and to_path inputs.
			inputItem.SetAttr("to_path", this.GetToPath());
			
			
			RSBItem[] results = this.callContext.GetFeed(new JZM(), this.inputItem);
			// results[0] is the item JZM pushes when its request's K.BB() is 200.
			System.String success = results[0].GetAttr("success");
	
			context.GetOutputItem().ClearAttrs("*");
			context.SetOutput("Success", LA.jo(success));
            context.PushItem();
		}

		/// <summary>
		/// JZqD.Q is given 0 and slashIndex + 1, and newName is appended to its result. For
		/// "/docs/a.txt" the last slash is at index 5, so the arguments are 0 and 6 and the slash
		/// is kept. A path with no slash is rejected before that.
		/// </summary>
		private System.String GetToPath()
		{
			int slashIndex = this.fromPath.LastIndexOf("/");
			
			if (slashIndex == -1)
			{
				throw new RSBException("500", "Please enter a valid path!");
			}
			
			System.String toPath = JqD.Q(this.fromPath, 0, slashIndex + 1) + this.newName;
			
			return toPath;
		}

		public System.String Info()
		{
            System.String info = null;

            return info;
		}
	}

}
