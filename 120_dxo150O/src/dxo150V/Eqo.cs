/*
 * Pushes an entry holding two integers and a node onto a stack, or passes the node to Jg when the
 * stack is full.
 */
namespace dxo150V
{
    internal partial class Eqo
    {
        private static void nr(Eqo.fp stack, int first, int second, Eqo.fY node)
        {
            Eqo.fM entry = new Eqo.fM();
            stack.n++;
            // The count rises before the check, so n at 98 stores into slot 99, while n at 99
            // reaches 100 and goes to Jg.
            bool hasRoom = stack.n < 100;
            if (hasRoom)
            {
                stack.N[stack.n] = entry;
                entry.F = first;
                entry.P = second;
                entry.G = node;
            }
            else
            {
                Eqo.Jg(stack, node);
            }
        }
    }
}
