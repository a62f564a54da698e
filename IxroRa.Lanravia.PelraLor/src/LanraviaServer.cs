using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Runtime.Serialization.Json;
using System.Text;
using System.Xml;
using IxroRa.Lanravia.PelraLor.Logging;

namespace IxroRa.Lanravia.PelraLor
{
    /// <summary>
    /// Base for a connector. Subclasses supply CreateConnection and CreateConnectionString. This
    /// class runs the command loop, sends each LanraviaCommand to its handler, and keeps the last
    /// execution error so a later LANRAVIA_GET_EXECUTE_ERROR can report it.
    /// </summary>
    public abstract class LanraviaServer : ILanraviaServer
    {
        public IntPtr MParentWindow;
        private readonly object _mExecuteErrorLocker = new object();
        private LanraviaCommandPipe _mPipe;
        private LanraviaConnection _mConnection;
        private string _mCustomCaption;
        private static LanraviaReply _mExecuteError;

        /// <summary>
        /// Reads and writes are locked because the setter is reached from Run and also from the
        /// OnError and ClearMExecuteError callbacks handed to LanraviaConnection.Execute.
        /// </summary>
        private LanraviaReply MExecuteError
        {
            get
            {
                lock (_mExecuteErrorLocker)
                {
                    return _mExecuteError;
                }
            }
            set
            {
                lock (_mExecuteErrorLocker)
                {
                    _mExecuteError = value;
                }
            }
        }

        [DllImport("user32.dll", EntryPoint = "EnableWindow")]
        private static extern bool EnableWindow(IntPtr hWnd, bool enable);

        [DllImport("user32.dll", EntryPoint = "SetForegroundWindow")]
        private static extern bool SetForegroundWindow(IntPtr hwnd);

        /// <summary>
        /// Serves commands until no request can be read. Each pass reads one request, handles it
        /// and sends a reply from the finally block, even when handling throws.
        /// </summary>
        public void Run(string parentString, string pipeName)
        {
            LanraviaLogger.Info(string.Format("{0} version {1}", Assembly.GetExecutingAssembly().GetName().Name, Assembly.GetExecutingAssembly().GetName().Version));
            LanraviaLogger.Info(string.Format("{0} version {1}", Assembly.GetEntryAssembly().GetName().Name, Assembly.GetEntryAssembly().GetName().Version));

            LanraviaLogger.Debug("Run");
            this._mCustomCaption = this.CustomCaption;

            // parentString is the parent window handle in hex with no "0x" prefix, so "1A2B" gives
            // 0x1A2B. Text that does not parse leaves no parent window (IntPtr.Zero).
            long windowHandle;
            if (long.TryParse(parentString, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out windowHandle))
            {
                this.MParentWindow = (IntPtr)windowHandle;
            }
            else
            {
                this.MParentWindow = IntPtr.Zero;
            }

            this._mPipe = LanraviaCommandPipe.Connect(this, pipeName);

            // Used for logging the first read, before any request has arrived.
            var engineCallContext = EngineCallContext.UnavailableEngineCallContext;

            LanraviaReply reply = new LanraviaReply();

            while (true)
            {
                try
                {
                    LanraviaRequest request = this.GetRequest(engineCallContext);

                    // GetRequest returns null only after the pipe failed or a packet was rejected,
                    // and it has already logged the cause and sent the reply. No reply is left for
                    // the finally block to send.
                    if (request == null)
                    {
                        LanraviaLogger.Warn("REQUEST WAS NULL! TERMINATING");
                        reply = null;
                        break;
                    }
                    // Refreshed so that the reply sent in finally, and the next read, are logged
                    // against this request.
                    engineCallContext = EngineCallContextFactory.Create(request);
                    reply = this.HandleRequest(request);
                }
                catch (Exception ex)
                {
                    // OnError stores the error reply in MExecuteError, and that reply is then sent
                    // for this pass. For a LanraviaPleaseSendReplyException it is the exception's own
                    // reply.
                    OnError(ex);
                    reply = MExecuteError;
                }
                finally
                {
                    // Whatever happens other than an unrecoverable error, the loop should attempt to send a reply.
                    // A null reply sends nothing.
                    this._mPipe.SendReply(reply, engineCallContext);
                }
            }
            LanraviaLogger.Debug("Run() - Exit");
        }

        /// <summary>
        /// One-shot mode with no engine loop. It builds a standalone request, fills its parameter
        /// slots and handles it once. Errors are recorded and rethrown to the caller instead of
        /// being sent as a reply.
        /// </summary>
        public void RunStandalone(string parentString, string pipeName, string connectString, string targetPath, string standaloneQuery)
        {
            LanraviaLogger.Info(string.Format("{0} version {1}", Assembly.GetExecutingAssembly().GetName().Name, Assembly.GetExecutingAssembly().GetName().Version));
            LanraviaLogger.Info(string.Format("{0} version {1}", Assembly.GetEntryAssembly().GetName().Name, Assembly.GetEntryAssembly().GetName().Version));

            // The connect string is logged only after StripConnectStatement has removed UserId and
            // Password.
            LanraviaLogger.Debug(string.Format("RunStandalone(connectString:{0}, targetPath:{1}, standaloneQuery:{2})", connectString == null ? null : StripConnectStatement(connectString), targetPath, standaloneQuery));
            try
            {
                this.MParentWindow = IntPtr.Zero;
                var request = this.GetStandaloneRequest();
                // Slot order matches HandleStandalone: 0 is the query, 2 the connect string and 3
                // the target path. Slot 1 carries the pipe name.
                request.Parameters[0] = standaloneQuery;
                request.Parameters[1] = pipeName;
                request.Parameters[2] = connectString;
                request.Parameters[3] = targetPath;
                this.HandleRequest(request);
            }
            catch (Exception ex)
            {
                OnError(ex);
                throw;
            }
            LanraviaLogger.Info("RunStandalone() - Exit");
        }

        /// <summary>
        /// Unknown commands get a LANRAVIA_UNEXPECTED_COMMAND reply instead of an exception. Exceptions
        /// thrown by handlers go on to the caller.
        /// </summary>
        protected LanraviaReply HandleRequest(LanraviaRequest request)
        {
            var engineCallContext = EngineCallContextFactory.Create(request);
            LanraviaLogger.Debug(string.Format("HandleRequest, command={0}", request.Command), engineCallContext);
            switch (request.Command)
            {
                case LanraviaCommand.LANRAVIA_ABORT:
                    return HandleAbort();
                case LanraviaCommand.LANRAVIA_CONNECT:
                    return HandleConnect(request, engineCallContext);
                case LanraviaCommand.LANRAVIA_DISCONNECT:
                    return HandleDisconnect();
                case LanraviaCommand.LANRAVIA_EDIT_CONNECT:
                    return this.HandleEditConnect(request, engineCallContext);
                case LanraviaCommand.LANRAVIA_EDIT_SELECT:
                    return HandleEditSelect(request);
                case LanraviaCommand.LANRAVIA_EXECUTE:
                    return this.HandleExecute(request, engineCallContext);
                case LanraviaCommand.LANRAVIA_GENERIC_COMMAND:
                    return HandleGenericCommand(request, engineCallContext);
                case LanraviaCommand.LANRAVIA_PROGRESS:
                    return this.HandleProgress();
                case LanraviaCommand.LANRAVIA_TERMINATE:
                    return this.HandleTerminate();
                case LanraviaCommand.LANRAVIA_GET_EXECUTE_ERROR:
                    return this.HandleGetExecuteError();
                case LanraviaCommand.LANRAVIA_EXECUTE_STANDALONE:
                    return HandleStandalone(request, engineCallContext);
                default:
                    return new LanraviaReply(LanraviaResult.LANRAVIA_UNEXPECTED_COMMAND, null, request.Command + " is not implemented.");
            }
        }

        /// <summary>
        /// The result is always LANRAVIA_OK. The stored error, if any, is the only output value, so "no
        /// error" shows as empty output values. The message already has the result prefix added by
        /// OnError, e.g. "LANRAVIA_UNKNOWN_ERROR: Timeout".
        /// </summary>
        private LanraviaReply HandleGetExecuteError()
        {
            LanraviaReply reply = new LanraviaReply();

            reply.Result = LanraviaResult.LANRAVIA_OK;
            reply.OutputValues = null;
            reply.ErrorMessage = null;

            if (MExecuteError != null)
            {
                reply.OutputValues = new string[] { MExecuteError.ErrorMessage };
            }
            return reply;
        }

        private LanraviaReply HandleProgress()
        {
            return new LanraviaReply(LanraviaResult.LANRAVIA_UNSUPPORTED_COMMAND, null, "LANRAVIA_PROGRESS is not supported.");
        }

        private LanraviaReply HandleAbort()
        {
            return new LanraviaReply(LanraviaResult.LANRAVIA_UNSUPPORTED_COMMAND, null, "LANRAVIA_ABORT is not supported.");
        }

        private LanraviaReply HandleTerminate()
        {
            return new LanraviaReply(LanraviaResult.LANRAVIA_OK, null, null);
        }

        /// <summary>
        /// Also succeeds when no connection is open.
        /// </summary>
        private LanraviaReply HandleDisconnect()
        {
            if (_mConnection != null)
            {
                _mConnection.Dispose();
            }
            _mConnection = null;
            return new LanraviaReply(LanraviaResult.LANRAVIA_OK, null, null);
        }

        /// <summary>
        /// Only one connection at a time. A second LANRAVIA_CONNECT is refused until LANRAVIA_DISCONNECT
        /// clears _mConnection.
        /// </summary>
        private LanraviaReply HandleConnect(LanraviaRequest request, EngineCallContext engineCallContext)
        {
            LanraviaLogger.Debug(string.Format("HandleConnect, command={0}", request.Command), engineCallContext);
            if (_mConnection != null)
            {
                return new LanraviaReply(LanraviaResult.LANRAVIA_UNEXPECTED_COMMAND, null, "LANRAVIA_CONNECT was unexpected at this time: already connected.");
            }

            // If Connect throws, the new connection is dropped so that a null _mConnection still
            // means "not connected". The exception then goes on to Run.
            try
            {
                _mConnection = this.CreateConnection();
                _mConnection.Connect(request.Parameters.Length > 0 ? request.Parameters[0] : null, request.Options, this);
            }
            catch (Exception)
            {
                _mConnection = null;
                throw;
            }

            // Only the stripped statement is logged, so credentials never reach the log.
            if (request.Parameters.Length > 0 && !string.IsNullOrEmpty(request.Parameters[0]))
            {
                string strippedConnectStatement = StripConnectStatement(request.Parameters[0]);
                if (!string.IsNullOrEmpty(strippedConnectStatement))
                {
                    LanraviaLogger.Debug(string.Format("HandleConnect(connection statement (excl. UserId and Password):{0})", strippedConnectStatement), engineCallContext);
                }
            }

            return new LanraviaReply(LanraviaResult.LANRAVIA_OK, null, null);
        }

        /// <summary>
        /// Drops each ';' segment whose key, trimmed and compared ignoring case, is userid or
        /// password. Kept segments stay untrimmed and each gets a ';' appended. Example: "Server=a;
        /// UserId=u;Password=p" gives "Server=a;". Callers check for null first, because Split on
        /// null throws.
        /// </summary>
        private string StripConnectStatement([SuppressMessage("Microsoft.Naming", "CA1720:IdentifiersShouldNotContainTypeNames", MessageId = "object")]string connectStatement)
        {
            StringBuilder sb = new StringBuilder();
            const char delimiter = ';';
            string[] splitted = connectStatement.Split(delimiter);
            foreach (var splinter in splitted)
            {
                string trimmedString = splinter.Trim();
                string[] parameter = trimmedString.Split('='); // will always get the value even if the value was empty
                if (parameter.Length != 0)
                {
                    string key = parameter[0].Trim();
                    if ((0 != String.Compare(key, "userid", true)) && (0 != String.Compare(key, "password", true)))
                    {
                        sb.Append(splinter + delimiter);
                    }
                }
            }

            return sb.ToString();

        }


        /// <summary>
        /// Offered only when the subclass supplies a CustomCaption. A null or empty caption reports
        /// the command as unsupported.
        /// </summary>
        private LanraviaReply HandleEditSelect(LanraviaRequest request)
        {
            if (string.IsNullOrEmpty(_mCustomCaption))
            {
                return new LanraviaReply(LanraviaResult.LANRAVIA_UNSUPPORTED_COMMAND, null, "LANRAVIA_EDIT_SELECT is not supported.");
            }

            // The dialog gets a connection of its own, so the one opened by LANRAVIA_CONNECT stays
            // the session's; this one is disposed once the dialog is closed.
            LanraviaConnection connection = this.CreateConnection();
            connection.Connect(request.Parameters.Length > 1 ? request.Parameters[1] : null, request.Options, this);

            // The parent window stays disabled while the subclass dialog is open, so the engine
            // window cannot be used underneath it. BringWindowToFront enables it again, also when
            // the dialog throws.
            EnableWindow(MParentWindow, false);
            string selectStatement;
            try
            {
                selectStatement = this.CreateSelectStatement(connection);
            }
            finally
            {
                this.BringWindowToFront(MParentWindow);
                connection.Dispose();
            }

            // A null or empty statement is taken as the user cancelling.
            return string.IsNullOrEmpty(selectStatement) ? new LanraviaReply(LanraviaResult.LANRAVIA_CANCEL, null, null) : new LanraviaReply(LanraviaResult.LANRAVIA_OK, selectStatement, null);
        }

        private LanraviaReply HandleEditConnect(LanraviaRequest request, EngineCallContext engineCallContext)
        {
            LanraviaLogger.Debug(string.Format("HandleEditConnect, command={0}", request.Command), engineCallContext);
            EnableWindow(MParentWindow, false);
            string connectString;
            try
            {
                connectString = this.CreateConnectionString();
            }
            finally
            {
                this.BringWindowToFront(MParentWindow);
            }
            // Only null means cancel here. An empty string is returned with LANRAVIA_OK.
            return connectString == null ? new LanraviaReply(LanraviaResult.LANRAVIA_CANCEL, null, null) : new LanraviaReply(LanraviaResult.LANRAVIA_OK, connectString, null);
        }

        /// <summary>
        /// Requires an earlier LANRAVIA_CONNECT. Slot 0 is the query, slot 1 the data pipe name, and
        /// slot 2 an optional statement-specific value. Fewer than two parameters is a syntax
        /// error.
        /// </summary>
        private LanraviaReply HandleExecute(LanraviaRequest request, EngineCallContext engineCallContext)
        {
            LanraviaLogger.Debug(string.Format("HandleExecute, command={0}", request.Command), engineCallContext);
            string query;
            string dataPipeName;
            string statementSpecific = null;

            if (_mConnection == null)
            {
                return new LanraviaReply(LanraviaResult.LANRAVIA_UNEXPECTED_COMMAND, null, "LANRAVIA_EXECUTE was unexpected at this time: not connected.");
            }

            if (request.Parameters.Length >= 3)
            {
                query = request.Parameters[0];
                dataPipeName = request.Parameters[1];
                statementSpecific = request.Parameters[2];
            }
            else if (request.Parameters.Length >= 2)
            {
                query = request.Parameters[0];
                dataPipeName = request.Parameters[1];
            }
            else
            {
                return new LanraviaReply(LanraviaResult.LANRAVIA_SYNTAX_ERROR, null, "Failed to receive query and datapipe.");
            }
            LanraviaLogger.Debug(string.Format("HandleExecute(Statement to execute:{0})", query), engineCallContext);

            if (request.Parameters.Length >= 3)
            {
                LanraviaLogger.Info(string.Format("HandleExecute(Statement specific parameter:{0})", statementSpecific), engineCallContext);
            }

            // The connection reports errors through OnError and resets them through
            // ClearMExecuteError, so a later LANRAVIA_GET_EXECUTE_ERROR reflects this execution. A
            // result of -1 gives no output value; any other number is returned as text.
            var result = _mConnection.Execute(query, dataPipeName, statementSpecific, this.OnError, ClearMExecuteError, engineCallContext);
            return new LanraviaReply(LanraviaResult.LANRAVIA_OK, result != -1L ? result.ToString() : null, null);
        }

        private LanraviaReply HandleGenericCommand(LanraviaRequest request, EngineCallContext engineCallContext)
        {
            LanraviaLogger.Debug(string.Format("HandleGenericCommand, command={0}", request.Command), engineCallContext);
            // Parameters[0] names the subcommand and is matched ignoring case and culture.
            if (request.Parameters == null || request.Parameters.Length == 0)
            {
                return new LanraviaReply(LanraviaResult.LANRAVIA_SYNTAX_ERROR, null, "No command specified with LANRAVIA_GENERIC_COMMAND.");
            }
            string command = request.Parameters[0];
            var comp = StringComparer.InvariantCultureIgnoreCase;
            if (comp.Equals(command, "DisableIxroRaSelectButton"))
            {
                // Answers "true" whenever a custom caption is set.
                return new LanraviaReply(LanraviaResult.LANRAVIA_OK, string.IsNullOrEmpty(_mCustomCaption) ? "false" : "true", null);
            }
            if (comp.Equals(command, "GetCustomCaption"))
            {
                return new LanraviaReply(LanraviaResult.LANRAVIA_OK, _mCustomCaption, null);
            }
            if (comp.Equals(command, "HaveStarField"))
            {
                return new LanraviaReply(LanraviaResult.LANRAVIA_OK, this.WildcardSelectionAllowed ? "true" : "false", null);
            }

            // Parameter layout: 1 is the method, 2 the connect statement, 3 the user id, 4 the
            // password, and user parameters start at 5. The connection is only initialised, never
            // connected. Any exception becomes a LANRAVIA_UNKNOWN_ERROR reply with the full exception
            // text instead of reaching Run. An empty result is reported as unsupported.
            if (comp.Equals(command, "JsonRequest"))
            {
                LanraviaReply reply;
                string result = "";
                try
                {
                    // The request gets a connection of its own, so the one opened by LANRAVIA_CONNECT
                    // stays the session's.
                    LanraviaConnection connection = this.CreateConnection();
                    connection.Init();

                    // method to call is 2nd parameter
                    string method = request.Parameters[1];

                    this.SetupMParametersFromJsonRequest(request, connection);

                    // other user parameters start at parameters[5]
                    var userParameters = request.Parameters.Skip(5)
                            .Take(request.Parameters.Length -1).ToArray();

                    result = this.HandleJsonRequest(method, userParameters, connection);
                    connection.Dispose();
                }
                catch (Exception ex)
                {
                    reply = new LanraviaReply(LanraviaResult.LANRAVIA_UNKNOWN_ERROR, null, ex.ToString());
                    return reply;
                }

                if (result.Length > 0)
                {
                    reply = new LanraviaReply(LanraviaResult.LANRAVIA_OK, result, null);
                }
                else
                {
                    reply = new LanraviaReply(LanraviaResult.LANRAVIA_UNSUPPORTED_COMMAND, null, "HandleJsonRequest not supported");
                }

                return reply;
            }

            return new LanraviaReply(LanraviaResult.LANRAVIA_UNSUPPORTED_COMMAND, null, "HandleJsonRequest not supported");
        }

        private void SetupMParametersFromJsonRequest(LanraviaRequest request, LanraviaConnection connection)
        {
            // Removes the "CUSTOM CONNECT TO" prefix and every double quote, then appends the
            // credentials so ParseConnectionString sees a single string. Example: CUSTOM CONNECT
            // TO "Server=a" with "u" and "p" gives "Server=a;UserId=u;Password=p;". With no user id
            // nothing is appended, so a statement that holds its own is not given them twice.
            string baseConnection = request.Parameters[2].Replace("CUSTOM CONNECT TO", "").Replace("\"", "").Trim();
            string connectionString = baseConnection + (string.IsNullOrEmpty(request.Parameters[3]) ? "" : ";UserId=" + request.Parameters[3] + ";Password=" + request.Parameters[4]) + ";";
            connection.MParameters = LanraviaConnection.ParseConnectionString(connectionString);
        }

        /// <summary>
        /// Connects with slot 2, runs the slot 0 query and writes the table header (only when a
        /// table came back) and then its items to the file in slot 3. The connection is disposed
        /// and cleared afterwards.
        /// </summary>
        private LanraviaReply HandleStandalone(LanraviaRequest request, EngineCallContext engineCallContext)
        {
            LanraviaLogger.Debug(string.Format("HandleStandalone, command={0}", request.Command), engineCallContext);
            string query = request.Parameters[0];
            string connectString = request.Parameters[2];
            string filepath = request.Parameters[3];

            LanraviaLogger.Debug(string.Format("HandleStandalone(Statement to execute:{0})", query), engineCallContext);
            LanraviaLogger.Debug(string.Format("HandleStandalone(ConnectionString:{0})", connectString == null ? null : StripConnectStatement(connectString)), engineCallContext);
            LanraviaLogger.Debug(string.Format("HandleStandalone(TargetPath:{0})", filepath), engineCallContext);
            try
            {
                this._mConnection = this.CreateConnection();
                this._mConnection.Connect(connectString, request.Options, this);
            }
            catch (Exception)
            {
                this._mConnection = null;
                throw;
            }
            if (this._mConnection != null)
            {
                FileStream fileStream = null;
                try
                {
                    // FileMode.Create truncates an existing file, so no bytes of an earlier, longer
                    // output are left after the new one.
                    fileStream = new FileStream(filepath, FileMode.Create, FileAccess.Write);

                    var table = this._mConnection.ExtractQuery(query, this._mConnection.MTables, engineCallContext);
                    if (table != null)
                    {
                        this._mConnection.TransmitTableHeader(table, fileStream);
                    }
                    this._mConnection.WriteTableItemsToStream(table, fileStream, engineCallContext);

                    LanraviaLogger.Info("HandleStandalone() - Done!", engineCallContext);
                }
                finally
                {
                    // Flushed and closed, and the connection disposed and cleared, even when
                    // extraction throws, so both are released before the exception leaves this
                    // method.
                    if (fileStream != null)
                    {
                        fileStream.Flush();
                        fileStream.Close();
                    }
                    this._mConnection.Dispose();
                    this._mConnection = null;
                }
            }
            return new LanraviaReply(LanraviaResult.LANRAVIA_OK, null, null);
        }

        private LanraviaRequest GetStandaloneRequest()
        {
            LanraviaLogger.Debug("GetStandaloneRequest()");
            var request = new LanraviaRequest();
            request.InitializeStandaloneRequest();
            return request;
        }

        /// <summary>
        /// Returns null after sending a LANRAVIA_PIPE_ERROR reply when the pipe is broken or a packet is
        /// rejected. Any other exception goes on to Run.
        /// </summary>
        private LanraviaRequest GetRequest(EngineCallContext engineCallContext)
        {
            LanraviaLogger.Debug("GetRequest()");
            LanraviaRequest request;

            try
            {
                XmlDocument doc = this._mPipe.ReadPacket(engineCallContext);
                request = new LanraviaRequest(doc);
                engineCallContext = EngineCallContextFactory.Create(request);
            }
            catch (Exception e)
            {
                if (
                (typeof(IOException).IsInstanceOfType(e)) ||
                (typeof(ObjectDisposedException).IsInstanceOfType(e)) ||
                (typeof(LanraviaMalformedPacketException).IsInstanceOfType(e)))
                {
                    // Something has probably gone wrong in the engine. The pipe is closed without a termination message being received.
                    this._mPipe.SendReply(LanraviaResult.LANRAVIA_PIPE_ERROR, null, e.Message, engineCallContext);

                    LanraviaLogger.Error(string.Format("GetRequest() - {0}", e.Message), engineCallContext);
                    request = null;
                }
                else if (typeof(InvalidOperationException).IsInstanceOfType(e))
                {
                    // Buggy client communication. Inform the client that it did something wrong.
                    this._mPipe.SendReply(LanraviaResult.LANRAVIA_PIPE_ERROR, null, "Received malformed packet.", engineCallContext);

                    LanraviaLogger.Error(string.Format("GetRequest() - {0}", "Received malformed packet."), engineCallContext);
                    request = null;
                }
                else
                {
                    throw;
                }
            }

            return request;
        }

        /// <summary>
        /// Builds the reply stored in MExecuteError. A LanraviaPleaseSendReplyException supplies its own
        /// reply and is not logged with its stack trace. Other exceptions become LANRAVIA_UNKNOWN_ERROR.
        /// </summary>
        private void OnError(Exception ex)
        {
            LanraviaReply reply;
            if (typeof(LanraviaPleaseSendReplyException).IsInstanceOfType(ex))
            {
                reply = ((LanraviaPleaseSendReplyException)ex).LanraviaReply;
            }
            else
            {
                reply = new LanraviaReply { Result = LanraviaResult.LANRAVIA_UNKNOWN_ERROR, OutputValues = null, ErrorMessage = ex.Message };
                LanraviaLogger.Error(ex.ToString());
            }
            // Prefixes the result name, e.g. "LANRAVIA_UNKNOWN_ERROR: Timeout". This changes the reply
            // object taken from the exception.
            reply.ErrorMessage = reply.Result + ": " + reply.ErrorMessage;
            MExecuteError = reply;
            LanraviaLogger.Error(reply.ErrorMessage);
        }

        private void ClearMExecuteError()
        {
            MExecuteError = null;
        }

        public virtual bool WildcardSelectionAllowed
        { get { return true; } }
        public virtual string CustomCaption
        { get { return null; } }

        public abstract string CreateConnectionString();

        public virtual string CreateSelectStatement(LanraviaConnection mConnection)
        {
            return "";
        }

        public virtual string HandleJsonRequest(string method, string[] userParameters, LanraviaConnection connection)
        {
            return "";
        }

        public abstract LanraviaConnection CreateConnection();

        /// <summary>
        /// The text is decoded as UTF-8 before deserialising.
        /// </summary>
        public static T ParseJson<T>(string json) where T : class
        {
            var deserializer = new DataContractJsonSerializer(typeof(T));
            return (T)deserializer.ReadObject(new MemoryStream(Encoding.UTF8.GetBytes(json)));
        }

        /// <summary>
        /// Serialises against the runtime type of data, and the bytes are returned as UTF-8 text.
        /// </summary>
        public static string ToJson(object data)
        {
            var serializer = new DataContractJsonSerializer(data.GetType());
            MemoryStream stream = new MemoryStream();
            serializer.WriteObject(stream, data);
            return Encoding.UTF8.GetString(stream.ToArray());
        }

        /// <summary>
        /// Counterpart to the EnableWindow(MParentWindow, false) calls made before the edit
        /// dialogs.
        /// </summary>
        private void BringWindowToFront(IntPtr hWnd)
        {
            SetForegroundWindow(hWnd);
            EnableWindow(MParentWindow, true);
        }
    }
}
