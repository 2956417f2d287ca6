/*
 * Holds a single gwk field, left at its default value.
 */
using EvdeFen.Raldebex;

namespace galveRel {
    internal class MQN {
        private gwk kind = default(gwk);

        public MQN() {

        }
    }
}
