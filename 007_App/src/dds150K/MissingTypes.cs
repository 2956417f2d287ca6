/*
 * Two subclasses of irJ add nothing but constructors that pass their arguments to irJ.
 */
namespace dds150K {
    class irF :irJ
    {
        public irF(int code, string message) : base(code, message) { }
    }
    class irA : irJ
    {
        /// <summary>
        /// Without arguments, zero goes to irJ's one-argument constructor.
        /// </summary>
        public irA() : base(0) { }
        public irA(int code, string message) : base(code, message) { }
        public irA(string message) : base(message) { }
    }
}
