/*
 * Filters request errors: at status 0 an UnknownHostException match becomes nB code 500, at status
 * 200 an Invalid JSON markup match is ignored, and any other error is rethrown.
 */
namespace ba{
internal class oEE : oyP
{
public virtual void OP(int status, byte[] response, nB evt)
{
    if (evt != null && status == 0 && HX.e(HX.Bk(evt), "UnknownHostException", true))
    {
        throw new nB("500", HX.Bk(evt));
    }
    else if (evt != null && status == 200 && HX.e(HX.Bk(evt), "Invalid JSON markup.", true))
    {
        // Do nothing
    }
    else if (evt != null)
    {
        throw evt;
    }
}
public void JO(string response)
{
}
}
}
