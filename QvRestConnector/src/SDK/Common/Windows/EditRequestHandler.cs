using Autofac.Features.Indexed;
using IxroRa.Lanravia.PelraLor;

namespace Garvovex.Connectors.SDK.Common.Windows
{
    /// <summary>
    /// Answers LANRAVIA_EDIT_CONNECT and LANRAVIA_EDIT_SELECT; null means the user cancelled.
    /// </summary>
    public interface IEditRequestHandler
    {
        string EditConnection();

        string EditSelect(LanraviaConnection connection);
    }

    /// <summary>
    /// Shows a dialog over the connection (null when there is none yet) and returns its result.
    /// </summary>
    public interface IEditorController
    {
        string Edit(LanraviaConnection connection);
    }

    public class DefaultEditRequestHandler : IEditRequestHandler
    {
        private readonly IIndex<string, IEditorController> _controllers;

        /// <summary>
        /// The controllers are registered under keys; they are resolved only when a dialog is asked for.
        /// </summary>
        public DefaultEditRequestHandler(IIndex<string, IEditorController> controllers)
        {
            _controllers = controllers;
        }

        public string EditConnection()
        {
            return _controllers["ConnectionEditorController"].Edit(null);
        }

        public string EditSelect(LanraviaConnection connection)
        {
            return _controllers["SelectEditorController"].Edit(connection);
        }
    }
}
