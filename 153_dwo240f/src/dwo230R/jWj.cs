/*
 * Renames a Dropbox item by delegating to the move operation jWB. Exec copies the input item and
 * turns path and newName into from_path and to_path. It then runs jWB through GetFeed and
 * republishes its success flag as Success.
 */
using System;
using MelmeTro;

namespace dwo230R
{
	internal class jWj : RSBOperation
	{
		internal string q, t;
		private RSBItem item;
		private RSBContext operationContext;

		public string Info()
		{
			string s = null;
			return s;
		}

		public void Exec(RSBContext context)
		{
			operationContext = context;
			this.item = operationContext.CreateItem();
			KK.BU(operationContext.GetInputItem(), this.item, false);
			q = this.item.GetAttr("path");
			t = this.item.GetAttr("newName");
			
			if (KK.aG(q) || KK.aG(t))
			{
				throw new RSBException("500", "The input newName and path need to be specified in order to use the RenameResource stored procedure");
			}
			
			this.item.SetAttr("from_path", q);
			this.item.SetAttr("to_path", BuildNewPath());
			var bj = operationContext.GetFeed(new jWB(), this.item);
			// jWB pushes its success item only after a 200 reply; this reads the first item of the
			// feed.
			var success = bj[0].GetAttr("success");
			context.GetOutputItem().ClearAttrs("*");
			context.SetOutput("Success", KK.aa(success));
			context.PushItem();
		}

		/// <summary>
		/// Keeps q up to and including its last slash and appends t; e.g. q=/docs/a.txt and t=b.txt
		/// give /docs/b.txt. A path with no slash is rejected.
		/// </summary>
		private string BuildNewPath()
		{
			int m;

			m = q.LastIndexOf("/");
			if (m == -1)
			{
				throw new RSBException("500", "Please enter a valid path!");
			}
			return jNR.L(q, 0, m + 1) + t;
		}
	}
}
