/*
 * Sends a minimal request, one sys_db_object row with only its sys_id field, through query.yD with
 * a new gtc reader; ir returns null.
 */
namespace bn220f
{
  class gtU
    : gsj,
      eW
  {
    public void So(frc query)
    {
      this.b(
        query);

      daf.Gy(
        "jsonPath",
        "/json/result");

      daf.Gy(
        "requesttype",
        "GET");

      daf.Gy(
        "url",
        daf.pE("BaseUrl") +
        "sys_db_object?sysparm_limit=1&sysparm_fields=sys_id");

      query.yD(
        (eW)new gtc(),
        daf);
    }

    public string ir()
    {
      string result = null;

      return result;
    }
  }
}
