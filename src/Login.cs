/*
 * Shows a login form that binds this computer to a machine code before the main form is used.
 * Construction builds the controls, creates data/, fills in TASKINFO settings in the shared ini
 * file and loads the language table, which Login_Load then applies to the captions. Clicking the
 * bind button posts the machine code and a list of adapter MAC addresses with a token header. A
 * reply with code "0" stores the encrypted code in the machine file and opens RennoDorForm
 * modally; any other code shows the server's msg. Program.Main opens this form only while that
 * machine file is absent.
 */
using CCWin.SkinControl;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Management;
using System.Net.NetworkInformation;
using System.Security.Cryptography;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace RennoDor
{
    public class Login : CCWin.Skin_Metro
    {
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Label LabelMachineCode;
        private System.Windows.Forms.TextBox TextBoxMachineCode;
        private System.Windows.Forms.Label labelMessage;
        private CCWin.SkinControl.SkinButton ButtonBindCode;

        // 机器码文件
        private static string machineFile = "data/machine.bin";
        private static string configFile = "data/config.ini";
        /// <summary>
        /// Created once when the class is first used and shared by every Login instance, so all
        /// reads and writes in this form go to configFile.
        /// </summary>
        private static IniFile iniFile = new IniFile(configFile);
        private static string bindCodeurl = "https://ws.printshop.example/api/machine/bindPc";
        
        /// <summary>
        /// The order matters: controls must exist before labelMessage is cleared, and data/ must
        /// exist before InitializeData writes the config file inside it. The language table is
        /// loaded there before Login_Load runs BindLanguage.
        /// </summary>
        public Login()
        {
            InitializeComponent();
            InitializeDirectory("data/");
            labelMessage.Text = "";
            InitializeData();
        }

        /// <summary>
        /// The full set of defaults is written only when the config file is absent. The language
        /// and mainboard keys are checked on every start, so an existing file missing either key
        /// gets it filled in; an empty language becomes zh-cn, and that table is loaded.
        /// </summary>
        private void InitializeData()
        {
            if (!File.Exists(configFile))
            {
                iniFile.writeIni("TASKINFO", "order_id", "0");
                iniFile.writeIni("TASKINFO", "task_id", "0");
                iniFile.writeIni("TASKINFO", "works_id", "0");
                iniFile.writeIni("TASKINFO", "order_queue_id", "0");
                iniFile.writeIni("TASKINFO", "size", "S");
                iniFile.writeIni("TASKINFO", "error", "0");
                iniFile.writeIni("TASKINFO", "virtual", "0");
                iniFile.writeIni("TASKINFO", "serial", "0");
                iniFile.writeIni("TASKINFO", "language", "zh-cn");
            }
            string lng = iniFile.readIni("TASKINFO", "language");
            if (lng == "")
            {
                lng = "zh-cn";
                iniFile.writeIni("TASKINFO", "language", "zh-cn");
            }

            if(iniFile.readIni("TASKINFO", "mainboard") == "")
            {
                iniFile.writeIni("TASKINFO", "mainboard", "1");
            }

            Language.LoadLanguage(lng);
            return;
        }

        private void InitializeDirectory(string dir)
        {
            if (!Directory.Exists(dir))
            {
                Directory.CreateDirectory(dir);
            }
            return;
        }

        /// <summary>
        /// The request body sends the typed code as id and the comma-joined list from
        /// GetAllMacAddress as mac, which is "unknown" if the adapter query failed.
        /// </summary>
        private void ButtonBindCode_Click(object sender, System.EventArgs e)
        {
            string machineCode = this.TextBoxMachineCode.Text;
            Dictionary<string, string> param = new Dictionary<string, string>
            {
                {"id", machineCode},
                {"mac", GetAllMacAddress()}
            };
            Dictionary<string, string> headers = new Dictionary<string, string>
            {
                {"token", JWTHelper.encode(machineCode) }
            };
            try
            {
                string result = HttpHelper.HttpPost(bindCodeurl, HttpHelper.ParseToString(param), headers);
                if (result != "")
                {
                    JObject obj = JObject.Parse(result);
                    // Only the string "0" counts as success; a reply without a code field throws
                    // here and is reported through the catch below.
                    if (obj["code"].ToString() == "0")
                    {
                        // Program.Main checks whether this file exists on later starts to skip the
                        // login form; the file holds the typed code encrypted by
                        // DESHelper.EncryptDES.
                        File.WriteAllText(machineFile, DESHelper.EncryptDES(this.TextBoxMachineCode.Text, "CHANGEME"));

                        RennoDorForm mainForm = new RennoDorForm();
                        this.Hide();
                        // ShowDialog blocks until the main form closes; only then is this hidden
                        // login form disposed.
                        mainForm.ShowDialog();
                        this.Dispose();
                    }
                    else
                    {
                        labelMessage.Text = obj["msg"].ToString();
                    }
                }
            }
            catch
            {
                MessageBox.Show(Language.dicLanguage["error_msg_connect_error"]);
            }
        }

        /// <summary>
        /// Joins the MAC address of each WMI adapter configuration that has both a MAC address and
        /// a description, skipping descriptions that contain miniport or virtual in any case.
        /// Example: 00:11:22:33:44:55 and 66:77:88:99:AA:BB give
        /// "00-11-22-33-44-55,66-77-88-99-AA-BB". No matching adapter gives an empty string, and a
        /// WMI failure gives "unknown".
        /// </summary>
        public static string GetAllMacAddress()
        {
            try
            {
                var mac = "";
                ManagementClass mc = new ManagementClass("Win32_NetworkAdapterConfiguration");
                ManagementObjectCollection moc = mc.GetInstances();
                foreach (ManagementObject mo in moc)
                {
                    if (mo["MacAddress"] != null && mo["Description"] != null)
                    {
                        string des = mo["Description"].ToString().ToLower();
                        if (!des.Contains("miniport") && !des.Contains("virtual"))
                        {
                            mac += mo["MacAddress"].ToString() + ",";
                        }
                    }
                }
                return mac.Trim(',').Replace(':', '-');
            }
            catch
            {
                return "unknown";
            }
            
           
        }

        // 获取主网卡mac
        public static string GetMainMacAddress()
        {
            try
            {
                // Prefers the first wired-looking adapter, one whose description has a listed
                // wired keyword and none of the wireless or virtual ones. macTemp keeps that first
                // wired match, and macAll keeps the first other adapter, since the continue keeps
                // wired matches out of macAll.
                var mac = "";
                var macTemp = "";
                var macAll = "";
                ManagementClass mc = new ManagementClass("Win32_NetworkAdapterConfiguration");
                ManagementObjectCollection moc = mc.GetInstances();
                foreach (ManagementObject mo in moc)
                {
                    if (mo["MacAddress"] != null && mo["Description"] != null)
                    {
                        string des = "";
                        try
                        {
                            des = mo["Description"].ToString().ToLower();
                        }
                        catch
                        {
                            des = "";
                        }
                        
                        mac = mo["MacAddress"].ToString();
                        if (mac != "")
                        {
                            if (des.Contains("controller") || des.Contains("ethernet") || des.Contains("realtek") || des.Contains("gbe"))
                            {
                                if (!des.Contains("wireless") && !des.Contains("wi-fi") && !des.Contains("wifi") && !des.Contains("virtual"))
                                {
                                    if (macTemp == "")
                                    {
                                        macTemp = mac;
                                    }
                                    continue;
                                }
                            }
                            if (macAll == "")
                            {
                                macAll = mac;
                            }
                        }
                    }
                }
                // Example: a wireless adapter listed first fills macAll and a later Ethernet
                // controller fills macTemp, so the Ethernet address is returned. With no adapter
                // at all the result is an empty string.
                if (macTemp != "")
                {
                    mac = macTemp;
                }
                else
                {
                    mac = macAll;
                }
                return mac.Replace(':', '-');
            }
            catch
            {
                return "unknown";
            }
            
        }

        /// <summary>
        /// Reads the .NET interface list rather than WMI. Interfaces whose description contains
        /// family controller go to packmac, and every other interface with an address goes to
        /// wifimac; the last one seen in each group wins. packmac is returned when set, otherwise
        /// wifimac. An exception is shown in a message box, and the result is then an empty string.
        /// </summary>
        public static string GetMacByNetworkInterface()
        {
            var mac = "";
            try
            {
                NetworkInterface[] nics = NetworkInterface.GetAllNetworkInterfaces();
                string family = "Family Controller";
                family = family.ToLower();
                string packmac = ""; // 组合网卡
                string wifimac = ""; // wifi
                string temp = "";
                string des = "";
                foreach (NetworkInterface adapter in nics)
                {
                    try
                    {
                        des = adapter.Description.ToLower();
                    }
                    catch
                    {
                        des = "";
                    }
                    try
                    {
                        // BitConverter.ToString gives upper-case hex pairs joined by dashes, so
                        // bytes 0x00 0x1A 0x2B become "00-1A-2B"; an interface with no address
                        // bytes yields an empty string and is skipped below.
                        temp = BitConverter.ToString(adapter.GetPhysicalAddress().GetAddressBytes());
                    }
                    catch
                    {
                        temp = "";
                    }
                    if(temp != "")
                    {
                        if (des.Contains(family))
                        {
                            packmac = temp;
                        }
                        else
                        {
                            wifimac = temp;
                        }
                    }
                }
                if (packmac != "")
                {
                    mac = packmac;
                }
                else
                {
                    mac = wifimac;
                }
            }
            catch(Exception exp)
            {
                MessageBox.Show(exp.Message);
            }
            return mac;
        }

        private void BindLanguage()
        {
            this.Text = Language.dicLanguage["form_common_title"];
            this.LabelMachineCode.Text = Language.dicLanguage["label_text_machine_code"];
            this.ButtonBindCode.Text = Language.dicLanguage["button_text_bind_code"];
        }

        private void Login_Load(object sender, EventArgs e)
        {
            //读语言包
            this.BindLanguage();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer-generated layout and event wiring. BindLanguage overwrites the title, label and
        /// button Text values set here on Load, and the constructor clears labelMessage's text.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Login));
            this.LabelMachineCode = new System.Windows.Forms.Label();
            this.TextBoxMachineCode = new System.Windows.Forms.TextBox();
            this.labelMessage = new System.Windows.Forms.Label();
            this.ButtonBindCode = new CCWin.SkinControl.SkinButton();
            this.SuspendLayout();
            // 
            // LabelMachineCode
            // 
            this.LabelMachineCode.AutoSize = true;
            this.LabelMachineCode.Location = new System.Drawing.Point(35, 108);
            this.LabelMachineCode.Name = "LabelMachineCode";
            this.LabelMachineCode.Size = new System.Drawing.Size(72, 27);
            this.LabelMachineCode.TabIndex = 0;
            this.LabelMachineCode.Text = "机器码：";
            this.LabelMachineCode.UseCompatibleTextRendering = true;
            // 
            // TextBoxMachineCode
            // 
            this.TextBoxMachineCode.Location = new System.Drawing.Point(111, 107);
            this.TextBoxMachineCode.Name = "TextBoxMachineCode";
            this.TextBoxMachineCode.Size = new System.Drawing.Size(182, 29);
            this.TextBoxMachineCode.TabIndex = 1;
            // 
            // labelMessage
            // 
            this.labelMessage.ForeColor = System.Drawing.Color.Red;
            this.labelMessage.Location = new System.Drawing.Point(107, 41);
            this.labelMessage.Name = "labelMessage";
            this.labelMessage.Size = new System.Drawing.Size(186, 63);
            this.labelMessage.TabIndex = 3;
            this.labelMessage.Text = "label1";
            // 
            // ButtonBindCode
            // 
            this.ButtonBindCode.BackColor = System.Drawing.Color.Transparent;
            this.ButtonBindCode.BaseColor = System.Drawing.Color.Green;
            this.ButtonBindCode.BorderColor = System.Drawing.Color.Green;
            this.ButtonBindCode.ControlState = CCWin.SkinClass.ControlState.Normal;
            this.ButtonBindCode.DownBack = null;
            this.ButtonBindCode.DownBaseColor = System.Drawing.Color.Green;
            this.ButtonBindCode.ForeColor = System.Drawing.Color.White;
            this.ButtonBindCode.Location = new System.Drawing.Point(111, 166);
            this.ButtonBindCode.MouseBack = null;
            this.ButtonBindCode.MouseBaseColor = System.Drawing.Color.Green;
            this.ButtonBindCode.Name = "ButtonBindCode";
            this.ButtonBindCode.NormlBack = null;
            this.ButtonBindCode.Radius = 5;
            this.ButtonBindCode.RoundStyle = CCWin.SkinClass.RoundStyle.All;
            this.ButtonBindCode.Size = new System.Drawing.Size(182, 45);
            this.ButtonBindCode.TabIndex = 28;
            this.ButtonBindCode.Text = "绑定机器码";
            this.ButtonBindCode.UseVisualStyleBackColor = false;
            this.ButtonBindCode.Click += new System.EventHandler(this.ButtonBindCode_Click);
            // 
            // Login
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(10F, 21F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.FromArgb(83, 83, 83);
            this.ClientSize = new System.Drawing.Size(391, 277);
            this.Controls.Add(this.ButtonBindCode);
            this.Controls.Add(this.labelMessage);
            this.Controls.Add(this.TextBoxMachineCode);
            this.Controls.Add(this.LabelMachineCode);
            this.Font = new System.Drawing.Font("微软雅黑", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.InternalBackColor = System.Drawing.Color.FromArgb(83, 83, 83);
            this.InternalBorderColor = System.Drawing.Color.FromArgb(100, 40, 40, 40);
            this.Margin = new System.Windows.Forms.Padding(5);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "Login";
            this.Radius = 0;
            this.ShadowColor = System.Drawing.Color.Black;
            this.ShadowWidth = 10;
            this.ShowBorder = false;
            this.Text = "RennoDor 打印终端 V1.0";
            this.TitleCenter = false;
            this.TitleColor = System.Drawing.Color.White;
            this.Load += new System.EventHandler(this.Login_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }

    }
