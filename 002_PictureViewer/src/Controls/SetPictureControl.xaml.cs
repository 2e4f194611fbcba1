/*
 * Lets the user place and size a picture on a white page: SelectGrid is moved or resized on a
 * canvas with the mouse, and the page stays centered in the content area. When the button is up,
 * mouse-move hit-tests the pointer against the grid to pick an edge, corner or move mode and set
 * the cursor. A left press then starts a drag whose steps are measured from the last processed
 * point. The grid's position and size flow into dependency properties, whose change callbacks
 * route through UpdateOtherProperties to a PrintImageModel data context as offsets from the page.
 * Setting a new picture also builds a grayscale copy with ImageMagick.
 */
using HandyControl.Tools.Extension;
using ImageMagick;
using PictureViewer.EditPicture.Helper;
using PictureViewer.ViewModels;
using System;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using static System.Windows.Point;

namespace PictureViewer.Controls;

public partial class SetPictureControl : UserControl, INotifyPropertyChanged
{
    /// <summary>
    /// Raised by OnValueChanged alongside the dependency property changes, for listeners that
    /// subscribe to this control's INotifyPropertyChanged event directly.
    /// </summary>
    public event PropertyChangedEventHandler? PropertyChanged;

    /// <summary>
    /// With no argument the caller's member name is used; the mouse handlers here always pass the
    /// property name explicitly.
    /// </summary>
    private void OnValueChanged([CallerMemberName] string? propertyName = null)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    //定义外部可读取的属性
    public static readonly DependencyProperty ContentGridWidthProperty =
        DependencyProperty.Register("ContentGridWidth", typeof(double), typeof(SetPictureControl),
            new PropertyMetadata(double.NaN, OnMyPropertyChanged));

    /// <summary>
    /// Both content-grid sizes default to NaN, so BackgroundCenter yields NaN offsets until they
    /// are set; a change to either one recenters the page through OnMyPropertyChanged.
    /// </summary>
    public static readonly DependencyProperty ContentGridHeightProperty =
        DependencyProperty.Register("ContentGridHeight", typeof(double), typeof(SetPictureControl),
            new PropertyMetadata(double.NaN, OnMyPropertyChanged));

    /// <summary>
    /// PictureCanvasLeft and PictureCanvasTop have no change callback: they are outputs written by
    /// UpdateOtherProperties as the grid's offset from the white page, and setting them from
    /// outside does not move the grid.
    /// </summary>
    public static readonly DependencyProperty PictureCanvasLeftProperty =
        DependencyProperty.Register("PictureCanvasLeft", typeof(double), typeof(SetPictureControl),
            new PropertyMetadata(0.0));

    public static readonly DependencyProperty PictureCanvasTopProperty =
        DependencyProperty.Register("PictureCanvasTop", typeof(double), typeof(SetPictureControl),
            new PropertyMetadata(0.0));

    /// <summary>
    /// PictureLeft and PictureTop hold the grid's raw Canvas position; their callback turns each
    /// change into a page-relative offset for the model. WPF only runs the callback when the value
    /// actually changes.
    /// </summary>
    public static readonly DependencyProperty PictureLeftProperty =
        DependencyProperty.Register("PictureLeft", typeof(double), typeof(SetPictureControl),
            new PropertyMetadata(0.0, OnMyPropertyChanged));

    public static readonly DependencyProperty PictureTopProperty =
        DependencyProperty.Register("PictureTop", typeof(double), typeof(SetPictureControl),
            new PropertyMetadata(0.0, OnMyPropertyChanged));

    /// <summary>
    /// A change to either page size recenters WhiteBackground through BackgroundCenter.
    /// </summary>
    public static readonly DependencyProperty WhiteBackgroundWidthProperty =
        DependencyProperty.Register("WhiteBackgroundWidth", typeof(double), typeof(SetPictureControl),
            new PropertyMetadata(0.0, OnMyPropertyChanged));

    public static readonly DependencyProperty WhiteBackgroundHeightProperty =
        DependencyProperty.Register("WhiteBackgroundHeight", typeof(double), typeof(SetPictureControl),
            new PropertyMetadata(0.0, OnMyPropertyChanged));

    /// <summary>
    /// Each new source triggers a grayscale rebuild in PictureImageSourceChanged.
    /// </summary>
    public static readonly DependencyProperty PictureImageSourceProperty =
        DependencyProperty.Register("PictureImageSource", typeof(ImageSource), typeof(SetPictureControl),
            new PropertyMetadata(null, PictureImageSourceChanged));

    /// <summary>
    /// Filled by PictureImageSourceChanged; the metadata gives it a null default and no change
    /// callback.
    /// </summary>
    public static readonly DependencyProperty GrayscalePictureImageSourceProperty = DependencyProperty.Register(
        "GrayscalePictureImageSource", typeof(ImageSource), typeof(SetPictureControl),
        new PropertyMetadata(default(PropertyChangedCallback)));

    /// <summary>
    /// No callback is registered, so setting this only stores the value for bindings.
    /// </summary>
    public static readonly DependencyProperty IsGrayscaleModeProperty = DependencyProperty.Register(
        "IsGrayscaleMode", typeof(bool), typeof(SetPictureControl),
        new PropertyMetadata(false));

    /// <summary>
    /// PictureWidth and PictureHigth are written on mouse-up from the grid's size; their callback
    /// copies them into the model, so the model sees size changes only when a drag ends.
    /// </summary>
    public static readonly DependencyProperty PictureWidthProperty = DependencyProperty.Register(
        "PictureWidth", typeof(double), typeof(SetPictureControl),
        new PropertyMetadata(0.0, OnMyPropertyChanged));

    public static readonly DependencyProperty PictureHigthProperty = DependencyProperty.Register(
        "PictureHigth", typeof(double), typeof(SetPictureControl),
        new PropertyMetadata(0.0, OnMyPropertyChanged));

    /// <summary>
    /// Plain CLR property: it is not a dependency property and raises no change notification.
    /// </summary>
    public ImageSource OriginImage { get; set; }

    //定义外部可调用的属性
    public double ContentGridWidth
    {
        get => (double)GetValue(ContentGridWidthProperty);
        set => SetValue(ContentGridWidthProperty, value);
    }

    public double ContentGridHeight
    {
        get => (double)GetValue(ContentGridHeightProperty);
        set => SetValue(ContentGridHeightProperty, value);
    }

    public double PictureCanvasLeft
    {
        get => (double)GetValue(PictureCanvasLeftProperty);
        set => SetValue(PictureCanvasLeftProperty, value);
    }

    public double PictureCanvasTop
    {
        get => (double)GetValue(PictureCanvasTopProperty);
        set => SetValue(PictureCanvasTopProperty, value);
    }

    public double PictureLeft
    {
        get => (double)GetValue(PictureLeftProperty);
        set => SetValue(PictureLeftProperty, value);
    }

    public double PictureTop
    {
        get => (double)GetValue(PictureTopProperty);
        set => SetValue(PictureTopProperty, value);
    }

    public double WhiteBackgroundWidth
    {
        get => (double)GetValue(WhiteBackgroundWidthProperty);
        set => SetValue(WhiteBackgroundWidthProperty, value);
    }

    public double WhiteBackgroundHeight
    {
        get => (double)GetValue(WhiteBackgroundHeightProperty);
        set => SetValue(WhiteBackgroundHeightProperty, value);
    }

    public ImageSource PictureImageSource
    {
        get => (ImageSource)GetValue(PictureImageSourceProperty);
        set => SetValue(PictureImageSourceProperty, value);
    }

    /// <summary>
    /// Reads the new source back through the property, loads it into a MagickImage via the helper,
    /// converts it to gray and stores the result as a BitmapSource; the using disposes the
    /// MagickImage when the callback returns.
    /// </summary>
    private static void PictureImageSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        var setpicture = (SetPictureControl)d;
        using var magickImage = LoadFromImageSourceHelper.LoadFromImageSource(setpicture.PictureImageSource);
        magickImage.Grayscale();
        setpicture.GrayscalePictureImageSource = magickImage.ToBitmapSource();
    }

public ImageSource GrayscalePictureImageSource
{
    get => (ImageSource)GetValue(GrayscalePictureImageSourceProperty);
    set => SetValue(GrayscalePictureImageSourceProperty, value);
}

    public bool IsGrayscaleMode
    {
        get => (bool)GetValue(IsGrayscaleModeProperty);
        set => SetValue(IsGrayscaleModeProperty, value);
    }

    public double PictureWidth
    {
        get => (double)GetValue(PictureWidthProperty);
        set => SetValue(PictureWidthProperty, value);
    }

    public double PictureHigth
    {
        get => (double)GetValue(PictureHigthProperty);
        set => SetValue(PictureHigthProperty, value);
    }

    /// <summary>
    /// Shared callback for every double property registered with it, so the cast of e.NewValue
    /// holds for those. It maps the changed property's name to a tag for UpdateOtherProperties.
    /// Both content-grid sizes collapse into one "ContentGridChanged" tag because either one needs
    /// the same recentering.
    /// </summary>
    private static void OnMyPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        var control = (SetPictureControl)d;
        var newValue = (double)e.NewValue;
        var property = e.Property;
        if (property.Name == "PictureLeft") control.UpdateOtherProperties("PictureLeft");
        if (property.Name == "PictureTop") control.UpdateOtherProperties("PictureTop");
        if (property.Name == "PictureHigth") control.UpdateOtherProperties("PictureHigth");
        if (property.Name == "PictureWidth") control.UpdateOtherProperties("PictureWidth");
        if (property.Name == "WhiteBackgroundWidth") control.UpdateOtherProperties("WhiteBackgroundWidth");
        if (property.Name == "WhiteBackgroundHeight") control.UpdateOtherProperties("WhiteBackgroundHeight");
        if (property.Name == "ContentGridWidth" || property.Name == "ContentGridHeight")
            control.UpdateOtherProperties("ContentGridChanged");
    }

    /// <summary>
    /// Takes one tag per call, so at most one branch does work. The model is looked up as
    /// PrintImageModel on each call; with any other DataContext or none, the local properties still
    /// update but nothing is forwarded.
    /// </summary>
    public void UpdateOtherProperties(string PropertiesName)
    {
        var thisdataContext = DataContext as PrintImageModel;
        if (PropertiesName == "PictureLeft")
        {
            // Measures the grid's left from the white page: BackgroundCenter puts the page at half
            // the spare width, and subtracting that gives the page-relative offset. Example:
            // content width 800, page 600, grid at 150 gives 150 - 100 = 50. If the grid's left or
            // either width is NaN, the result is NaN and the method returns before touching the
            // model.
            if (double.IsNaN(Canvas.GetLeft(SelectGrid) - (content.Width - WhiteBackground.Width) / 2)) return;
            PictureCanvasLeft = Canvas.GetLeft(SelectGrid) - (content.Width - WhiteBackground.Width) / 2;
            if (thisdataContext is not null) thisdataContext.PictureCanvasLeft = PictureCanvasLeft;
        }

        if (PropertiesName == "PictureTop")
        {
            // Relative to the white page, like the left. Canvas.GetTop returns NaN when no top was
            // set and content.Height follows ContentGridHeight, so the model only ever receives a
            // real number.
            if (double.IsNaN(Canvas.GetTop(SelectGrid) - (content.Height - WhiteBackground.Height) / 2)) return;
            PictureCanvasTop = Canvas.GetTop(SelectGrid) - (content.Height - WhiteBackground.Height) / 2;
            if (thisdataContext is not null) thisdataContext.PictureCanvasTop = PictureCanvasTop;
        }

        // The control's PictureHigth is forwarded to the model's PictureHeight.
        if (PropertiesName == "PictureHigth")
            if (thisdataContext is not null)
                thisdataContext.PictureHeight = PictureHigth;

        if (PropertiesName == "PictureWidth")
            if (thisdataContext is not null)
                thisdataContext.PictureWidth = PictureWidth;

        // Page-size and container-size changes all go to BackgroundCenter; none of them touch the
        // model.
        if (PropertiesName == "WhiteBackgroundWidth" || PropertiesName == "WhiteBackgroundHeight" ||
            PropertiesName == "ContentGridChanged") BackgroundCenter();
    }

    /// <summary>
    /// Centers WhiteBackground inside the content grid using the dependency-property sizes, not the
    /// elements' actual sizes. Example: grid 1000×700 and page 600×400 give left 200 and top 150. A
    /// page larger than the grid gets a negative offset, so it overhangs both sides equally.
    /// </summary>
    public void BackgroundCenter()
    {
        //白色背景居中
        var left = (ContentGridWidth - WhiteBackgroundWidth) / 2;
        Canvas.SetLeft(WhiteBackground, left);
        var top = (ContentGridHeight - WhiteBackgroundHeight) / 2;
        Canvas.SetTop(WhiteBackground, top);
    }


    /// <summary>
    /// Keyboard handlers are attached in code so the Shift state is tracked across the whole
    /// control.
    /// </summary>
    public SetPictureControl()
    {
        InitializeComponent();
        Loaded += SetPictureControl_Loaded;
        KeyDown += SetPictureControl_KeyDown;
        KeyUp += SetPictureControl_KeyUp;
    }


    private void SetPictureControl_Loaded(object sender, RoutedEventArgs e)
    {
        // Takes keyboard focus so KeyDown and KeyUp reach this control and Shift can switch on
        // proportional resizing. The page is also centered once here, because the size callbacks
        // only fire on changes.
        Keyboard.Focus(this); 
        BackgroundCenter();
    }


    private void SetPictureControl_KeyUp(object sender, KeyEventArgs e)
    {
        // Releasing any key, not only Shift, ends proportional mode.
        IsEqualProportion = false;
    }

    private void SetPictureControl_KeyDown(object sender, KeyEventArgs e)
    {
        // Only the left Shift key turns on proportional corner resizing.
        if (e.Key == Key.LeftShift)
            IsEqualProportion = true;
    }


    private bool isAutoCapturing;
    /// <summary>
    /// Starts true; a right press clears it, which blocks every resize branch until the next
    /// mouse-up restores it.
    /// </summary>
    private bool isCapturing = true;
    private Point startCapturing;
    private Point endCapturing;
    private double originallyLeft;
    private double originallyTop;
    /// <summary>
    /// Direction flags are chosen while hovering with no button down and then read during the drag;
    /// mouse-up clears them all.
    /// </summary>
    private bool IsLeft = false;
    private bool IsTop = false;
    private bool IsRight = false;
    private bool IsBottom = false;
    private bool IsNW = false;
    private bool IsSE = false;
    private bool IsNE = false;
    private bool IsSW = false;
    /// <summary>
    /// Set while left Shift is held; it switches corner drags to equal-step resizing and leaves
    /// edge drags with no effect.
    /// </summary>
    private bool IsEqualProportion = false;
    /// <summary>
    /// Set only by a left press and cleared on mouse-up; the move handler does no resizing or
    /// position sync unless it is set.
    /// </summary>
    private bool IsClicked = false;

    /// <summary>
    /// Handling the event stops it from bubbling further. A left press records the point and seeds
    /// justLeft, so the first drag step is measured from here; a right press blocks resizing.
    /// Either way the current grid position is copied into PictureLeft and PictureTop, so the model
    /// is in sync before any drag.
    /// </summary>
    private void Canvas_MouseDown(object sender, MouseButtonEventArgs e)
    {
        e.Handled = true;
        if (e.LeftButton == MouseButtonState.Pressed)
        {
            startCapturing = e.GetPosition(this);
            justLeft = startCapturing;
            IsClicked = true;
        }
        else if (e.RightButton == MouseButtonState.Pressed)
        {
            isAutoCapturing = true;
            isCapturing = false;
        }

        // Setting these runs OnMyPropertyChanged, which forwards the page-relative position to the
        // model; the explicit notifications that follow serve event listeners.
        PictureLeft = Canvas.GetLeft(SelectGrid);
        PictureTop = Canvas.GetTop(SelectGrid);
        OnValueChanged("PictureLeft");
        OnValueChanged("PictureTop");
    }


    /// <summary>
    /// Last mouse point processed during a drag. Each step uses the change since this point and
    /// then advances it, so motion is applied step by step rather than measured from the press
    /// point.
    /// </summary>
    private Point justLeft;

    /// <summary>
    /// Works in three stages: a hit-test while the left button is up, a move while the cursor shows
    /// SizeAll, then an edge or corner resize that requires IsClicked. The cursor chosen on hover
    /// decides which drag branch runs.
    /// </summary>
    private void Canvas_MouseMove(object sender, MouseEventArgs e)
    {
        e.Handled = true;
        if (e.LeftButton != MouseButtonState.Pressed)
        {
            // Hit-tests against the grid's rectangle with a 30-pixel band outside each side.
            // Example: a grid at left 100, top 50, sized 200×100, has right 300 and bottom 150.
            // Then (80,40) is NW, (60,100) lies beyond the band and gets Arrow, and (200,100) is
            // inside and gets SizeAll.
            var mouse = e.GetPosition(this);
            var left = Canvas.GetLeft(SelectGrid);
            var top = Canvas.GetTop(SelectGrid);
            var right = left + SelectGrid.Width;
            var bottom = top + SelectGrid.Height;


            // Left of the grid: above its top is the NW corner, below its bottom is SW, and
            // otherwise the left edge. The pointer must also be at X ≥ 0.
            if (mouse.X <= left)
            {
                if (e.LeftButton != MouseButtonState.Pressed)
                    if (mouse.X + 30 >= left && mouse.X >= 0)
                    {
                        if (mouse.Y <= top)
                        {
                            IsNW = true;
                            IsSE = false;
                            IsNE = false;
                            IsSW = false;
                            IsLeft = false;
                            IsRight = false;
                            Cursor = Cursors.SizeNWSE;
                        }
                        else if (mouse.Y >= bottom)
                        {
                            IsSW = true;
                            IsNW = false;
                            IsNE = false;
                            IsSE = false;
                            IsLeft = false;
                            IsRight = false;
                            Cursor = Cursors.SizeNESW;
                        }
                        else
                        {
                            IsLeft = true;
                            IsRight = false;
                            IsSW = false;
                            IsNW = false;
                            IsNE = false;
                            IsSE = false;
                            Cursor = Cursors.SizeWE;
                        }
                    }
                    else
                    {
                        Cursor = Cursors.Arrow;
                    }
            }
            else if (mouse.X >= right)
            {
                if (e.LeftButton != MouseButtonState.Pressed)
                    if (mouse.X - 30 <= right && mouse.X <= content.ActualWidth)
                    {
                        if (mouse.Y <= top)
                        {
                            IsNE = true;
                            IsSW = false;
                            IsNW = false;
                            IsSE = false;
                            IsLeft = false;
                            IsRight = false;
                            Cursor = Cursors.SizeNESW;
                        }
                        else if (mouse.Y >= bottom)
                        {
                            IsNE = false;
                            IsSW = false;
                            IsNW = false;
                            IsSE = true;
                            IsLeft = false;
                            IsRight = false;
                            Cursor = Cursors.SizeNWSE;
                        }
                        else
                        {
                            IsRight = true;
                            IsLeft = false;
                            IsNE = false;
                            IsSW = false;
                            IsNW = false;
                            IsSE = false;
                            Cursor = Cursors.SizeWE;
                        }
                    }
                    else
                    {
                        Cursor = Cursors.Arrow;
                    }
            }
            else
            {
                // Horizontally within the grid: up to 30 pixels above it is the top edge, below it
                // is the bottom edge, and inside it is move mode, which clears every direction
                // flag.
                if (e.LeftButton != MouseButtonState.Pressed)
                    if (mouse.Y + 30 >= top && mouse.Y >= 0 && mouse.Y - 30 <= bottom &&
                        mouse.Y <= content.ActualHeight)
                    {
                        if (mouse.Y <= top)
                        {
                            IsTop = true;
                            IsBottom = false;
                            IsNE = false;
                            IsSW = false;
                            IsNW = false;
                            IsSE = false;
                            Cursor = Cursors.SizeNS;
                        }
                        else if (mouse.Y >= bottom)
                        {
                            IsBottom = true;
                            IsTop = false;
                            IsNE = false;
                            IsSW = false;
                            IsNW = false;
                            IsSE = false;
                            Cursor = Cursors.SizeNS;
                        }
                        else
                        {
                            IsLeft = false;
                            IsTop = false;
                            IsRight = false;
                            IsBottom = false;
                            IsNE = false;
                            IsSW = false;
                            IsNW = false;
                            IsSE = false;
                            Cursor = Cursors.SizeAll;
                        }
                    }
                    else
                    {
                        Cursor = Cursors.Arrow;
                    }
            }
        }

        // Move: shifts the grid by the travel since justLeft. Example: PictureLeft 100, justLeft.X
        // 250 and the mouse at 260 give left 110. Writing PictureLeft and PictureTop also pushes
        // the new offset to the model. This runs before the IsClicked check below.
        if (e.LeftButton == MouseButtonState.Pressed && Cursor == Cursors.SizeAll)
        {
            endCapturing = e.GetPosition(this);
            var left = PictureLeft + (endCapturing.X - justLeft.X);
            var top = PictureTop + (endCapturing.Y - justLeft.Y);
            Canvas.SetLeft(SelectGrid, left);
            Canvas.SetTop(SelectGrid, top);
            PictureLeft = left;
            PictureTop = top;
            justLeft = endCapturing;
        }

        // Hovering without a left press in this control stops here, so hover does not rewrite the
        // position properties.
        if (!IsClicked) {
            return;
        }

        // Free resizing; the Shift branch below handles corners only.
        if (!IsEqualProportion)
        {
            // Edge drags apply only while isCapturing is true, that is, with no right press since
            // the last mouse-up.
            if (e.LeftButton == MouseButtonState.Pressed && isCapturing && Cursor == Cursors.SizeWE)
            {
                endCapturing = e.GetPosition(this);
                // Left edge: d is positive when the mouse moves left. Width grows by d (never
                // below 1), and the left follows the mouse, capped at content.ActualWidth, so the
                // right edge stays put. Example: width 200, justLeft.X 100 and the mouse at 90
                // give d 10, width 210 and left 90.
                if (IsLeft)
                {
                    try
                    {
                        var d = justLeft.X - endCapturing.X;
                        SelectGrid.Width = SelectGrid.Width + d > 0 ? SelectGrid.Width + d : 1;
                        Canvas.SetLeft(SelectGrid, justLeft.X - d <= content.ActualWidth ? justLeft.X - d : content.ActualWidth);
                        justLeft = endCapturing;
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine(ex.Message);
                        throw;
                    }
                }
                else if (IsRight)
                {
                    // Right edge: width changes by the horizontal travel, with a floor of 1.
                    // Canvas.Left is not changed, so the left edge stays.
                    var d = endCapturing.X - justLeft.X;
                    Console.WriteLine(endCapturing.X + "endCapturing.X");
                    Console.WriteLine(justLeft.X + "justLeft.X");
                    Console.WriteLine(d);
                    Canvas.SetRight(SelectGrid, justLeft.X + d <= content.ActualWidth ? justLeft.X + d : content.ActualWidth);
                    SelectGrid.Width = SelectGrid.Width + d > 0 ? SelectGrid.Width + d : 1;
                    justLeft = endCapturing;
                }
            }
            else if (e.LeftButton == MouseButtonState.Pressed && isCapturing && Cursor == Cursors.SizeNS)
            {
                endCapturing = e.GetPosition(this);
                // Mirrors the left edge vertically: height grows as the mouse moves up, and the
                // top follows the mouse, capped at content.ActualHeight.
                if (IsTop)
                {
                    var d = justLeft.Y - endCapturing.Y;
                    SelectGrid.Height = SelectGrid.Height + d > 0 ? SelectGrid.Height + d : 1;
                    Canvas.SetTop(SelectGrid, justLeft.Y - d <= content.ActualHeight ? justLeft.Y - d : content.ActualHeight);
                    justLeft = endCapturing;
                }
                else if (IsBottom)
                {
                    // Bottom edge: height changes by the downward travel, with a floor of 1, and
                    // the top stays in place.
                    var d = endCapturing.Y - justLeft.Y;
                    Canvas.SetRight(SelectGrid, justLeft.Y + d <= content.ActualHeight ? justLeft.Y + d : content.ActualHeight);
                    SelectGrid.Height = SelectGrid.Height + d > 0 ? SelectGrid.Height + d : 1;
                    justLeft = endCapturing;
                }
            }
            else if (e.LeftButton == MouseButtonState.Pressed && isCapturing && Cursor == Cursors.SizeNWSE)
            {
                endCapturing = e.GetPosition(this);
                // NW corner: the mouse point is clamped to 0 on each axis first, so the corner
                // cannot follow past this control's top-left. Width/left and height/top then
                // update as for the left and top edges.
                if (IsNW)
                {
                    if (endCapturing.Y <= 0) endCapturing.Y = 0;
                    if (endCapturing.X <= 0) endCapturing.X = 0;
                    var d = justLeft.X - endCapturing.X;
                    var d2 = justLeft.Y - endCapturing.Y;
                    SelectGrid.Width = SelectGrid.Width + d > 0 ? SelectGrid.Width + d : 1;
                    Canvas.SetLeft(SelectGrid, justLeft.X - d <= content.ActualWidth ? justLeft.X - d : content.ActualWidth);
                    SelectGrid.Height = SelectGrid.Height + d2 > 0 ? SelectGrid.Height + d2 : 1;
                    Canvas.SetTop(SelectGrid, justLeft.Y - d2 <= content.ActualHeight ? justLeft.Y - d2 : content.ActualHeight);
                    justLeft = endCapturing;
                }
                else if (IsSE)
                {
                    // SE corner: width and height change by the travel on each axis. A travel is
                    // zeroed when the grid's left (or top) is at or past justLeft on that axis, so
                    // a pointer left of or above the grid does not resize along that axis.
                    // Example: with grid left 100 and justLeft.X 90, the width does not change.
                    var d = endCapturing.X - justLeft.X;
                    var d2 = endCapturing.Y - justLeft.Y;
                    if (Canvas.GetLeft(SelectGrid) >= justLeft.X) d = 0;
                    if (Canvas.GetTop(SelectGrid) >= justLeft.Y) d2 = 0;
                    Canvas.SetRight(SelectGrid, justLeft.X + d <= content.ActualWidth ? justLeft.X + d : content.ActualWidth);
                    SelectGrid.Width = SelectGrid.Width + d > 0 ? SelectGrid.Width + d : 1;
                    Canvas.SetBottom(SelectGrid, justLeft.Y + d2 <= content.ActualHeight ? justLeft.Y + d2 : content.ActualHeight);
                    SelectGrid.Height = SelectGrid.Height + d2 > 0 ? SelectGrid.Height + d2 : 1;
                    justLeft = endCapturing;
                }
            }
            else if (e.LeftButton == MouseButtonState.Pressed && isCapturing && Cursor == Cursors.SizeNESW)
            {
                endCapturing = e.GetPosition(this);
                // NE corner: Y is clamped at 0. Height and top follow the vertical travel as for
                // the top edge, and width follows the horizontal travel, which is zeroed while the
                // pointer is left of the grid.
                if (IsNE)
                {
                    if (endCapturing.Y <= 0) endCapturing.Y = 0;
                    var d = justLeft.Y - endCapturing.Y;
                    var d2 = endCapturing.X - justLeft.X;
                    if (Canvas.GetLeft(SelectGrid) >= justLeft.X) d2 = 0;
                    Canvas.SetRight(SelectGrid, justLeft.X + d2 <= content.ActualWidth ? justLeft.X + d2 : content.ActualWidth);
                    SelectGrid.Width = SelectGrid.Width + d2 > 0 ? SelectGrid.Width + d2 : 1;
                    SelectGrid.Height = SelectGrid.Height + d > 0 ? SelectGrid.Height + d : 1;
                    Canvas.SetTop(SelectGrid, justLeft.Y - d <= content.ActualHeight ? justLeft.Y - d : content.ActualHeight);
                    justLeft = endCapturing;
                }
                else if (IsSW)
                {
                    // SW corner: X is clamped at 0. Width and left follow as for the left edge,
                    // and height follows the downward travel, which is zeroed while the pointer is
                    // above the grid.
                    if (endCapturing.X <= 0) endCapturing.X = 0;
                    var d = justLeft.X - endCapturing.X;
                    var d2 = endCapturing.Y - justLeft.Y;
                    if (Canvas.GetTop(SelectGrid) >= justLeft.Y) d2 = 0;
                    SelectGrid.Width = SelectGrid.Width + d > 0 ? SelectGrid.Width + d : 1;
                    Canvas.SetLeft(SelectGrid, justLeft.X - d <= content.ActualWidth ? justLeft.X - d : content.ActualWidth);
                    Canvas.SetBottom(SelectGrid, justLeft.Y + d2 <= content.ActualHeight ? justLeft.Y + d2 : content.ActualHeight);
                    SelectGrid.Height = SelectGrid.Height + d2 > 0 ? SelectGrid.Height + d2 : 1;
                    justLeft = endCapturing;
                }
            }
        }
        else
        {
            // With Shift held, only corner cursors resize. Each corner adds the larger of its two
            // travels to both width and height, so both change by the same number of pixels.
            // Canvas.Left and Top are not set here, so the grid's top-left stays fixed. Example:
            // 200×100 with travels 5 and 12 becomes 212×112.
            if (e.LeftButton == MouseButtonState.Pressed && isCapturing && Cursor == Cursors.SizeNWSE)
            {
                endCapturing = e.GetPosition(this);
                if (IsNW)
                {
                    if (endCapturing.Y <= 0) endCapturing.Y = 0;
                    if (endCapturing.X <= 0) endCapturing.X = 0;
                    var d = justLeft.X - endCapturing.X;
                    var d2 = justLeft.Y - endCapturing.Y;
                    // For NW both travels are positive when the mouse moves up and left; dragging
                    // inward gives negative values, and each size is floored at 1.
                    var temp = Math.Max(d, d2);
                    SelectGrid.Width = SelectGrid.Width + temp > 0 ? SelectGrid.Width + temp : 1;
                    SelectGrid.Height = SelectGrid.Height + temp > 0 ? SelectGrid.Height + temp : 1;
                    justLeft = endCapturing;
                }
                else if (IsSE)
                {
                    var d = endCapturing.X - justLeft.X;
                    var d2 = endCapturing.Y - justLeft.Y;
                    if (Canvas.GetLeft(SelectGrid) >= justLeft.X) d = 0;
                    if (Canvas.GetTop(SelectGrid) >= justLeft.Y) d2 = 0;
                    var temp = Math.Max(d, d2);
                    SelectGrid.Width = SelectGrid.Width + temp > 0 ? SelectGrid.Width + temp : 1;
                    SelectGrid.Height = SelectGrid.Height + temp > 0 ? SelectGrid.Height + temp : 1;
                    justLeft = endCapturing;
                }
            }
            else if (e.LeftButton == MouseButtonState.Pressed && isCapturing && Cursor == Cursors.SizeNESW)
            {
                endCapturing = e.GetPosition(this);
                if (IsNE)
                {
                    if (endCapturing.Y <= 0) endCapturing.Y = 0;
                    var d = justLeft.Y - endCapturing.Y;
                    var d2 = endCapturing.X - justLeft.X;
                    if (Canvas.GetLeft(SelectGrid) >= justLeft.X) d2 = 0;
                    var temp = Math.Max(d2, d);
                    SelectGrid.Width = SelectGrid.Width + temp > 0 ? SelectGrid.Width + temp : 1;
                    SelectGrid.Height = SelectGrid.Height + temp > 0 ? SelectGrid.Height + temp : 1;
                    justLeft = endCapturing;
                }
                else if (IsSW)
                {
                    if (endCapturing.X <= 0) endCapturing.X = 0;
                    var d = justLeft.X - endCapturing.X;
                    var d2 = endCapturing.Y - justLeft.Y;
                    if (Canvas.GetTop(SelectGrid) >= justLeft.Y) d2 = 0;
                    var temp = Math.Max(d, d2);
                    SelectGrid.Width = SelectGrid.Width + temp > 0 ? SelectGrid.Width + temp : 1;
                    SelectGrid.Height = SelectGrid.Height + temp > 0 ? SelectGrid.Height + temp : 1;
                    justLeft = endCapturing;
                }
            }
        }

        // Once past the IsClicked check, each move event ends by syncing the grid position to the
        // model and notifying listeners.
        PictureLeft = Canvas.GetLeft(SelectGrid);
        PictureTop = Canvas.GetTop(SelectGrid);

        OnValueChanged("PictureLeft");
        OnValueChanged("PictureTop");
    }

    /// <summary>
    /// Ends any drag: restores isCapturing, clears the direction flags and IsClicked, resets the
    /// cursor, then publishes the final position and, only here, the final size.
    /// </summary>
    private void Canvas_MouseUp(object sender, MouseButtonEventArgs e)
    {
        e.Handled = true;
        isCapturing = true;
        IsLeft = false;
        IsRight = false;
        IsBottom = false;
        IsTop = false;
        IsNW = false;
        IsSE = false;
        IsNE = false;
        IsSW = false;
        IsClicked = false;
        Cursor = Cursors.Arrow;
        Canvas1.ReleaseMouseCapture();
        PictureLeft = Canvas.GetLeft(SelectGrid);
        PictureTop = Canvas.GetTop(SelectGrid);

        OnValueChanged("PictureLeft");
        OnValueChanged("PictureTop");
        // Writing PictureHigth and PictureWidth runs their callback, which copies them into the
        // model.
        PictureHigth = SelectGrid.Height;
        PictureWidth = SelectGrid.Width;

        OnValueChanged("PictureHigth");
        OnValueChanged("PictureWidth");
    }

    /// <summary>
    /// The Ellipse children of SelectGrid are shown only while the grid is at least 80 in both
    /// width and height. Example: 100×60 collapses them.
    /// </summary>
    private void SelectGrid_SizeChanged(object sender, SizeChangedEventArgs e)
    {
        var visibility = SelectGrid.Width >= 80 && SelectGrid.Height >= 80
            ? Visibility.Visible
            : Visibility.Collapsed;
        foreach (var shape in SelectGrid.Children.OfType<System.Windows.Shapes.Ellipse>())
            shape.Visibility = visibility;
    }

    /// <summary>
    /// Escape hides the control.
    /// </summary>
    private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
    {
        if (e.Key == Key.Escape)
            this.Hide();
    }
}
