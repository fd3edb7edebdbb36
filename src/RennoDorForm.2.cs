using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.IO.Ports;
using System.Net.Http;
using WebSocket4Net;
using System.Drawing.Printing;
using RennoDor.ys_dll;
using Newtonsoft.Json;
using CCWin;
using Newtonsoft.Json.Linq;
using RennoDor.Properties;
using System.Management;
using JWT;
using JWT.Serializers;
using CCWin.SkinControl;

namespace RennoDor
{
    /// <summary>
    /// 主面板
    /// </summary>
    public partial class RennoDorForm : CCWin.Skin_Metro
    {
        #region 全局加载信息

        object locker = new object(); // 全局互斥锁，用于遇到中断的时候阻塞事件
        Boolean popIsOpen = false; // 小车是否在主板打开

        /// <summary>
        /// 初始化状态
        /// </summary>
        public Boolean InitializationOver = false;

        string imageDir = configs["image_path"];

        #endregion

        #region 初始化部分

        /// <summary>
        /// 初始化主面板
        /// </summary>
        public RennoDorForm()
        {            
            InitializeComponent();
        }

        private void AutoPrint_Load(object sender, EventArgs e)
        {
            // This loop spins on the UI thread until another part of the program sets
            // InitializationOver or fills PrinterInformationBox; neither is updated inside the
            // loop.
            while (true)
            {
                if (InitializationOver)
                {
                    break;
                }
                else if (StaticGlobal.PrinterInformationBox.Length > 0)
                {
                    // Any printer information text is treated as a fatal error, and the
                    // application exits after the message.
                    CCWin.MessageBox.Show(Language.dicLanguage["msg_error_one"] + StaticGlobal.PrinterInformationBox, "", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    Application.Exit();
                    break;
                }
            }
        }

        /// <summary>
        /// 加载主面板
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Form_Load(object sender, EventArgs e)
        {
            if (configs["PQ"] == "1")
            {
                tabControl2.Controls.Add(tabPage0);
            }
            // Expects the login response to hold data.user_info.user_id; if it is absent, loading
            // the form throws.
            StaticGlobal.user_id = StaticGlobal.login_info_all["data"]["user_info"]["user_id"].ToString();
            BindLanguage();
        }

        /// <summary>
        /// 更新语言文字
        /// </summary>
        private void BindLanguage()
        {
            //语言包数据
            Dictionary<string, string> languageData = configs["language"].Equals("cn") ? LrequestData.reqLanguage(Configs.GetLanguageConfig(0)) : LrequestData.reqLanguage(Configs.GetLanguageConfig(1));
            Language.dicLanguage = languageData;
            
            #region 主界面

            this.labelFixTips.Text = Language.dicLanguage["label_fix_text_tip"];
            this.tabControl2.TabPages[0].Text = Language.dicLanguage["tab_text_task"];
            this.tabControl2.TabPages[1].Text = Language.dicLanguage["tab_text_configs"];
            this.tabControl2.TabPages[2].Text = Language.dicLanguage["tab_text_input"];

            #endregion
        }

        #endregion

        private void tabPage2_Click(object sender, EventArgs e)
        {

        }

        private Wireframe wireframeForm;
        private void btnWireframe_Click(object sender, EventArgs e)
        {
            // The field holds only one open dialog at a time; ShowDialog blocks, and the field is
            // reset afterwards so the next click creates a new form.
            if (wireframeForm == null)
            {
                wireframeForm = new Wireframe();
                // int.Parse throws on empty or non-numeric input before the form is shown.
                wireframeForm.worksId = int.Parse(textBoxWorksId.Text);
                wireframeForm.customizeSizeId = int.Parse(textBoxCustomizeSize.Text);
                wireframeForm.ShowDialog();
                wireframeForm = null;
            }
        }
    }
}
