// Stand-in for Microsoft.Xaml.Behaviors' behaviors: a Behavior<T> attached to an element through
// the Interaction.Behaviors collection, with OnAttached/OnDetaching around AssociatedObject.
using System.Windows;

namespace Microsoft.Xaml.Behaviors
{
    /// <summary>
    /// A Freezable, so that bindings on a behavior inside an element's collection see the element's
    /// DataContext.
    /// </summary>
    public abstract class Behavior : Freezable
    {
        public DependencyObject AssociatedObject { get; private set; }

        public void Attach(DependencyObject dependencyObject)
        {
            AssociatedObject = dependencyObject;
            OnAttached();
        }

        public void Detach()
        {
            OnDetaching();
            AssociatedObject = null;
        }

        protected virtual void OnAttached()
        {
        }

        protected virtual void OnDetaching()
        {
        }

        protected override Freezable CreateInstanceCore()
        {
            return (Freezable)System.Activator.CreateInstance(GetType());
        }
    }

    public abstract class Behavior<T> : Behavior where T : DependencyObject
    {
        protected new T AssociatedObject => (T)base.AssociatedObject;
    }
}
