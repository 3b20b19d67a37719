using System;

namespace Agilent.CYVOTOR.Explorer.Utility
{
    /// <summary>
    /// Module for controlling the SP splash screen from within DPrint.
    /// Allows the unified display of messages from native (C style), C#
    /// / .Net, and Tcl within the SP splash screen.
    /// <para />
    /// All members are static. To set the values of the SP splash screen,
    /// simply set the exported members of this class.
    /// </summary>
    public static class SplashScreen
    {
        #region Public Properties

        /// <summary>
        /// Alter the model identifier displayed on the SP splash screen. Text
        /// is CaseSensitive. The SP user may overwrite this information using
        /// the command-line interface.
        /// </summary>
        public static string Model
        {
            // Each setter sends a tagged line such as <PNAME=N9912A/> over DPrint's socket; if no
            // socket is open, the value is dropped without any error.
            set
            {
                DPrint.SplashScreen("<PNAME={0}/>", value);
            }
        }
        /// <summary>
        /// Alter the model description (family) displayed on the SP splash screen.
        /// Text is CaseSensitive. The SP user may overwrite this information using
        /// the command-line interface.
        /// </summary>
        public static string Description
        {
            set
            {
                DPrint.SplashScreen("<PDESC={0}/>", value);
            }
        }

        /// <summary>
        /// Alter the web address URL displayed on the SP splash screen. Text
        /// is CaseSensitive. The SP user may overwrite this information using
        /// the command-line interface.
        /// </summary>
        public static string Url
        {
            set
            {
                DPrint.SplashScreen("<PURL={0}/>", value);
            }
        }
        
        /// <summary>
        /// Alter the version identification text displayed on the SP splash screen.
        /// Text is CaseSensitive. 
        /// </summary>
        public static string Version
        {
            set
            {
                DPrint.SplashScreen("<PVER={0}/>", value);
            }
        }

        /// <summary>
        /// Alter the lower service copyright information displayed on the SP
        /// splash screen. The lower right arrea of the screen is reserved for
        /// normal SP Tcl I/O - such as the IO module priming status messages.
        /// </summary>
        public static string Copyright
        {
            set
            {
                DPrint.SplashScreen("<PCPR={0}/>", value);
            }
        }

        /// <summary>
        /// Write (static text) I/O message into the splash screen user display. Text
        /// can be WriteOnce, however, duplicate writes are ignored by the splash
        /// screen support. The SP user may overwrite this information.
        /// </summary>
        public static string StatusMsg
        {
            set
            {
                // The value is inserted with no escaping, so text containing "/>" or braces placed
                // into the tag can alter the tag or the formatting.
                DPrint.SplashScreen("<PMSG=ON,{0}/>", value);
            }
        }

        /// <summary>
        /// Set the SP progress bar display value on the SP splash screen. Text
        /// can be WriteOnce.
        /// </summary>
        public static int ProgressBarValue
        {
            set
            {
                // The integer is formatted in the current culture; for example, 42 is sent as
                // <PBAR=ON,42/>.
                DPrint.SplashScreen("<PBAR=ON,{0}/>", value);
            }
        }

        /// <summary>
        /// Disables the SP progress bar and hides the element in the SP
        /// splash screen display.
        /// </summary>
        public static void ProgressBarOff()
        {
            // No format arguments are passed, so the tag text is sent literally.
            DPrint.SplashScreen("<PBAR=OFF,0/>");
        }

        /// <summary>
        /// Automatically increment the value of the SP splash screen progress bar
        /// from beginval to endval over approximately duration seconds.
        /// </summary>
        /// <param name="duration">
        /// Number of seconds to autoincrement the progress bar value.
        /// </param>
        /// <param name="beginval">
        /// Numerical value to start displaying the progress bar at.
        /// </param>
        /// <param name="endval">
        /// Numerical value to end displaying the progress bar at.
        /// </param>
        public static void ProgressBarAuto(int duration, int beginval, int endval)
        {
            // The start value is sent first so the bar shows beginval before automatic stepping
            // begins; for example, (10, 0, 100) sends <PBAR=ON,0/> and then <PBAUTO=10,0,100/>.
            ProgressBarValue = beginval;
            DPrint.SplashScreen("<PBAUTO={0},{1},{2}/>",duration, beginval, endval);
        }
        #endregion
    }
}
