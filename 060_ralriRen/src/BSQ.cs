/*
 * Implements xB by passing NK and It straight to one private BST, which is created along with each
 * BSQ.
 */
namespace ralriRen
{
    internal class BSQ : xB
    {
        public override BET<string> NK()
        {
            return this.source.NK();
        }
        public override string It(string name, AV context)
        {
            return this.source.It(name, context);
        }
        private BST source = new BST();
    }
}
