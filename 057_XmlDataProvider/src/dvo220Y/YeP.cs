/*
 * Declares YeP, a Jih subclass that adds only a parameterless constructor.
 */
namespace dvo220Y {
    internal class YeP : Jih {
        public YeP() {
        }
    }
}
