// Stand-in for the extended WPF toolkit (assembly WPFToolkit.Extended): only the members the
// program calls. MessageBox hands on to System.Windows.MessageBox; ButtonSpinner is a content
// control with up and down buttons that raise Spin with the direction.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Microsoft.Windows.Controls
{
    public enum SpinDirection
    {
        Increase,
        Decrease
    }

    public class SpinEventArgs : RoutedEventArgs
    {
        public SpinEventArgs(SpinDirection direction)
        {
            Direction = direction;
        }

        public SpinDirection Direction { get; private set; }
    }

    public class ButtonSpinner : ContentControl
    {
        public event EventHandler<SpinEventArgs> Spin;

        public ButtonSpinner()
        {
            var up = new RepeatButton { Content = "▲", FontSize = 6 };
            var down = new RepeatButton { Content = "▼", FontSize = 6 };
            up.Click += (s, e) => OnSpin(SpinDirection.Increase);
            down.Click += (s, e) => OnSpin(SpinDirection.Decrease);
            var buttons = new StackPanel { Width = 14 };
            buttons.Children.Add(up);
            buttons.Children.Add(down);
            DockPanel.SetDock(buttons, Dock.Right);
            var presenter = new ContentPresenter { VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(2, 0, 2, 0) };
            presenter.SetBinding(ContentPresenter.ContentProperty, new System.Windows.Data.Binding("Content") { Source = this });
            var panel = new DockPanel();
            panel.Children.Add(buttons);
            panel.Children.Add(presenter);
            // Because the template is cleared and VisualChildrenCount is fixed at one, a template
            // or style set on this spinner never shows. The toolkit's ButtonSpinner draws its
            // buttons through its control template instead.
            Template = null;
            AddVisualChild(panel);
            root = panel;
        }

        private readonly FrameworkElement root;

        protected override int VisualChildrenCount { get { return 1; } }

        protected override System.Windows.Media.Visual GetVisualChild(int index) { return root; }

        protected override Size MeasureOverride(Size constraint)
        {
            root.Measure(constraint);
            return root.DesiredSize;
        }

        protected override Size ArrangeOverride(Size arrangeBounds)
        {
            root.Arrange(new Rect(arrangeBounds));
            return arrangeBounds;
        }

        protected virtual void OnSpin(SpinDirection direction)
        {
            var handler = Spin;
            if (handler != null)
                handler(this, new SpinEventArgs(direction));
        }
    }

    public static class MessageBox
    {
        public static MessageBoxResult Show(string text, string caption, MessageBoxButton button, MessageBoxImage icon, MessageBoxResult defaultResult)
        {
            return System.Windows.MessageBox.Show(text, caption, button, icon, defaultResult);
        }

        public static MessageBoxResult Show(Window owner, string text, string caption)
        {
            return System.Windows.MessageBox.Show(owner, text, caption);
        }

        public static MessageBoxResult Show(Window owner, string text, string caption, MessageBoxButton button, MessageBoxImage icon, MessageBoxResult defaultResult)
        {
            return System.Windows.MessageBox.Show(owner, text, caption, button, icon, defaultResult);
        }
    }
}
