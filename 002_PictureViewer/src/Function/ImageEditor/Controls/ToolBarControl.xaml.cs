/*
 * A WPF toolbar that passes button clicks on to commands the host supplies through dependency
 * properties, so the host decides what each button does. Each click handler reads its command
 * property and calls Execute with a null parameter. If no command is set, the click does nothing.
 * The toolbar also exposes CurrentOperation, which defaults to None.
 */
using PictureViewer.Function.ImageEditor.Common.Enums;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace PictureViewer.Function.ImageEditor.Controls;

/// <summary>
/// WPF UserControl："编辑工具"条。
/// 提供 YES/NO、撤销、保存以及清空命令。
/// </summary>
public partial class ToolBarControl : UserControl
{
    public ToolBarControl()
    {
        // Builds the element tree defined in XAML; the buttons whose handlers are below exist only
        // after this runs.
        InitializeComponent();
    }

    #region 依赖属性 - CurrentOperation

    /// <summary>
    /// 当前操作类型。
    /// </summary>
    public OperationType CurrentOperation
    {
        // The value lives in the dependency property store, so bindings or styles can set it; the
        // cast holds because the property is registered with type OperationType.
        get => (OperationType)GetValue(CurrentOperationProperty);
        set => SetValue(CurrentOperationProperty, value);
    }

    /// <summary>
    /// Registered with the default None, with a change callback that the property system calls
    /// whenever the value changes.
    /// </summary>
    public static readonly DependencyProperty CurrentOperationProperty =
        DependencyProperty.Register(
            nameof(CurrentOperation),
            typeof(OperationType),
            typeof(ToolBarControl),
            new PropertyMetadata(OperationType.None, OnCurrentOperationChangedCallback));

    private static void OnCurrentOperationChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
    }

    #endregion

    #region 依赖属性 - Command

    public ICommand YesClickCommand
    {
        get => (ICommand)GetValue(YesClickCommandProperty);
        set => SetValue(YesClickCommandProperty, value);
    }
    /// <summary>
    /// No metadata is given, so the default is null until the host binds or sets a command.
    /// </summary>
    public static readonly DependencyProperty YesClickCommandProperty =
        DependencyProperty.Register(nameof(YesClickCommand), typeof(ICommand), typeof(ToolBarControl));
    private void YesButton_Click(object sender, RoutedEventArgs e)
    {
        // The null-conditional call makes a click with no command a no-op; Execute is called
        // directly without checking CanExecute.
        YesClickCommand?.Execute(null);
    }

    public ICommand NoClickCommand
    {
        get => (ICommand)GetValue(NoClickCommandProperty);
        set => SetValue(NoClickCommandProperty, value);
    }
    public static readonly DependencyProperty NoClickCommandProperty =
        DependencyProperty.Register(nameof(NoClickCommand), typeof(ICommand), typeof(ToolBarControl));
    private void NoButton_Click(object sender, RoutedEventArgs e)
    {
        NoClickCommand?.Execute(null);
    }

    public ICommand RevokeClickCommand
    {
        get => (ICommand)GetValue(RevokeClickCommandProperty);
        set => SetValue(RevokeClickCommandProperty, value);
    }
    /// <summary>
    /// The explicit null default behaves the same as the other command properties, which are
    /// registered without metadata.
    /// </summary>
    public static readonly DependencyProperty RevokeClickCommandProperty =
        DependencyProperty.Register(nameof(RevokeClickCommand), typeof(ICommand), typeof(ToolBarControl), new PropertyMetadata(null));
    private void RevokeButton_Click(object sender, RoutedEventArgs e)
    {
        RevokeClickCommand?.Execute(null);
    }

    public ICommand SaveClickCommand
    {
        get => (ICommand)GetValue(SaveClickCommandProperty);
        set => SetValue(SaveClickCommandProperty, value);
    }
    public static readonly DependencyProperty SaveClickCommandProperty =
        DependencyProperty.Register(nameof(SaveClickCommand), typeof(ICommand), typeof(ToolBarControl));
    private void SaveButton_Click(object sender, RoutedEventArgs e)
    {
        SaveClickCommand?.Execute(null);
    }

    public ICommand ClearClickCommand
    {
        get => (ICommand)GetValue(ClearClickCommandProperty);
        set => SetValue(ClearClickCommandProperty, value);
    }
    public static readonly DependencyProperty ClearClickCommandProperty =
        DependencyProperty.Register(nameof(ClearClickCommand), typeof(ICommand), typeof(ToolBarControl));
    private void ClearButton_Click(object sender, RoutedEventArgs e)
    {
        ClearClickCommand?.Execute(null);
    }

    #endregion
}
