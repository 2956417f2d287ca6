/*
 * Checks the connection with a GET of the search jobs list, asking for JSON output and one entry.
 */
namespace fu220A
{
    class Ytz : YXf
    {
        public override void KF()
        {
            g = "get";
            r = l + "services/search/jobs?output_mode=json&count=1";
        }
    }
}
