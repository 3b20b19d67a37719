using System;
using System.Text;
using System.IO;
using System.IO.Ports;
using System.Net.Sockets;

namespace Agilent.CYVOTOR.Explorer.Utility
{
    /// <summary>
    /// A debug message print layer that dispatches to various endpoints based upon the
    /// sourcing message ID.
    /// </summary>
    /// <seealso cref="Agilent.CYVOTOR.Explorer.Utility.DPrintMsg" />
    public class DPrint
    {
        #region Private Data

        private static bool m_Serial = false;
        private static bool m_Console = false;
        /// <summary>
        /// Only the Console and Serial flags gate output; this flag is set by EnableDebugTrace
        /// but never read.
        /// </summary>
        private static bool m_DebugOutput = true;
        private static TextWriter m_Socket = null;
        private static TcpClient m_LogClient = null;
        private static NetworkStream m_NetworkStream = null;

        // DPrint: Serial default defines
        private static string m_comport = "COM1";
        private static int m_baudrate = 115200;
        private static Parity m_parity = Parity.None;
        private static int m_databits = 8;
        private static StopBits m_stopbits = StopBits.One;

        //
        // Debug messages source ID table. Boolean value is use to define
        // if an event that uses the correspond ID should have its print
        // endpoint be actualized. By default, only ID 0 is enabled.
        //
        private static bool[] m_ids = new bool[100];

        #endregion

        #region Public Methods and Data

        /// <summary>
        /// Configure DPrint to output messages onto stdout endpoint.
        /// </summary>
        /// <param name="enable">
        /// true to enable, false to disable..
        /// </param>
        public static void EnableConsole(bool enable)
        {
            m_Console = enable;
        }

        public static void EnableSerial(bool enable)
        {
            m_Serial = enable;
        }

        /// <summary>
        /// Failures are swallowed, so an absent listener leaves m_Socket null and socket output
        /// stays off without any error.
        /// </summary>
        public static void EnableSocket(string hostName, int port)
        {
            try
            {
                if(hostName == null)
                {
                    hostName = "localhost";
                }

                m_LogClient = new TcpClient(hostName, port);
                m_NetworkStream = m_LogClient.GetStream();
                // Runs before m_Socket is assigned, so this message never reaches the socket
                // itself.
                DPrint.Print(1, "Console output on {0}:{1}\n", hostName, port);

                m_Socket = new StreamWriter(m_NetworkStream);
            }
            catch { }
        }

        /// <summary>
        /// Resets only m_Socket; the stream and client fields keep references to closed objects.
        /// </summary>
        public static void CloseSocket()
        {
            if (m_Socket != null)
            {
                m_Socket.Close();
                m_NetworkStream.Close();
                m_LogClient.Close();
                m_Socket = null;
            }
        }
        public static void EnableDebugTrace(bool enable)
        {
            m_DebugOutput = enable;
        }

        /// <summary>
        /// Numbers of source IDs supported by DPrint.
        /// </summary>
        public static int IDCount { get { return m_ids.Length; } }

        /// <summary>
        /// Enable printing of messages transacted on the ID.
        /// </summary>
        /// <param name="id">
        /// The source of the message to enable.
        /// </param>
        /// <param name="enable">
        /// true to enable, false to disable.
        /// </param>
        public static void EnableID(int id, bool enable)
        {
            // The ID must be in the range 0 to IDCount-1, or the array access throws.
            m_ids[id] = enable;
        }

        static SerialPort m_SerialPort;
        public static SerialPort SerialPort
        {
            get { return m_SerialPort; }
            set { m_SerialPort = value; }
        }

        /// <summary>
        /// Print a debug message.
        /// </summary>
        /// <param name="id">
        /// Source ID of the asserting component.
        /// </param>
        /// <param name="s">
        /// Message format string.
        /// </param>
        /// <see ref="DPrintMsg" />
        public static void Print(int id, string s)
        {
            // IDs outside the table throw here, before any output is attempted.
            if (!m_ids[id]) return;

            if (m_Console) { Console.Write(s); }
            // The port is created and opened on first use by COMPort with the default settings above.
            if (m_Serial) { COMPort.Write(s); }
            if (m_Socket != null)
            {
                try
                {
                    m_Socket.WriteLine(s);
                    m_Socket.Flush();
                }
                catch
                {
                    m_Socket.Close();
                    m_Socket = null;
                }
            }
        }

        /// <summary>
        /// Print a formatted debug message.
        /// </summary>
        /// <param name="id">
        /// Source ID of the asserting component.
        /// </param>
        /// <param name="s">
        /// Message format string.
        /// </param>
        /// <param name="o">
        /// Format arguments.
        /// </param>
        /// <see ref="DPrintMsg" />
        /// <see ref="String&#46;Format" />
        public static void Print(int id, string s, params object[] o)
        {
            if (!m_ids[id]) return;

            // Console output is written as is, with no newline added; the socket endpoint uses
            // WriteLine, which appends one.
            if (m_Console) { Console.Write(s, o); }
            if (m_Serial) { COMPort.Write(FmtString(s, o)); }
            if (m_Socket != null)
            {
                try
                {
                    m_Socket.WriteLine(s, o);
                    m_Socket.Flush();
                }
                catch
                {
                    m_Socket.Close();
                    m_Socket = null;
                }
            }
        }

        /// <summary>
        /// Print a formatted message.
        /// </summary>
        /// <param name="s">
        /// Message format string.
        /// </param>
        /// <param name="o">
        /// Format arguments.
        /// </param>
        /// <remarks>
        /// Writes to the socket endpoint only.
        /// </remarks>        
        public static void SplashScreen(string s, params object[] o)
        {
           // Unlike Print, this ignores the ID table and the console and serial switches; it goes
           // only to the socket, and does nothing if no socket is open.
           if (m_Socket != null)
            {
                try
                {
                    m_Socket.WriteLine(s, o);
                    m_Socket.Flush();
                }
                catch
                {
                    m_Socket.Close();
                    m_Socket = null;
                }
            }
        }

        private static string FmtString(string s, object[] o)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat(null, s, o);
            return sb.ToString();
        }
        private static SerialPort COMPort
        {
            get
            {
                if (m_SerialPort == null)
                {
                    m_SerialPort = new SerialPort(m_comport, m_baudrate, m_parity, m_databits, m_stopbits);
                    m_SerialPort.Open();
                }

                return m_SerialPort;
            }
        }
        /// <summary>
        /// Static field initialization runs this constructor, so ID 0 is enabled before any Print
        /// call.
        /// </summary>
        private class Initter
        {
            public Initter()
            {
                //
                // Enable ID=0
                //
                m_ids[0] = true;
            }
        };

        static Initter m_Initter = new Initter();

        #endregion
    }
}
