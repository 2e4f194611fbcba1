/*
 * Keeps a bindable SelectedItem value and a group of RadioButtons inside the attached panel or
 * items control in step, matching each button's Tag against the value. A new SelectedItem checks
 * only the buttons whose Tag equals it and unchecks the rest. Checking a button copies its Tag
 * into SelectedItem and pushes that value to the binding source. Checked handlers are hooked on
 * Loaded and removed on detach.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Microsoft.Xaml.Behaviors;

namespace PictureViewer.Function.ImageEditor.Common.Behaviors
{
    public class SelectedItemBehavior : Behavior<FrameworkElement>
    {
        public static readonly DependencyProperty SelectedItemProperty =
            DependencyProperty.Register(
                nameof(SelectedItem),
                typeof(object),
                typeof(SelectedItemBehavior),
                new PropertyMetadata(default(object), OnSelectedItemChanged));

        public object SelectedItem
        {
            get => this.GetValue(SelectedItemProperty);
            set => this.SetValue(SelectedItemProperty, value);
        }

        private static void OnSelectedItemChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var behavior = d as SelectedItemBehavior;
            if (behavior is null)
            {
                return;
            }

            // This runs for any change to SelectedItem, including the one made in
            // OnRadioButtonChecked, so the buttons are re-synced after a click.
            foreach (var radioButton in behavior.Children)
            {
                radioButton.IsChecked = radioButton.Tag.Equals(e.NewValue);
            }
        }

        protected override void OnAttached()
        {
            // The buttons are not wired here but in the Loaded handler.
            this.AssociatedObject.Loaded += this.OnAssociatedLoaded;
        }

        protected override void OnDetaching()
        {
            this.AssociatedObject.Loaded -= this.OnAssociatedLoaded;
            foreach (var radioButton in this.Children)
            {
                radioButton.Checked -= this.OnRadioButtonChecked;
            }
        }

        private void OnAssociatedLoaded(object sender, RoutedEventArgs e)
        {
            foreach (var radioButton in this.Children)
            {
                radioButton.Checked += this.OnRadioButtonChecked;
                // Applies the current SelectedItem so the right button starts checked once the
                // element loads.
                radioButton.IsChecked = radioButton?.Tag?.Equals(this.SelectedItem);
            }
        }

        private void OnRadioButtonChecked(object sender, RoutedEventArgs e)
        {
            var radioButton = sender as RadioButton;
            this.SelectedItem = radioButton.Tag;
            // Pushes the clicked button's Tag to the bound source at once.
            BindingOperations.GetBindingExpression(this, SelectedItemProperty).UpdateSource();
        }

        private IEnumerable<RadioButton> Children
        {
            get
            {
                // Only direct RadioButton children of a Panel, or RadioButton items of an
                // ItemsControl, take part. Any other element type yields no buttons, so the
                // behavior then does nothing.
                return this.AssociatedObject switch
                {
                    Panel panel => panel.Children.OfType<RadioButton>(),
                    ItemsControl itemsControl => itemsControl.Items.OfType<RadioButton>(),
                    _ => Enumerable.Empty<RadioButton>()
                };
            }
        }
    }
}
