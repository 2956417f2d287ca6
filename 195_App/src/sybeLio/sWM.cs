/*
 * Sends a POST to the bucket's /controller/doFlush path, with the name passed through YK.nZ, then
 * pushes success as true.
 */
namespace sybeLio
{
internal class sWM : sWs, JK
{
	public string jk()
	{
		string info = "<rsb:info><rsb:input name='name' desc='' /><rsb:output name='success' desc='' /></rsb:info>";
		return info;
	}

	public void Ep(lbI context)
	{
		this.Y(context);
		base.S("FlushBucket", "name");
		sWG handler = new sWG(context);
		string bucketName = context.cb("name");
		this.N("POST", "/pools/default/buckets/" + YK.nZ(bucketName) + "/controller/doFlush", null, null, handler);
		context.bj("success", "true");
		context.nb();
	}
}
}
