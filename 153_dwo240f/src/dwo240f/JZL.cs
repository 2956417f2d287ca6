/*
 * Reports Dropbox space usage by posting a request with the body "null". In gY it outputs Used
 * and, for an individual allocation, Allocated, then pushes the item.
 */
using System;

using MelmeTro;
using CR;
using MelmeTro.StoredProcedures;
using MelmeTro.DataProvider;

namespace dwo240f
{
    internal class JZL : RSBOperation, WW
{
	public void Exec(RSBContext context)
	{
		JZO req = new JZO(context);

        req.d("null", "https://api.dropboxapi.com/2/users/get_space_usage");
        req.I.TD(this);

		// Exec sets no outputs itself; they are set in gY.
		req.y("post");
	}


	public System.String Info()
	{
		System.String info = null;
		
		return info;
	}

    public void gY(RSBContext context)
	{
		RSBItem response = context.GetOutputItem();
        System.String used = response.GetAttr("used");
        context.SetOutput("Used", used);
        System.String allocation_type = response.GetAttr("allocation_.tag");
		// Allocated is output only when allocation_.tag passes JqD.t against "individual"; other
		// allocation types leave it unset.
		if (JqD.t(allocation_type, "individual"))
		{
			System.String allocated = response.GetAttr("allocation_allocated");
            context.SetOutput("Allocated", allocated);
		}
        context.PushItem();
	}

    public void gX(gEA<RSBItem> outputTable)
    {
    }

}
}
