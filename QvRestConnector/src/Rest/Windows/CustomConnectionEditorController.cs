/*
 * Shows the connection dialog on a view model from the injected delegate, then turns its url, user
 * id and password into a connection string through the injected properties factory.
 */
using System;
using Garvovex.Connectors.SDK.Common.Factories;
using Garvovex.Connectors.SDK.Common.Windows;
using Garvovex.Connectors.SDK.Common.Windows.Connection;
using IxroRa.Lanravia.PelraLor;

namespace Garvovex.Connectors.Rest.Windows
{
    /// <summary>
    /// LANRAVIA_EDIT_CONNECT: the connection dialog, then the connection string built from it;
    /// null when cancelled.
    /// </summary>
    public class CustomConnectionEditorController : IEditorController
    {
        private readonly Func<ConnectionDialogViewModel> _createViewModel;
        private readonly IConnectionPropertiesFactory _propertiesFactory;

        public CustomConnectionEditorController(Func<ConnectionDialogViewModel> createViewModel, IConnectionPropertiesFactory propertiesFactory)
        {
            _createViewModel = createViewModel;
            _propertiesFactory = propertiesFactory;
        }

        public string Edit(LanraviaConnection connection)
        {
            var viewModel = _createViewModel();
            // ShowDialog returns bool?, so a window closed without OK gives false or null, and
            // both count as a cancel.
            if (new ConnectionDialog(viewModel).ShowDialog() != true)
            {
                return null;
            }
            // The values go in unescaped, so none of them may hold a ';', since the parser splits
            // there.
            return _propertiesFactory.Create(viewModel.Url, viewModel.UserId, viewModel.Password);
        }
    }
}
