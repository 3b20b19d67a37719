/*
 * Runs DPrint's console output filtered by message ID, sends splash-screen settings over DPrint's
 * socket, then adds, finds and removes names in an SSItemCollection, printing what each step did.
 */
using System;
using Agilent.CYVOTOR.Explorer.Utility;
using StartupShell;

namespace Example
{
    /// <summary>
    /// Uses the Utility and StartupShell libraries as a caller would and prints what they did.
    /// The splash screen part needs a listener on loopback port 13000 to show anything.
    /// </summary>
    class Example
    {
        static void Main(string[] args)
        {
            Console.WriteLine("-- DPrint to the console");
            DPrint.EnableConsole(true);
            // As the tests show, p0 writes the message's name and a colon before the formatted
            // text and ends the line, e.g. "FIHW: hardware ready, 2 channels at 26.5 MHz".
            DPrintMsg msg = new DPrintMsg(DPrintMsg.FIHW_DPRINT_ID, "FIHW");
            msg.p0("hardware ready, {0} channels at {1} MHz", 2, 26.5);
            DPrintMsg.gp0("global message on ID {0}", 0);
            DPrint.EnableID(7, true);
            DPrint.Print(7, "ID 7 is on, so this shows\n");
            // ID 8 is never enabled here, so Print drops it.
            DPrint.Print(8, "ID 8 is off, so this does not show\n");

            Console.WriteLine("-- SplashScreen over the socket to port 13000");
            DPrint.EnableSocket(null, 13000);
            SplashScreen.Model = "N9912A";
            SplashScreen.StatusMsg = "Example status message";
            SplashScreen.ProgressBarAuto(10, 0, 100);
            SplashScreen.ProgressBarOff();
            DPrint.CloseSocket();
            Console.WriteLine("sent Model, StatusMsg, ProgressBarAuto and ProgressBarOff (shown by the listener)");

            Console.WriteLine("-- SSItemCollection");
            SSItemCollection items = new SSItemCollection();
            items.Add("Explorer");
            items.Add("Terminal");
            // Adding a name already present returns the existing item, so the count printed next
            // is 2.
            items.Add("Explorer");
            Console.WriteLine("after adding Explorer, Terminal, Explorer: {0} items", items.Count);
            Console.WriteLine("Find(\"Terminal\"): {0}", items.Find("Terminal").id);
            Console.WriteLine("Find(\"Browser\"): {0}", items.Find("Browser") == null ? "null" : "found");
            // Only Terminal is left, so the loop prints one line.
            items.Remove("Explorer");
            for (int i = 0; i < items.Count; i++)
                Console.WriteLine("left [{0}]: {1}", i, items[i].id);
        }
    }
}
