/*
 * Holds an expression with a flag set at construction, plus an alternate expression and default
 * and ready flags that Assign sets together later. Until Assign runs, the alternate is null and
 * both later flags are false.
 */
namespace DataProviderSettings
{
    public sealed class ValueSlot
    {
        public ValueSlot(EntityLink expression, bool flagged)
        {
            this.expression = expression;
            this.flagged = flagged;
        }
        /// <summary>
        /// All three later values are overwritten at once, so calling Assign again replaces every
        /// earlier setting.
        /// </summary>
        public void Assign(EntityLink alternate, bool isDefault, bool ready)
        {
            this.alternate = alternate;
            this.isDefault = isDefault;
            this.ready = ready;
        }
        public bool IsFlagged()
        {
            bool result = this.flagged;
            return result;
        }
        public bool IsReady()
        {
            bool result = this.ready;
            return result;
        }
        public EntityLink GetAlternate()
        {
            EntityLink result = this.alternate;
            return result;
        }
        public EntityLink GetExpression()
        {
            EntityLink result = this.expression;
            return result;
        }
        public bool IsDefault()
        {
            bool result = this.isDefault;
            return result;
        }
        private EntityLink expression = null;
        private bool flagged = false;
        private EntityLink alternate = null;
        private bool isDefault;
        private bool ready;
    }
}
