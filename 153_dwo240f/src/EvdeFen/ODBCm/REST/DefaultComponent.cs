/*
 * Provides a sealed component type with one shared instance built up front.
 */
namespace EvdeFen.ODBCm.REST {
    internal sealed partial class DefaultComponent : ComponentBase {
        /// <summary>
        /// Built during type initialization, before the type is first used.
        /// </summary>
        public static DefaultComponent Instance = new DefaultComponent();
        public DefaultComponent() {
        }
    } //DefaultComponent
}//EvdeFen.ODBCm.REST
