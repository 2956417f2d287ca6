/*
 * Runs the base setup (this.Q, then this.G with operations built from cjj) and passes this.o with
 * operations.VS() to request.MT. wD returns an empty description.
 */
namespace valritec
{
    internal class ASo : AWW, VV
    {
        public string wD()
        {
            string description = "";
            return description;
        }

        public void fT(Amj request)
        {
            this.Q(request);
            ASB operations = ASB.j(this.cjj);
            this.G(operations);
            ((Ami)request).MT(operations.VS(), this.o);
        }
    }
}
