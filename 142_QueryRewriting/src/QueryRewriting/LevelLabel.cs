/*
 * A label that carries a Level and gets its text from LabelFormatter.
 */
namespace QueryRewriting {
internal class LevelLabel: LabelBase {
internal int Level = 1;
internal LevelLabel(): base() {
}
public override string ToString() {
// Text depends on both the base label and the current Level.
LabelFormatter i = new LabelFormatter((LabelBase)this, Level);
string d = i.ToString();
return d;
}
}
}
