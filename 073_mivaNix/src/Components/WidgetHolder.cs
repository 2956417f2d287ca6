/*
 * Keeps a single Widget instance, created whenever a WidgetHolder is constructed.
 */
using System.ServiceProcess;

namespace Components {
    class WidgetHolder {
        private Widget widget = new Widget();
    }
}
