namespace rso200w
{
    /// <summary>
    ///  Узел дерева запроса, который хранит одно текстовое значение.
    ///  Посетители в этот узел не спускаются.
    /// </summary>
    public class ApL : ABM
    {
        /// <summary>
        /// Holds one text value and has no child nodes.
        /// </summary>
        public ApL(string text, UB node)
            : base(node)
        {
            this.text = text;
        }

        /// <summary>
        /// Used only by cl(); the text is filled in by Vy.
        /// </summary>
        private ApL(UB node)
            : base(node)
        {
        }

        public string k()
        {
            string result = this.text;
            return result;
        }

        /// <summary>
        /// Empty, so visitors do not reach anything below this node.
        /// </summary>
        public override void Vc(AGL visitor)
        {
        }

        /// <summary>
        ///  Возвращает копию данного узла.
        /// </summary>
        /// <returns>Копия этого узла.</returns>
        public override object cl()
        {
            ApL copy = new ApL((UB)null);
            copy.Vy(this);
            object result = copy;
            return result;
        }

        /// <summary>
        ///  Метод требуется для реализации cl().
        /// </summary>
        /// <param name="source">Узел, из которого копируются данные.</param>
        protected override void Vy(ABM source)
        {
            base.Vy(source);
            ApL other = (ApL)source;
            // Strings are immutable, so sharing the reference gives an independent copy.
            this.text = other.text;
        }

        private string text;
    }
}
