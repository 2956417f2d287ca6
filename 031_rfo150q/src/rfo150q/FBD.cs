/*
 * Empties O and runs an Fql operation through tu after Y(context). Ie ignores every item it
 * receives, and Pm returns an empty description.
 */
namespace rfo150q
{
    internal class FBD : FoT, Hs, oC
    {
        public void Gm(FDX context)
        {
            Y(context);
            FAo languageService = (FAo) l.Wj("language.service");
            FKE connection = languageService.WX("_connection");
            O.Clear();
            ((FDU) (object) context).tu((Hs) new Fql(), this.P, (oC) this);
        }
        public string Pm()
        {
            string info = "";
            return info;
        }
        public void Ie(FKE item)
        {
        }

        public FBD()
        {
        }
    }
}
