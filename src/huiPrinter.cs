/*
 * Talks over HTTP to a print service on the local machine for board type "2". Each task method
 * builds a parameter dictionary with taskid and task, plus mode for queries, and posts it through
 * GetResponse. It gets back the JSON reply as a string dictionary. Failures come back as
 * SERVER_ERROR and SERVER_ERROR_MSG keys rather than exceptions, and the methods that reshape a
 * reply return that error dictionary untouched. The Check methods send nothing; they translate a
 * reply that has already been received into code and msg keys.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace RennoDor
{
    internal static class HuiPrinter
    {
        static string printerHost = "http://localhost:8899/";

        /// <summary>
        /// The request body is whatever HttpHelper.ParseToString makes of param. An empty reply
        /// counts as no answer. Text that cannot be read as a JSON object with scalar values makes
        /// DeserializeObject throw, and its message is used.
        /// </summary>
        public static Dictionary<string, string> GetResponse(Dictionary<string, string> param)
        {
            string result = HttpHelper.HttpPost(printerHost, HttpHelper.ParseToString(param));

            result = result.Trim();

            Dictionary<string, string> r = new Dictionary<string, string>();
            try
            {
                if (result != "")
                {
                    r = JsonConvert.DeserializeObject<Dictionary<string, string>>(result);
                }
                else
                {
                    // Callers detect failure by the presence of SERVER_ERROR, not by its value.
                    r["SERVER_ERROR"] = "1";
                    r["SERVER_ERROR_MSG"] = "无法连接服务器";
                }
            }
            catch (Exception ex)
            {
                r["SERVER_ERROR"] = "1";
                if (ex.Message != "")
                {
                    r["SERVER_ERROR_MSG"] = ex.Message;
                }
                else
                {
                    r["SERVER_ERROR_MSG"] = "无法连接服务器";
                }
            }

            return r;
        }

        // 与设备连接，进行心跳
        public static Dictionary<string, string> HeartBeat(string taskId)
        {
            Dictionary<string, string> param = new Dictionary<string, string>();
            param["taskid"] = taskId;
            param["task"] = "heartbeat";
            return GetResponse(param);
        }

        public static Dictionary<string, string> Set(string taskId, Dictionary<string, string> settings)
        {
            Dictionary<string, string> param = new Dictionary<string, string>();
            param["taskid"] = taskId;
            param["task"] = "set";

            string key = "";
            foreach (KeyValuePair<string, string> dataPair in settings)
            {
                // Keys are lowercased first, then four are renamed to the names the service uses;
                // the others pass through lowercased. A key that lowercases to "taskid" or "task"
                // overwrites those fields. For two keys that differ only in case, the later value
                // is kept.
                key = dataPair.Key.ToLower();
                switch (key)
                {
                    case "head_clean":
                        key = "clean";
                        break;
                    case "spot_color_ex":
                        key = "spot_color_no";
                        break;
                    case "sc_type":
                        key = "spot_color_type";
                        break;
                    case "sc_data":
                        key = "spot_color_data";
                        break;
                }

                param[key] = dataPair.Value;
            }

            return GetResponse(param);
        }

        public static Dictionary<string, string> Query(string taskId)
        {
            Dictionary<string, string> param = new Dictionary<string, string>();
            param["taskid"] = taskId;
            param["task"] = "query";
            param["mode"] = "all";
            return GetResponse(param);
        }

        public static Dictionary<string, string> CheckStatus(string taskId)
        {
            Dictionary<string, string> param = new Dictionary<string, string>();
            param["taskid"] = taskId;
            param["task"] = "query";
            param["mode"] = "device";
            
            Dictionary<string, string> r = new Dictionary<string, string>();
            Dictionary<string, string> rq = GetResponse(param);
            if (rq.ContainsKey("SERVER_ERROR"))
            {
                return rq;
            }

            // A missing device_code or device_msg throws KeyNotFoundException. Example:
            // device_code "1" becomes INFO2 "3", "3" becomes "6", and "2" stays "2".
            string deviceStatus = rq["device_code"];
            if (deviceStatus == "1")
            {
                deviceStatus = "3";
            }else if (deviceStatus == "3")
            {
                deviceStatus = "6";
            }

            r["INFO2"] = deviceStatus;
            r["INFO3"] = rq["device_msg"];

            return r;
        }

        public static Dictionary<string, string> QueryInk(string taskId)
        {
            Dictionary<string, string> param = new Dictionary<string, string>();
            param["taskid"] = taskId;
            param["task"] = "query";
            param["mode"] = "ink";
            Dictionary<string, string> rq = GetResponse(param);

            if (!rq.ContainsKey("SERVER_ERROR"))
            {
                // The full reply is kept, and INFO0 is only added as a copy of ink_code.
                rq["INFO0"] = rq["ink_code"];
            }
            return rq;
        }

        public static Dictionary<string, string> QueryStatus(string taskId)
        {
            Dictionary<string, string> param = new Dictionary<string, string>();
            param["taskid"] = taskId;
            param["task"] = "query";
            param["mode"] = "print";

            return GetResponse(param);
        }

        public static Dictionary<string, string> Print(string taskId, Dictionary<string, string> data)
        {
            Dictionary<string, string> param = new Dictionary<string, string>();
            param["taskid"] = taskId;
            param["task"] = "print";
            string key = "";
            foreach (KeyValuePair<string, string> dataPair in data)
            {
                // Keys are lowercased as in Set, and img_url, x_left and y_top are renamed to
                // file, left and top.
                key = dataPair.Key.ToLower();
                switch (key)
                {
                    case "img_url":
                        key = "file";
                        break;
                    case "x_left":
                        key = "left";
                        break;
                    case "y_top":
                        key = "top";
                        break;
                }

                param[key] = dataPair.Value;
            }
            Dictionary<string, string> r = new Dictionary<string, string>();
            Dictionary<string, string> rq = GetResponse(param);
            if (rq.ContainsKey("SERVER_ERROR"))
            {
                return rq;
            }

            // Only code and message are returned; all other fields of the reply are dropped.
            r["ERR_CODE"] = rq["code"];     // 0: OK
            r["DESC"] = rq["message"];

            return r;
        }

        public static Dictionary<string, string> CheckError(Dictionary<string, string> data)
        {
            Dictionary<string, string> r = new Dictionary<string, string>();
            r["code"] = "0";
            r["msg"] = "";
            // Any error_code other than "0" maps to code "1" with the reply's msg. A missing
            // error_code throws, as does a missing msg when it is needed.
            if (data["error_code"] != "0")
            {
                r["code"] = "1";
                r["msg"] = data["msg"];
            }
            return r;
        }

        public static Dictionary<string, string> CheckPrint(Dictionary<string, string> data)
        {
            Dictionary<string, string> r = new Dictionary<string, string>();
            int printStatus = Convert.ToInt32(data["print_code"]);
            // Example: print_code "1" gives code "0" and "2" gives "1"; a non-numeric value makes
            // Convert throw FormatException.
            printStatus = printStatus - 1;  // 打印机的打印状态1为完成
            r["code"] = printStatus.ToString();
            r["msg"] = data["print_msg"];
            return r;
        }

        public static Dictionary<string, string> CheckPrintFromQuery(Dictionary<string, string> data)
        {
            Dictionary<string, string> r = new Dictionary<string, string>();
            // print_code is copied as is, without the minus one that CheckPrint applies.
            r["code"] = data["print_code"];
            r["msg"] = data["print_msg"];
            return r;
        }

    }
}
