using System.Windows;

namespace VALRADOR.Expression.Behaviors
{
    /// <summary>
    /// A behaviour attached to one object: Attach sets AssociatedObject and calls Initialize,
    /// Detach calls Uninitialize and clears it.
    /// </summary>
    public abstract class BehaviorBase<T> : DependencyObject where T : DependencyObject
    {
        protected T AssociatedObject { get; private set; }

        public void Attach(T associatedObject)
        {
            AssociatedObject = associatedObject;
            Initialize();
        }

        public void Detach()
        {
            if (AssociatedObject == null)
            {
                return;
            }
            Uninitialize();
            AssociatedObject = null;
        }

        protected abstract void Initialize();

        protected abstract void Uninitialize();
    }
}
