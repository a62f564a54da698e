using System;
using Autofac.Features.OwnedInstances;
using Garvovex.Connectors.SDK.Common.Factories;
using Garvovex.Connectors.SDK.Common.Source;
using IxroRa.Lanravia.PelraLor;

namespace Garvovex.Connectors.Rest
{
    public class RestSourceConnectionFactory : ISourceConnectionFactory
    {
        private readonly Func<Owned<ISourceConnection>> _create;

        public RestSourceConnectionFactory(Func<Owned<ISourceConnection>> create)
        {
            _create = create;
        }

        /// <summary>
        /// Each connection comes from its own scope, so the container does not keep every
        /// connection (and its document) alive; the server disposes the connection itself.
        /// </summary>
        public LanraviaConnection Create()
        {
            return (LanraviaConnection)_create().Value;
        }
    }
}
