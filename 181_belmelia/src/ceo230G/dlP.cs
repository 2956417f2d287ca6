/*
 * GETDATE: after y, passes the same context and arguments to a new dJS and returns its result.
 */
namespace ceo230G {
  sealed class dlP: cn {

    public dlP(): base("GETDATE", 6, 0, 0) {}


    public override object Ld(JlG context, object[] args) {
      y(args);
      return (new dJS()).Ld(context, args);
    }

  }
}
