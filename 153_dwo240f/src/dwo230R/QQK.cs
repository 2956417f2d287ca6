using MelmeTro;

namespace dwo230R {
  /**
   * This is a configurable operation which allows the push of a page token into the paging location.
   */
  class QQK : RSBOperation {

    public string Info() {
      string ret = "";
      return ret;
    }

    public void Exec(RSBContext context) {
      string pageToken = context.GetInput("pagetoken");
      if (KK.aG(pageToken)) {
        throw new ye("PageToken input is required when calling PushPageToken");
      }


      BQU pager = (BQU)context.GetObject("PAGEPROVIDER");

      pager.yf(pageToken);
    }
  }
}
