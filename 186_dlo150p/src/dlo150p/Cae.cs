/*
 * Statement for the continue element. Its constructor rejects any attribute, and running it makes
 * two context calls and then always throws Car. Inside a script's statement loop, Caf hands that
 * Car to handleError rather than to its silent Cax catch.
 */
namespace dlo150p
{
    using System.Web;
    internal sealed class Cae : Cot
    {
        private Cxe element;
        public Cae(Cxe node)
        {
            this.element = node;
            if (this.element.cpf != null && this.element.cpf.t() > 0)
            {
                throw new Cad("rsb:continue", "rsb:continue should not have any attributes.", this.element);
            }
        }

        public void jO(ChJ context)
        {
            context.D();
            context.@is(this.element.B);
            throw new Car(this.element);
        }
    }
}
