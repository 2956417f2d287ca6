namespace rcp220p {
  internal abstract class FgP {
  }
}
