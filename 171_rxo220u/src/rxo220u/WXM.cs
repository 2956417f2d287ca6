/*
 * Records whether a reply's "success" entry matches "TRUE"; WXR and WXe pass it when they reopen
 * the file.
 */
namespace rxo220u
{
    internal sealed class WXM : uh
    {
        private bool success = false;

        public void yJ(cOA result)
        {
            var value = result.MH("success");
            success = pO.QN("TRUE", value);
        }
    }
}
