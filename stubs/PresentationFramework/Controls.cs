// Stands in for WPF's System.Windows.Controls types that the connector's dialogs use; nothing is drawn.
using System.Collections.Generic;

namespace System.Windows.Controls
{
    public class ContentControl : UIElement
    {
        public object Content { get; set; }
    }

    public class Label : ContentControl
    {
    }

    public class Button : ContentControl
    {
        public bool IsDefault { get; set; }

        public bool IsCancel { get; set; }

        // Only a user's click raises it, and nobody clicks here.
#pragma warning disable CS0067
        public event RoutedEventHandler Click;
#pragma warning restore CS0067
    }

    public class CheckBox : ContentControl
    {
        /// <summary>
        /// IsChecked starts as null in this stub, while WPF's CheckBox starts at false.
        /// </summary>
        public bool? IsChecked { get; set; }
    }

    public class TextBox : UIElement
    {
        /// <summary>
        /// Text starts as null here, while WPF's TextBox starts with an empty string.
        /// </summary>
        public string Text { get; set; }
    }

    public class PasswordBox : UIElement
    {
        public string Password { get; set; }
    }

    public class StackPanel : UIElement
    {
        public List<UIElement> Children { get; } = new List<UIElement>();
    }

    public class TreeView : UIElement
    {
        public List<object> Items { get; } = new List<object>();
    }

    public class TreeViewItem : UIElement
    {
        public object Header { get; set; }

        public List<object> Items { get; } = new List<object>();
    }
}
