/*
 * Um command whose ps hands the required connectionid input to PrZ.W; @is declares only that
 * input.
 */
namespace dno150U {
    class Prr : Um {
        public string @is() {
            return
@"<rsb:info desc='Close the alive http connections.'><input name='connectionid' desc='The connection id.' required='true' /></rsb:info>";
        }
        public void ps(PnY inputs) {
            PrZ.W(inputs.GE("connectionid"));
        }
    }
}
