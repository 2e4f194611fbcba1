/*
 * Keeps a group of radio buttons, held by a Panel or an ItemsControl, in step with one bindable
 * SelectedItem value, matching each button by its Tag. Changes flow both ways: setting
 * SelectedItem checks the button whose Tag equals it, and checking a button writes its Tag back
 * and pushes it to the binding source. Button handlers are hooked on the host's Loaded event, not
 * on attach, and are removed again when the behavior detaches.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Microsoft.Xaml.Behaviors;

namespace PictureViewer.Function.PrintDesign.Behavior
{
    public class SelectedItemBehavior : Behavior<FrameworkElement>
    {
        /// <summary>
        /// Default is null; every change runs OnSelectedItemChanged to re-check the buttons.
        /// </summary>
        public static readonly DependencyProperty SelectedItemProperty =
                               DependencyProperty.Register("SelectedItem", typeof(object),
                               typeof(SelectedItemBehavior), 
                               new PropertyMetadata(null, OnSelectedItemChanged));

        public object SelectedItem
        {
            get => GetValue(SelectedItemProperty);
            set => SetValue(SelectedItemProperty, value);
        }

        private static void OnSelectedItemChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var behavior = d as SelectedItemBehavior;
            if (behavior == null)
                return;
            
            // Every button is reassigned, so buttons whose Tag does not equal the new value are
            // unchecked; before attach AssociatedObject is null, Children is empty and nothing
            // changes.
            foreach (var button in behavior.Children)
                button.IsChecked = button.Tag.Equals(e.NewValue);
            
        }

        protected override void OnAttached()
        {
            // Handlers wait for Loaded so that the host's children exist when they are enumerated.
            base.AssociatedObject.Loaded += OnAssociatedLoaded;
        }

        protected override void OnDetaching()
        {
            base.AssociatedObject.Loaded -= OnAssociatedLoaded;
            foreach (RadioButton button in Children)
                button.Checked -= OnRadioButtonChecked;
        }

        private void OnAssociatedLoaded(object sender, RoutedEventArgs e)
        {
            foreach (RadioButton button in Children)
            {
                button.Checked += OnRadioButtonChecked;
                // Setting IsChecked to true raises Checked, which writes the same Tag back into
                // SelectedItem through OnRadioButtonChecked.
                button.IsChecked = button.Tag.Equals(SelectedItem);
            }
        }

        private void OnRadioButtonChecked(object sender, RoutedEventArgs e)
        {
            var button = sender as RadioButton;
            SelectedItem = button.Tag;
            // An explicit UpdateSource pushes the Tag to the bound source right away, whatever
            // UpdateSourceTrigger the binding uses.
            BindingOperations.GetBindingExpression(this, SelectedItemProperty).UpdateSource();
        }

        /// <summary>
        /// Panel children are used first; for an ItemsControl only items that are RadioButtons
        /// themselves count, and any other host gives an empty sequence.
        /// </summary>
        private IEnumerable<RadioButton> Children =>
            AssociatedObject is Panel panel
            ? panel.Children.OfType<RadioButton>()
            : AssociatedObject is ItemsControl itemsControl ? itemsControl.Items.OfType<RadioButton>()
            : Enumerable.Empty<RadioButton>();
    }
}
