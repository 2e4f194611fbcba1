// Stand-in for Microsoft.Xaml.Behaviors' Interaction: the attached Behaviors and Triggers
// collections, which attach their items to the element that owns them.
using System.Collections.Specialized;
using System.Windows;

namespace Microsoft.Xaml.Behaviors
{
    public class BehaviorCollection : FreezableCollection<Behavior>
    {
        private readonly DependencyObject owner;

        public BehaviorCollection(DependencyObject owner)
        {
            this.owner = owner;
            ((INotifyCollectionChanged)this).CollectionChanged += OnCollectionChanged;
        }

        /// <summary>
        /// Only OldItems and NewItems are walked, so Clear, which raises Reset without OldItems,
        /// leaves the removed behaviors attached here; the library's collection detaches them on
        /// Reset.
        /// </summary>
        private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.OldItems != null)
            {
                foreach (Behavior item in e.OldItems)
                {
                    item.Detach();
                }
            }
            if (e.NewItems != null)
            {
                foreach (Behavior item in e.NewItems)
                {
                    item.Attach(owner);
                }
            }
        }

        /// <summary>
        /// The copy keeps the owner and attaches new items to it; the library's copy starts
        /// detached.
        /// </summary>
        protected override Freezable CreateInstanceCore()
        {
            return new BehaviorCollection(owner);
        }
    }

    public class TriggerCollection : FreezableCollection<TriggerBase>
    {
        private readonly DependencyObject owner;

        public TriggerCollection(DependencyObject owner)
        {
            this.owner = owner;
            ((INotifyCollectionChanged)this).CollectionChanged += OnCollectionChanged;
        }

        private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.OldItems != null)
            {
                foreach (TriggerBase item in e.OldItems)
                {
                    item.Detach();
                }
            }
            if (e.NewItems != null)
            {
                foreach (TriggerBase item in e.NewItems)
                {
                    item.Attach(owner);
                }
            }
        }

        protected override Freezable CreateInstanceCore()
        {
            return new TriggerCollection(owner);
        }
    }

    public static class Interaction
    {
        // Registered under other names than the XAML ones, so XAML adds to the collections that
        // GetBehaviors/GetTriggers create instead of replacing them.
        private static readonly DependencyProperty BehaviorsProperty =
            DependencyProperty.RegisterAttached("ShadowBehaviors", typeof(BehaviorCollection), typeof(Interaction));

        private static readonly DependencyProperty TriggersProperty =
            DependencyProperty.RegisterAttached("ShadowTriggers", typeof(TriggerCollection), typeof(Interaction));

        public static BehaviorCollection GetBehaviors(DependencyObject obj)
        {
            var behaviors = (BehaviorCollection)obj.GetValue(BehaviorsProperty);
            if (behaviors == null)
            {
                behaviors = new BehaviorCollection(obj);
                obj.SetValue(BehaviorsProperty, behaviors);
            }
            return behaviors;
        }

        public static TriggerCollection GetTriggers(DependencyObject obj)
        {
            var triggers = (TriggerCollection)obj.GetValue(TriggersProperty);
            if (triggers == null)
            {
                triggers = new TriggerCollection(obj);
                obj.SetValue(TriggersProperty, triggers);
            }
            return triggers;
        }
    }
}
