/*
 * Routes printer commands to one of two device back ends chosen by a board-type string. Every
 * method switches on mainbordType: "2" sends the call to HuiPrinter, while "1", any other value
 * and null all fall through to Printer. Each method passes its arguments on unchanged and returns
 * the back end's dictionary as is, so callers must read the key names used by whichever back end
 * answered.
 */
using System.Collections.Generic;

namespace RennoDor
{
    internal static class CommonPrinter
    {
        /// <summary>
        /// The default board type "1" means callers that omit it reach Printer.
        /// </summary>
        public static Dictionary<string, string> HeartBeat(string taskId, string mainbordType = "1")
        {
            // Example: mainbordType "3" or null matches no case, so it lands in default and calls
            // Printer.HeartBeat(taskId).
            switch (mainbordType)
            {
                case "1":
                    return Printer.HeartBeat(taskId);
                case "2":
                    return HuiPrinter.HeartBeat(taskId);
                default:
                    return Printer.HeartBeat(taskId);
            }
        }

        /// <summary>
        /// For board "2" each settings key is lowercased and a few are renamed before sending, so
        /// both back ends get the same dictionary but may see different key names.
        /// </summary>
        public static Dictionary<string, string> Set(string taskId, Dictionary<string, string> settings, string mainbordType = "1")
        {
            switch (mainbordType)
            {
                case "1":
                    return Printer.Set(taskId, settings);
                case "2":
                    return HuiPrinter.Set(taskId, settings);
                default:
                    return Printer.Set(taskId, settings);
            }
        }

        public static Dictionary<string, string> Query(string taskId, string mainbordType = "1")
        {
            switch (mainbordType)
            {
                case "1":
                    return Printer.Query(taskId);
                case "2":
                    return HuiPrinter.Query(taskId);
                default:
                    return Printer.Query(taskId);
            }
        }

        /// <summary>
        /// For board "2" the reply is reduced to INFO2 and INFO3, with device codes 1 and 3
        /// remapped to 3 and 6; a connection failure instead returns the SERVER_ERROR keys.
        /// </summary>
        public static Dictionary<string, string> CheckStatus(string taskId, string mainbordType = "1")
        {
            switch (mainbordType)
            {
                case "1":
                    return Printer.CheckStatus(taskId);
                case "2":
                    return HuiPrinter.CheckStatus(taskId);
                default:
                    return Printer.CheckStatus(taskId);
            }
        }

        public static Dictionary<string, string> QueryStatus(string taskId, string mainbordType = "1")
        {
            switch (mainbordType)
            {
                case "1":
                    return Printer.QueryStatus(taskId);
                case "2":
                    return HuiPrinter.QueryStatus(taskId);
                default:
                    return Printer.QueryStatus(taskId);
            }
        }

        /// <summary>
        /// For board "2" the result holds ERR_CODE and DESC, or the SERVER_ERROR keys when the
        /// request fails.
        /// </summary>
        public static Dictionary<string, string> Print(string taskId, Dictionary<string, string> data, string mainbordType = "1")
        {
            switch (mainbordType)
            {
                case "1":
                    return Printer.Print(taskId, data);
                case "2":
                    return HuiPrinter.Print(taskId, data);
                default:
                    return Printer.Print(taskId, data);
            }
        }

        /// <summary>
        /// Unlike the task methods, this one and the two print checks take a reply that has already
        /// been received and only interpret it; for board "2" no request is sent.
        /// </summary>
        public static Dictionary<string, string> CheckError(Dictionary<string, string> data, string mainbordType = "1")
        {
            switch (mainbordType)
            {
                case "1":
                    return Printer.CheckError(data);
                case "2":
                    return HuiPrinter.CheckError(data);
                default:
                    return Printer.CheckError(data);
            }
        }

        /// <summary>
        /// For board "2" CheckPrint lowers print_code by one while CheckPrintFromQuery copies it
        /// unchanged, so the same reply gives different codes.
        /// </summary>
        public static Dictionary<string, string> CheckPrint(Dictionary<string, string> data, string mainbordType = "1")
        {
            switch (mainbordType)
            {
                case "1":
                    return Printer.CheckPrint(data);
                case "2":
                    return HuiPrinter.CheckPrint(data);
                default:
                    return Printer.CheckPrint(data);
            }
        }

        public static Dictionary<string, string> CheckPrintFromQuery(Dictionary<string, string> data, string mainbordType = "1")
        {
            switch (mainbordType)
            {
                case "1":
                    return Printer.CheckPrintFromQuery(data);
                case "2":
                    return HuiPrinter.CheckPrintFromQuery(data);
                default:
                    return Printer.CheckPrintFromQuery(data);
            }
        }

        /// <summary>
        /// For board "2" the full ink reply comes back with ink_code also copied to INFO0.
        /// </summary>
        public static Dictionary<string, string> QueryInk(string taskId, string mainbordType = "1")
        {
            switch (mainbordType)
            {
                case "1":
                    return Printer.QueryInk(taskId);
                case "2":
                    return HuiPrinter.QueryInk(taskId);
                default:
                    return Printer.QueryInk(taskId);
            }
        }
    }
}
