/*
 * Shared scaffolding for the tests. TestBase silences LanraviaLogger once for the whole test run
 * and reads non-public properties by reflection. ProgramContainer builds the same Autofac
 * container that Program configures privately. JsonServer serves a fixed JSON text on a free
 * loopback port and records the Authorization header. Parallel runs are turned off because
 * LanraviaLogger's static configuration is shared by every test.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using Autofac;
using IxroRa.Lanravia.PelraLor.Logging;
using log4net;
using Xunit;

// LanraviaLogger is static, so tests that configure it must not run at the same time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace QvRestConnector.Tests
{
    public abstract class TestBase
    {
        /// <summary>A log4net logger with no appenders, so the library's logging stays quiet.</summary>
        protected static readonly ILog Quiet = LogManager.GetLogger("tests");

        /// <summary>
        /// Runs once, before the first TestBase-derived test is created, so every test starts with
        /// the quiet logger.
        /// </summary>
        static TestBase()
        {
            // Called before the first Configure.
            LanraviaLogger.TurnOffConfigureCheckForTest();
            LanraviaLogger.Configure(Quiet, "tests");
        }

        /// <summary>
        /// Only non-public instance properties are searched, so a public property is not found this
        /// way.
        /// </summary>
        protected static object Internal(object target, string property)
        {
            return target.GetType().GetProperty(property, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(target);
        }
    }

    /// <summary>The container that Program's own private Configure builds.</summary>
    public static class ProgramContainer
    {
        /// <summary>
        /// Lazy builds the container once, on the first Resolve, and shares it across tests.
        /// </summary>
        private static readonly Lazy<IContainer> Container = new Lazy<IContainer>(() =>
        {
            var builder = new ContainerBuilder();
            // Program's private static Configure is invoked with the builder and null as its
            // second argument.
            typeof(Program).GetMethod("Configure", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { builder, null });
            return builder.Build();
        });

        public static T Resolve<T>()
        {
            return Container.Value.Resolve<T>();
        }
    }

    /// <summary>Serves one JSON text on 127.0.0.1 and remembers the last Authorization header.</summary>
    public sealed class JsonServer : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();

        public JsonServer(string json)
        {
            Url = string.Format("http://127.0.0.1:{0}/", FreePort());
            _listener.Prefixes.Add(Url);
            _listener.Start();
            // A background loop answers every request with the same UTF-8 body. It blocks in
            // GetContext until a request arrives and stops looping once the listener is no longer
            // listening.
            Task.Run(() =>
            {
                while (_listener.IsListening)
                {
                    var context = _listener.GetContext();
                    // The latest request overwrites the header, and a request without one sets it
                    // to null.
                    Authorization = context.Request.Headers["Authorization"];
                    byte[] body = Encoding.UTF8.GetBytes(json);
                    context.Response.OutputStream.Write(body, 0, body.Length);
                    context.Response.Close();
                }
            });
        }

        public string Url { get; }

        public static int FreePort()
        {
            // Binding to port 0 lets the OS choose a free port, which is read back and released
            // right away.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        public string Authorization { get; private set; }

        public void Dispose()
        {
            // Closing the listener stops the serving loop.
            _listener.Close();
        }
    }
}
