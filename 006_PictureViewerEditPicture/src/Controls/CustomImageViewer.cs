using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

[assembly: ThemeInfo(ResourceDictionaryLocation.None, ResourceDictionaryLocation.SourceAssembly)]

namespace PictureViewer.EditPicture.Controls
{
    /// <summary>
    /// Shows a picture (template part PART_ImageMain, fitted to the viewer) at a zoom factor: the
    /// wheel zooms, fit-to-window and actual size set it. The template's Removewatermark button is
    /// for the image view to show.
    /// </summary>
    public class CustomImageViewer : Control
    {
        public static readonly DependencyProperty SourceProperty =
            DependencyProperty.Register(nameof(Source), typeof(ImageSource), typeof(CustomImageViewer),
                new PropertyMetadata(null, OnSourceChanged));

        /// <summary>
        /// The image view also sets PART_ImageMain's Source itself, which replaces the template
        /// binding; a new Source is therefore handed to the part here too.
        /// </summary>
        private static void OnSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (((CustomImageViewer)d).GetTemplateChild("PART_ImageMain") is Image image)
            {
                image.Source = (ImageSource)e.NewValue;
            }
        }

        public static readonly DependencyProperty ScaleProperty =
            DependencyProperty.Register(nameof(Scale), typeof(double), typeof(CustomImageViewer), new PropertyMetadata(1.0));

        static CustomImageViewer()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(CustomImageViewer), new FrameworkPropertyMetadata(typeof(CustomImageViewer)));
        }

        public ImageSource Source
        {
            get => (ImageSource)GetValue(SourceProperty);
            set => SetValue(SourceProperty, value);
        }

        public double Scale
        {
            get => (double)GetValue(ScaleProperty);
            set => SetValue(ScaleProperty, value);
        }

        /// <summary>
        /// Each wheel notch zooms in or out by 10%, between 0.1 and 10 times.
        /// </summary>
        public void MouseWheelMove(MouseWheelEventArgs e)
        {
            Zoom(e.Delta > 0);
        }

        /// <summary>One zoom step (wheel notch, zoom buttons and keys).</summary>
        public void Zoom(bool enlarge)
        {
            Scale = Math.Max(0.1, Math.Min(10, enlarge ? Scale * 1.1 : Scale / 1.1));
        }

        /// <summary>
        /// PART_ImageMain stretches the picture uniformly into the viewer, so scale 1 fits it.
        /// </summary>
        public void FitImageToWindow()
        {
            Scale = 1.0;
        }

        /// <summary>
        /// Undoes the uniform stretch into the viewer's size (Width/Height when set, else the actual
        /// size), so one picture unit is one screen unit.
        /// </summary>
        public void RestoreImageSize()
        {
            if (Source == null)
            {
                return;
            }
            double width = double.IsNaN(Width) ? ActualWidth : Width;
            double height = double.IsNaN(Height) ? ActualHeight : Height;
            Scale = Math.Max(Source.Width / width, Source.Height / height);
        }
    }
}
