/*
 * xUnit tests for DPrint's ID filter on the console, SplashScreen's tag lines sent through
 * DPrint's socket, and SSItemCollection's handling of repeated and missing names.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using Agilent.CYVOTOR.Explorer.Utility;
using StartupShell;
using Xunit;

namespace Tests
{
    public class DPrintTests
    {
        [Fact]
        public void ConsolePrintsOnlyEnabledIDs()
        {
            // The console writer is swapped for a StringWriter and put back in finally, so output
            // is captured even if Print throws and later tests write to the real console.
            TextWriter console = Console.Out;
            StringWriter output = new StringWriter();
            Console.SetOut(output);
            DPrint.EnableConsole(true);
            try
            {
                // ID 0 prints without EnableID, while 5 after being switched off and 6, never on,
                // print nothing; the expected string holds only zero, five and the FIHW line.
                DPrint.Print(0, "zero {0}|", 0);
                DPrint.EnableID(5, true);
                DPrint.Print(5, "five|");
                DPrint.EnableID(5, false);
                DPrint.Print(5, "off|");
                DPrint.Print(6, "six {0}|", 6);
                new DPrintMsg(DPrintMsg.FIHW_DPRINT_ID, "FIHW").p0("ready {0}", 2);
            }
            finally
            {
                DPrint.EnableConsole(false);
                Console.SetOut(console);
            }
            Assert.Equal("zero 0|five|FIHW: ready 2\n", output.ToString());
        }

        [Fact]
        public void SplashScreenSendsTagLinesOverSocket()
        {
            // The listener starts before EnableSocket, which connects to loopback port 13000.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 13000);
            listener.Start();
            try
            {
                DPrint.EnableSocket(null, 13000);
                using (TcpClient client = listener.AcceptTcpClient())
                using (StreamReader reader = new StreamReader(client.GetStream()))
                {
                    SplashScreen.Model = "N9912A";
                    SplashScreen.StatusMsg = "Checking";
                    SplashScreen.ProgressBarAuto(10, 0, 100);
                    // Closing the socket before reading ends the stream, so the null read at the
                    // end proves nothing more was sent.
                    DPrint.CloseSocket();
                    Assert.Equal("<PNAME=N9912A/>", reader.ReadLine());
                    Assert.Equal("<PMSG=ON,Checking/>", reader.ReadLine());
                    Assert.Equal("<PBAR=ON,0/>", reader.ReadLine());
                    Assert.Equal("<PBAUTO=10,0,100/>", reader.ReadLine());
                    Assert.Null(reader.ReadLine());
                }
            }
            finally
            {
                listener.Stop();
            }
        }
    }

    public class SSItemCollectionTests
    {
        [Fact]
        public void AddFindRemove()
        {
            SSItemCollection items = new SSItemCollection();
            SSItem first = items.Add("Explorer");
            // A repeated name returns the same item instead of adding one.
            Assert.Same(first, items.Add("Explorer"));
            items.Add("Terminal");
            Assert.Equal(2, items.Count);

            Assert.Null(items.Find("Browser"));
            Assert.Equal(2, items.Count);

            items.Remove("Explorer");
            Assert.Null(items.Find("Explorer"));
            Assert.Equal("Terminal", items[0].id);
        }
    }
}
