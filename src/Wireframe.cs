/*
 * Shows and prints a grid of rectangle outlines for a works id and a size id, which the caller
 * must set before the form loads. On load it reuses a TIFF already saved under the size id.
 * Otherwise it fetches the canvas layout from a web API, draws the grid with every measurement
 * multiplied by ten, and saves it as an uncompressed 24-bit TIFF. The print button checks the
 * mainboard, then submits the image path with sizes divided back by ten. A three-second timer
 * polls the task until it ends. On success, a second timer closes the success dialog and this form
 * after five seconds.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using System.Drawing.Printing;
using CCWin;
using CCWin.SkinClass;
using CCWin.SkinControl;
using System.IO;
using System.Drawing.Imaging;
using RennoDor.Properties;
using Newtonsoft.Json.Linq;

namespace RennoDor
{
    public partial class Wireframe : CCWin.Skin_Metro
    {
        private static string apiHost = "https://print-service.example/";
        private static string imageDir = "C:/printer/images/";
        /// <summary>
        /// Sent as works_id, but only when no saved image exists for customizeSizeId.
        /// </summary>
        public int worksId;
        /// <summary>
        /// The only key in the saved file name, so different works with the same size id share one
        /// grid image.
        /// </summary>
        public int customizeSizeId;
        /// <summary>
        /// Kept so timerForCloseForm can close the success dialog it shows.
        /// </summary>
        private Success successDlg;
        /// <summary>
        /// Full-size decoded grid. It stays null when loading fails or the service refuses, and
        /// buttonSure_Click then will not print.
        /// </summary>
        private Image loadImg;

        public Wireframe()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Linear search of the installed encoders by exact MIME string. Returns the first match,
        /// or null when none matches.
        /// </summary>
        private ImageCodecInfo GetEncoderInfo(string mimeType)
        {
            // 获取系统已安装的图象编解码器
            ImageCodecInfo[] encoders = ImageCodecInfo.GetImageEncoders();
            // 循环判断当前系统是否安装此 MIME 类型的编解码器
            for (int j = 0; j < encoders.Length; j++)
            {
                // 相等则返回该编解码器信息
                if (encoders[j].MimeType == mimeType)
                {
                    return encoders[j];
                }
            }
            return null;
        }

        /// <summary>
        /// Reads the layout from res["data"], scales lengths by ten into pixels, draws colNum rows
        /// of rowNum outlines on a white canvas of the platform size, and saves it to the path that
        /// Wireframe_Load expects.
        /// </summary>
        private string CreateImage(JObject res)
        {
            // 宽度单位cm
            int platformWidth = Convert.ToInt32(Convert.ToDecimal(res["data"]["platform_width"].ToString()) * 10);
            int platformHeight = Convert.ToInt32(Convert.ToDecimal(res["data"]["platform_height"].ToString()) * 10);
            int realWidth = Convert.ToInt32(Convert.ToDecimal(res["data"]["real_width"].ToString()) * 10);
            int realHeight = Convert.ToInt32(Convert.ToDecimal(res["data"]["real_height"].ToString()) * 10);
            int startX = Convert.ToInt32(Convert.ToDecimal(res["data"]["x_start"].ToString()) * 10);
            int startY = Convert.ToInt32(Convert.ToDecimal(res["data"]["y_start"].ToString()) * 10);
            int rowNum = Convert.ToInt32(res["data"]["row_num"].ToString());
            int colNum = Convert.ToInt32(res["data"]["col_num"].ToString());
            int rowSpace = Convert.ToInt32(Convert.ToDecimal(res["data"]["row_space"].ToString()) * 10);
            int colSpace = Convert.ToInt32(Convert.ToDecimal(res["data"]["col_space"].ToString()) * 10);

            // x_start is measured from the far edge, so the left edge of the grid is the platform
            // width minus rowNum cells, rowNum-1 gaps and that offset. For example, platform 3000,
            // rowNum 2, realWidth 1000, rowSpace 100 and x_start 50 give 3000-2000-100-50 = 850.
            startX = platformWidth - rowNum * realWidth - (rowNum - 1) * rowSpace - startX;
            // Same rule vertically, using colNum cells, colSpace gaps and y_start.
            startY = platformHeight - colNum * realHeight - (colNum - 1) * colSpace - startY;

            System.Drawing.Pen myPen;
            myPen = new System.Drawing.Pen(Color.Black, 5f);

            // This name must match the path built in Wireframe_Load, because that method loads
            // from its own path rather than from the returned one.
            string img_path = imageDir + "wireframe_" + customizeSizeId.ToString() + ".tif";

            using (Bitmap pic = new Bitmap(platformWidth, platformHeight))
            {
                using (Graphics g = Graphics.FromImage(pic))
                {
                    g.Clear(Color.White);
                    for (int i = 1; i <= colNum; i++)
                    {
                        for (int j = 1; j <= rowNum; j++)
                        {
                            // Each step moves one cell plus one gap. With the numbers above, j=2
                            // starts at 850+1100 = 1950. Each outline is 5 pixels smaller than its
                            // cell, matching the 5-pixel pen width.
                            Rectangle rect = new Rectangle(startX + (j - 1) * (realWidth + rowSpace), startY + (i - 1) * (realHeight + colSpace), realWidth - 5, realHeight - 5);
                            g.DrawRectangle(myPen, rect);
                        }
                    }
                }
                myPen.Dispose();
                // At 254 dpi one pixel is 0.1 mm on paper.
                pic.SetResolution(254, 254);

                // Four encoder settings: full quality, no compression, the multi-frame flag and
                // 24-bit colour.
                System.Drawing.Imaging.EncoderParameters ep = new System.Drawing.Imaging.EncoderParameters(4);
                ep.Param[0] = new System.Drawing.Imaging.EncoderParameter(System.Drawing.Imaging.Encoder.Quality, 100L); // 压缩比率
                ep.Param[1] = new System.Drawing.Imaging.EncoderParameter(System.Drawing.Imaging.Encoder.Compression, (long)EncoderValue.CompressionNone); // 压缩方式
                ep.Param[2] = new System.Drawing.Imaging.EncoderParameter(System.Drawing.Imaging.Encoder.SaveFlag, (long)EncoderValue.MultiFrame); // 多页
                ep.Param[3] = new System.Drawing.Imaging.EncoderParameter(System.Drawing.Imaging.Encoder.ColorDepth, 24L); // 颜色模式
                ImageCodecInfo ici = GetEncoderInfo("image/tiff");
                pic.Save(img_path, ici, ep);
            }

            return img_path;
        }

        /// <summary>
        /// Decodes a copy through a stream closed at the end of the using block, so the file is not
        /// locked while the form shows or reprints it.
        /// </summary>
        private Image LoadImage(string path)
        {
            Image image;
            using (FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read))
            using (Image decoded = Image.FromStream(fs))
            {
                // Copying into a new Bitmap keeps the original pixel size, which buttonSure_Click
                // divides by ten for the printer.
                image = new Bitmap(decoded);
            }
            return image;
        }
        /// <summary>
        /// GetThumbnailImage requires an abort callback; returning false never aborts.
        /// </summary>
        private static bool ThumbnailCallback()
        {
            return false;
        }

        public struct PicSize
        {
            public int Width;
            public int Height;
        }   
        
        /// <summary>
        /// Fits orgWidth×orgHeight inside spcWidth×spcHeight and keeps the aspect ratio. Images
        /// that already fit keep their own size.
        /// </summary>
        public static PicSize AdjustSize(int spcWidth, int spcHeight, int orgWidth, int orgHeight)
        {

            PicSize rs = new PicSize();
            // 图片尺寸裁剪：原图像的高宽均小于规定值，则返回原始宽高
            if (orgWidth <= spcWidth && orgHeight <= spcHeight)
            {
                rs.Width = orgWidth;
                rs.Height = orgHeight;
            }
            else
            {
                // 原始的宽高比例
                var w_rate = (float)orgWidth / (float)spcWidth;
                var h_rate = (float)orgHeight / (float)spcHeight;

                // 宽比例大，缩放后的宽刚好等于规定值，返回规定的宽与原始等比例的高
                if (w_rate > h_rate)
                {
                    rs.Width = spcWidth;
                    // The side with the larger overflow becomes the limit. For example, 3000×2000
                    // into 800×800 gives w_rate 3.75 and h_rate 2.5, so the result is
                    // 800×round(2000/3.75) = 800×533.
                    rs.Height = (int)(w_rate >= 1 ? System.Math.Round(orgHeight / w_rate) : System.Math.Round(orgHeight * w_rate)); ;
                }
                else if (w_rate < h_rate)
                {
                    // 高比例大，缩放后的高刚好等于规定值，返回规定的高与原始等比例的宽
                    rs.Height = spcHeight;
                    // Mirror case: for example, 1000×4000 into 800×800 gives h_rate 5, so the
                    // result is 200×800.
                    rs.Width = (int)(h_rate >= 1 ? System.Math.Round(orgWidth / h_rate) : System.Math.Round(orgWidth * h_rate));
                }
                else
                {
                    // Equal ratios scale both sides exactly to the limits, e.g. 1600×1600 into
                    // 800×800.
                    rs.Width = spcWidth;
                    rs.Height = spcHeight;
                }
            }
            return rs;
        }

        /// <summary>
        /// Set on load to the expected TIFF path, even when no image could be produced;
        /// buttonSure_Click sends it to the printer.
        /// </summary>
        protected string imagePath = "";

        /// <summary>
        /// Empty means no print job is being tracked, and StatusCheck then does nothing.
        /// </summary>
        protected string taskId = "";

        //加载画布尺寸和图片信息
        private void Wireframe_Load(object sender, EventArgs e)
        {
            // Replaces the designer's captions with texts from Language.dicLanguage.
            BindLanguage();
            string imgPath = imageDir + "wireframe_" + customizeSizeId.ToString() + ".tif";
            imagePath = imgPath;
            Image.GetThumbnailImageAbort myCallback = new Image.GetThumbnailImageAbort(ThumbnailCallback);
            PicSize i;
            // A saved grid is reused without contacting the service, so a changed layout for the
            // same size id is not redrawn.
            if (System.IO.File.Exists(imgPath))
            {
                loadImg = LoadImage(imgPath);
                // The preview is bounded by 800×800. The 510×510 picture box in Zoom mode scales
                // it down further for display.
                i = AdjustSize(800, 800, loadImg.Width, loadImg.Height);
                pictureBox1.Image = loadImg.GetThumbnailImage(i.Width, i.Height, myCallback, IntPtr.Zero);
                return;
            }
            // 网络请求
            Dictionary<string, string> post_data_one = new Dictionary<string, string>() { { "works_id", this.worksId.ToString() } };
            string restr_one = HttpHelper.HttpGet(apiHost + "api/Works/getWorksCanvasSize", HttpHelper.ParseToString(post_data_one));
            // An empty reply skips drawing, so loadImg stays null and printing cannot start.
            if (restr_one != "")
            {
                JObject res_one = JObject.Parse(restr_one);
                // A works id the service does not know comes back with a non-zero code and no canvas.
                if (res_one["code"].ToString() != "0")
                {
                    return;
                }
                string imgPathSave = CreateImage(res_one);
                // The preview is read back from the saved file through the same path as the cached
                // case.
                loadImg = LoadImage(imgPath);
                i = AdjustSize(800, 800, loadImg.Width, loadImg.Height);
                pictureBox1.Image = loadImg.GetThumbnailImage(i.Width, i.Height, myCallback, IntPtr.Zero);
            }
        }

        /// <summary>
        /// Local time formatted from year down to ten-thousandths of a second, giving 18 digits.
        /// Two calls within the same tenth of a millisecond return the same id.
        /// </summary>
        private string GetTaskId()
        {
            DateTime now = DateTime.Now;
            return string.Format("{0:yyyyMMddHHmmssffff}", now);
        }

        /// <summary>
        /// The close timer must start before ShowDialog, because ShowDialog blocks here until the
        /// dialog closes. Timer ticks still run in the modal message loop.
        /// </summary>
        private void ShowSuccess(string successInfo)
        {
            StaticGlobal.SYSERROR = successInfo;
            timerForCloseForm.Start();
            successDlg = new Success();
            successDlg.ShowDialog();
        }

        /// <summary>
        /// Runs on each timerReprint tick. A SERVER_ERROR result keeps taskId so the next tick
        /// retries. After CheckPrint, code "1" ends tracking and shows success, code "2" ends
        /// tracking silently, and any other code keeps polling.
        /// </summary>
        private void StatusCheck()
        {
            if (taskId != "")
            {
                Dictionary<string, string> res = CommonPrinter.QueryStatus(taskId, RennoDorForm.configs["mainboard"]);
                if (!res.ContainsKey("SERVER_ERROR"))
                {
                    res = CommonPrinter.CheckPrint(res, RennoDorForm.configs["mainboard"]);
                    if (res["code"] == "1")
                    {
                        // Tracking ends before ShowSuccess blocks in its modal dialog; otherwise
                        // ticks during the dialog would poll and could show success again.
                        taskId = "";
                        ChangeSubmitButton(true);
                        timerReprint.Stop();
                        ShowSuccess(Language.dicLanguage["msg_content_wireframe_success"]);
                    }
                    else if (res["code"] == "2")
                    {
                        ChangeSubmitButton(true);
                        taskId = "";
                        timerReprint.Stop();
                    }
                }
            }
        }

        private void buttonSure_Click(object sender, EventArgs e)
        {
            // Disabled first so repeated clicks cannot submit a second job while this one is
            // checked and sent.
            ChangeSubmitButton(false);
            Dictionary<string, string> result = CommonPrinter.CheckStatus(GetTaskId(), RennoDorForm.configs["mainboard"]);
            // Printing starts only when a grid is loaded, the status query succeeds and INFO2 is "0";
            // otherwise the button comes back for another try.
            if (loadImg != null && !result.ContainsKey("SERVER_ERROR") && result["INFO2"].ToString() == "0")
            {
                Dictionary<string, string> printData = new Dictionary<string, string>();
                // The printer receives the local path with backslashes, not image data.
                printData["IMG_URL"] = imagePath.Replace("/", "\\");
                // Integer division by ten reverses the drawing scale and truncates. For example,
                // 3005 pixels become 300.
                printData["WIDTH"] = Convert.ToString(loadImg.Width / 10);
                printData["HEIGHT"] = Convert.ToString(loadImg.Height / 10);
                printData["X_LEFT"] = "0";
                printData["Y_TOP"] = "0";
                // A new id is generated for the job itself, separate from the one used for the
                // status check; StatusCheck polls with this id.
                taskId = GetTaskId();
                try
                {
                    CommonPrinter.Print(taskId, printData, RennoDorForm.configs["mainboard"]);
                    // Polling starts only if Print returned without throwing.
                    timerReprint.Start();
                }
                catch
                {
                    // A failed submission only re-enables the button; taskId keeps the new id, but
                    // no polling starts.
                    ChangeSubmitButton(true);
                }
            }
            else
            {
                ChangeSubmitButton(true);
            }
        }

        private void buttonCancel_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        private void BindLanguage()
        {
            this.Text = Language.dicLanguage["form_wireframe_title"];
            this.buttonSure.Text = Language.dicLanguage["button_text_print_wireframe"];
            this.buttonCancel.Text = Language.dicLanguage["button_text_close_wireframe"];
        }

        /// <summary>
        /// Exceptions from a poll are swallowed, so the timer keeps running and tries again three
        /// seconds later.
        /// </summary>
        private void timerReprint_Tick(object sender, EventArgs e)
        {
            try
            {
                StatusCheck();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Enabled state and colour change together. The re-enabled colour is DodgerBlue, not the
        /// designer's green.
        /// </summary>
        private void ChangeSubmitButton(Boolean enable)
        {
            if (enable)
            {
                buttonSure.Enabled = true;
                buttonSure.BackColor = Color.DodgerBlue;
            }
            else
            {
                buttonSure.Enabled = false;
                buttonSure.BackColor = Color.Gray;
            }
        }

        /// <summary>
        /// Runs five seconds after ShowSuccess starts it. Closing successDlg ends its ShowDialog,
        /// Stop prevents a second tick, and closing this form lets the caller's ShowDialog return.
        /// </summary>
        private void timerForCloseForm_Tick(object sender, EventArgs e)
        {
            if (successDlg != null)
            {
                successDlg.Close();
            }
            timerForCloseForm.Stop();
            this.Close();
        }

        private void Wireframe_FormClosing(object sender, FormClosingEventArgs e)
        {
        }
    }
}
