/*
 * Opens the wireframe print dialog modally from the main form, handing it the works id and size id
 * parsed from two text boxes.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.IO.Ports;
using System.Net.Http;
using WebSocket4Net;
using System.Drawing.Printing;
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

        #endregion

        #region 初始化部分

        #endregion

        private void tabPage2_Click(object sender, EventArgs e)
        {

        }

        private Wireframe wireframeForm;
        private void btnWireframe_Click(object sender, EventArgs e)
        {
            // The finally block always resets wireframeForm to null, so this check only matters
            // while a dialog is showing, and each later click builds a new dialog.
            if (wireframeForm == null)
            {
                wireframeForm = new Wireframe();
                try
                {
                    // int.Parse throws FormatException on empty or non-numeric text, and the catch
                    // swallows it. For example, an empty works id box means the dialog never opens
                    // and the click does nothing visible.
                    wireframeForm.worksId = int.Parse(textBoxWorksId.Text);
                    wireframeForm.customizeSizeId = int.Parse(textBoxCustomizeSize.Text);
                    wireframeForm.ShowDialog();
                }
                catch (FormatException)
                {
                }
                finally
                {
                    wireframeForm = null;
                }
            }
        }
    }
}
