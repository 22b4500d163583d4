using System;
using System.Net;
using System.Net.Sockets;
using System.Windows.Threading;

namespace MELDARIA.WPFHelper
{
    /// <summary>
    /// A TCP client driven by callbacks: connect, send and receive run asynchronously, and every
    /// callback is posted, in order, to the dispatcher of the thread that created the client (the
    /// GUI thread), so the callers may touch their windows and timers there. Receiving goes on
    /// until the link ends, whether the other side closes it, it fails, or Close is called; then
    /// the close callback runs, once.
    /// </summary>
    public class TCPAsyncClient
    {
        private readonly Action<TCPAsyncClient> m_dlgClose;
        private readonly Dispatcher m_dispatcher;
        private readonly object m_objLock = new object();
        private Socket m_socket;
        private bool m_bCloseNotified;

        /// <param name="dlgClose">called once when the link has ended</param>
        public TCPAsyncClient(Action<TCPAsyncClient> dlgClose)
        {
            m_dlgClose = dlgClose;
            m_dispatcher = Dispatcher.CurrentDispatcher;
        }

        /// <summary>true while the socket is connected.</summary>
        public bool Connected
        {
            get
            {
                Socket socket = m_socket;
                return socket != null && socket.Connected;
            }
        }

        /// <summary>Starts connecting; dlgConnect gets whether it succeeded.</summary>
        public void BeginConnect(IPEndPoint ipEndPoint, Action<TCPAsyncClient, bool> dlgConnect)
        {
            Socket socket = new Socket(ipEndPoint.AddressFamily, SocketType.Stream, ProtocolType.Tcp);
            lock (m_objLock)
            {
                m_socket = socket;
                m_bCloseNotified = false;
            }
            socket.BeginConnect(ipEndPoint, ar =>
            {
                bool bSuccess;
                try
                {
                    socket.EndConnect(ar);
                    bSuccess = true;
                }
                catch (Exception)
                {
                    bSuccess = false;
                }
                if (dlgConnect != null)
                {
                    Post(() => dlgConnect(this, bSuccess));
                }
            }, null);
        }

        /// <summary>
        /// Starts receiving: each arrival of data is handed to dlgReceive, read in pieces of at
        /// most nBufferSize bytes.
        /// </summary>
        public void BeginReceive(int nBufferSize, Action<TCPAsyncClient, byte[]> dlgReceive)
        {
            byte[] aryBuffer = new byte[nBufferSize];
            ReceiveNext(m_socket, aryBuffer, dlgReceive);
        }

        /// <summary>Sends all the bytes; dlgSent, when given, gets whether it succeeded.</summary>
        public void BeginSend(byte[] aryData, Action<TCPAsyncClient, bool> dlgSent = null)
        {
            Socket socket = m_socket;
            socket.BeginSend(aryData, 0, aryData.Length, SocketFlags.None, ar =>
            {
                bool bSuccess;
                try
                {
                    socket.EndSend(ar);
                    bSuccess = true;
                }
                catch (Exception)
                {
                    bSuccess = false;
                }
                if (dlgSent != null)
                {
                    Post(() => dlgSent(this, bSuccess));
                }
            }, null);
        }

        /// <summary>
        /// Asks the other side to end the link (no more sends from here); the link ends, and the
        /// close callback runs, when it closes its side.
        /// </summary>
        public void Disconnect()
        {
            Socket socket = m_socket;
            if (socket != null)
            {
                socket.Shutdown(SocketShutdown.Send);
            }
        }

        /// <summary>Closes the socket at once.</summary>
        public void Close()
        {
            Socket socket;
            lock (m_objLock)
            {
                socket = m_socket;
                m_socket = null;
            }
            if (socket != null)
            {
                socket.Close();
            }
        }

        private void ReceiveNext(Socket socket, byte[] aryBuffer, Action<TCPAsyncClient, byte[]> dlgReceive)
        {
            try
            {
                socket.BeginReceive(aryBuffer, 0, aryBuffer.Length, SocketFlags.None, ar =>
                {
                    int nReceived;
                    try
                    {
                        nReceived = socket.EndReceive(ar);
                    }
                    catch (Exception)
                    {
                        nReceived = 0;
                    }
                    if (nReceived == 0)
                    {
                        OnLinkEnded(socket);
                        return;
                    }
                    byte[] aryData = new byte[nReceived];
                    Array.Copy(aryBuffer, aryData, nReceived);
                    if (dlgReceive != null)
                    {
                        Post(() => dlgReceive(this, aryData));
                    }
                    ReceiveNext(socket, aryBuffer, dlgReceive);
                }, null);
            }
            catch (Exception)
            {
                OnLinkEnded(socket);
            }
        }

        private void OnLinkEnded(Socket socket)
        {
            lock (m_objLock)
            {
                if (m_bCloseNotified)
                {
                    return;
                }
                m_bCloseNotified = true;
                if (m_socket == socket)
                {
                    m_socket = null;
                }
            }
            socket.Close();
            if (m_dlgClose != null)
            {
                Post(() => m_dlgClose(this));
            }
        }

        private void Post(Action action)
        {
            m_dispatcher.BeginInvoke(DispatcherPriority.Normal, action);
        }
    }
}
