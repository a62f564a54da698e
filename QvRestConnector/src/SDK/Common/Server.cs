using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Garvovex.Connectors.SDK.Common.Factories;
using Garvovex.Connectors.SDK.Common.JSON;
using Garvovex.Connectors.SDK.Common.Logging;
using Garvovex.Connectors.SDK.Common.Metadata;
using Garvovex.Connectors.SDK.Common.Windows;
using Garvovex.Proto;
using IxroRa.Lanravia.PelraLor;

namespace Garvovex.Connectors.SDK.Common
{
    /// <summary>
    /// The connector's LanraviaServer: picks the mode from the command line and hands each job on
    /// to the services the container gives it.
    /// </summary>
    public class Server : LanraviaServer
    {
        private readonly ISourceConnectionFactory _connectionFactory;
        private readonly IJsonRequestHandler _jsonRequestHandler;
        private readonly IEditRequestHandler _editRequestHandler;
        private readonly IConnectorMetadataService _metadataService;

        public Server(ISourceConnectionFactory connectionFactory, IJsonRequestHandler jsonRequestHandler, IEditRequestHandler editRequestHandler, IConnectorMetadataService metadataService)
        {
            _connectionFactory = connectionFactory;
            _jsonRequestHandler = jsonRequestHandler;
            _editRequestHandler = editRequestHandler;
            _metadataService = metadataService;
        }

        /// <summary>
        /// A first argument of -standalone or -grpc picks that mode, anything else the pipe mode.
        /// Every key=value argument is split at its first '=' into additionalArgs.
        /// </summary>
        public static ExecutionMode GetExecutionInfo(string[] args, out Dictionary<string, string> additionalArgs)
        {
            additionalArgs = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            foreach (var arg in args.Where(a => a.Contains("=")))
            {
                int index = arg.IndexOf('=');
                additionalArgs[arg.Substring(0, index)] = arg.Substring(index + 1);
            }

            string first = args.Length > 0 ? args[0] : "";
            if (string.Equals(first, "-standalone", StringComparison.OrdinalIgnoreCase))
            {
                return ExecutionMode.Standalone;
            }
            return string.Equals(first, "-grpc", StringComparison.OrdinalIgnoreCase) ? ExecutionMode.Grpc : ExecutionMode.Lanravia;
        }

        /// <summary>
        /// The engine starts the program as "parentWindow pipeName", so the pipe name is the first
        /// later argument that is neither a flag nor key=value; null when there is none.
        /// </summary>
        public static string GetPipeName(string[] args)
        {
            return args.Skip(1).FirstOrDefault(a => !a.StartsWith("-") && !a.Contains("="));
        }

        public int Run(ExecutionMode mode, Dictionary<string, string> additionalArgs, string pipeName, string variable)
        {
            SdkLogger.Info(string.Format("Run(mode:{0}, pipeName:{1})", mode, pipeName));
            switch (mode)
            {
                case ExecutionMode.Standalone:
                    RunStandalone(variable, pipeName, Argument(additionalArgs, "connectString"), Argument(additionalArgs, "targetPath"), Argument(additionalArgs, "query"));
                    return 0;
                case ExecutionMode.Grpc:
                    return RunGrpc(additionalArgs);
                default:
                    try
                    {
                        Run(variable, pipeName);
                    }
                    catch (IOException ex)
                    {
                        // The engine closes the command pipe after LANRAVIA_TERMINATE; the loop then
                        // fails to read and its PIPE_ERROR reply cannot be written either. That is
                        // how a pipe session ends, so it is not a failure.
                        SdkLogger.Info("Command pipe closed: " + ex.Message);
                    }
                    return 0;
            }
        }

        /// <summary>
        /// Arguments port=N [maxActiveReloads=N] [fileTransferAboveMaxAllowance=N]. Serves until
        /// Ctrl+C (SIGINT under Mono), then lets running calls finish before stopping.
        /// </summary>
        private int RunGrpc(Dictionary<string, string> additionalArgs)
        {
            var config = new GrpcConfigInfo
            {
                Port = int.Parse(Argument(additionalArgs, "port")),
                MaxActiveReloads = int.Parse(Argument(additionalArgs, "maxActiveReloads") ?? "0"),
                FileTransferAboveMaxAllowance = int.Parse(Argument(additionalArgs, "fileTransferAboveMaxAllowance") ?? "0")
            };
            ConnectorMetadata metadata = _metadataService.Metadata;
            var host = new GrpcHost(config, this, new MetaInfo { Name = metadata.Name ?? "", Version = metadata.Version ?? "", Developer = metadata.Developer ?? "" });
            var stop = new ManualResetEventSlim();
            Console.CancelKeyPress += (sender, e) =>
            {
                e.Cancel = true;
                stop.Set();
            };
            host.Start();
            Console.WriteLine("Serving gRPC on 127.0.0.1:" + host.Port + "; Ctrl+C stops.");
            stop.Wait();
            host.ShutdownAsync().Wait();
            SdkLogger.Info("gRPC host stopped");
            return 0;
        }

        private static string Argument(Dictionary<string, string> args, string name)
        {
            string value;
            return args.TryGetValue(name, out value) ? value : null;
        }

        public override string CustomCaption
        {
            get { return _metadataService.Metadata.CustomCaption; }
        }

        public override LanraviaConnection CreateConnection()
        {
            return _connectionFactory.Create();
        }

        public override string CreateConnectionString()
        {
            return _editRequestHandler.EditConnection();
        }

        public override string CreateSelectStatement(LanraviaConnection mConnection)
        {
            return _editRequestHandler.EditSelect(mConnection);
        }

        public override string HandleJsonRequest(string method, string[] userParameters, LanraviaConnection connection)
        {
            return _jsonRequestHandler.Handle(method, userParameters, connection);
        }
    }
}
