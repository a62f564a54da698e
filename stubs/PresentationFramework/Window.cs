// Stands in for WPF's System.Windows types that the connector's dialogs use; nothing is drawn.
namespace System.Windows
{
    public delegate void RoutedEventHandler(object sender, RoutedEventArgs e);

    public class RoutedEventArgs : EventArgs
    {
    }

    public class UIElement
    {
    }

    public class Window : Controls.ContentControl
    {
        public string Title { get; set; }

        public bool? DialogResult { get; set; }

        /// <summary>
        /// Nobody can press OK here, so every dialog ends as cancelled.
        /// </summary>
        public bool? ShowDialog()
        {
            DialogResult = false;
            return false;
        }
    }
}
