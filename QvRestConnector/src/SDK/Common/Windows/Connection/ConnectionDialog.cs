/*
 * Builds the connection form in code as one vertical stack: labelled URL and user boxes filled
 * from the view model, an empty password box, then OK and Cancel. The view model changes only when
 * OK is clicked, so a cancelled dialog leaves its earlier values as they were.
 */
using System.Windows;
using System.Windows.Controls;

namespace Garvovex.Connectors.SDK.Common.Windows.Connection
{
    /// <summary>
    /// Asks for url, user and password. OK copies them into the view model and closes with true;
    /// Cancel closes with false.
    /// </summary>
    public class ConnectionDialog : Window
    {
        public ConnectionDialog(ConnectionDialogViewModel viewModel)
        {
            Title = viewModel.Title;
            var url = new TextBox { Text = viewModel.Url };
            var user = new TextBox { Text = viewModel.UserId };
            // The password box never shows a saved password, so OK stores whatever was typed,
            // which is an empty string if nothing was typed.
            var password = new PasswordBox();
            // IsDefault lets Enter click OK, and IsCancel on the Cancel button lets Escape close
            // the dialog with false.
            var ok = new Button { Content = "OK", IsDefault = true };
            ok.Click += (sender, e) =>
            {
                viewModel.Url = url.Text;
                viewModel.UserId = user.Text;
                viewModel.Password = password.Password;
                // Setting DialogResult on a window opened with ShowDialog closes it, and
                // ShowDialog then returns this value.
                DialogResult = true;
            };

            var panel = new StackPanel();
            panel.Children.Add(new Label { Content = "URL" });
            panel.Children.Add(url);
            panel.Children.Add(new Label { Content = "User" });
            panel.Children.Add(user);
            panel.Children.Add(new Label { Content = "Password" });
            panel.Children.Add(password);
            panel.Children.Add(ok);
            panel.Children.Add(new Button { Content = "Cancel", IsCancel = true });
            Content = panel;
        }
    }
}
