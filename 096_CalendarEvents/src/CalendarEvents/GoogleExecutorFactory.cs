/*
 * Creates a new DelegatingValueSource each time an executor is requested.
 */
namespace CalendarEvents {
  sealed class GoogleExecutorFactory : ExecutorFactoryBase {
    public GoogleExecutorFactory() : base() {
    }
    
    public override Executor CreateExecutor() {
      return (new DelegatingValueSource());
    }
  }
}
