/*
 * Gets a handler for the request from IHX's factory and runs it directly. IKj handlers instead run
 * through an iterator kept in the request's state store under "iterator", so later calls reuse it.
 */
namespace ixberia {
  internal class IKA : FP {
    public string CB() {
      string result = null;
      return result;
    }

    public void Cg(IIG context) {
      IKF request = new IKF(context);
      IKH factory = IHX.i();
      IKK handler = factory.wV(request.c(), request.m(), request);
      if (handler is IKj) RunIterated(request, (IKj)handler);
      else handler.wC(request.c(), request.m(), request);
    }

    private void RunIterated(IKF request, IKj handler) {
      GIR state = As.GP(request.G());

      GVT iterator = (GVT)state.VZ("iterator");
      bool isNew = iterator == null;
      // The first call builds the iterator around a Cd that wraps the handler, with the
      // connection's Timeout value and 120 as the default, and stores it for later calls.
      if (isNew) {
        iterator = new GVT();
        iterator.K = request.G().fB(new IKA.Cd(handler), request.G().Ug());
        iterator.K.PN(request.c().hs("Timeout", 120));
        handler.s(iterator.K);
        As.GP(request.G()).BP("iterator", iterator);
      }

      // Later calls resume the handler only when rows@next is set, and a YT failure drops the
      // stored iterator so the next call starts over.
      if (isNew || !OG.BU(request.y())) {
        try {
          handler.s(iterator.K, request);
        } catch (YT) {
          state.fs("iterator");
          throw;
        }
      }
    }

    public sealed class Cd : FP {
      private IKK handler;

      public Cd(IKK target) {
        handler = target;
      }

      public string CB() {
        string result = null;
        return result;
      }

      public void Cg(IIG context) {
        IKF request = new IKF(context);
        handler.wC(request.c(), request.m(), request);
      }
    }
  }
}
