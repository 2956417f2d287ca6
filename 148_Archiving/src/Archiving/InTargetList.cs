/*
 * Plan node for the target list on the left of an IN (SELECT ...) test. It reports itself
 * constant, uses a RowList source when it holds more than one target, and stores the last value
 * only when Eg() is true.
 */
namespace Archiving {
    
    
    internal sealed class InTargetList : PlanBuilder {
        private IValue last;
        
        public InTargetList(IOperatorNode node) : 
                base("IN(targets)", node, true) {
        }

        /// <summary>
        /// Returns the CW() expression of each target in order, in an array sized by lY(). A target
        /// that is not a TableRef is logged as an error and stops the call with error code
        /// 0x00060001.
        /// </summary>
        public Expression[] GetTargetValues(ILogger logger) {
            Expression[] values = new Expression[this.lY()];
            int index = 0;
            ItemEnumerator<IValue> enumerator = this.q();
            try {
                while(enumerator.MoveNext()) {
                    IValue target = enumerator.Current;
                    if((!(target is TableRef))) {
                        string message = "Unsupported expression is used as an argument of the [IN (SELECT ] criteria.";
                        logger.TE(message, LogLevel.Error);
                        throw ExceptionFactory.CreateDefaultError(new ErrorReport(0x00060001, message));
                    }
                    values[index++] = ((TableRef)(target)).CW();
                }
            }
            finally {
                if((enumerator != null)) {
                    ((System.IDisposable)(enumerator)).Dispose();
                }
            }
            Expression[] result = values;
            return result;
        }

        public override bool IsConstant() {
            bool constant = true;
            return constant;
        }
        
        /// <summary>
        /// Walks EW() up to the topmost node. A node with no parent is not rooted; otherwise the
        /// answer is that of the top node.
        /// </summary>
        public override bool IsRooted() {
            IOperatorNode root = this;
            while((root.EW() != null)) {
                root = root.EW();
            }
            bool rooted = ((root != this) && root.IsRooted());
            return rooted;
        }
        
        /// <summary>
        /// True as soon as any child in Ei() reports a non-constant part.
        /// </summary>
        public override bool HasNonConstant() {
            ItemEnumerator<IPlanNode> enumerator = this.Ei().q();
            try {
                while(enumerator.MoveNext()) {
                    IPlanNode child = enumerator.Current;
                    if(child.HasNonConstant()) {
                        return true;
                    }
                }
            }
            finally {
                if((enumerator != null)) {
                    ((System.IDisposable)(enumerator)).Dispose();
                }
            }
            bool found = false;
            return found;
        }
        
        /// <summary>
        /// Two or more targets need a RowList so their values form a tuple; a single target uses
        /// the base source.
        /// </summary>
        public override IMapKey CreateRowSource(bool includeAll) {
            IMapKey source;
            if((this.lY() > 1)) {
                source = new RowList();
            }
            else {
                source = base.CreateRowSource(includeAll);
            }
		return source;
        }
        
        protected override void SetLast(IValue value) {
            if(!this.Eg()) {
                return;
            }
            this.last = value;
        }
        
        protected override IValue GetLast() {
            IValue value = this.last;
            return value;
        }
    }
}
