/*
 * Fetches Dropbox space usage. Exec posts the literal body null to get_space_usage with this as
 * callback. jt copies used into Used and, only for an individual allocation, allocation_allocated
 * into Allocated, then pushes the row.
 */
using MelmeTro;

namespace dwo230R
{
	internal class jWl : RSBOperation, Qx
	{
		public void Exec(RSBContext context)
		{
				jsx request = new jsx(context);
				request.b("null", "https://api.dropboxapi.com/2/users/get_space_usage");
				request.P.sy(this);
				request.k("post");
		}
		public string Info() {
			string s = null;
			return s;
		}
		
		public void jt(RSBContext context)
		{
			string used = context.GetOutputItem().GetAttr("used");
			context.SetOutput("Used", used);
			
			// The allocation tag arrives flattened under the name allocation_.tag.
			string accountType = context.GetOutputItem().GetAttr("allocation_.tag");
			if (jNR.J(accountType, "individual")) {
				string allocated = context.GetOutputItem().GetAttr("allocation_allocated");
				context.SetOutput("Allocated", allocated);
			}
			context.PushItem();
		}
		public void jx(BmU<MelmeTro.RSBItem> rsbitems)
		{

		}			
	}
}
