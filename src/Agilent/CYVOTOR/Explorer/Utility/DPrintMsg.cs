using System;

namespace Agilent.CYVOTOR.Explorer.Utility
{
    /// <summary>
    /// Per-component message helper. Only the p0 and gp0 overloads produce output, always on ID 0;
    /// the rest are empty.
    /// </summary>
    public class DPrintMsg
    {
        /// <summary>
        /// Component source IDs; each must be below DPrint.IDCount, which is 100.
        /// </summary>
        public const Int32 APP_GPSA_DPRINT_ID = 35;
        public const Int32 FILITE_DPRINT_ID = 40;
        public const Int32 FI_SA_DPRINT_ID = 43;
        public const Int32 FIHW_DPRINT_ID = 44;
        public const Int32 FI_NA_DPRINT_ID = 45;

        string m_name;
        int m_id;
        public DPrintMsg(int id, string name)
        {
            // The prefix is fixed at construction; for example, the name "FIHW" yields lines
            // starting with "FIHW: ".
            m_name = name + ": ";
            m_id = id;
        }

        /// <summary>
        /// STATIC allocated debugging message; prints nothing.
        /// </summary>
        /// <param name="s">
        /// Message format string.
        /// </param>
        /// <param name="o">
        /// Format arguments.
        /// </param>
        public void p(String s, params Object[] o)
        {
        }

        /// <summary>
        /// STATIC allocated debugging message; prints nothing.
        /// </summary>
        /// <param name="s">
        /// Message format string.
        /// </param>
        public void p(String s)
        {

        }

        /// <summary>
        /// Print a debugging message.
        /// </summary>
        /// <param name="s">
        /// Message format string.
        /// </param>
        /// <param name="o">
        /// Format arguments.
        /// </param>
        /// <see ref="Agilent.CYVOTOR.Explorer.Utility.DPrint.Print" />
        public void p0(String s, params Object[] o)
        {
            // The prefixed text is also used as the format string, so braces in the name or in s
            // are read as format items.
            DPrint.Print(0, m_name + s + "\n", o);
        }

        /// <summary>
        /// Print a debugging message.
        /// </summary>
        /// <param name="s">
        /// Message format string.
        /// </param>
        /// <see ref="Agilent.CYVOTOR.Explorer.Utility.DPrint.Print" />
        public void p0(String s)
        {
            // Without arguments the text is written literally, so braces in it need no escaping.
            DPrint.Print(0, m_name + s + "\n");
        }

        /// <summary>
        /// SELECT allocated debugging message; prints nothing.
        /// </summary>
        /// <param name="s">
        /// Message format string.
        /// </param>
        /// <param name="o">
        /// Format arguments.
        /// </param>
        public void p1(String s, params Object[] o)
        {
        }

        /// <summary>
        /// SELECT allocated debugging message; prints nothing.
        /// </summary>
        /// <param name="s">
        /// Message format string.
        /// </param>
        public void p1(String s)
        {
        }

        /// <summary>
        /// Print a STATIC allocated debugging message (global).
        /// </summary>
        /// <param name="s">
        /// Message format string.
        /// </param>
        /// <param name="o">
        /// Format arguments.
        /// </param>
        /// <see ref="Agilent.CYVOTOR.Explorer.Utility.DPrint.Print" />
        public static void gp0(String s, params Object[] o)
        {
            // This goes through DPrint's ID 0, which is enabled by default, so output depends only
            // on which endpoints are switched on.
            DPrint.Print(0, s + "\n", o);
        }

        /// <summary>
        /// Print a STATIC allocated debugging message (global).
        /// </summary>
        /// <param name="s">
        /// Message format string.
        /// </param>
        public static void gp0(String s)
        {
            DPrint.Print(0, s + "\n");
        }

        /// <summary>
        /// SELECT allocated debugging message (global); prints nothing.
        /// </summary>
        /// <param name="s">
        /// Message format string.
        /// </param>
        /// <param name="o">
        /// Format arguments.
        /// </param>
        public static void gp1(String s, params Object[] o)
        {
        }

        /// <summary>
        /// SELECT allocated debugging message (global); prints nothing.
        /// </summary>
        /// <param name="s">
        /// Message format string.
        /// </param>
        public static void gp1(String s)
        {

        }

        /// <summary>
        /// STATIC allocated debugging message (global); prints nothing.
        /// </summary>
        /// <param name="s">
        /// Message format string.
        /// </param>
        /// <param name="o">
        /// Format arguments.
        /// </param>
        public static void gp(String s, params Object[] o)
        {
        }

        /// <summary>
        /// STATIC allocated debugging message (global); prints nothing.
        /// </summary>
        /// <param name="s">
        /// Message format string.
        /// </param>
        public static void gp(String s)
        {

        }

    }
}
