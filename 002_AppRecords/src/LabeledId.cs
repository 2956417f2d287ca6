/*
 * Sealed type whose constructor passes an integer id and label unchanged to its base.
 */
using EvdeFen.Excel;
using System.Windows.Forms;

namespace App.Records {
    internal sealed class LabeledId : LabeledItemBase {
        public LabeledId(int id, string label) : base(id, label) {
        }
    }
}
