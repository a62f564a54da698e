/*
 * Holds one end of a named pipe, connects it once on demand, and frees the stream through the
 * standard dispose pattern. isServer and pipeStream must be set before WaitForConnection, which
 * does nothing once disposed or connected.
 */
using System;
using System.IO.Pipes;

namespace IxroRa.Lanravia.PelraLor {
    internal abstract class LanraviaPipe : IDisposable
    {

        protected internal bool isServer, isConnected;
        protected internal PipeStream pipeStream;
        private bool disposed;

        protected internal void ConnectPipe()
        {
            // A true isServer needs a NamedPipeServerStream and a false one a
            // NamedPipeClientStream, or the cast throws.
            if (isServer)
            {
                ((NamedPipeServerStream) pipeStream).WaitForConnection();
            }
            else
            {
                ((NamedPipeClientStream) pipeStream).Connect();
            }
            // This is reached only after the blocking call returns, so a connect that throws
            // leaves the flag false.
            isConnected = true;
        }

        internal LanraviaPipe()
        {
        }

        internal void WaitForConnection()
        {
            if (!disposed && !isConnected)
            {
                ConnectPipe();
            }
        }

        protected internal bool Disposed { get { return disposed; } }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        ~LanraviaPipe()
        {
            Dispose(false);
        }

        protected internal virtual void Dispose(bool disposing)
        {
            // A finalizer call leaves the stream alone but still marks the object disposed.
            if (!disposed && disposing && pipeStream != null)
            {
                pipeStream.Dispose();
                pipeStream = null;
            }

            disposed = true;
        }
    }
}
