// Replacement for the RemObjects Internet Pack, which NuGet does not serve here. It holds only
// the members that the data server (005) and the display (006) call, written from those callers,
// and hands the work on to System.Net. Lines over a Connection are UTF-8.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace RemObjects.InternetPack
{
    /// <summary>
    /// Thrown by Connection.ReadLine once the peer has closed and no line is left.
    /// </summary>
    public class ConnectionClosedException : Exception
    {
        public ConnectionClosedException() : base("The connection was closed by the remote side.") { }
    }

    /// <summary>
    /// An open TCP connection that reads and writes text lines.
    /// </summary>
    public class Connection
    {
        private readonly Socket socket;
        private readonly NetworkStream stream;
        private readonly MemoryStream pending = new MemoryStream();

        public Connection(Socket socket)
        {
            this.socket = socket;
            stream = new NetworkStream(socket, false);
        }

        /// <summary>
        /// Stays true until Close, also after the peer has closed.
        /// </summary>
        public bool Connected
        {
            get { return socket.Connected; }
        }

        /// <summary>
        /// Reads up to the next line feed and returns the line without "\r\n" or "\n". A last line
        /// without line feed is returned when the peer closes.
        /// </summary>
        public string ReadLine()
        {
            int b;
            while ((b = stream.ReadByte()) >= 0)
            {
                if (b == '\n')
                    return TakeLine();
                pending.WriteByte((byte)b);
            }
            if (pending.Length > 0)
                return TakeLine();
            throw new ConnectionClosedException();
        }

        private string TakeLine()
        {
            string line = Encoding.UTF8.GetString(pending.GetBuffer(), 0, (int)pending.Length).TrimEnd('\r');
            pending.SetLength(0);
            return line;
        }

        public void WriteLine(string text)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(text + "\r\n");
            stream.Write(bytes, 0, bytes.Length);
        }

        public void Close()
        {
            stream.Close();
            socket.Close();
        }
    }

    public class TcpClient
    {
        public string HostName { get; set; }
        public int Port { get; set; }

        public Connection Connect()
        {
            var client = new System.Net.Sockets.TcpClient(HostName, Port);
            return new Connection(client.Client);
        }
    }

    public class Binding
    {
        public IPAddress Address { get; set; }
    }

    public class OnTcpConnectionArgs : EventArgs
    {
        public OnTcpConnectionArgs(Connection connection)
        {
            Connection = connection;
        }

        public Connection Connection { get; private set; }
    }

    public delegate void OnTcpConnectionHandler(object sender, OnTcpConnectionArgs ea);

    /// <summary>
    /// Listens on Port and raises OnTcpConnection on a worker thread for each accepted connection,
    /// which is closed after the handlers return.
    /// </summary>
    public class TcpServer
    {
        private readonly List<TcpListener> listeners = new List<TcpListener>();

        public TcpServer()
        {
            BindingV4 = new Binding { Address = IPAddress.Any };
            BindV4 = true;
        }

        public int Port { get; set; }
        public bool BindV4 { get; set; }
        public bool BindV6 { get; set; }
        public Binding BindingV4 { get; private set; }

        public bool Active { get; private set; }

        public event OnTcpConnectionHandler OnTcpConnection;

        /// <summary>
        /// Throws when the port can't be bound.
        /// </summary>
        public void Open()
        {
            if (BindV4)
                listeners.Add(new TcpListener(BindingV4.Address, Port));
            if (BindV6)
                listeners.Add(new TcpListener(IPAddress.IPv6Any, Port));
            try
            {
                foreach (TcpListener listener in listeners)
                    listener.Start();
            }
            catch
            {
                Close();
                throw;
            }
            Active = true;
            foreach (TcpListener listener in listeners)
                new Thread(Accept) { IsBackground = true }.Start(listener);
        }

        public void Close()
        {
            Active = false;
            foreach (TcpListener listener in listeners)
                listener.Stop();
            listeners.Clear();
        }

        private void Accept(object state)
        {
            var listener = (TcpListener)state;
            while (Active)
            {
                Socket socket;
                try
                {
                    socket = listener.AcceptSocket();
                }
                catch (SocketException)
                {
                    return;
                }
                catch (ObjectDisposedException)
                {
                    return;
                }
                ThreadPool.QueueUserWorkItem(_ =>
                {
                    var connection = new Connection(socket);
                    try
                    {
                        OnTcpConnectionHandler handler = OnTcpConnection;
                        if (handler != null)
                            handler(this, new OnTcpConnectionArgs(connection));
                    }
                    finally
                    {
                        connection.Close();
                    }
                });
            }
        }
    }
}

namespace RemObjects.InternetPack.Http
{
    public enum RequestType
    {
        Get
    }

    public class Url
    {
        public Uri Uri { get; private set; }

        public void Parse(string url)
        {
            Uri = new Uri(url);
        }
    }

    public class HttpClientRequest
    {
        public HttpClientRequest()
        {
            Url = new Url();
        }

        public RequestType RequestType { get; set; }
        public Url Url { get; private set; }
    }

    public class HttpClientResponse : IDisposable
    {
        public HttpClientResponse(byte[] contentBytes)
        {
            ContentBytes = contentBytes;
        }

        public byte[] ContentBytes { get; private set; }

        public void Dispose()
        {
        }
    }

    public class HttpClient
    {
        public string UserAgent { get; set; }
        public string Accept { get; set; }
        public bool KeepAlive { get; set; }

        /// <summary>
        /// Sends the request and reads the whole answer; throws when the request fails or the
        /// status is an error.
        /// </summary>
        public HttpClientResponse Dispatch(HttpClientRequest request)
        {
            var webRequest = (HttpWebRequest)WebRequest.Create(request.Url.Uri);
            webRequest.Method = request.RequestType.ToString().ToUpperInvariant();
            webRequest.UserAgent = UserAgent;
            webRequest.Accept = Accept;
            webRequest.KeepAlive = KeepAlive;
            using (WebResponse response = webRequest.GetResponse())
            using (Stream content = response.GetResponseStream())
            using (var bytes = new MemoryStream())
            {
                content.CopyTo(bytes);
                return new HttpClientResponse(bytes.ToArray());
            }
        }
    }
}
