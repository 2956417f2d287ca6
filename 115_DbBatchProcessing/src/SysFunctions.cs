/*
 * Declares a sealed named entity node with a shared static string, and an abstract provider base,
 * also a node and result source, whose empty result is null.
 */
namespace DbBatchProcessing {


   
    internal sealed class NamedNode : EntityBase {
        public NamedNode(string name, INode parent) : base(name, parent) { }
        public static string ValueOfFunc = "VALUEOFFUNC";
    }



    internal abstract class NodeProvider : ProviderBase, INode, IResultSource {
        public NodeProvider(string name, INode parent) : base(name, parent) { }
        /// <summary>
        /// Callers asking this provider for an empty result get null rather than a Result instance.
        /// </summary>
        protected override Result CreateEmptyResult() {
            Result result = null;
            return result;
        }
    }

 
}
