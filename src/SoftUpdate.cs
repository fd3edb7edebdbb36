/*
 * Checks a remote XML manifest for a newer version of the running program. checkUpdate downloads
 * the manifest and finds the Soft element whose Name attribute matches SoftName, ignoring case. It
 * then compares that element's Verson text with the executing assembly's version. IsUpdate runs
 * the whole check, network request included, on every read. SoftName must be set first, because a
 * null name throws during matching.
 */
using System;
using System.Xml;
using System.IO;
namespace RennoDor
{
    /// <summary>
    ///SoftUpdate 的摘要说明
    /// </summary>
    public class SoftUpdate
    {
        private string download;
        private const string updateUrl = "https://img.vendor-updates.example/updater/app/update.xml";
        private string loadFile;
        private string newVerson;
        private string softName;
        private bool isUpdate;

        public SoftUpdate()
        {

        }

        public SoftUpdate(string file, string softName)
        {
            this.LoadFile = file;
            this.SoftName = softName;
        }

        /// <summary>
        /// 是否可以更新
        /// </summary>
        public bool IsUpdate
        {
            get
            {
                this.checkUpdate();
                return this.isUpdate;
            }
        }

        /// <summary>
        /// 软件下载地址
        /// </summary>
        public string LoadFile
        {
            get
            {
                return this.loadFile;
            }
            set
            {
                this.loadFile = value;
            }
        }

        /// <summary>
        /// 获取新版本号
        /// </summary>
        public string NewVerson
        {
            get { return this.newVerson; }
        }
        /// <summary>
        /// 软件名称,需与XML文件对应
        /// </summary>
        public string SoftName
        {
            get { return this.softName; }
            set { this.softName = value; }
        }

        public void checkUpdate()
        {
            try
            {
                System.Net.WebClient client = new System.Net.WebClient();
                Stream stream = client.OpenRead(updateUrl);
                XmlDocument xml = new XmlDocument();
                // The null resolver stops the loader from fetching external resources, such as
                // DTDs, that the manifest references.
                xml.XmlResolver = null;
                xml.Load(stream);
                stream.Close();

                XmlNode node = xml.SelectSingleNode("Update");
                foreach (XmlNode soft in node)
                {
                    if (soft.Name == "Soft" && soft.Attributes["Name"].Value.ToLower() == this.SoftName.ToLower())
                    {
                        foreach (XmlNode detail in soft)
                        {
                            // Within the matched Soft element, any child other than Verson
                            // overwrites download, so the last such child wins.
                            if (detail.Name == "Verson")
                                this.newVerson = detail.InnerText;
                            else
                                this.download = detail.InnerText;

                        }
                    }
                }
                // If no element matched on a first check, newVerson is still null and the Version
                // constructor throws. That surfaces as an Exception that carries only the message.
                Version updateVerson = new Version(this.newVerson);

                if (System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.CompareTo(updateVerson) < 0)
                {

                    this.isUpdate = true;
                }
                else
                {
                    this.isUpdate = false;
                }
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
        }

        public override string ToString()
        {
            return this.loadFile;
        }
    }
}
