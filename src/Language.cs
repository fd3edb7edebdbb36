/*
 * Loads a UI string table into the static dicLanguage from languages\<name>.xml under the
 * application directory. Each key is the name of a child element of the root, and its value is
 * that element's inner text. The requested name is stored in lang even if loading then fails.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace RennoDor
{
    public class Language
    {
        public static string lang = "";
        public static Dictionary<string, string> dicLanguage = new Dictionary<string, string>();
        public static void LoadLanguage(string language)
        {
           
            try
            {
                lang = language;
                //加载语言缓存
                XmlDocument xd = new XmlDocument();
                string path = AppDomain.CurrentDomain.BaseDirectory + "languages\\" + language + ".xml";

                xd.Load(path);
                XmlNodeList ln = xd.DocumentElement.ChildNodes;
                dicLanguage.Clear();
                foreach (XmlNode node in ln)
                {
                    // Duplicate element names make Add throw, which leaves the table partly
                    // filled.
                    dicLanguage.Add(node.Name, node.InnerText);
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
    }
}
