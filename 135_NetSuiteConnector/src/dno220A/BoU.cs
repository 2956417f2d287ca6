/*
 * Downloads a file by its FileId by running Boa through context.nw with a file RecordRef as
 * baseref. The Content of the first returned row is written to DownloadPath with vC.s. An empty
 * Content writes zero bytes; otherwise ap.VF converts it first. issuccess is then set to true and
 * Fx is called once.
 */
namespace dno220A {
  internal class BoU : BRN, Wl {
    public string gS() {
      string result = "";
      return result;
    }

    public void Yq(UJv context) {
      this.Y = context;
      this.s("webservicesurl");
      this.s("FileId");
      this.s("DownloadPath");
      string fileId = context.Jt("FileId");
      string downloadPath = context.Jt("DownloadPath");
      UHE request = context.Fl();
      ap.fz(context.ca(), request, true);
      string baseRef = "<platformMsgs:baseRef xsi:type=\"platformCore:RecordRef\" internalId=\"" + ap.Vg(fileId) + "\" type=\"file\"/>";
      request.tg("webservicesurl", this.Y.Jt("webservicesurl"));
      request.tg("baseref", baseRef);
      UHE response = context.nw(new Boa(), request)[0];
      string content = response.JD("Content");
      if (ap.uW(content)) {
        byte[] emptyContent = new byte[0];
        vC.s(context, emptyContent, downloadPath, 2);
      }
      else {
        vC.s(context, ap.VF(content), downloadPath, 2);
      }
      context.ne("issuccess", "true");
      context.Fx();
    }
  }
}
