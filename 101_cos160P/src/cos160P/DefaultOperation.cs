/*
 * Empty subclass whose behavior comes entirely from InnerSource.
 */
namespace cos160P {
    class DefaultOperation : InnerSource {
    }
}
