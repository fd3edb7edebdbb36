/*
 * Wraps the local print service behind static methods that each build a flat string dictionary and
 * send it through GetResponse, which posts it and parses the reply into another string dictionary.
 * Every request carries VER_ID "00", the caller's TASK_ID and a CMD_ID: 01 for Print, 02 for Set,
 * 03 for HeartBeat, and 00 plus a TYPE for the four queries. CheckError, CheckPrint and
 * CheckPrintFromQuery turn a reply's INFO fields into a code and msg pair, and SetSpotColorEX is
 * two Set calls in a row.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;

namespace RennoDor
{
    static class Printer
    {
        /// <summary>
        /// Every command in this class posts to this one local address.
        /// </summary>
        private static string printerHost = "http://localhost:7999/api/app_print";
        

        // 和打印机建立请通信
        public static Dictionary<string, string> GetResponse(Dictionary<string, string> param)
        {
            // 请求打印机
            string result = HttpHelper.HttpPost(printerHost, HttpHelper.ParseToString(param));
            // The post runs before the try, so an exception thrown by HttpPost reaches the caller.
            // Only an empty reply or a parse failure becomes SERVER_ERROR "1" with a message, and
            // callers can test that key to tell a failed exchange from a printer reply. An
            // exception with an empty message falls back to the fixed cannot-connect text.
            Dictionary<string, string> obj = new Dictionary<string, string> { };
            try
            {
                if (result != "")
                {
                    obj = HttpHelper.ParseToDictionary(result);
                }
                else
                {
                    obj["SERVER_ERROR"] = "1";
                    obj["SERVER_ERROR_MSG"] = "无法连接服务器";
                }
            }
            catch (Exception exp)
            {
                obj["SERVER_ERROR"] = "1";
                if (exp.Message != "")
                {
                    obj["SERVER_ERROR_MSG"] = exp.Message;
                }
                else
                {
                    obj["SERVER_ERROR_MSG"] = "无法连接服务器";
                }
                
            }
            return obj;
        }

        // 心跳
        public static Dictionary<string, string> HeartBeat(string taskId)
        {
            Dictionary<string, string> settings = new Dictionary<string, string>
            {
                {"VER_ID", "00"},
                {"TASK_ID", taskId},
                {"CMD_ID", "03"},
                {"HEARTBEAT", "01"}
            };
            return GetResponse(settings);
        }

        // 设置参数
        public static Dictionary<string, string> Set(string taskId, Dictionary<string, string> settings)
        {
            // Caller settings are copied after the base keys, so a setting named TASK_ID, CMD_ID
            // or VER_ID replaces the base value; Print merges its data the same way.
            Dictionary<string, string> param = new Dictionary<string, string>
            {
                {"VER_ID", "00"},
                {"TASK_ID", taskId},
                {"CMD_ID", "02"},
            };
            foreach (KeyValuePair<string, string> kv in settings)
            {
                param[kv.Key] = kv.Value;
            }

            return GetResponse(param);
        }

        // 查询信道状态
        public static Dictionary<string, string> Query(string taskId)
        {
            Dictionary<string, string> param = new Dictionary<string, string>
            {
                {"VER_ID", "00"},
                {"TASK_ID", taskId},
                {"CMD_ID", "00"},
                {"TYPE", "04"},
            };
            return GetResponse(param);
        }

        //读取打印信道当前状态
        public static Dictionary<string, string> CheckStatus(string taskId)
        {
            Dictionary<string, string> param = new Dictionary<string, string>
            {
                {"VER_ID", "00"},
                {"TASK_ID", taskId},
                {"CMD_ID", "00"},
                {"TYPE", "05"},
            };
            return GetResponse(param);
        }

        //读取墨水容量
        public static Dictionary<string, string> QueryInk(string taskId)
        {
            Dictionary<string, string> param = new Dictionary<string, string>
            {
                {"VER_ID", "00"},
                {"TASK_ID", taskId},
                {"CMD_ID", "00"},
                {"TYPE", "00"},
            };
            return GetResponse(param);
        }

        //读取正在打印过程中的状态
        public static Dictionary<string, string> QueryStatus(string taskId)
        {
            Dictionary<string, string> param = new Dictionary<string, string>
            {
                {"VER_ID", "00"},
                {"TASK_ID", taskId},
                {"CMD_ID", "00"},
                {"TYPE", "03"},
            };
            return GetResponse(param);
        }
        // 打印
        public static Dictionary<string, string> Print(string taskId, Dictionary<string, string> data)
        {
            Dictionary<string, string> param = new Dictionary<string, string>
            {
                {"VER_ID", "00"},
                {"TASK_ID", taskId},
                {"CMD_ID", "01"},
            };
            foreach (KeyValuePair<string, string> kv in data)
            {
                param[kv.Key] = kv.Value;
            }
            return GetResponse(param);
        }

        // 检查报错信息
        public static Dictionary<string, string> CheckError(Dictionary<string, string> data)
        {
            // INFO1/INFO2 and INFO3/INFO4 are parallel comma lists of codes and messages, with "0"
            // meaning empty. code becomes "1" once an error is recorded, and msg becomes the JSON
            // object of code to message, "{}" when none was recorded.
            Dictionary<string, string> result = new Dictionary<string, string>
            {
                {"code", "0"},
                {"msg", ""}
            };
            JObject msgHistory = new JObject { };
            // A missing INFO key throws out to the empty catch below, which keeps whatever was
            // collected so far, so msg still lists the entries recorded before the failure.
            try
            {
                if (data["INFO1"] != "0")
                {
                    string[] codes = null;
                    string[] messages = null;
                    if (data["INFO1"].StartsWith(","))
                    {
                        // Example: INFO1 ",1001,1002," and INFO2 ",a,b," trim to "1001,1002" and
                        // "a,b", giving {"1001":"a","1002":"b"}. If INFO2 has fewer entries, the
                        // index throws and the loop stops, keeping earlier pairs; code is already
                        // "1" by then.
                        codes = data["INFO1"].TrimStart(",".ToCharArray()).TrimEnd(",".ToCharArray()).Split(",".ToCharArray());
                        messages = data["INFO2"].TrimStart(",".ToCharArray()).TrimEnd(",".ToCharArray()).Split(",".ToCharArray());
                    }
                    else
                    {
                        codes = data["INFO1"].TrimEnd(",".ToCharArray()).Split(",".ToCharArray());
                        messages = data["INFO2"].TrimEnd(",".ToCharArray()).Split(",".ToCharArray());
                    }
                    for (int i = 0; i < codes.Length; i++)
                    {
                        try
                        {
                            result["code"] = "1";
                            msgHistory[codes[i]] = messages[i];
                        }
                        catch
                        {
                            break;
                        }
                    }
                }

                if (data["INFO3"] != "0")
                {
                    string[] codes = null;
                    string[] messages = null;
                    if (data["INFO3"].StartsWith(","))
                    {
                        codes = data["INFO3"].TrimStart(",".ToCharArray()).TrimEnd(",".ToCharArray()).Split(",".ToCharArray());
                        messages = data["INFO4"].TrimStart(",".ToCharArray()).TrimEnd(",".ToCharArray()).Split(",".ToCharArray());
                    }
                    else
                    {
                        codes = data["INFO3"].TrimEnd(",".ToCharArray()).Split(",".ToCharArray());
                        messages = data["INFO4"].TrimEnd(",".ToCharArray()).Split(",".ToCharArray());
                    }
                    // Codes 3002, 3004 and 3006 in the second list are passed over: they neither
                    // set code nor appear in msg.
                    string[] pass = new string[] { "3002", "3004", "3006" };
                    for (int i = 0; i < codes.Length; i++)
                    {
                        if (Array.IndexOf(pass, codes[i]) == -1)
                        {
                            result["code"] = "1";

                            try
                            {
                                msgHistory[codes[i]] = messages[i];
                            }
                            catch
                            {
                                break;
                            }
                        }
                    }
                }
            }
            catch
            {

            }
            //把报错信息写入返回结果
            result["msg"] = msgHistory.ToString();
            return result;
        }

        //检查打印是否完成
        public static Dictionary<string, string> CheckPrint(Dictionary<string, string> data)
        {
            // Reads INFO0 and INFO1 directly, so a reply lacking either key throws
            // KeyNotFoundException, for example a SERVER_ERROR reply from GetResponse.
            return new Dictionary<string, string>
            {
                {"code", data["INFO0"]},
                {"msg", data["INFO1"]}
            };
        }
        public static Dictionary<string, string> CheckPrintFromQuery(Dictionary<string, string> data)
        {
            // Same mapping taken from INFO5 and INFO6 instead, with the same throw on a missing
            // key.
            return new Dictionary<string, string>
            {
                {"code", data["INFO5"]},
                {"msg", data["INFO6"]}
            };
        }

        //颜色开关处理
        public static void SetSpotColorEX(string taskId, string type)
        {
            // Sends two separate Set requests with the same SC_DATA, SC_TYPE 00 then 01; both
            // replies are discarded, so a failed call is not reported here.
            Dictionary<string, string> param = new Dictionary<string, string>
            {
                {"SPOT_COLOR_EX", "00"},
                {"SC_TYPE", "00"},
                {"SC_DATA", type},
            };
            Set(taskId, param);
            param = new Dictionary<string, string>
            {
                {"SPOT_COLOR_EX", "00"},
                {"SC_TYPE", "01"},
                {"SC_DATA", type},
            };
            Set(taskId, param);
        }
    }
}
