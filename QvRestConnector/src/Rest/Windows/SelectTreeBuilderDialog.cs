using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Garvovex.Connectors.SDK.Common.Windows.Select;

namespace Garvovex.Connectors.Rest.Windows
{
    /// <summary>
    /// A tree of the view model's tables whose fields are check boxes. OK hands the checked fields
    /// to the view model and closes with true; Cancel closes with false.
    /// </summary>
    public class SelectTreeBuilderDialog : Window
    {
        public SelectTreeBuilderDialog(SelectTreeDialogViewModel viewModel)
        {
            ViewModel = viewModel;
            Title = viewModel.Title;
        }

        public SelectTreeDialogViewModel ViewModel { get; }

        /// <summary>
        /// Builds the tree from ViewModel.Tables, which are set only after the container made the window.
        /// </summary>
        public bool? ShowTree()
        {
            var tree = new TreeView();
            var checks = new Dictionary<CheckBox, Action>();
            foreach (var table in ViewModel.Tables)
            {
                var item = new TreeViewItem { Header = table.TableName };
                foreach (var field in table.Fields)
                {
                    var box = new CheckBox { Content = field.FieldName };
                    checks.Add(box, () => ViewModel.Check(table, field));
                    item.Items.Add(box);
                }
                tree.Items.Add(item);
            }

            var ok = new Button { Content = "OK", IsDefault = true };
            ok.Click += (sender, e) =>
            {
                foreach (var check in checks.Where(c => c.Key.IsChecked == true))
                {
                    check.Value();
                }
                DialogResult = true;
            };

            var panel = new StackPanel();
            panel.Children.Add(tree);
            panel.Children.Add(ok);
            panel.Children.Add(new Button { Content = "Cancel", IsCancel = true });
            Content = panel;
            return ShowDialog();
        }
    }
}
