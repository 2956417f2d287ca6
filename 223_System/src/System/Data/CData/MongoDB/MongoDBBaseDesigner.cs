/*
 * Supplies the shared designer plumbing for the MongoDB command, connection and data adapter
 * components. Subclasses give their verb list through GetVerbs, which Verbs calls once and caches.
 * They also override the two change hooks, which Initialize attaches to the host's
 * IComponentChangeService and Dispose detaches. RemoveObj lets subclasses drop hidden helper
 * components, such as an adapter's commands, from the designer container.
 */
namespace System.Data.CData.MongoDB {
    using System;
    using System.ComponentModel.Design;
    using System.ComponentModel;

    public abstract class MongoDBBaseDesigner : ComponentDesigner {
        private DesignerVerbCollection verbs = null;
        private IComponentChangeService changeService = null;

        protected abstract DesignerVerbCollection GetVerbs();

        public override DesignerVerbCollection Verbs {
            get {
                // GetVerbs runs on first access only, and later reads return the same collection.
                if (verbs == null) {
                    verbs = GetVerbs();
                }
                return verbs;
            }
        }

        public override void Initialize(IComponent component) {
            base.Initialize(component);

            // Set up our change service handlers
            changeService = (IComponentChangeService)GetService(
                typeof(IComponentChangeService));
            // Without the change service, neither hook ever fires.
            if (changeService != null) {
                changeService.ComponentRemoved += new ComponentEventHandler(
                    OnComponentRemoved);
                changeService.ComponentChanged += new ComponentChangedEventHandler(
                    OnComponentChanged);
            }
        }

        protected override void Dispose(bool disposing) {
            if (disposing) {
                if (changeService != null) {
                    // A new delegate with the same target and method compares equal, so this
                    // detaches the handler that Initialize added.
                    changeService.ComponentRemoved -= new ComponentEventHandler(
                        OnComponentRemoved);
                    changeService.ComponentChanged -= new ComponentChangedEventHandler(
                        OnComponentChanged);
                    changeService = null;
                }
            }
        }

        /// <summary>
        /// Remove the specified component if it's not a design-time component.
        /// </summary>
        /// <param name="obj">Object to potentially remove from the component tray.</param>
        protected void RemoveObj(IComponent obj) {
            // Components that carry DesignTimeVisible(Yes) are kept. Hidden ones are removed
            // through this designer's own site container, which must be present.
            if (!TypeDescriptor.GetAttributes(obj).Contains(
                DesignTimeVisibleAttribute.Yes)) {
                // Remove only if the component is NOT a design-time component
                Component.Site.Container.Remove(obj);
            }
        }

        protected virtual void OnComponentRemoved(object source,
            ComponentEventArgs e) {
        }

        protected virtual void OnComponentChanged(object source,
            ComponentChangedEventArgs e) {
        }
    }
}
