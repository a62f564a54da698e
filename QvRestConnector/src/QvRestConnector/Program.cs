/*
 * Starts the connector process. It reads the execution mode, pipe name and extra arguments from
 * the command line, sets up three log4net loggers in one named repository, and registers the
 * connector's services in an Autofac container. It then hands control to the resolved Server,
 * whose Run result becomes the exit code. Logging is configured first because the later steps log
 * through RestLogger. Two optional timers, switched on by the OOM_TEMP_OBJECTS_PER_SEC_HACK and
 * FORCE_GC_INTERVAL environment variables, can start once the container is built; they allocate
 * objects or force collections and log memory figures.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Runtime;
using System.Threading;

using Autofac;
using Autofac.Features.AttributeFilters;
using Autofac.Features.ResolveAnything;
using log4net;
using Garvovex.Connectors.Rest;
using Garvovex.Connectors.Rest.JSON;
using Garvovex.Connectors.Rest.Logging;
using Garvovex.Connectors.Rest.Services;
using Garvovex.Connectors.Rest.Utils;
using Garvovex.Connectors.Rest.Windows;
using Garvovex.Connectors.SDK.Common;
using Garvovex.Connectors.SDK.Common.Commands;
using Garvovex.Connectors.SDK.Common.Factories;
using Garvovex.Connectors.SDK.Common.JSON;
using Garvovex.Connectors.SDK.Common.Logging;
using Garvovex.Connectors.SDK.Common.Metadata;
using Garvovex.Connectors.SDK.Common.Services;
using Garvovex.Connectors.SDK.Common.Source;
using Garvovex.Connectors.SDK.Common.Windows;
using Garvovex.Connectors.SDK.Common.Windows.Connection;
using Garvovex.Connectors.SDK.Common.Windows.Select;
using IxroRa.Lanravia.PelraLor.Logging;


namespace QvRestConnector
{
    /// <summary>
    /// Entry point. It wires logging and dependency injection, then runs the Server until it
    /// returns an exit code.
    /// </summary>
    public class Program
    {
        /// <summary>
        /// List filled by the allocation timer. It also serves as the lock object that keeps that
        /// timer's ticks from overlapping; it stays null when allocation is off.
        /// </summary>
        private static List<MultiDictionary<string, string, string>> dummyArray;
        /// <summary>
        /// Kept static so the timers stay reachable for the life of the process. Either one is null
        /// when its environment variable is unset, empty or not positive.
        /// </summary>
        private static Timer allocTimer, forceGCTimer;

        /// <summary>
        /// STAThread gives the main thread a single-threaded apartment, which the WPF windows
        /// registered in Configure need.
        /// </summary>
        [STAThread]
        public static int Main(string[] args)
        {
            // Always replaced before the return: by Run's result, or by 2 in the catch.
            int returnCode = 1;

            Dictionary<string, string> additionalArgs;
            // The extra arguments come back through the out parameter and are later passed
            // unchanged to Server.Run together with the execution mode.
            var executionMode = Server.GetExecutionInfo(args, out additionalArgs);
            var pipeName = Server.GetPipeName(args);
            // Runs before the try, so a failure while setting up logging is not turned into exit
            // code 2 but escapes Main.
            InitializeLoggers(pipeName);

            // Also outside the try, so a failure while reading settings or setting the certificate
            // directory escapes Main as well.
            var certificatePath = SettingsService.Settings.CertificateDirectoryPath;
            CertificatesResolver.SetCertificateRootDirectoryPath(certificatePath);

            try
            {
                RestLogger.Info("Configuring connector");

                IContainer container = null;
                var containerBuilder = new ContainerBuilder();
                // SingleInstance caches the lambda's first result. That first resolve can only
                // happen after Build has assigned the variable.
                containerBuilder.Register(c => container).As<IContainer>().SingleInstance();

                // The container is still null here; the IContainer registration above reads the
                // captured variable lazily, so it only yields the built container once
                // containerBuilder.Build() below has assigned it.
                Configure(containerBuilder, container);

                //This line determines the Autofac resolution behaviour. It registers an AnyConcrete..., which will
                //allows the resolver to create instances of concrete types without specifying that exact type as a registered type -
                //i.e. resolve a concrete class based only on one of the interfaces implemented on that class.
                containerBuilder.RegisterSource(new AnyConcreteTypeNotAlreadyRegisteredSource());

                // Build must come after every registration and the registration source; the
                // captured container variable is set only here.
                container = containerBuilder.Build();

                // The timers are held in static fields, so they are not collected and their
                // callbacks go on for the life of the process.
                MemoryManagementTest(out allocTimer, out forceGCTimer);

                // The first command-line argument, or null when there are none, is passed to Run
                // as its last argument.
                var variable = args.Length >= 1 ? args[0] : null;

                RestLogger.Info("Running server");

                // Server is resolved from the built container, so its constructor dependencies
                // come from the registrations in Configure.
                returnCode = container.Resolve<Server>().Run(executionMode, additionalArgs, pipeName, variable);
            }
            catch (Exception ex)
            {
                // Any exception thrown inside the try ends the process with code 2. Only the
                // innermost (base) exception is logged.
                returnCode = 2;
                RestLogger.Error("Unhandled exception.", ex.GetBaseException());
            }

            return returnCode;
        }

        /// <summary>
        /// Order matters here. The GlobalContext properties are set before the repository and
        /// loggers are created, and the appenders are attached only after the three Configure
        /// calls.
        /// </summary>
        private static void InitializeLoggers(string pipeName)
        {
            string repoName = "dotnetcoreconnector";
            // The product version is read from the file version info of the assembly that called
            // this method; it ends up in the productVersion property.
            var productVersion = FileVersionInfo.GetVersionInfo(Assembly.GetCallingAssembly().Location).ProductVersion;

            GlobalContext.Properties["datasource"] = "REST";
            GlobalContext.Properties["hostname"] = Environment.MachineName;
            GlobalContext.Properties["pipeName"] = pipeName;
            GlobalContext.Properties["productVersion"] = productVersion;

            LogManager.CreateRepository(repoName);

            // Create loggers that are linked to our repository to avoid overwriting of GlobalContext.Properties.
            ILog loggerLanravia = LogManager.GetLogger(repoName, "LANRAVIA");
            // All three loggers live in the same repository, so the Configured flags set below all
            // mark that one repository.
            ILog loggerSdk = LogManager.GetLogger(repoName, "SDK");
            ILog loggerRest = LogManager.GetLogger(repoName, "RST");

            LoggingService.RepositoryName = repoName;
            LanraviaLogger.Configure(loggerLanravia, pipeName);
            SdkLogger.Configure(loggerSdk, pipeName, putWindowsEventLogAppenders: false);
            RestLogger.Configure(loggerRest, pipeName, putWindowsEventLogAppenders: false, logStartupAtInfo: true);

            // Add appenders to the corresponding loggers.
            var dsr = LoggingService.GetDefaultAppender(StandardL4NAppenders.DebugSysRoll);
            // The same two appender instances are shared by all three loggers, so their output
            // goes to the same destinations.
            var wel = LoggingService.GetDefaultAppender(StandardL4NAppenders.WindEventLog);

            ((log4net.Repository.Hierarchy.Logger)loggerLanravia.Logger).AddAppender(dsr);
            ((log4net.Repository.Hierarchy.Logger)loggerLanravia.Logger).AddAppender(wel);
            ((log4net.Repository.Hierarchy.Logger)loggerLanravia.Logger).Repository.Configured = true;

            ((log4net.Repository.Hierarchy.Logger)loggerSdk.Logger).AddAppender(dsr);
            ((log4net.Repository.Hierarchy.Logger)loggerSdk.Logger).AddAppender(wel);
            ((log4net.Repository.Hierarchy.Logger)loggerSdk.Logger).Repository.Configured = true;

            ((log4net.Repository.Hierarchy.Logger)loggerRest.Logger).AddAppender(dsr);
            ((log4net.Repository.Hierarchy.Logger)loggerRest.Logger).AddAppender(wel);
            ((log4net.Repository.Hierarchy.Logger)loggerRest.Logger).Repository.Configured = true;

            // The name of the RST logger becomes the LoggingService log name.
            LoggingService.LogName = ((log4net.Repository.Hierarchy.Logger)loggerRest.Logger).Name;
        }

        /// <summary>
        /// Registrations without a lifetime call get a new instance on each resolve.
        /// InstancePerLifetimeScope ones are shared within a scope. WithAttributeFiltering lets
        /// constructor parameters choose keyed services, such as the "ConnectorMetadata" instance
        /// or the editor controllers, by key.
        /// </summary>
        private static void Configure(ContainerBuilder containerBuilder, IContainer container)
        {
            // The connector metadata is loaded once from an embedded XML resource in the assembly
            // that holds RestConnectorSourceConnection. It is registered as a single keyed
            // instance.
            var resource = Assembly.GetAssembly(typeof(RestConnectorSourceConnection)).GetManifestResourceStream("Garvovex.Connectors.Rest.ConnectorMetadata.xml");
            var connectorMetadata = ConnectorMetadataFactory.Create(resource);
            containerBuilder.RegisterInstance(connectorMetadata).Keyed<ConnectorMetadata>("ConnectorMetadata");
            containerBuilder.RegisterType<ConnectorMetadataService>().As<IConnectorMetadataService>().WithAttributeFiltering().InstancePerLifetimeScope();
            containerBuilder.RegisterType<RestConnectorSourceConnection>().As<ISourceConnection>();
            containerBuilder.RegisterType<Server>();

            // Keyed so that a consumer asking for the "SelectBuilderDialog" key gets this window
            // type rather than any other Window.
            containerBuilder.RegisterType<SelectTreeBuilderDialog>().As<System.Windows.Window>().Keyed<System.Windows.Window>("SelectBuilderDialog");

            containerBuilder.RegisterType<DefaultEditRequestHandler>().As<IEditRequestHandler>().InstancePerLifetimeScope();

            containerBuilder.RegisterType<ConnectionDialogViewModel>().WithAttributeFiltering();
            containerBuilder.RegisterType<SelectTreeDialogViewModel>().WithAttributeFiltering();

            containerBuilder.RegisterType<JsonRequestHandler>().As<IJsonRequestHandler>().InstancePerLifetimeScope();

            containerBuilder.RegisterType<RestConnectionPropertiesFactory>().As<IConnectionPropertiesFactory>().InstancePerLifetimeScope();

            containerBuilder.RegisterType<RestConnectionDataReaderFactory>().As<IConnectorSourceDataReaderFactory>().InstancePerLifetimeScope();
            containerBuilder.RegisterType<RestSourceConnectionFactory>().As<ISourceConnectionFactory>().InstancePerLifetimeScope();

            containerBuilder.RegisterType<RestTestConnectionService>().As<ITestConnectionService>().InstancePerLifetimeScope();

            // Both controllers are registered under the same interface, so a consumer must pick
            // one by its key.
            containerBuilder.RegisterType<CustomConnectionEditorController>().Keyed<IEditorController>("ConnectionEditorController").InstancePerLifetimeScope();
            containerBuilder.RegisterType<CustomSelectEditorController>().Keyed<IEditorController>("SelectEditorController").InstancePerLifetimeScope();

            containerBuilder.RegisterType<ExecuteCommandCommand>().WithAttributeFiltering(); //Override default behaviour handling for the ExecuteCommandCommand
            containerBuilder.RegisterType<EvaluatePropertyChangeCommand>().WithAttributeFiltering(); //Override default behaviour handling for the EvaluatePropertyChangeCommand

            containerBuilder.RegisterType<InMemoryCachingService>().WithAttributeFiltering();

            containerBuilder.RegisterType<RestMetadataService>().As<ISourceMetadataService>().InstancePerLifetimeScope();
            containerBuilder.RegisterType<RestQueryParserService>().As<IQueryParserService>().InstancePerLifetimeScope();
            containerBuilder.RegisterType<RestQueryBuilderService>().As<IQueryBuilderService>().InstancePerLifetimeScope();
            containerBuilder.RegisterType<DefaultPropertiesEditingAdapter>().As<IPropertiesEditingAdapter>();
            containerBuilder.RegisterType<CommandFactory>().As<ICommandFactory>().InstancePerLifetimeScope();
            containerBuilder.RegisterType<TableInfoCacheService>().InstancePerLifetimeScope();
            containerBuilder.RegisterType<SelectPropertiesOverrider>().As<ISelectPropertiesOverrider>().InstancePerLifetimeScope();
        }

        /// <summary>
        /// Sets up two optional timers for watching memory behaviour. A parse failure or other
        /// exception is logged by the outer catch. It also skips any setup that has not happened
        /// yet, so a bad allocation value leaves the GC timer off too.
        /// </summary>
        static void MemoryManagementTest(out Timer allocTimer, out Timer gcTimer)
        {
            // Captured by the allocation callback, so the count carries over from one tick to the
            // next.
            long allocTimerCount = 0;
            // The out parameters and the field are cleared first so they have defined values even
            // when no timer is created or setup throws.
            dummyArray = null;
            allocTimer = null;
            gcTimer = null;
            try
            {
                var env_oom_temp_objects = Environment.GetEnvironmentVariable("OOM_TEMP_OBJECTS_PER_SEC_HACK");
                if (!string.IsNullOrEmpty(env_oom_temp_objects))
                {
                    RestLogger.Info("OOM_TEMP_OBJECTS_PER_SEC_HACK set!!!: Value = " + env_oom_temp_objects);
                    long allocObjectsPerSecond = long.Parse(env_oom_temp_objects);
                    if (allocObjectsPerSecond > 0)
                    {
                        // Large values are clamped before being used as the list capacity. For
                        // example, 5000 gives a capacity of 5000, while 3000000000 gives
                        // int.MaxValue.
                        int allocCapacity = allocObjectsPerSecond > int.MaxValue ? int.MaxValue : (int)allocObjectsPerSecond;
                        dummyArray = new List<MultiDictionary<string, string, string>>(allocCapacity);
                        RestLogger.Info("Setting alloc timer for " + env_oom_temp_objects + " bytes per second");
                        RestLogger.Info(string.Format("Container Info: {0} processors available",Environment.ProcessorCount));
                        // First tick after 1 second, then one every second.
                        allocTimer = new Timer(stateInfo =>
                        {
                            // A tick that comes while the previous one still runs is skipped, so only
                            // one tick at a time adds to and clears the list and the counter.
                            if (!Monitor.TryEnter(dummyArray))
                            {
                                return;
                            }
                            try
                            {
                                // Each tick adds allocObjectsPerSecond new objects. With 5000, the
                                // list holds 45000 after tick 9 and reaches 50000 on tick 10
                                // before being cleared.
                                for (int i = 0; i < allocObjectsPerSecond; i++)
                                {
                                    var dummy = new MultiDictionary<string, string, string>();
                                    dummyArray.Add(dummy);
                                }

                                var currentProcess = Process.GetCurrentProcess();
                                var workingSet = Environment.WorkingSet;
                                var totalMem = GC.GetTotalMemory(false);
                                // This is the working set divided by the managed heap size, times
                                // 100. With a 200 MB working set and a 50 MB heap it logs 400.00%.
                                var percentUsed = (double)workingSet / totalMem * 100.0;
                                allocTimerCount++;
                                RestLogger.Info("####################################################");
                                RestLogger.Info("allocation # " + allocTimerCount);
                                RestLogger.Info("-- Total Memory         : " + totalMem.ToString("#,##0"));
                                RestLogger.Info("-- Working Set          : " + workingSet.ToString("#,##0"));
                                RestLogger.Info("-- Working Set %        : " + percentUsed.ToString("#0.00")+"%");
                                RestLogger.Info("-- Max Working Set      : " + currentProcess.MaxWorkingSet.ToString("#,##0"));
                                RestLogger.Info("-- Collection Count (0) : " + GC.CollectionCount(0));
                                RestLogger.Info("-- Collection Count (1) : " + GC.CollectionCount(1));
                                RestLogger.Info("-- Collection Count (2) : " + GC.CollectionCount(2));
                                // Every tenth tick empties the list, so its objects become
                                // collectable and growth is bounded.
                                if ((allocTimerCount % 10) == 0)
                                {
                                    dummyArray.Clear();
                                    RestLogger.Info("*** allocation list cleared of objects ***");
                                }
                            }
                            catch (Exception ex)
                            {
                                RestLogger.Error("Error allocating test memory blocks: " + ex.Message);
                            }
                            finally
                            {
                                // Released in finally so an exception during a tick does not leave
                                // the lock held and make every later tick skip.
                                Monitor.Exit(dummyArray);
                            }
                        },
                        state: null,
                        dueTime: 1 * 1000,
                        period: 1 * 1000);
                    }
                }
                var forceGCTimerInterval = Environment.GetEnvironmentVariable("FORCE_GC_INTERVAL");
                if (!string.IsNullOrEmpty(forceGCTimerInterval))
                {
                    RestLogger.Info("FORCE_GC_INTERVAL set: Value = " + forceGCTimerInterval);
                    long forceGCInterval = long.Parse(forceGCTimerInterval);
                    if (forceGCInterval > 0)
                    {
                        // The first run comes after 5 seconds, then one every forceGCInterval
                        // seconds. For example, 30 runs at 5 s, 35 s, 65 s and so on.
                        gcTimer = new Timer(stateInfo =>
                        {
                            try
                            {
                                RestLogger.Info("*** GC.Collect - Start ***");
                                var startTime = DateTime.Now;
                                var startTotalMem = GC.GetTotalMemory(false);
                                // CompactOnce makes the next blocking full collection also compact
                                // the large object heap, after which the setting returns to
                                // Default. It is set again before each collection.
                                GCSettings.LargeObjectHeapCompactionMode = GCLargeObjectHeapCompactionMode.CompactOnce;
                                GC.Collect();
                                var endTotalMem = GC.GetTotalMemory(false);
                                // After this subtraction the variable holds the bytes freed. It is
                                // negative if the heap grew during the collection.
                                startTotalMem -= endTotalMem;
                                // Elapsed wall-clock time, measured in ticks between the two
                                // DateTime.Now readings.
                                var duration = new TimeSpan(DateTime.Now.Ticks - startTime.Ticks);
                                RestLogger.Info("*** Memory reduced by: " + startTotalMem.ToString("#,##0") + string.Format(" in {0}", duration));
                                RestLogger.Info("*** GC.Collect - End ***");
                            }
                            catch (Exception ex)
                            {
                                RestLogger.Error("Error running GC interval: " + ex.Message);
                            }
                        },
                        state: null,
                        dueTime: 5 * 1000, // start in 5 seconds to allow repository initialisation
                        period: forceGCInterval * 1000);
                    }
                }
            }
            catch (Exception ex)
            {
                RestLogger.Error("Error initializing memory blocks test: " + ex.Message);
            }
        }
    }
}
