/*
 * Turns the display into text by passing itself and its current position to an ItemFormatter on
 * each call.
 */
#pragma warning disable 1591

namespace Aggregates {
    
    
    internal class ItemDisplay : DisplayBase {
        
        /// <summary>
        /// Starts at 1 and is read fresh on every ToString call, so later changes show up in the
        /// output.
        /// </summary>
        internal int Position = 1;
        
        internal ItemDisplay() {
        }
        
        public override string ToString() {
            ItemFormatter formatter = new ItemFormatter(this, this.Position);
            string text = formatter.ToString();
            return text;
        }
    }
}
