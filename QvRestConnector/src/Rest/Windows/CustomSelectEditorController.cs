using System.Windows;
using Autofac.Features.Indexed;
using Garvovex.Connectors.SDK.Common.Services;
using Garvovex.Connectors.SDK.Common.Windows;
using IxroRa.Lanravia.PelraLor;

namespace Garvovex.Connectors.Rest.Windows
{
    /// <summary>
    /// LANRAVIA_EDIT_SELECT: the select dialog over the connection's tables, then the SELECT built
    /// from the checked fields; null when cancelled or nothing was checked.
    /// </summary>
    public class CustomSelectEditorController : IEditorController
    {
        private readonly IIndex<string, Window> _windows;
        private readonly IQueryBuilderService _queryBuilder;

        public CustomSelectEditorController(IIndex<string, Window> windows, IQueryBuilderService queryBuilder)
        {
            _windows = windows;
            _queryBuilder = queryBuilder;
        }

        public string Edit(LanraviaConnection connection)
        {
            var dialog = (SelectTreeBuilderDialog)_windows["SelectBuilderDialog"];
            var viewModel = dialog.ViewModel;
            viewModel.Tables = connection.MTables;
            if (dialog.ShowTree() != true || viewModel.SelectedTable == null)
            {
                return null;
            }
            return _queryBuilder.BuildSelect(viewModel.SelectedTable, viewModel.SelectedFields.ToArray());
        }
    }
}
