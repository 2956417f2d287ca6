/*
 * Builds a tree of Toq nodes from schema text. THT is the handler that the fk parser calls back
 * into, and it keeps a stack of THr label items. f pushes a label, e attaches a primitive ToZ to
 * the current item, and Q closes a value: for primitives it sets the kind, and for objects and
 * arrays it gathers the finished items above the container's own label into a new Tom or THf node.
 * When n returns, v reads the root node back from the stack.
 */
namespace dbo200c
{
    /// <summary>
    /// An item in the schema definition, which consists of a label and value.
    /// </summary>
    internal sealed class THr
    {

        /// <summary>
        /// Label text of this item. Tom.H compares it by exact string match.
        /// </summary>
        public readonly string g;

        /// <summary>
        /// Value attached to the label. It stays null until e or Q fills it, and Q uses that null
        /// to find where a container starts.
        /// </summary>
        public Toq G;

        /// <summary>
        /// Node to hold item label.
        /// </summary>
        public THr(string value)
        {
            g = value;
        }

    }

    /// <summary>
    /// An array node withing the schema definition.
    /// </summary>
    internal sealed class THf : Tom
    {

        /// <summary>
        /// Reports Array so Toc.ToSchema treats this node as a union and ParseField can test for
        /// the nullable two-branch form.
        /// </summary>
        public override THN CG()
        {
            var result = THN.Array;
            return result;
        }

        public override string CP()
        {
            var result = "[...]";
            return result;
        }

        /// <summary>
        /// Returns the value of the item at the given position, not the THr item itself.
        /// </summary>
        public Toq r(int index)
        {
            Toq result = o.th(index).G;
            return result;
        }

    }

    /// <summary>
    /// Interface for parsing the input Avro schema.
    /// </summary>
    internal sealed class THT : fu
    {

        /// <summary>
        /// Object used to parse the input string.
        /// </summary>
        private readonly fk _parser;

        /// <summary>
        /// Stack used to keep track of data being parsed.
        /// </summary>
        private fwc<THr> _stack = new fwc<THr>();

        public THT()
        {
            // The parser is given this object as its callback target and configured with a fixed
            // option string before any text is parsed.
            _parser = new fk(this);
            _parser.J("StringProcessingOptions=3");
        }

        /// <summary>
        /// Parse the input AVRO schema into an intermediate format.
        /// After calling this function, v() will return the parsed schema.
        ///
        /// </summary>
        public void n(string schemaText)
        {
            // Q hands the text to the parser and N runs it. The callbacks below fill _stack while
            // N runs.
            _parser.Q(schemaText);
            _parser.N();
        }

        public void e(string value)
        {
            // Stores the raw text as an untyped ToZ on the current item. Its kind is assigned
            // later, when Q sees the value end.
            var item = _stack.k();
            item.G = new ToZ(value);
        }

        public void X()
        {
        }

        public void Q(string name)
        {
            var item = _stack.k();
            Tom node = null;

            // _parser.I() selects what the closing value was: 0 and 1 build container nodes, while
            // 2 to 5 only set the kind on the ToZ that e already attached.
            if (_parser.I() == 0)
            {
                node = new Tom();
            }
            else if (_parser.I() == 1)
            {
                node = new THf();
            }
            else if (_parser.I() == 2)
            {
                ((ToZ)item.G).r(THN.String);
            }
            else if (_parser.I() == 3)
            {
                ((ToZ)item.G).r(THN.Number);
            }
            else if (_parser.I() == 5)
            {
                ((ToZ)item.G).r(THN.Null);
            }
            else if (_parser.I() == 4)
            {
                ((ToZ)item.G).r(THN.Boolean);
            }

            // A primitive needs nothing more, since its ToZ already sits on its label.
            if (node == null)
            {
                return;
            }
            // Items that already have a value are the container's finished children. Each is
            // passed to node.I and removed. The first item without a value is the container's own
            // label and receives the node.
            while (true)
            {
                item = _stack.k();
                if (item.G != null)
                {
                    node.I(item);
                    _stack.q();
                    continue;
                }
                break;
            }
            item.G = node;
        }

        public void i(int index, string name)
        {
        }

        public void N(string value)
        {
        }

        public void V(string member)
        {
        }

        public void K()
        {
        }

        public void f(string value)
        {
            // Every new label goes onto the stack with no value, and Q later uses that to find
            // where a container begins.
            var label = new THr(value);
            _stack.k(label);
        }

        /// <summary>
        /// Returns the root of the parsed schema.
        /// </summary>
        public Toq v()
        {
            // Returns null when the stack yields no item, for example when nothing has been
            // parsed.
            var label = _stack.k();
            if (label == null)
            {
                return null;
            }
            return label.G;
        }

    }
}
