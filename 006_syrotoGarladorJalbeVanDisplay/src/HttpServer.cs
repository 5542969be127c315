/*
 * Listens for raw TCP connections on one IPv4 address and port and joins each connection's lines
 * into one string. When the peer closes, it raises ProcessPostData with that string. Construct it,
 * subscribe to ProcessPostData, then call HttpServerStart. A start failure is logged and kept in
 * LastErrorText rather than thrown. HttpServerClose and HttpServerStop both just close the
 * listener.
 */
using System;
using System.Net;
using log4net;
using System.Reflection;

using RemObjects.InternetPack;

namespace syroto.Garlador.JalbeVan.Display
{
    public class HttpServer
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Set when the server is created and again after each message that ends with the peer
        /// closing the connection.
        /// </summary>
        private DateTime LastDataTime;
        private TcpServer tcpserver = new TcpServer();
        protected int port;
        protected IPAddress ip;

        #region Eventhandling
        // Event delegate
        public delegate void ProcessPostDataHandler(object sender, StringEventArgs e);
        // Event
        public event ProcessPostDataHandler ProcessPostData;
        // Event wrapper method
        protected virtual void RaiseProcessPostDataEvent(string data)
        {
            // Copy to a temporary variable to be thread-safe.
            ProcessPostDataHandler processPostData = ProcessPostData;
            // With no subscribers the received text is dropped.
            if (processPostData != null)
                processPostData(this, new StringEventArgs(data));
        }
        #endregion

        //Constructor
        public HttpServer(int port, IPAddress ip)
        {
            this.port = port;
            this.ip = ip;
            CreateHttpServer();
        }
        public HttpServer(int port)
        {
            this.port = port;
            // Without an address the server binds only to the IPv4 loopback, so other hosts cannot
            // reach it.
            this.ip = new IPAddress(new byte[] { 127, 0, 0, 1 });
            CreateHttpServer();
        }
        public bool IsRunning
        {
            get
            {
                if (tcpserver != null)
                    return tcpserver.Active;
                else
                    return false;
            }
        }
        private void CreateHttpServer()
        {
            //Port Im LAN nutzen
            tcpserver.Port = port;
            // Listening is limited to IPv4 on the given address; no IPv6 socket is bound.
            tcpserver.BindV4 = true; //ipv4 erlauben
            tcpserver.BindV6 = false; //ipv6 nicht erlauben im LAN
            tcpserver.BindingV4.Address = ip;

            //code to receive connection
            tcpserver.OnTcpConnection += new OnTcpConnectionHandler(tcpserver_OnTcpConnection);

            lastErrorText = "";
            //Record the Last Connection Time
            LastDataTime = DateTime.Now;
        }
        //close kill the server and all thread
        public void HttpServerClose()
        {
            HttpServerStop();
        }
        public void HttpServerStart()
        {
            try
            {
                // Exceptions from Open are caught and not rethrown, so callers only learn of a
                // failure through LastErrorText.
                this.tcpserver.Open();
                lastErrorText = "";
            }
            catch (Exception ex)
            {
                // Example result: HttpServerStart: 'msg' InnerException:'inner', where the inner
                // part is added only when an inner exception exists.
                lastErrorText = String.Format("HttpServerStart: '{0}'", ex.Message); 
                if(ex.InnerException != null)
                    lastErrorText += String.Format(" InnerException:'{0}'", ex.InnerException.Message);
                log.ErrorFormat(lastErrorText);             
            }
        }
        //Stop the httpserver and his tasks
        public void HttpServerStop()
        {
            this.tcpserver.Close();
        }
        private void tcpserver_OnTcpConnection(object sender, OnTcpConnectionArgs ea)
        {
            string data = "";
            try
            {
                // Lines are appended with no separator, so lines "a" and "b" become "ab" and the
                // line breaks of a message are lost.
                while (ea.Connection.Connected)
                {
                    string lineData = ea.Connection.ReadLine();
                    data += lineData;
                }

            }
            catch (ConnectionClosedException)
            {
                // The closed-connection exception is the normal end of a message. Only this path
                // passes the collected text to subscribers and refreshes LastDataTime.
                log.Debug("GarladorAnzeigerServer.OnTcpConnection: connection closed");
                log.Debug(data);
                RaiseProcessPostDataEvent(data);
                //Record the Last Connection Time
                LastDataTime = DateTime.Now;
                log.DebugFormat("LastDataTimeout: {0})", LastDataTime);
                return;
            }
            catch (Exception ex)
            {
                // Any other failure is logged and the partial text is dropped without raising the
                // event. The same happens if the loop ends because Connected turns false.
                log.ErrorFormat("GarladorAnzeigerServer.OnTcpConnection: {0})", ex.Message);
            }
        }
        /// <summary>
        /// Empty after creation and after a successful start; after a failed start it holds the
        /// error text.
        /// </summary>
        private string lastErrorText;
        public string LastErrorText
        {
            get
            {
                return lastErrorText;
            }
        }
    }
    public class StringEventArgs : EventArgs
    {
        public readonly string Text;

        // Constructor
        public StringEventArgs(string text)
        {
            Text = text;
        }
    }
}
