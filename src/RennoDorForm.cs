/*
 * Runs a print terminal window. At startup it reads the local config and the stored machine id,
 * registers with the HTTP API, then keeps a WebSocket session that pushes order queues and print
 * commands. onMessage dispatches server events; a print event turns the downloaded image into a
 * TIFF and hands it to CommonPrinter, after which PrinterStatusTimer polls StatusCheck until the
 * job finishes, is cancelled or needs another copy. Messages sent with an id wait in messages
 * until the server acknowledges them, and ReSendTimer repeats stale ones. Static state, chiefly
 * configs, carries the current order between socket handlers, timers and the serial-port command
 * handler.
 */
using CCWin;
using CCWin.SkinControl;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Diagnostics;
using System.Windows.Forms;
using System.Drawing.Imaging;
using System.Management;
using System.Net;
using System.Net.Security;
using System.Collections;
using WebSocket4Net;
using Newtonsoft.Json.Linq;
using System.Security.Authentication;

namespace RennoDor
{
    public partial class RennoDorForm : Skin_Metro
    {
        /// <summary>
        /// Width and height pair returned by AdjustSize; as a struct it is handed back by value.
        /// </summary>
        public struct PicSize
        {
            public int Width;

            public int Height;
        }

        private AutoSizeFormClass asc = new AutoSizeFormClass();

        /// <summary>
        /// Holds the last pcUpdate message built by SoftwareUpdate just before it is sent.
        /// </summary>
        private string sendMessage = "";

        /// <summary>
        /// The success dialog opened by ShowSuccess, kept so timerForCloseForm_Tick can close it
        /// after its delay.
        /// </summary>
        private Success successDlg;

        /// <summary>
        /// Downloaded source images and the generated TIFF print files share this folder;
        /// DeleteFile prunes it by file creation time.
        /// </summary>
        private static string imageDir = "C:/printer/images/";

        /// <summary>
        /// Target folder for createPhoneImage downloads; RennoDorForm_Shown creates it when absent.
        /// </summary>
        private static string phoneDir = "C:/printer/phone/";

        /// <summary>
        /// Holds the encrypted machine id, relative to the working directory; InitializeMachineCode
        /// reads it and CancelAuth deletes it.
        /// </summary>
        private static string machineFile = "data/machine.bin";

        /// <summary>
        /// Append-only log written through logStreamWriter, which RennoDorForm_Shown opens.
        /// </summary>
        private static string logFile = "data/log.txt";

        /// <summary>
        /// INI file behind iniFile; InitializeData seeds its TASKINFO section when the file is
        /// absent.
        /// </summary>
        private static string configFile = "data/config.ini";

        /// <summary>
        /// The single server connection; WebsocketConnect builds a new one whenever
        /// WebsocketStatusTick finds the current one closed.
        /// </summary>
        private static WebSocket webSocket = null;

        /// <summary>
        /// Fallback endpoint; InitailizeSystem overwrites both host and port with the ws_host
        /// values from the pcInit response.
        /// </summary>
        private static string websocketHost = "ws://ws.printhub.example";

        private static string websocketPort = "9503";

        /// <summary>
        /// Base URL for HTTP calls; endpoint paths are appended directly, so it keeps its trailing
        /// slash.
        /// </summary>
        private static string apiHost = "https://tprint.printhub.example/";

        /// <summary>
        /// Last exception message from download, update or serial handling; it is only stored here,
        /// not displayed.
        /// </summary>
        private static string error = "";

        /// <summary>
        /// Decrypted id from machineFile; it is sent in pcInit, the WebSocket query string, pings,
        /// recoveryPrint, clearHead and pcUpdate.
        /// </summary>
        private static string machineId = "";

        /// <summary>
        /// Persists the TASKINFO values that configs mirrors in memory, so error state and language
        /// survive a restart.
        /// </summary>
        private static IniFile iniFile = new IniFile(configFile);

        /// <summary>
        /// Opened in append mode by RennoDorForm_Shown and closed by skinButtonExit_Click.
        /// </summary>
        private static FileStream logFileStream;

        /// <summary>
        /// Writer over logFileStream with AutoFlush on, so each WriteLogContent line reaches the
        /// file at once.
        /// </summary>
        private static StreamWriter logStreamWriter;

        private Dictionary<string, string> httpResult = new Dictionary<string, string>();

        /// <summary>
        /// In-memory TASKINFO values plus the current order ids (order_id, works_id,
        /// order_queue_id, task_id) and size data from print events. An id of "0" means no active
        /// order, which StatusCheck and buttonSubmitPrint_Click test.
        /// </summary>
        public static Dictionary<string, string> configs = new Dictionary<string, string>();

        /// <summary>
        /// Messages sent with an id, keyed by msg_id, waiting for the server's receivedMessage
        /// acknowledgment; ReSendTimerTick resends entries older than three seconds. Access is
        /// locked because onMessage removes entries while ReSendTimerTick may be walking the
        /// dictionary.
        /// </summary>
        private static Dictionary<string, string> messages = new Dictionary<string, string>();

        /// <summary>
        /// Serial messages awaiting a CMD=03 acknowledgment, keyed by their MSG value;
        /// serialPortWrite always uses key "200", so at most one entry is pending.
        /// </summary>
        private static Dictionary<string, string> serialMsgs = new Dictionary<string, string>();

        /// <summary>
        /// JSON text of the last error reported to the server; an identical error is not sent again
        /// until PrinterCheck clears this on recovery.
        /// </summary>
        private static string lastError = "";

        /// <summary>
        /// Last INK value from serial command 02, so unchanged readings are not forwarded.
        /// </summary>
        private static string lastInk = "";

        /// <summary>
        /// Last CODE from serial command 04; a repeated code is ignored until a different one
        /// arrives.
        /// </summary>
        private static string lastHardwareError = "";

        /// <summary>
        /// Set once pcInit succeeds; timerInitial_Tick keeps retrying until it is true and then
        /// starts the services.
        /// </summary>
        private static bool isInitial = false;

        private static bool isPrinting = false;

        /// <summary>
        /// Retries spent while the printer reports cleaning; timerCheckCleanTimes_Tick gives up
        /// after five resends and resets it.
        /// </summary>
        private static int cleanTimes = 0;

        /// <summary>
        /// Retries spent after a busy print result; timerCheckBusy_Tick gives up after three
        /// resends and resets it.
        /// </summary>
        private static int busyTimes = 0;

        /// <summary>
        /// 1 from the moment a print request goes out until the server's print or noPackage event;
        /// timerSendingPrint_Tick treats a 1 still present after 30 s as a timeout.
        /// </summary>
        public static int sendingPrint = 0;

        /// <summary>
        /// URLs read by index in CheckCode, paired with backs at the same index and with
        /// orderQueueTable rows.
        /// </summary>
        private ArrayList imgs = new ArrayList();

        private ArrayList backs = new ArrayList();

        /// <summary>
        /// MAC list bound to this machine, from pcInit's bind_pc_mac; CheckMacAddress looks for a
        /// local adapter's MAC inside it.
        /// </summary>
        private static string macAddress = "";

        /// <summary>
        /// Time of the last DeleteFile run; timerDeleteImages_Tick measures the gap from it.
        /// </summary>
        public static DateTime deleteTime;

        /// <summary>
        /// Preview images keyed by order_queue_id for pictureBox1. ShowQueueList stores thumbnails
        /// bounded to 800×800 here, and the selection handler loads the full file for keys still
        /// missing.
        /// </summary>
        public static Dictionary<string, Image> bigImageList = new Dictionary<string, Image>();

        /// <summary>
        /// Image URL per order_queue_id, used to reload a preview that is not in bigImageList.
        /// </summary>
        public static Dictionary<string, string> worksImages = new Dictionary<string, string>();

        /// <summary>
        /// Size of the first queue image loaded; ShowQueueList falls back to 280×380 when no image
        /// loaded.
        /// </summary>
        public static int commonImgWidth = 0;

        public static int commonImgHeight = 0;

        /// <summary>
        /// One row per queue entry in the same order as listViewQueueList items, so
        /// selectQueueIndex indexes both.
        /// </summary>
        private DataTable orderQueueTable = new DataTable();

        /// <summary>
        /// Index of the selected queue row, or -1 when nothing is selected.
        /// </summary>
        private int selectQueueIndex = -1;

        private static string printType = "0";

        /// <summary>
        /// Printer path of the last accepted TIFF; MultiPrint sends it again for further copies.
        /// </summary>
        private static string printImageUrl = "";

        /// <summary>
        /// Print size from the last print event, reused unchanged by MultiPrint.
        /// </summary>
        private static string globalPrintWidth = "";

        private static string globalPrintHeight = "";

        /// <summary>
        /// Layout mode from pcInit and each print event; values 4, 6 and 8 change how size and
        /// offsets are sent and how queue rows are labelled.
        /// </summary>
        private static int globalUsedApplets = 0;

        /// <summary>
        /// Taken from mode 8 print events; any value other than "0" makes MultiPrint send zero
        /// offsets.
        /// </summary>
        private static string globalCustomizeSizeId = "0";

        /// <summary>
        /// Copies chosen in the SurePrint dialog; StatusCheck compares printedCopies + 1 against
        /// it.
        /// </summary>
        private static int copies = 1;

        /// <summary>
        /// Copies already done; skinButtonPrint_Click loads it from the queue row and StatusCheck
        /// raises it per finished copy.
        /// </summary>
        private static int printedCopies = 0;

        /// <summary>
        /// Keeps PrinterStatusTimerTick from starting StatusCheck while an earlier call is still
        /// running.
        /// </summary>
        public static bool isChecking = false;

        /// <summary>
        /// Assembly version, sent as pc_version and shown in the window title.
        /// </summary>
        private static string softVersion = "";

        /// <summary>
        /// Six-character ink flag string last sent by ReportInk; only a changed string is sent
        /// again.
        /// </summary>
        private static string inkInfo = "";

        /// <summary>
        /// 1 when pcInit reports a package plan; it shows the quota panel in BindLanguage and
        /// enables DecrPackage.
        /// </summary>
        private int isPackage;

        private int allQuota;

        private int remainQuota;

        private int usedQuota;

        private string edition = "";

        /// <summary>
        /// "unlimited" makes the quota labels show the unlimited text and keeps DecrPackage from
        /// lowering remainQuota; the mark also picks the label_text_ language key in TransEdition.
        /// </summary>
        private string editionMark = "";

        private string expireTime = "";

        /// <summary>
        /// Codes from pcInit, passed to the ShowMinCode dialog when the machine code label is
        /// clicked.
        /// </summary>
        private string minCode = "";

        private string partnerMinCode = "";

        /// <summary>
        /// Small images for listViewQueueList keyed by order_queue_id, displayed at 80×80.
        /// </summary>
        private ImageList imageList = new ImageList();

        private IContainer components;
        /// <summary>
        /// Every 5 s: reconnects when the socket is in the Closed state.
        /// </summary>
        private Timer WebsocketStatus;

        /// <summary>
        /// Every 10 s: keep-alive ping to the server.
        /// </summary>
        private Timer PingTimer;

        /// <summary>
        /// TakingMaterialTimer, InputGoodsTimer and InputedGoodsTimer form a chain of 1 s
        /// one-shots, each starting the next.
        /// </summary>
        private Timer TakingMaterialTimer;

        private Timer InputGoodsTimer;

        private Timer InputedGoodsTimer;

        /// <summary>
        /// One-shot 1 s after StartService; runs PrinterCheck with the OK message enabled.
        /// </summary>
        private Timer SelfCheckTimer;

        /// <summary>
        /// Every 15 s: PrinterCheck without the OK message.
        /// </summary>
        private Timer CheckPrinterTimer;

        /// <summary>
        /// 3 s one-shot that runs TakedGoods.
        /// </summary>
        private Timer TakedGoodsTimer;

        /// <summary>
        /// Every 3 s while a job prints: StatusCheck. Started after an accepted print and stopped
        /// on finish, cancel, or before a further copy.
        /// </summary>
        private Timer PrinterStatusTimer;

        /// <summary>
        /// Every 5 s: pass over messages awaiting acknowledgment.
        /// </summary>
        private Timer ReSendTimer;

        private NotifyIcon notifyIcon1;

        private ContextMenuStrip contextMenuStripTaskMenu;

        private ToolStripMenuItem ToolStripMenuItemShowWindow;

        private ToolStripMenuItem ToolStripMenuItemHideWindow;

        private ToolStripMenuItem ToolStripMenuItemExit;

        /// <summary>
        /// Log view; ShowAndLog and ShowOnly append rows of time and text and scroll to the newest.
        /// </summary>
        private ListView MessageList;

        private Label labelForProductImage;

        private ContextMenuStrip contextMenuStripCleanLog;

        private ToolStripMenuItem ToolStripMenuItemClearLog;

        /// <summary>
        /// Hourly; prunes imageDir, but only after at least two whole days since the last prune.
        /// </summary>
        private Timer timerDeleteImages;

        /// <summary>
        /// Runs at 115200 baud; incoming data is handled in serialPort1_DataReceived.
        /// </summary>
        private System.IO.Ports.SerialPort serialPort1;

        /// <summary>
        /// 1.5 s one-shot that resends the pending serial message once.
        /// </summary>
        private Timer LoopSendTimer;

        private ContextMenuStrip contextMenuStripOrderQueue;

        private ToolStripMenuItem toolStripMenuItemCancelSingle;

        private ToolStripMenuItem ToolStripMenuItemCancelAll;

        private Label LabelShowStatus;

        /// <summary>
        /// Every 10 s while offline: retries InitailizeSystem.
        /// </summary>
        private Timer timerInitial;

        private Timer timerCheckCommand;

        /// <summary>
        /// 10 s delay before resending prePrint after a busy printer.
        /// </summary>
        private Timer timerCheckBusy;

        /// <summary>
        /// 20 s delay before resending prePrint while the printer cleans its head.
        /// </summary>
        private Timer timerCheckCleanTimes;

        /// <summary>
        /// Closes the success dialog after 10 s.
        /// </summary>
        private Timer timerForCloseForm;

        /// <summary>
        /// 30 s watchdog for a print request that got no print event back.
        /// </summary>
        private Timer timerSendingPrint;

        private SkinButton skinButtonAbout;

        private SkinButton skinButtonLanguage;

        private SkinButton skinButtonExit;

        private SkinButton buttonSubmitPrint;

        /// <summary>
        /// Queue view whose rows line up with orderQueueTable; its columns are picture, id, goods
        /// or size, copies, printed and time.
        /// </summary>
        private ListView listViewQueueList;

        private SkinPanel skinPanel1;

        private SkinButton skinButtonPrinterStatus;

        private Label LabelMachineCode;

        private SkinButton skinButtonServerStatus;

        private PictureBox pictureBox1;

        private SkinPanel panelEdition;

        private Label labelQuotaAll;

        private Label labelForQuotaAll;

        private Label labelUsed;

        private Label labelForUsed;

        private Label labelForExpireTime;

        private Label labelRemain;

        private Label labelForRemain;

        private Label labelEdition;

        /// <summary>
        /// Every 45 s during head cleaning: checks whether cleaning has ended.
        /// </summary>
        private Timer timerClearHead;

        /// <summary>
        /// Every 15 min: ink report.
        /// </summary>
        private Timer timerForInkInfo;

        private SkinButton skinButtonClearAll;

        private SkinButton skinButtonClearSelected;

        private TextBox textBoxWorksId;

        private TextBox textBoxCustomizeSize;

        private SkinButton btnWireframe;

        /// <summary>
        /// Raises the per-host HTTP connection limit to 512 and accepts a server certificate only
        /// when validation found no SSL policy errors, then reads the assembly version before the
        /// controls are built.
        /// </summary>
        public RennoDorForm()
        {
            ServicePointManager.DefaultConnectionLimit = 512;
            ServicePointManager.ServerCertificateValidationCallback += (sender, certificate, chain, errors) => errors == SslPolicyErrors.None;
            RennoDorForm.softVersion = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString();
            InitializeComponent();
        }

        /// <summary>
        /// Whole seconds since the Unix epoch in UTC, as text. GetMsgId embeds it and
        /// ReSendTimerTick parses it back to judge a message's age.
        /// </summary>
        public string GetTimeStamp()
        {
            return Convert.ToInt64((DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, 0)).TotalSeconds).ToString();
        }

        /// <summary>
        /// Must run before InitailizeSystem and WebsocketConnect, which send machineId.
        /// DESHelper.DecryptDES turns the stored text of machineFile into the id shown on the
        /// label; File.ReadAllText throws when the file is absent.
        /// </summary>
        private void InitializeMachineCode()
        {
            RennoDorForm.machineId = DESHelper.DecryptDES(File.ReadAllText(RennoDorForm.machineFile), "CHANGEME");
            LabelMachineCode.Text = RennoDorForm.machineId;
        }

        /// <summary>
        /// Fills configs from the INI file. A missing file gets every TASKINFO default written
        /// first; language, print_width, support_copy and mainboard are then written with defaults
        /// when they read back empty, so older files gain them too. The remaining keys are copied
        /// exactly as readIni returns them.
        /// </summary>
        private void InitializeData()
        {
            // Only a missing config file gets the full set of defaults; existing files are patched
            // key by key below.
            if (!File.Exists(RennoDorForm.configFile))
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
                iniFile.writeIni("TASKINFO", "print_width", "280");
            }
            string language = iniFile.readIni("TASKINFO", "language");
            if (language == "")
            {
                language = "zh-cn";
                iniFile.writeIni("TASKINFO", "language", "zh-cn");
            }
            string printWidth = iniFile.readIni("TASKINFO", "print_width");
            if (printWidth == "")
            {
                printWidth = "280";
                iniFile.writeIni("TASKINFO", "print_width", "280");
            }
            string supportCopy = iniFile.readIni("TASKINFO", "support_copy");
            if (supportCopy == "")
            {
                supportCopy = "0";
                iniFile.writeIni("TASKINFO", "support_copy", "0");
            }
            string mainboard = iniFile.readIni("TASKINFO", "mainboard");
            if (mainboard == "")
            {
                mainboard = "1";
                iniFile.writeIni("TASKINFO", "mainboard", "1");
            }
            // mainboard goes with every CommonPrinter call, and "0" ids mean no current order.
            RennoDorForm.configs["order_id"] = iniFile.readIni("TASKINFO", "order_id");
            RennoDorForm.configs["task_id"] = iniFile.readIni("TASKINFO", "task_id");
            RennoDorForm.configs["works_id"] = iniFile.readIni("TASKINFO", "works_id");
            RennoDorForm.configs["order_queue_id"] = iniFile.readIni("TASKINFO", "order_queue_id");
            RennoDorForm.configs["size"] = iniFile.readIni("TASKINFO", "size");
            RennoDorForm.configs["error"] = iniFile.readIni("TASKINFO", "error");
            RennoDorForm.configs["virtual"] = iniFile.readIni("TASKINFO", "virtual");
            RennoDorForm.configs["serial"] = iniFile.readIni("TASKINFO", "serial");
            RennoDorForm.configs["language"] = language;
            RennoDorForm.configs["print_width"] = printWidth;
            RennoDorForm.configs["support_copy"] = supportCopy;
            RennoDorForm.configs["mainboard"] = mainboard;
        }

        /// <summary>
        /// Resets the current order to the "0" marker; StatusCheck returns early on task_id "0" and
        /// buttonSubmitPrint_Click refuses order_queue_id "0".
        /// </summary>
        private void InitializeOrderData()
        {
            RennoDorForm.configs["task_id"] = "0";
            RennoDorForm.configs["order_id"] = "0";
            RennoDorForm.configs["works_id"] = "0";
            RennoDorForm.configs["order_queue_id"] = "0";
        }

        /// <summary>
        /// Column names match the keys ShowQueueList copies from each queue entry and the ones read
        /// back by row index in InputedGoods, ClearSelectedItem and skinButtonPrint_Click.
        /// </summary>
        private void InitializeDataTable()
        {
            orderQueueTable.Columns.Add("order_id");
            orderQueueTable.Columns.Add("order_queue_id");
            orderQueueTable.Columns.Add("works_id");
            orderQueueTable.Columns.Add("copies");
            orderQueueTable.Columns.Add("printed_copies");
            orderQueueTable.Columns.Add("customize_size_id");
        }

        /// <summary>
        /// Creates the folder only when absent; Directory.CreateDirectory also builds any missing
        /// parent folders.
        /// </summary>
        private void InitializeDirectory(string dir)
        {
            if (!Directory.Exists(dir))
            {
                Directory.CreateDirectory(dir);
            }
        }

        private void InitializeLog()
        {
            if (!File.Exists(RennoDorForm.logFile))
            {
                File.WriteAllText(RennoDorForm.logFile, "");
            }
        }

        /// <summary>
        /// Registers with the API through pcInit. On code "0" it takes the WebSocket endpoint, plan
        /// and quota figures, mini-codes, bound MAC list and layout mode from the response. An
        /// empty response or another code starts timerInitial, whose tick calls this again every 10
        /// s. When no local IP-enabled adapter's MAC occurs in the bound list, a warning is shown
        /// and Application.Exit is requested.
        /// </summary>
        private void InitailizeSystem()
        {
            Dictionary<string, string> param = new Dictionary<string, string>
            {
                { "id", RennoDorForm.machineId },
                { "pc_version", RennoDorForm.softVersion }
            };
            string response = HttpHelper.HttpPost(RennoDorForm.apiHost + "api/machine/pcInit", HttpHelper.ParseToString(param));
            if (response != "")
            {
                JObject result = JObject.Parse(response);
                if (result["code"].ToString() == "0")
                {
                    // The server's ws_host replaces the built-in endpoint, so WebsocketConnect has
                    // to run after this succeeds.
                    RennoDorForm.websocketHost = "ws://" + result["data"]["ws_host"]["host"].ToString();
                    RennoDorForm.websocketPort = result["data"]["ws_host"]["port"].ToString();
                    this.edition = result["data"]["edition"].ToString();
                    this.editionMark = result["data"]["mark"].ToString();
                    this.expireTime = result["data"]["expire_time"].ToString();
                    this.isPackage = Convert.ToInt32(result["data"]["is_package"].ToString());
                    this.allQuota = Convert.ToInt32(result["data"]["all_quota"].ToString());
                    this.usedQuota = Convert.ToInt32(result["data"]["used_quota"].ToString());
                    this.remainQuota = Convert.ToInt32(result["data"]["remain_quota"].ToString());
                    this.minCode = result["data"]["min_code"].ToString();
                    this.partnerMinCode = result["data"]["partner_min_code"].ToString();
                    RennoDorForm.macAddress = result["data"]["bind_pc_mac"].ToString();
                    RennoDorForm.globalUsedApplets = Convert.ToInt32(result["data"]["used_applets"].ToString());
                    // Binding check: CheckMacAddress does a substring match of each local MAC
                    // against the bound list.
                    if (!RennoDorForm.CheckMacAddress(RennoDorForm.macAddress))
                    {
                        MessageBox.Show(Language.dicLanguage["msg_content_unauthorized"], Language.dicLanguage["form_common_title"], MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                        Application.Exit();
                    }
                    RennoDorForm.isInitial = true;
                }
                else
                {
                    timerInitial.Start();
                }
            }
            else
            {
                timerInitial.Start();
            }
        }

        /// <summary>
        /// Opens a new connection identified by machine id and the preferred local MAC in the query
        /// string, and wires the open, close and message handlers. Construction or open failures
        /// are logged in yellow rather than thrown; WebsocketStatusTick tries again on its next
        /// tick.
        /// </summary>
        private void WebsocketConnect()
        {
            string mainMacAddress = GetMainMacAddress();
            try
            {
                webSocket = new WebSocket(websocketHost + ":" + websocketPort + "/?client=printer&machine=" + machineId + "&mac=" + mainMacAddress, "", null, null, "", "", WebSocketVersion.None, null, SslProtocols.None, 0);
                webSocket.Opened += onOpen;
                webSocket.Closed += onClose;
                webSocket.MessageReceived += onMessage;
                webSocket.Open();
            }
            catch (Exception ex)
            {
                InvokeShowAndLog(Language.dicLanguage["error_main_socket_exception"] + ex.Message, Color.Yellow);
            }
        }

        /// <summary>
        /// Runs only after a successful pcInit, from RennoDorForm_Shown or timerInitial_Tick,
        /// because the connection uses the host pcInit supplied. The timers started here drive
        /// reconnects, pings, the one-off self-check, periodic printer checks and resends.
        /// </summary>
        private void StartService()
        {
            WebsocketConnect();
            WebsocketStatus.Start();
            PingTimer.Start();
            SelfCheckTimer.Start();
            CheckPrinterTimer.Start();
            ReSendTimer.Start();
        }

        /// <summary>
        /// Turns the server indicator green and sends recoveryPrint with the machine id as an
        /// acknowledged message, so it is repeated until the server confirms it.
        /// </summary>
        private void onOpen(object sender, EventArgs e)
        {
            ChangeServerStatusColor(Color.Green);
            JObject obj = new JObject
            {
                ["machine_id"] = machineId
            };
            SendMsg("recoveryPrint", obj, withId: true);
        }

        /// <summary>
        /// Only the indicator changes here; WebsocketStatusTick notices the Closed state and
        /// reconnects.
        /// </summary>
        private void onClose(object sender, EventArgs e)
        {
            ChangeServerStatusColor(Color.Red);
        }

        /// <summary>
        /// Tags the message MSG=200, records it in serialMsgs, writes it as one line and starts
        /// LoopSendTimer. If no CMD=03 reply with MSG 200 removes the entry within 1.5 s,
        /// LoopSendTimer_Tick writes it once more. A write failure shows a serial-port error box,
        /// yet the retry timer still starts.
        /// </summary>
        private void serialPortWrite(Dictionary<string, string> serialParam)
        {
            string msgKey = "200";
            serialParam["MSG"] = msgKey;
            string data = HttpHelper.ParseToString(serialParam);
            RennoDorForm.serialMsgs[msgKey] = data;
            try
            {
                serialPort1.WriteLine(data);
            }
            catch
            {
                MessageBox.Show("串口COM1发送数据出错，请检查.", "串口故障提醒");
            }
            LoopSendTimer.Start();
        }

        /// <summary>
        /// Same write without the resend bookkeeping; SendSetting and button1_Click_1 use it for
        /// CMD=00 settings.
        /// </summary>
        private void serialPortWriteNoResponse(Dictionary<string, string> serialParam)
        {
            string data = HttpHelper.ParseToString(serialParam);
            try
            {
                serialPort1.WriteLine(data);
            }
            catch
            {
                MessageBox.Show("串口COM1发送数据出错，请检查.", "串口故障提醒");
            }
        }

        /// <summary>
        /// Parses each server frame as an event name and a data object. Any data carrying
        /// serv_msg_id is acknowledged first with receivedMessage, before dispatch, so the server
        /// gets the ack even when handling fails later. UI work is marshalled through Invoke. Any
        /// exception, including malformed JSON or a missing field, is swallowed by the outer catch,
        /// so such a frame is dropped without a trace.
        /// </summary>
        private void onMessage(object sender, MessageReceivedEventArgs e)
        {
            try
            {
                JObject res = JObject.Parse(e.Message);
                JObject reply = new JObject();
                if (res["data"] is JObject && ((JObject)res["data"]).Property("serv_msg_id") != null)
                {
                    reply["serv_msg_id"] = res["data"]["serv_msg_id"].ToString();
                    SendMsg("receivedMessage", reply);
                    // Fresh object so the ack field does not carry into the event's own reply.
                    reply = new JObject();
                }
                string softwareUrl;
                string msgInfo = "";
                string downloadPic = "";
                string softwareVersion;
                bool downloaded;
                switch (res["event"].ToString())
                {
                    case "receivedMessage":
                        // Server acknowledgment for a message sent with an id; removing it stops
                        // ReSendTimerTick from repeating it.
                        lock (messages) messages.Remove(res["data"]["msg_id"].ToString());
                        break;
                    case "pcUpdate":
                        softwareVersion = res["data"]["version"].ToString();
                        softwareUrl = res["data"]["url"].ToString();
                        // SoftwareUpdate writes to the log list, so it runs through Invoke, which
                        // blocks this handler until the update ends; a successful update ends by
                        // restarting the process.
                        Invoke(new EventHandler(delegate
                        {
                            SoftwareUpdate(softwareUrl, softwareVersion);
                        }));
                        break;
                    case "create":
                        downloadPic = res["data"]["image"].ToString();
                        msgInfo = "[" + Language.dicLanguage["msg_flag_create_picture"] + "]:" + Language.dicLanguage["msg_content_picture_url"] + downloadPic;
                        InvokeShowAndLog(msgInfo, Color.Black);
                        // Downloads into imageDir and answers download with code 0 or 1 for this
                        // works_id.
                        downloaded = DownloadImage(downloadPic);
                        reply["code"] = downloaded ? 0 : 1;
                        reply["msg"] = downloaded ? "图片下载完成" : "图片下载失败";
                        reply["works_id"] = res["data"]["works_id"].ToString();
                        SendMsg("download", reply);
                        break;
                    // Same as create but the reply goes out on the repeatCreate event.
                    case "repeatCreate":
                        downloadPic = res["data"]["image"].ToString();
                        msgInfo = "[" + Language.dicLanguage["msg_flag_create_picture"] + "]:" + Language.dicLanguage["msg_content_picture_url"] + downloadPic;
                        InvokeShowAndLog(msgInfo, Color.Black);
                        downloaded = DownloadImage(downloadPic);
                        reply["code"] = downloaded ? 0 : 1;
                        reply["msg"] = downloaded ? Language.dicLanguage["msg_content_download_success"] : "图片下载失败";
                        reply["works_id"] = res["data"]["works_id"].ToString();
                        SendMsg("repeatCreate", reply);
                        break;
                    case "outputMaterial":
                        msgInfo = "[" + Language.dicLanguage["msg_flag_new_order"] + "]:" + Language.dicLanguage["msg_content_received_order"] + res["data"]["order_queue_id"].ToString() + Language.dicLanguage["msg_content_place_material"];
                        InvokeShowAndLog(msgInfo, Color.Black);
                        break;
                    // Only logs the order and answers prePrint with type and code "0" as an
                    // acknowledged message.
                    case "prePrint":
                        {
                            try
                            {
                                msgInfo = "[" + Language.dicLanguage["msg_flag_waiting_print"] + "]:" + Language.dicLanguage["msg_content_order_no"] + res["data"]["order_id"].ToString();
                                InvokeWriteLog(msgInfo, Color.Black);
                                reply["type"] = "0";
                                reply["code"] = "0";
                                SendMsg("prePrint", reply, withId: true);
                            }
                            catch (Exception ex)
                            {
                                Invoke(new EventHandler(delegate
                                {
                                    ChangeSubmitButton(enable: true);
                                }));
                                msgInfo = "[终端异常]:预备打印故障：" + ex.Message;
                                InvokeShowAndLog(msgInfo, Color.Black);
                            }
                            break;
                        }
                    // Main print path: stops the print watchdog, checks printer state with
                    // CommonPrinter.CheckStatus, prepares a TIFF, sends it to the printer and
                    // reports the outcome. Failures mostly re-enable the print button; a
                    // successful start hands over to PrinterStatusTimer, while busy or cleaning
                    // results leave the button locked while a retry timer runs.
                    case "print":
                        {
                            msgInfo = "[" + Language.dicLanguage["msg_flag_print_picture"] + "]:" + Language.dicLanguage["msg_content_order_no"] + res["data"]["order_queue_id"].ToString();
                            InvokeShowAndLog(msgInfo, Color.Black);
                            // The awaited print event has arrived, so timerSendingPrint must not
                            // report a timeout.
                            sendingPrint = 0;
                            Invoke(new EventHandler(delegate
                            {
                                timerSendingPrint.Stop();
                            }));
                            // Kept so MultiPrint can send the same size for later copies.
                            printType = res["data"]["print_type"].ToString();
                            globalPrintWidth = res["data"]["print_width"].ToString();
                            globalPrintHeight = res["data"]["print_height"].ToString();
                            // print_type "1" stores the order ids and size in configs right away,
                            // before the printer is checked.
                            if (res["data"]["print_type"].ToString() == "1")
                            {
                                isPrinting = true;
                                configs["order_id"] = res["data"]["order_id"].ToString();
                                configs["works_id"] = res["data"]["works_id"].ToString();
                                configs["order_queue_id"] = res["data"]["order_queue_id"].ToString();
                                configs["size"] = res["data"]["size"].ToString();
                                configs["size_code"] = res["data"]["size_code"].ToString();
                            }
                            JObject data = (JObject)res["data"];
                            // INFO2 picks the branch below: "0" ready, "6" cleaning, "3" another
                            // task printing, anything else reported with INFO3. A SERVER_ERROR key
                            // means the status query itself failed.
                            Dictionary<string, string> status = CommonPrinter.CheckStatus(GetTaskId(), RennoDorForm.configs["mainboard"]);
                            if (!status.ContainsKey("SERVER_ERROR"))
                            {
                                if (status["INFO2"].ToString() == "0")
                                {
                                    msgInfo = "[" + Language.dicLanguage["msg_flag_prepare_print"] + "]:" + Language.dicLanguage["msg_content_order_no"] + res["data"]["order_id"].ToString();
                                    InvokeWriteLog(msgInfo, Color.Black);
                                    // A new task id per job; StatusCheck later queries the printer
                                    // with it through configs.
                                    string taskId = GetTaskId();
                                    downloadPic = res["data"]["image"].ToString();
                                    Uri uri = new Uri(downloadPic);
                                    // The file name is the URL-decoded last path segment, the same
                                    // rule DownloadImage uses, so this existence check matches its
                                    // output.
                                    string imageName = System.Web.HttpUtility.UrlDecode(uri.Segments.Last());
                                    if (!File.Exists(RennoDorForm.imageDir + imageName))
                                    {
                                        DownloadImage(downloadPic);
                                    }
                                    int usedApplets = 0;
                                    if (data.Property("used_applets") != null)
                                    {
                                        usedApplets = (int)res["data"]["used_applets"];
                                    }
                                    RennoDorForm.globalUsedApplets = usedApplets;
                                    string tifName = "";
                                    // Mode 4 names the TIFF per queue entry, other modes per work,
                                    // so reprints of one work reuse one file. Example: image a.png
                                    // with works_id 12 gives a_12.tif.
                                    if (usedApplets == 4)
                                    {
                                        tifName = Path.GetFileNameWithoutExtension(imageName) + "_" + res["data"]["order_queue_id"].ToString() + ".tif";
                                    }
                                    else
                                    {
                                        tifName = Path.GetFileNameWithoutExtension(imageName) + "_" + res["data"]["works_id"].ToString() + ".tif";
                                    }
                                    // Conversion runs only when the TIFF is not already on disk.
                                    if (!File.Exists(RennoDorForm.imageDir + tifName))
                                    {
                                        // dpi defaults to 158.75 unless the event carries dpi;
                                        // each converter stamps it as the TIFF resolution.
                                        float dpi = 158.75f;
                                        if (data.Property("dpi") != null)
                                        {
                                            dpi = (float)res["data"]["dpi"];
                                        }
                                        // Mode 4 crops a rounded region; 20 is added to each cover
                                        // size before CreatePhoneImage gets it. Example:
                                        // render_cove_width 600 crops 620 px wide, placed at
                                        // render_left and render_top, which default to 130.
                                        if (usedApplets == 4)
                                        {
                                            int renderCoveWidth = 0;
                                            int renderCoveHeight = 0;
                                            int renderLeft = 130;
                                            int renderTop = 130;
                                            if (data.Property("render_cove_width") != null)
                                            {
                                                renderCoveWidth = (int)res["data"]["render_cove_width"];
                                            }
                                            if (data.Property("render_cove_height") != null)
                                            {
                                                renderCoveHeight = (int)res["data"]["render_cove_height"];
                                            }
                                            if (data.Property("render_left") != null)
                                            {
                                                renderLeft = (int)res["data"]["render_left"];
                                            }
                                            if (data.Property("render_top") != null)
                                            {
                                                renderTop = (int)res["data"]["render_top"];
                                            }
                                            CreatePhoneImage(imageName, tifName, dpi, renderCoveWidth + 20, renderCoveHeight + 20, renderLeft, renderTop);
                                        }
                                        else if (res["data"]["goods_type"].ToString() == "1")
                                        {
                                            ConvertImage(imageName, tifName, dpi);
                                        }
                                        else
                                        {
                                            ConvertTif(imageName, tifName, dpi);
                                        }
                                    }
                                    string printFile = imageDir + tifName;
                                    // Without a print file nothing further is done for this event.
                                    if (!File.Exists(printFile))
                                    {
                                        break;
                                    }
                                    Dictionary<string, string> setting = new Dictionary<string, string>();
                                    // For goods_type other than 1, two settings go out first,
                                    // SC_TYPE 00 then 01, each under its own task id.
                                    if (res["data"]["goods_type"].ToString() != "1")
                                    {
                                        setting = new Dictionary<string, string>
                                    {
                                        { "SPOT_COLOR_EX", "00" },
                                        { "SC_TYPE", "00" },
                                        { "SC_DATA", "00" }
                                    };
                                        CommonPrinter.Set(GetTaskId(), setting, RennoDorForm.configs["mainboard"]);
                                        setting = new Dictionary<string, string>
                                    {
                                        { "SPOT_COLOR_EX", "00" },
                                        { "SC_TYPE", "01" },
                                        { "SC_DATA", "00" }
                                    };
                                        CommonPrinter.Set(GetTaskId(), setting, RennoDorForm.configs["mainboard"]);
                                    }
                                    Dictionary<string, string> printParam = new Dictionary<string, string>();
                                    // CommonPrinter gets a backslash path; the same string is kept
                                    // for MultiPrint.
                                    printParam["IMG_URL"] = printFile.Replace("/", "\\");
                                    printImageUrl = printParam["IMG_URL"];
                                    // Mode 4 swaps width and height because CreatePhoneImage
                                    // rotated the TIFF by 90°. Modes 6, and 8 with a custom size
                                    // id, also pin the image to the top-left with zero offsets.
                                    if (usedApplets == 4)
                                    {
                                        printParam["WIDTH"] = res["data"]["print_height"].ToString();
                                        printParam["HEIGHT"] = res["data"]["print_width"].ToString();
                                    }
                                    else if (usedApplets == 6)
                                    {
                                        printParam["X_LEFT"] = "0";
                                        printParam["Y_TOP"] = "0";
                                        printParam["WIDTH"] = res["data"]["print_width"].ToString();
                                        printParam["HEIGHT"] = res["data"]["print_height"].ToString();
                                    }
                                    else if (usedApplets == 8)
                                    {
                                        globalCustomizeSizeId = res["data"]["customize_size_id"].ToString();
                                        if (res["data"]["customize_size_id"].ToString() != "0")
                                        {
                                            printParam["X_LEFT"] = "0";
                                            printParam["Y_TOP"] = "0";
                                        }
                                        printParam["WIDTH"] = res["data"]["print_width"].ToString();
                                        printParam["HEIGHT"] = res["data"]["print_height"].ToString();
                                    }
                                    else
                                    {
                                        printParam["WIDTH"] = res["data"]["print_width"].ToString();
                                        printParam["HEIGHT"] = res["data"]["print_height"].ToString();
                                    }
                                    Dictionary<string, string> printResult = null;
                                    try
                                    {
                                        printResult = CommonPrinter.Print(taskId, printParam, RennoDorForm.configs["mainboard"]);
                                    }
                                    catch (Exception ex)
                                    {
                                        string msg = Language.dicLanguage["msg_content_input_picture_error"];
                                        if (ex.Message != "")
                                        {
                                            msg = Language.dicLanguage["msg_content_input_picture_error"];
                                        }
                                        JObject errorData = new JObject();
                                        errorData["code"] = 1;
                                        JObject errorMsg = new JObject();
                                        errorMsg["0000"] = msg;
                                        string cleanMsg = cleanString(errorMsg.ToString());
                                        errorData["msg"] = cleanMsg;
                                        // Reported only when different from lastError, and the
                                        // persisted error flag is written only when it is not
                                        // already "1".
                                        if (lastError != errorData.ToString())
                                        {
                                            lastError = errorData.ToString();
                                            SendMsg("error", errorData);
                                            if (RennoDorForm.configs["error"] != "1")
                                            {
                                                RennoDorForm.configs["error"] = "1";
                                                iniFile.writeIni("TASKINFO", "error", "1");
                                            }
                                            msgInfo = "[检查打印机]:" + cleanMsg;
                                            InvokeShowAndLog(msgInfo, Color.Red);
                                        }
                                        Invoke(new EventHandler(delegate
                                        {
                                            ChangeSubmitButton(enable: true);
                                        }));
                                    }
                                    msgInfo = HttpHelper.ParseToString(printResult);
                                    InvokeWriteLog(msgInfo, Color.Black);
                                    try
                                    {
                                        if (!printResult.ContainsKey("SERVER_ERROR"))
                                        {
                                            // ERR_CODE "0", "00" or empty means accepted; "01" or
                                            // "1" means busy and schedules a prePrint retry
                                            // through timerCheckBusy; any other code is reported
                                            // to the server with its DESC.
                                            if (printResult["ERR_CODE"] == "0" || printResult["ERR_CODE"] == "00" || printResult["ERR_CODE"] == "")
                                            {
                                                msgInfo = "[" + Language.dicLanguage["msg_flag_start_print"] + "]" + Language.dicLanguage["msg_content_current_print_picture"] + printFile;
                                                InvokeShowAndLog(msgInfo, Color.Black);
                                                reply["order_id"] = res["data"]["order_id"].ToString();
                                                reply["works_id"] = res["data"]["works_id"].ToString();
                                                reply["order_queue_id"] = res["data"]["order_queue_id"].ToString();
                                                // printing is sent acknowledged, and configs now
                                                // hold the task id that StatusCheck polls.
                                                SendMsg("printing", reply, withId: true);
                                                configs["task_id"] = taskId;
                                                configs["order_id"] = res["data"]["order_id"].ToString();
                                                configs["works_id"] = res["data"]["works_id"].ToString();
                                                configs["order_queue_id"] = res["data"]["order_queue_id"].ToString();
                                                Invoke(new EventHandler(delegate
                                                {
                                                    PrinterStatusTimer.Start();
                                                }));
                                            }
                                            else if (printResult["ERR_CODE"] == "01" || printResult["ERR_CODE"] == "1")
                                            {
                                                Invoke(new EventHandler(delegate
                                                {
                                                    timerCheckBusy.Start();
                                                }));
                                                InvokeShowAndLog("[" + Language.dicLanguage["msg_flag_printer_warning"] + "]" + Language.dicLanguage["msg_content_printer_busy"], Color.Orange);
                                            }
                                            else
                                            {
                                                JObject failData = new JObject();
                                                JObject failMsg = new JObject();
                                                failMsg[printResult["ERR_CODE"]] = printResult["DESC"];
                                                failData["msg"] = failMsg.ToString();
                                                SendMsg("error", failData);
                                                Invoke(new EventHandler(delegate
                                                {
                                                    ChangeSubmitButton(enable: true);
                                                }));
                                                msgInfo = "[" + Language.dicLanguage["msg_flag_return_info"] + "]:[" + printResult["ERR_CODE"] + "] " + printResult["DESC"];
                                                InvokeShowAndLog(msgInfo, Color.Red);
                                            }
                                        }
                                        else
                                        {
                                            JObject sysData = new JObject();
                                            sysData["type"] = "machineError";
                                            sysData["msg"] = Language.dicLanguage["msg_content_print_software_error"];
                                            SendMsg("sysMsg", sysData);
                                            Invoke(new EventHandler(delegate
                                            {
                                                ChangeSubmitButton(enable: true);
                                            }));
                                            msgInfo = "[" + Language.dicLanguage["msg_flag_return_info"] + "]" + Language.dicLanguage["msg_content_print_software_error"];
                                            InvokeShowAndLog(msgInfo, Color.Red);
                                        }
                                        break;
                                    }
                                    catch (Exception ex)
                                    {
                                        if (ex.Message != "")
                                        {
                                            JObject exceptionData = new JObject();
                                            exceptionData["type"] = "machineError";
                                            exceptionData["msg"] = Language.dicLanguage["msg_content_print_software_error"];
                                            SendMsg("sysMsg", exceptionData);
                                            Invoke(new EventHandler(delegate
                                            {
                                                ChangeSubmitButton(enable: true);
                                            }));
                                            msgInfo = "[" + Language.dicLanguage["msg_flag_return_info"] + "]" + Language.dicLanguage["msg_content_print_software_error"];
                                            InvokeShowAndLog(msgInfo, Color.Red);
                                        }
                                        break;
                                    }
                                }
                                // Cleaning: timerCheckCleanTimes asks the server to resend
                                // prePrint after 20 s, up to five times.
                                if (status["INFO2"].ToString() == "6")
                                {
                                    Invoke(new EventHandler(delegate
                                    {
                                        timerCheckCleanTimes.Start();
                                    }));
                                    InvokeShowAndLog("[" + Language.dicLanguage["msg_flag_printer_warning"] + "]" + Language.dicLanguage["msg_content_printer_wash"], Color.Orange);
                                    break;
                                }
                                // Another task holds the printer: the server is told and the
                                // button is released.
                                if (status["INFO2"].ToString() == "3")
                                {
                                    JObject busyData = new JObject();
                                    busyData["type"] = "machineError";
                                    busyData["msg"] = "其他任务正在打印";
                                    SendMsg("sysMsg", busyData);
                                    Invoke(new EventHandler(delegate
                                    {
                                        ChangeSubmitButton(enable: true);
                                    }));
                                    InvokeShowAndLog("[" + Language.dicLanguage["msg_flag_printer_warning"] + "]" + Language.dicLanguage["msg_content_other_task_printing"], Color.Orange);
                                    break;
                                }
                                JObject statusData = new JObject();
                                statusData["type"] = "machineError";
                                statusData["msg"] = status["INFO3"].ToString();
                                SendMsg("sysMsg", statusData);
                                Invoke(new EventHandler(delegate
                                {
                                    ChangeSubmitButton(enable: true);
                                }));
                                InvokeShowAndLog("[" + Language.dicLanguage["msg_flag_printer_warning"] + "]" + status["INFO3"].ToString(), Color.Orange);
                                break;
                            }
                            // Reached when the status query itself failed.
                            JObject queryErrorData = new JObject();
                            queryErrorData["type"] = "machineError";
                            queryErrorData["msg"] = Language.dicLanguage["msg_content_query_status_error"];
                            SendMsg("sysMsg", queryErrorData);
                            Invoke(new EventHandler(delegate
                            {
                                ChangeSubmitButton(enable: true);
                            }));
                            InvokeShowAndLog("[" + Language.dicLanguage["msg_flag_printer_warning"] + "]" + Language.dicLanguage["msg_content_query_status_error"], Color.Orange);
                            break;
                        }
                    case "takedGoods":
                        msgInfo = "[取货完成]:订单号" + res["data"]["order_id"].ToString();
                        InvokeShowAndLog(msgInfo, Color.Black);
                        break;
                    // Rebuilds the queue view from the array, or empties the list when data is
                    // empty or "[]". Through Invoke this runs on the UI thread, including any
                    // image downloads ShowQueueList performs.
                    case "updateQueue":
                        Invoke(new EventHandler(delegate
                        {
                            if (res["data"].ToString() != "" && res["data"].ToString() != "[]")
                            {
                                ShowQueueList((JArray)res["data"]);
                            }
                            else
                            {
                                listViewQueueList.Items.Clear();
                            }
                        }));
                        break;
                    // Authorisation withdrawn: CancelAuth deletes the machine file and ends the
                    // process.
                    case "cancelAuth":
                        msgInfo = "[取消授权]:打印终端授权被取消，请联系服务商处理";
                        InvokeShowAndLog(msgInfo, Color.Red);
                        Invoke(new EventHandler(delegate
                        {
                            CancelAuth();
                        }));
                        break;
                    // The server refused for lack of a package: clears the watchdog, shows the
                    // error and releases the button.
                    case "noPackage":
                        Invoke(new EventHandler(delegate
                        {
                            sendingPrint = 0;
                            timerSendingPrint.Stop();
                            ShowError(Language.dicLanguage["msg_content_no_package"]);
                            ChangeSubmitButton(enable: true);
                        }));
                        break;
                    // Cleaning starts only when INFO2 is "0": the server's HEAD_CLEAN value goes
                    // straight to CommonPrinter.Set, the print button is locked and timerClearHead
                    // watches for the end. Any failure is swallowed.
                    case "clearHead":
                        {
                            msgInfo = "[喷头清洗]:收到后台喷头清洗指令。";
                            InvokeShowAndLog(msgInfo, Color.Black);
                            Invoke(new EventHandler(delegate
                            {
                                try
                                {
                                    Dictionary<string, string> headStatus = CommonPrinter.CheckStatus(GetTaskId(), RennoDorForm.configs["mainboard"]);
                                    if (headStatus["INFO2"].ToString() == "0")
                                    {
                                        msgInfo = "[喷头清洗]:正在清洗中...";
                                        ShowAndLog(msgInfo, Color.Orange);
                                        Dictionary<string, string> cleanSetting = new Dictionary<string, string>();
                                        cleanSetting["HEAD_CLEAN"] = res["data"]["HEAD_CLEAN"].ToString();
                                        CommonPrinter.Set(GetTaskId(), cleanSetting, RennoDorForm.configs["mainboard"]);
                                        ChangeClearHeadButton(enable: false);
                                        timerClearHead.Start();
                                    }
                                    else
                                    {
                                        msgInfo = "[喷头清洗]:打印机正忙，请稍候再进行清洗...";
                                        ShowAndLog(msgInfo, Color.Orange);
                                    }
                                }
                                catch
                                {
                                }
                            }));
                            break;
                        }
                    // Ping replies need no action.
                    case "ping":
                        break;
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Prints the last accepted TIFF again for the next copy, using the size and mode saved by
        /// the print event, under a new task id. Results follow the print event's rules, but
        /// success only stores the task id and restarts PrinterStatusTimer; no printing message is
        /// sent. StatusCheck calls it after raising printedCopies.
        /// </summary>
        private void MultiPrint()
        {
            string msgInfo = "";
            // The {N} placeholder gets the copy number; with printedCopies already raised to 1,
            // the message names copy 2.
            msgInfo = Language.dicLanguage["msg_content_multi_print"].Replace("{N}", (printedCopies + 1).ToString());
            InvokeShowAndLog(msgInfo, Color.Black);
            Dictionary<string, string> printParam = new Dictionary<string, string>();
            printParam["IMG_URL"] = printImageUrl;
            // Same size rules as the print event, with mode 8 deciding on the saved
            // globalCustomizeSizeId.
            if (globalUsedApplets == 4)
            {
                printParam["WIDTH"] = globalPrintHeight;
                printParam["HEIGHT"] = globalPrintWidth;
            }
            else if (globalUsedApplets == 6 || (globalUsedApplets == 8 && globalCustomizeSizeId != "0"))
            {
                printParam["X_LEFT"] = "0";
                printParam["Y_TOP"] = "0";
                printParam["WIDTH"] = globalPrintWidth;
                printParam["HEIGHT"] = globalPrintHeight;
            }
            else
            {
                printParam["WIDTH"] = globalPrintWidth;
                printParam["HEIGHT"] = globalPrintHeight;
            }
            Dictionary<string, string> printResult = null;
            string taskId = GetTaskId();
            try
            {
                printResult = CommonPrinter.Print(taskId, printParam, RennoDorForm.configs["mainboard"]);
            }
            catch (Exception ex)
            {
                string msg = Language.dicLanguage["msg_content_input_picture_error"];
                if (ex.Message != "")
                {
                    msg = Language.dicLanguage["msg_content_input_picture_error"];
                }
                JObject errorData = new JObject();
                errorData["code"] = 1;
                JObject errorMsg = new JObject();
                errorMsg["0000"] = msg;
                string cleanMsg = cleanString(errorMsg.ToString());
                errorData["msg"] = cleanMsg;
                if (lastError != errorData.ToString())
                {
                    lastError = errorData.ToString();
                    SendMsg("error", errorData);
                    if (RennoDorForm.configs["error"] != "1")
                    {
                        RennoDorForm.configs["error"] = "1";
                        iniFile.writeIni("TASKINFO", "error", "1");
                    }
                    msgInfo = "[检查打印机]:" + cleanMsg;
                    InvokeShowAndLog(msgInfo, Color.Red);
                }
                Invoke(new EventHandler(delegate
                {
                    ChangeSubmitButton(enable: true);
                }));
            }
            msgInfo = HttpHelper.ParseToString(printResult);
            InvokeWriteLog(msgInfo, Color.Black);
            try
            {
                if (!printResult.ContainsKey("SERVER_ERROR"))
                {
                    if (printResult["ERR_CODE"] == "0" || printResult["ERR_CODE"] == "00" || printResult["ERR_CODE"] == "")
                    {
                        configs["task_id"] = taskId;
                        Invoke(new EventHandler(delegate
                        {
                            PrinterStatusTimer.Start();
                        }));
                    }
                    else if (printResult["ERR_CODE"] == "01" || printResult["ERR_CODE"] == "1")
                    {
                        Invoke(new EventHandler(delegate
                        {
                            timerCheckBusy.Start();
                        }));
                        InvokeShowAndLog("[" + Language.dicLanguage["msg_flag_printer_warning"] + "]" + Language.dicLanguage["msg_content_printer_busy"], Color.Orange);
                    }
                    else
                    {
                        JObject failData = new JObject();
                        JObject failMsg = new JObject();
                        failMsg[printResult["ERR_CODE"]] = printResult["DESC"];
                        failData["msg"] = failMsg.ToString();
                        SendMsg("error", failData);
                        Invoke(new EventHandler(delegate
                        {
                            ChangeSubmitButton(enable: true);
                        }));
                        msgInfo = "[" + Language.dicLanguage["msg_flag_return_info"] + "]:[" + printResult["ERR_CODE"] + "] " + printResult["DESC"];
                        InvokeShowAndLog(msgInfo, Color.Red);
                    }
                }
                else
                {
                    JObject sysData = new JObject();
                    sysData["type"] = "machineError";
                    sysData["msg"] = Language.dicLanguage["msg_content_print_software_error"];
                    SendMsg("sysMsg", sysData);
                    Invoke(new EventHandler(delegate
                    {
                        ChangeSubmitButton(enable: true);
                    }));
                    msgInfo = "[" + Language.dicLanguage["msg_flag_return_info"] + "]" + Language.dicLanguage["msg_content_print_software_error"];
                    InvokeShowAndLog(msgInfo, Color.Red);
                }
            }
            catch (Exception ex)
            {
                if (ex.Message != "")
                {
                    JObject exceptionData = new JObject();
                    exceptionData["type"] = "machineError";
                    exceptionData["msg"] = Language.dicLanguage["msg_content_print_software_error"];
                    SendMsg("sysMsg", exceptionData);
                    Invoke(new EventHandler(delegate
                    {
                        ChangeSubmitButton(enable: true);
                    }));
                    msgInfo = "[" + Language.dicLanguage["msg_flag_return_info"] + "]" + Language.dicLanguage["msg_content_print_software_error"];
                    InvokeShowAndLog(msgInfo, Color.Red);
                }
            }
        }

        /// <summary>
        /// A socket is rebuilt only in the Closed state, so a connection still opening is left
        /// alone.
        /// </summary>
        private void WebsocketStatusTick(object sender, EventArgs e)
        {
            try
            {
                if (webSocket.State.ToString() == "Closed")
                {
                    WebsocketConnect();
                }
            }
            catch (Exception ex)
            {
                InvokeShowAndLog("[消息异常]：socket连接异常，请检查网络。" + ex.Message, Color.Yellow);
            }
        }

        private string FormatInfo(string info)
        {
            return DateTime.Now.ToString() + " " + info;
        }

        /// <summary>
        /// Adds a time-stamped row to MessageList in the given colour and scrolls to it, without
        /// writing the log file.
        /// </summary>
        private void ShowOnly(string info, Color color)
        {
            ListViewItem listViewItem = new ListViewItem();
            string now = DateTime.Now.ToString();
            listViewItem.SubItems[0].ForeColor = color;
            listViewItem.SubItems[0].Text = now;
            listViewItem.SubItems.Add(info);
            MessageList.Items.Add(listViewItem);
            MessageList.Items[MessageList.Items.Count - 1].EnsureVisible();
        }

        /// <summary>
        /// Same as ShowOnly plus one log line carrying the identical timestamp; it needs the writer
        /// that RennoDorForm_Shown opens.
        /// </summary>
        private void ShowAndLog(string info, Color color)
        {
            ListViewItem listViewItem = new ListViewItem();
            string now = DateTime.Now.ToString();
            listViewItem.SubItems[0].ForeColor = color;
            listViewItem.SubItems[0].Text = now;
            listViewItem.SubItems.Add(info);
            MessageList.Items.Add(listViewItem);
            MessageList.Items[MessageList.Items.Count - 1].EnsureVisible();
            WriteLogContent(now + " " + info);
        }

        private void WriteLog(string info, Color color)
        {
            WriteLogContent(DateTime.Now.ToString() + " " + info);
        }

        /// <summary>
        /// Runs WriteLog on the UI thread and waits for it, so socket and serial handlers can log
        /// in order.
        /// </summary>
        private void InvokeWriteLog(string msgInfo, Color color)
        {
            Invoke(new EventHandler(delegate
            {
                WriteLog(msgInfo, color);
            }));
        }

        /// <summary>
        /// Runs ShowAndLog on the UI thread and waits for it; socket and serial handlers use this
        /// instead of touching MessageList directly.
        /// </summary>
        private void InvokeShowAndLog(string msgInfo, Color color)
        {
            Invoke(new EventHandler(delegate
            {
                ShowAndLog(msgInfo, color);
            }));
        }

        /// <summary>
        /// Writes one line to path with the given FileMode, so Append adds to the file and Create
        /// replaces it.
        /// </summary>
        private void Write(string path, string contentSrt, FileMode fileMode)
        {
            FileStream stream = new FileStream(path, fileMode);
            StreamWriter streamWriter = new StreamWriter(stream);
            streamWriter.WriteLine(contentSrt);
            streamWriter.Close();
            stream.Close();
        }

        /// <summary>
        /// AutoFlush on the writer makes each line reach the file immediately.
        /// </summary>
        private void WriteLogContent(string contentSrt)
        {
            RennoDorForm.logStreamWriter.WriteLine(contentSrt);
        }

        /// <summary>
        /// Concatenates every line without separators in the system default encoding; lines "a" and
        /// "b" yield "ab".
        /// </summary>
        public string Read(string path)
        {
            StreamReader streamReader = new StreamReader(path, Encoding.Default);
            string line;
            string content = "";
            while ((line = streamReader.ReadLine()) != null)
            {
                content += line;
            }
            streamReader.Close();
            return content;
        }

        /// <summary>
        /// Returns true when imageDir holds the file afterwards, whether it was fetched now or
        /// earlier. The name is the URL-decoded last path segment, so a URL ending in my%20pic.png
        /// saves as "my pic.png". A malformed URL returns false and leaves the message in error.
        /// </summary>
        public bool DownloadImage(string imageUrl)
        {
            try
            {
                Uri uri = new Uri(imageUrl);
                string imageName = System.Web.HttpUtility.UrlDecode(uri.Segments.Last());
                string filePath = RennoDorForm.imageDir + imageName;
                if (!File.Exists(filePath))
                {
                    // Partial data goes to a tmp_ file that CommonDownloadImage renames only once
                    // complete, so the final name never points at a partial file.
                    string tmpPath = RennoDorForm.imageDir + "tmp_" + imageName;
                    CommonDownloadImage(imageUrl, filePath, tmpPath);
                }
                return File.Exists(filePath);
            }
            catch (Exception ex)
            {
                RennoDorForm.error = ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Wire format of every outgoing message: an object with event set to eventType and data
        /// set to data, as the indented text JObject.ToString produces.
        /// </summary>
        private string BuildMessage(string eventType, JObject data)
        {
            JObject obj = new JObject
            {
                ["event"] = eventType,
                ["data"] = data
            };
            return obj.ToString();
        }

        /// <summary>
        /// Fire-and-forget send: no msg_id and no resend. Send failures are logged, not thrown.
        /// </summary>
        private void SendMsg(string eventType, JObject data)
        {
            try
            {
                webSocket.Send(BuildMessage(eventType, data));
            }
            catch (Exception ex)
            {
                InvokeShowAndLog("[消息异常]：socket连接异常，请检查网络。" + ex.Message, Color.Yellow);
            }
        }

        /// <summary>
        /// Acknowledged send: stamps a fresh msg_id into data, stores the built text in messages
        /// and sends it; the entry stays until receivedMessage removes it. Every caller here passes
        /// withId: true.
        /// </summary>
        private void SendMsg(string eventType, JObject data, bool withId)
        {
            if (withId)
            {
                string msgId = GetMsgId();
                data["msg_id"] = msgId;
                string message = BuildMessage(eventType, data);
                // Stored before sending, so ReSendTimerTick still repeats it when Send throws.
                lock (RennoDorForm.messages) RennoDorForm.messages[msgId] = message;
                try
                {
                    webSocket.Send(message);
                }
                catch (Exception ex)
                {
                    InvokeShowAndLog("[消息异常]：socket连接异常，请检查网络。" + ex.Message, Color.Yellow);
                }
            }
        }

        private void PingTimerTick(object sender, EventArgs e)
        {
            try
            {
                JObject data = new JObject();
                data["client"] = "printer";
                data["machine_id"] = RennoDorForm.machineId;
                SendMsg("ping", data);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Copies each pair into a JObject as string values.
        /// </summary>
        private JObject ConvertToJObject(Dictionary<string, string> data)
        {
            JObject result = new JObject();
            foreach (KeyValuePair<string, string> item in data)
            {
                result[item.Key] = item.Value;
            }
            return result;
        }

        /// <summary>
        /// Timestamp, underscore, then three random numbers from 1000 to 9998 written back to back.
        /// ReSendTimerTick relies on the part before the underscore being the send time in seconds.
        /// Example shape: T_123456789012 where T is GetTimeStamp.
        /// </summary>
        private string GetMsgId()
        {
            Random random = new Random();
            return GetTimeStamp() + "_" + random.Next(1000, 9999) + random.Next(1000, 9999) + random.Next(1000, 9999);
        }

        /// <summary>
        /// Local time down to ten-thousandths of a second as 18 digits (yyyyMMddHHmmssffff), used
        /// as the printer task id.
        /// </summary>
        private string GetTaskId()
        {
            return string.Format("{0:yyyyMMddHHmmssffff}", DateTime.Now);
        }

        /// <summary>
        /// Status payload for the current order; it reads the ids from configs, so it must be built
        /// before InitializeOrderData resets them.
        /// </summary>
        private JObject BuildStatusParam(string msg, string code = "0")
        {
            return new JObject
            {
                ["code"] = code,
                ["msg"] = msg,
                ["order_id"] = RennoDorForm.configs["order_id"],
                ["works_id"] = RennoDorForm.configs["works_id"],
                ["order_queue_id"] = RennoDorForm.configs["order_queue_id"]
            };
        }

        /// <summary>
        /// Clears the status label, sends takingMaterial as an acknowledged message and logs it
        /// with the current order id.
        /// </summary>
        private void TakingMaterial()
        {
            LabelShowStatus.Text = "";
            SendMsg("takingMaterial", BuildStatusParam("等待取料..."), withId: true);
            string msgInfo = "[出料成功]:订单 " + RennoDorForm.configs["order_id"];
            ShowAndLog(msgInfo, Color.Black);
        }

        /// <summary>
        /// Chain step only: hands over to InputGoodsTimer; it does not call TakingMaterial.
        /// </summary>
        private void TakingMaterialTimerTick(object sender, EventArgs e)
        {
            try
            {
                TakingMaterialTimer.Stop();
                InputGoodsTimer.Start();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Queries the printer for the current task and keeps the server in step with its error
        /// state. A new error (text differing from lastError) is sent once and sets the persisted
        /// error flag. Once the printer is fine while the flag is set, recovery is sent, lastError
        /// cleared and the flag reset. SERVER_ERROR means the print software did not answer and is
        /// reported as error 0000. isSendMsg only adds the OK log line when there is nothing to
        /// recover from.
        /// </summary>
        private void PrinterCheck(bool isSendMsg = false)
        {
            JObject data = new JObject();
            string msgInfo = "";
            // task_id may be "0" between jobs; Query is still called with it.
            Dictionary<string, string> result = CommonPrinter.Query(RennoDorForm.configs["task_id"], RennoDorForm.configs["mainboard"]);
            if (!result.ContainsKey("SERVER_ERROR"))
            {
                result = CommonPrinter.CheckError(result, RennoDorForm.configs["mainboard"]);
                if (result["code"] == "1")
                {
                    data = ConvertToJObject(result);
                    if (lastError != data.ToString())
                    {
                        lastError = data.ToString();
                        SendMsg("error", data);
                        if (RennoDorForm.configs["error"] != "1")
                        {
                            RennoDorForm.configs["error"] = "1";
                            iniFile.writeIni("TASKINFO", "error", "1");
                        }
                        msgInfo = "[" + Language.dicLanguage["msg_flag_check_printer"] + "]:" + Language.dicLanguage["msg_content_printer_error"] + data["msg"].ToString();
                        ShowAndLog(msgInfo, Color.Red);
                        ChangePrinterStatusColor(Color.Red);
                    }
                }
                else
                {
                    if (RennoDorForm.configs["error"] != "0")
                    {
                        data = ConvertToJObject(result);
                        SendMsg("recovery", data);
                        lastError = "";
                        RennoDorForm.configs["error"] = "0";
                        iniFile.writeIni("TASKINFO", "error", "0");
                        msgInfo = "[" + Language.dicLanguage["msg_flag_check_printer"] + "]:" + Language.dicLanguage["msg_content_printer_recovery_ok"];
                        ShowAndLog(msgInfo, Color.Green);
                        ChangePrinterStatusColor(Color.Green);
                    }
                    else if (isSendMsg)
                    {
                        msgInfo = "[" + Language.dicLanguage["msg_flag_check_printer"] + "]:" + Language.dicLanguage["msg_content_printer_ok"];
                        ShowAndLog(msgInfo, Color.Green);
                        lastError = "";
                        ChangePrinterStatusColor(Color.Green);
                    }
                }
            }
            else
            {
                data["code"] = 1;
                JObject errorMsg = new JObject();
                errorMsg["0000"] = Language.dicLanguage["msg_content_software_close"];
                string cleanMsg = cleanString(errorMsg.ToString());
                data["msg"] = cleanMsg;
                if (lastError != data.ToString())
                {
                    lastError = data.ToString();
                    SendMsg("error", data);
                    if (RennoDorForm.configs["error"] != "1")
                    {
                        RennoDorForm.configs["error"] = "1";
                        iniFile.writeIni("TASKINFO", "error", "1");
                    }
                    msgInfo = "[" + Language.dicLanguage["msg_flag_check_printer"] + "]:" + cleanMsg;
                    ShowAndLog(msgInfo, Color.Red);
                    ChangePrinterStatusColor(Color.Red);
                }
            }
        }

        /// <summary>
        /// Removes line breaks and tabs so an indented JObject text reads as one line; spaces stay.
        /// </summary>
        private string cleanString(string str)
        {
            return str.Replace("\n", "").Replace("\t", "").Replace("\r", "");
        }

        /// <summary>
        /// Polled by PrinterStatusTimer while a task runs. CheckPrint code "1" means the task
        /// finished: another copy starts or the order closes. Code "2" means cancelled: the server
        /// is told, preview data dropped and the order reset. Other codes wait for the next tick.
        /// Example with copies 3: completions at printedCopies 0 and 1 start copies 2 and 3; the
        /// third completion sees 2 + 1 &lt; 3 false and calls FinishPrint.
        /// </summary>
        private void StatusCheck()
        {
            if (RennoDorForm.configs["task_id"] == "0")
            {
                return;
            }
            Dictionary<string, string> status = CommonPrinter.QueryStatus(RennoDorForm.configs["task_id"], RennoDorForm.configs["mainboard"]);
            if (!status.ContainsKey("SERVER_ERROR"))
            {
                status = CommonPrinter.CheckPrint(status, RennoDorForm.configs["mainboard"]);
                if (status["code"] == "1")
                {
                    if (printedCopies + 1 < copies)
                    {
                        // Stopped first so the old task is not polled while MultiPrint starts the
                        // next one; MultiPrint restarts it on success.
                        PrinterStatusTimer.Stop();
                        printedCopies++;
                        MultiPrint();
                        // Column 4 of the queue row shows copies done, and partFinish tells the
                        // server the same count.
                        listViewQueueList.Items[selectQueueIndex].SubItems[4].Text = printedCopies.ToString();
                        JObject data = new JObject();
                        data["order_queue_id"] = RennoDorForm.configs["order_queue_id"];
                        data["printed_copies"] = printedCopies;
                        SendMsg("partFinish", data, withId: true);
                    }
                    else
                    {
                        // FinishPrint sends finish and resets selection and order state before the
                        // success dialog opens.
                        FinishPrint();
                        ClearPrintData(RennoDorForm.configs["order_queue_id"]);
                        ChangeSubmitButton(enable: true);
                        ShowSuccess(Language.dicLanguage["msg_content_print_success"]);
                    }
                }
                else if (status["code"] == "2")
                {
                    // Must come before InitializeOrderData, because BuildStatusParam reads the ids
                    // from configs.
                    SendMsg("cancel", BuildStatusParam(status["msg"], status["code"]), withId: true);
                    ClearPrintData(RennoDorForm.configs["order_queue_id"]);
                    string msgInfo = "[" + Language.dicLanguage["msg_flag_cancel_print"] + "]:" + Language.dicLanguage["msg_content_cancel_print"] + RennoDorForm.configs["order_id"];
                    ShowAndLog(msgInfo, Color.Red);
                    ChangeSubmitButton(enable: true);
                    InitializeOrderData();
                    PrinterStatusTimer.Stop();
                }
            }
        }

        /// <summary>
        /// Clears the status label, sends inputGoods as an acknowledged message and logs it.
        /// </summary>
        private void InputGoods()
        {
            LabelShowStatus.Text = "";
            SendMsg("inputGoods", BuildStatusParam("等待入货..."), withId: true);
            string msgInfo = "[完成取料]:订单 " + RennoDorForm.configs["order_id"];
            ShowAndLog(msgInfo, Color.Black);
        }

        private void InputGoodsTimerTick(object sender, EventArgs e)
        {
            try
            {
                InputGoodsTimer.Stop();
                InputedGoodsTimer.Start();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Tells the server the material is in place so it can dispatch the print. With a queue row
        /// selected, that row's ids become the current order in configs and the payload adds copies
        /// and change_sort "1"; with nothing selected, it reports the order configs already hold.
        /// </summary>
        private void InputedGoods()
        {
            JObject data = new JObject();
            if (this.selectQueueIndex >= 0)
            {
                data["code"] = "0";
                data["msg"] = Language.dicLanguage["msg_flag_finish_place"];
                RennoDorForm.configs["order_id"] = this.orderQueueTable.Rows[this.selectQueueIndex]["order_id"].ToString();
                RennoDorForm.configs["works_id"] = this.orderQueueTable.Rows[this.selectQueueIndex]["works_id"].ToString();
                RennoDorForm.configs["order_queue_id"] = this.orderQueueTable.Rows[this.selectQueueIndex]["order_queue_id"].ToString();
                data["order_id"] = RennoDorForm.configs["order_id"];
                data["works_id"] = RennoDorForm.configs["works_id"];
                data["order_queue_id"] = RennoDorForm.configs["order_queue_id"];
                data["copies"] = copies.ToString();
                data["change_sort"] = "1";
            }
            else
            {
                data = BuildStatusParam(Language.dicLanguage["msg_flag_finish_place"]);
            }
            SendMsg("inputedGoods", data, withId: true);
            string msgInfo = Language.dicLanguage["msg_flag_finish_place"];
            ShowAndLog(msgInfo, Color.Black);
        }

        /// <summary>
        /// One-shot: runs InputedGoods, then stops itself.
        /// </summary>
        private void InputedGoodsTimerTick(object sender, EventArgs e)
        {
            try
            {
                InputedGoods();
                InputedGoodsTimer.Stop();
            }
            catch
            {
            }
        }

        /// <summary>
        /// One-shot self-check after startup, with the OK line enabled.
        /// </summary>
        private void SelfCheckTimerTick(object sender, EventArgs e)
        {
            try
            {
                PrinterCheck(isSendMsg: true);
                SelfCheckTimer.Stop();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Periodic check; failures are swallowed so the timer keeps running.
        /// </summary>
        private void CheckPrinterTimerTick(object sender, EventArgs e)
        {
            try
            {
                PrinterCheck();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Closes the finished order: sends finish as an acknowledged message with the current ids
        /// before InitializeOrderData clears them, empties the preview, counts the print against
        /// the package quota and stops status polling.
        /// </summary>
        private void FinishPrint()
        {
            LabelShowStatus.Text = "";
            SendMsg("finish", BuildStatusParam("打印完成"), withId: true);
            selectQueueIndex = -1;
            InitializeOrderData();
            pictureBox1.Image = null;
            labelForProductImage.Text = "";
            DecrPackage();
            string msgInfo = "[" + Language.dicLanguage["msg_flag_print_success"] + "]" + Language.dicLanguage["msg_content_take_away"];
            ShowAndLog(msgInfo, Color.Black);
            PrinterStatusTimer.Stop();
        }

        /// <summary>
        /// Mirrors one print in the quota labels locally; the server's figures are not read again.
        /// Unlimited plans only count used prints. Example: used 10 and remain 90 become 11 and 89.
        /// </summary>
        private void DecrPackage()
        {
            if (this.isPackage == 1)
            {
                if (this.editionMark == "unlimited")
                {
                    this.usedQuota++;
                    this.labelUsed.Text = this.usedQuota.ToString() + Language.dicLanguage["label_text_for_times"];
                }
                else
                {
                    this.usedQuota++;
                    this.remainQuota--;
                    this.labelUsed.Text = this.usedQuota.ToString() + Language.dicLanguage["label_text_for_times"];
                    this.labelRemain.Text = this.remainQuota.ToString() + Language.dicLanguage["label_text_for_times"];
                }
            }
        }

        /// <summary>
        /// Drops the cached thumbnail, preview and URL for one queue id; absent keys are ignored.
        /// </summary>
        private void ClearPrintData(string orderQueueId)
        {
            worksImages.Remove(orderQueueId);
            imageList.Images.RemoveByKey(orderQueueId);
            bigImageList.Remove(orderQueueId);
        }

        private void ClearAllPrintData()
        {
            worksImages.Clear();
            imageList.Images.Clear();
            bigImageList.Clear();
        }

        /// <summary>
        /// Sets the status label to its idle text, sends takedGoods as an acknowledged message and
        /// resets the current order.
        /// </summary>
        private void TakedGoods()
        {
            LabelShowStatus.Text = "空闲";
            SendMsg("takedGoods", BuildStatusParam("取货完成"), withId: true);
            string msgInfo = "[取货完成]:订单号  " + RennoDorForm.configs["order_id"];
            ShowAndLog(msgInfo, Color.Black);
            InitializeOrderData();
        }

        private void TakedGoodsTimerTick(object sender, EventArgs e)
        {
            try
            {
                TakedGoods();
                TakedGoodsTimer.Stop();
            }
            catch
            {
            }
        }

        /// <summary>
        /// isChecking is also cleared in the catch, so an exception from StatusCheck cannot leave
        /// polling blocked.
        /// </summary>
        private void PrinterStatusTimerTick(object sender, EventArgs e)
        {
            try
            {
                LabelShowStatus.Text = "";
                if (isChecking)
                {
                    return;
                }
                isChecking = true;
                StatusCheck();
                isChecking = false;
            }
            catch
            {
                isChecking = false;
            }
        }

        /// <summary>
        /// Checks that an image file on disk is complete. It reads the whole file, recognises the
        /// format from its leading bytes, and looks for that format's closing bytes at the very end
        /// or, failing that, in the second half. Any read error or unrecognised header gives false.
        /// The streams are closed in finally even when a branch returns early.
        /// </summary>
        private bool IsCompletedImage(string strFileName)
        {
            try
            {
                using (FileStream fileStream = new FileStream(strFileName, FileMode.Open))
                {
                    BinaryReader binaryReader = new BinaryReader(fileStream);
                    try
                    {
                        byte[] bytes = binaryReader.ReadBytes((int)fileStream.Length);
                        if (bytes[0] == 137 && bytes[1] == 80 && bytes[2] == 78 && bytes[3] == 71 && bytes[4] == 13 && bytes[5] == 10 && bytes[6] == 26 && bytes[7] == 10)
                        {
                            if (bytes[bytes.Length - 5] == 68 && bytes[bytes.Length - 4] == 174 && bytes[bytes.Length - 3] == 66 && bytes[bytes.Length - 2] == 96 && bytes[bytes.Length - 1] == 130)
                            {
                                return true;
                            }
                            // The backward scan accepts extra bytes after the end marker and stops
                            // at the file's midpoint.
                            for (int index = bytes.Length - 1; index > bytes.Length / 2; index--)
                            {
                                if (bytes[index - 5] == 68 && bytes[index - 4] == 174 && bytes[index - 3] == 66 && bytes[index - 2] == 96 && bytes[index - 1] == 130)
                                {
                                    return true;
                                }
                            }
                        }
                        else if (bytes[0] == 66 && bytes[1] == 77)
                        {
                            string value = Convert.ToString(bytes[5], 16) + Convert.ToString(bytes[4], 16) + Convert.ToString(bytes[3], 16) + Convert.ToString(bytes[2], 16);
                            if (Convert.ToInt32("0x" + value, 16) <= bytes.Length)
                            {
                                return true;
                            }
                        }
                        else if (bytes[0] == 71 && bytes[1] == 73 && bytes[2] == 70 && bytes[3] == 56)
                        {
                            if (bytes[bytes.Length - 2] == 0 && bytes[bytes.Length - 1] == 59)
                            {
                                return true;
                            }
                            for (int index = bytes.Length - 1; index > bytes.Length / 2; index--)
                            {
                                if (bytes[index] != 0 && bytes[index] == 59 && bytes[index - 1] == 0)
                                {
                                    return true;
                                }
                            }
                        }
                        else if (bytes[0] == byte.MaxValue && bytes[1] == 216)
                        {
                            if (bytes[bytes.Length - 2] == byte.MaxValue && bytes[bytes.Length - 1] == 217)
                            {
                                return true;
                            }
                            for (int index = bytes.Length - 2; index > bytes.Length / 2; index--)
                            {
                                if (bytes[index] == byte.MaxValue && bytes[index + 1] == 217)
                                {
                                    return true;
                                }
                            }
                        }
                    }
                    catch
                    {
                    }
                    finally
                    {
                        if (fileStream != null)
                        {
                            fileStream.Close();
                        }
                        if (binaryReader != null)
                        {
                            binaryReader.Close();
                        }
                    }
                }
            }
            catch
            {
                return false;
            }
            return false;
        }

        /// <summary>
        /// Appends to destinationPath from its current length with an HTTP Range request, or
        /// creates it when it is empty or absent. Example: 40000 bytes on disk give a range
        /// starting at 40000, and the response body is appended. The request times out after 10 s.
        /// </summary>
        private void DownloadFileWithResume(string sourceUrl, string destinationPath)
        {
            long existingLength = 0L;
            if (File.Exists(destinationPath))
            {
                FileInfo fileInfo = new FileInfo(destinationPath);
                existingLength = fileInfo.Length;
            }
            FileStream fileStream;
            if (existingLength > 0)
            {
                fileStream = new FileStream(destinationPath, FileMode.Append, FileAccess.Write, FileShare.ReadWrite);
            }
            else
            {
                fileStream = new FileStream(destinationPath, FileMode.Create, FileAccess.Write, FileShare.ReadWrite);
            }
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(sourceUrl);
            request.Timeout = 10000;
            request.AddRange((int)existingLength);
            using (Stream stream = ((HttpWebResponse)request.GetResponse()).GetResponseStream())
            {
                stream.CopyTo(fileStream);
            }
            fileStream.Close();
        }

        /// <summary>
        /// Downloads url into tmpPath with resume and renames it to filePath once its length equals
        /// the server's Content-Length, making up to 10 attempts and swallowing each failure. The
        /// OpenRead call, closed at once, only fills ResponseHeaders with that length.
        /// </summary>
        private void CommonDownloadImage(string url, string filePath, string tmpPath)
        {
            bool finished = false;
            int attempts = 0;
            WebClient webClient = new WebClient();
            while (!finished && attempts < 10)
            {
                attempts++;
                try
                {
                    webClient.OpenRead(url).Close();
                    FileInfo fileInfo = null;
                    if (File.Exists(tmpPath))
                    {
                        FileInfo tmpInfo = new FileInfo(tmpPath);
                        if (webClient.ResponseHeaders != null)
                        {
                            // A temp file longer than the resource cannot be resumed, so it is
                            // discarded; equal length means an earlier attempt already got
                            // everything.
                            if (tmpInfo.Length > Convert.ToInt64(webClient.ResponseHeaders["Content-Length"]))
                            {
                                File.Delete(tmpPath);
                            }
                            else if (tmpInfo.Length == Convert.ToInt64(webClient.ResponseHeaders["Content-Length"]))
                            {
                                File.Move(tmpPath, filePath);
                                finished = true;
                            }
                        }
                    }
                    DownloadFileWithResume(url, tmpPath);
                    if (fileInfo == null)
                    {
                        fileInfo = new FileInfo(tmpPath);
                    }
                    // Example: Content-Length 50000 with 50000 bytes in the temp file renames and
                    // stops; with 30000 the next attempt resumes from byte 30000.
                    if (fileInfo.Length == Convert.ToInt64(webClient.ResponseHeaders["Content-Length"]))
                    {
                        File.Move(tmpPath, filePath);
                        finished = true;
                    }
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Resends every unacknowledged message older than three seconds, judged from the timestamp
        /// in its msg_id key, and leaves it in messages until receivedMessage arrives. Example: a
        /// message stamped 100 is resent on any tick where the clock reads 104 or later.
        /// </summary>
        private void ReSendTimerTick(object sender, EventArgs e)
        {
            try
            {
                if (messages.Count() > 0)
                {
                    // The lock keeps onMessage from removing an entry while this loop walks the
                    // dictionary.
                    lock (messages)
                    foreach (KeyValuePair<string, string> message in messages)
                    {
                        string[] keyParts = message.Key.ToString().Split("_".ToCharArray());
                        if (int.Parse(GetTimeStamp()) > int.Parse(keyParts[0]) + 3)
                        {
                            try
                            {
                                webSocket.Send(message.Value);
                            }
                            catch (Exception ex)
                            {
                                InvokeShowAndLog("[消息异常]：socket连接异常，请检查网络。" + ex.Message, Color.Yellow);
                            }
                        }
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Downloads the zip into runtime, extracts it to runtime/zip plus a timestamp, moves every
        /// top-level file of the working directory into runtime/old plus the same timestamp, copies
        /// the extracted top-level files into the working directory, reports the new version with
        /// pcUpdate and restarts. Subfolders are neither moved nor copied. An exception stops the
        /// sequence where it is and only stores its message.
        /// </summary>
        private void SoftwareUpdate(string updateFile, string softwareVersion)
        {
            ShowAndLog("系统正在升级，请勿关闭...", Color.Red);
            try
            {
                WebClient webClient = new WebClient();
                string zipFile = Environment.CurrentDirectory + "/runtime/" + GetTimeStamp() + ".zip";
                webClient.DownloadFile(updateFile, zipFile);
                if (File.Exists(zipFile))
                {
                    string timeStamp = GetTimeStamp();
                    string extractDir = "runtime/zip" + timeStamp + "/";
                    System.IO.Compression.ZipFile.ExtractToDirectory(zipFile, extractDir);
                    string extractPath = Environment.CurrentDirectory + "/" + extractDir;
                    string currentDirectory = Environment.CurrentDirectory + "/";
                    string fullName = "";
                    InitializeDirectory("runtime/old" + timeStamp + "/");
                    DirectoryInfo directoryInfo = new DirectoryInfo(currentDirectory);
                    FileInfo[] fileList = directoryInfo.GetFiles();
                    foreach (FileInfo fileInfo in fileList)
                    {
                        fullName = fileInfo.FullName;
                        File.Move(fullName, Environment.CurrentDirectory + "/runtime/old" + timeStamp + "/" + fileInfo.Name);
                    }
                    fileList = new DirectoryInfo(extractPath).GetFiles();
                    foreach (FileInfo fileInfo in fileList)
                    {
                        fullName = fileInfo.FullName;
                        File.Copy(fullName, currentDirectory + fileInfo.Name, overwrite: true);
                    }
                    JObject data = new JObject();
                    data["id"] = RennoDorForm.machineId;
                    data["version"] = softwareVersion;
                    sendMessage = BuildMessage("pcUpdate", data);
                    try
                    {
                        webSocket.Send(sendMessage);
                    }
                    catch (Exception ex)
                    {
                        InvokeShowAndLog("[消息异常]：socket连接异常，请检查网络。" + ex.Message, Color.Yellow);
                    }
                    Restart();
                }
            }
            catch (Exception ex)
            {
                RennoDorForm.error = ex.Message;
            }
        }

        /// <summary>
        /// Launches a new instance of the executable, then kills this process at once, so
        /// FormClosing and other shutdown handling do not run.
        /// </summary>
        private void Restart()
        {
            Process.Start(Application.ExecutablePath);
            Process.GetCurrentProcess().Kill();
        }

        /// <summary>
        /// Starts obj.ToString() as a process, treating the argument as a file name.
        /// </summary>
        private void ReRun(object obj)
        {
            new Process
            {
                StartInfo = 
            {
                FileName = obj.ToString()
            }
            }.Start();
        }

        /// <summary>
        /// Without machineFile the next start cannot read a machine id. The tray icon is hidden
        /// before Environment.Exit so it does not linger; when the file is already gone nothing
        /// happens.
        /// </summary>
        private void CancelAuth()
        {
            if (File.Exists(RennoDorForm.machineFile))
            {
                File.Delete(RennoDorForm.machineFile);
                notifyIcon1.Visible = false;
                Environment.Exit(0);
            }
        }

        /// <summary>
        /// A user close only hides the window to the tray; other close reasons and the exit buttons
        /// end the app.
        /// </summary>
        private void RennoDorForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (e.CloseReason == CloseReason.UserClosing)
            {
                e.Cancel = true;
                Hide();
            }
        }

        private void ToolStripMenuItemShowWindow_Click(object sender, EventArgs e)
        {
            base.Show();
            base.WindowState = FormWindowState.Normal;
            Activate();
        }

        private void ToolStripMenuItemHideWindow_Click(object sender, EventArgs e)
        {
            Hide();
        }

        private void ToolStripMenuItemExit_Click(object sender, EventArgs e)
        {
            notifyIcon1.Visible = false;
            Close();
            Dispose();
            Application.Exit();
        }

        /// <summary>
        /// Left click on the tray icon brings the window back in its normal state.
        /// </summary>
        private void notifyIcon1_MouseClick(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                base.Visible = true;
                base.WindowState = FormWindowState.Normal;
                notifyIcon1.Visible = true;
            }
        }

        /// <summary>
        /// Dots per inch from a pixel count and a physical length: pixels × 25.4 / millimetres.
        /// Example: 1200 px over 254 mm gives 120 dpi.
        /// </summary>
        private float GetResolution(float pixel, float millimeter)
        {
            return pixel * 25.4f / millimeter;
        }

        /// <summary>
        /// Builds the TIFF for goods_type 1: every opaque pure white pixel (255,255,255) is
        /// recoloured to (255,255,247), the result is drawn on a white canvas of the same size, and
        /// the canvas is saved at the given dpi. Colour equality includes alpha, so transparent
        /// pixels are not recoloured and show white after flattening.
        /// </summary>
        private void ConvertImage(string imagePath, string tifFileName, float dpi)
        {
            string fileName = RennoDorForm.imageDir + imagePath;
            Image image = null;
            using (FileStream fileStream = new FileStream(fileName, FileMode.Open, FileAccess.Read))
            {
                image = Image.FromStream(fileStream);
            }
            Color transparent = Color.FromArgb(byte.MaxValue, byte.MaxValue, 247);
            using (Bitmap canvas = new Bitmap(image.Width, image.Height))
            {
                Bitmap source = new Bitmap(fileName);
                // Pixel reads and writes go through BitmapWrapper, and UnWrapper is called before
                // source is drawn onto the canvas.
                BitmapWrapper bitmapWrapper = new BitmapWrapper(source);
                for (int y = 0; y < source.Height; y++)
                {
                    for (int x = 0; x < source.Width; x++)
                    {
                        Point p = new Point(x, y);
                        if (bitmapWrapper.GetPixel(p) == Color.FromArgb(byte.MaxValue, byte.MaxValue, byte.MaxValue))
                        {
                            bitmapWrapper.SetPixel(p, transparent);
                        }
                    }
                }
                bitmapWrapper.UnWrapper();
                using (Graphics graphics = Graphics.FromImage(canvas))
                {
                    graphics.Clear(Color.White);
                    graphics.DrawImageUnscaled(source, 0, 0);
                }
                canvas.SetResolution(dpi, dpi);
                // TIFF settings shared by all three converters: quality 100, Compression 6
                // (EncoderValue.CompressionNone), SaveFlag 18 (EncoderValue.MultiFrame) and 24-bit
                // colour.
                EncoderParameters encoderParams = new EncoderParameters(4)
                {
                    Param = 
                    {
                        [0] = new EncoderParameter(System.Drawing.Imaging.Encoder.Quality, 100L),
                        [1] = new EncoderParameter(System.Drawing.Imaging.Encoder.Compression, 6L),
                        [2] = new EncoderParameter(System.Drawing.Imaging.Encoder.SaveFlag, 18L),
                        [3] = new EncoderParameter(System.Drawing.Imaging.Encoder.ColorDepth, 24L)
                    }
                };
                ImageCodecInfo encoderInfo = GetEncoderInfo("image/tiff");
                canvas.Save(RennoDorForm.imageDir + tifFileName, encoderInfo, encoderParams);
            }
        }

        /// <summary>
        /// Returns the installed encoder with that MIME type, or null when none matches.
        /// </summary>
        private ImageCodecInfo GetEncoderInfo(string mimeType)
        {
            ImageCodecInfo[] imageEncoders = ImageCodecInfo.GetImageEncoders();
            for (int i = 0; i < imageEncoders.Length; i++)
            {
                if (imageEncoders[i].MimeType == mimeType)
                {
                    return imageEncoders[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Crops a centred renderCoveWidth × renderCoveHeight region, rounds its four corners with
        /// radius 60, draws it on a white canvas the size of the original at (renderLeft,
        /// renderTop), rotates the canvas 90° and saves it as TIFF at dpi. Example: a 1000×2000
        /// image and a 620×1220 cover give x 190 and y 390, so drawing the image at (-190, -390)
        /// puts the crop's corner at the bitmap origin.
        /// </summary>
        private void CreatePhoneImage(string imagePath, string tifFileName, float dpi, int renderCoveWidth, int renderCoveHeight, int renderLeft, int renderTop)
        {
            Image image = null;
            using (FileStream fileStream = new FileStream(imageDir + imagePath, FileMode.Open, FileAccess.Read))
            {
                image = Image.FromStream(fileStream);
            }
            int width = image.Width;
            int height = image.Height;
            int x = (width - renderCoveWidth) / 2;
            int y = (height - renderCoveHeight) / 2;
            int topCornerRadius = 60;
            int bottomCornerRadius = 60;
            Bitmap cover = new Bitmap(renderCoveWidth, renderCoveHeight);
            using (Graphics graphics = Graphics.FromImage(cover))
            {
                graphics.DrawImageUnscaled(image, -x, -y);
            }
            image = ImageCuter.CreateRoundedCorner(cover, topCornerRadius, ImageCuter.Position.TopLeft);
            image = ImageCuter.CreateRoundedCorner(image, topCornerRadius, ImageCuter.Position.TopRight);
            image = ImageCuter.CreateRoundedCorner(image, bottomCornerRadius, ImageCuter.Position.BottomLeft);
            image = ImageCuter.CreateRoundedCorner(image, bottomCornerRadius, ImageCuter.Position.BottomRight);
            using (Bitmap bitmap = new Bitmap(width, height, PixelFormat.Format24bppRgb))
            {
                using (Graphics graphics = Graphics.FromImage(bitmap))
                {
                    graphics.Clear(Color.White);
                    graphics.DrawImageUnscaled(image, renderLeft, renderTop);
                }
                // Rotation turns the output into height × width, which is why the print event
                // swaps WIDTH and HEIGHT for mode 4.
                bitmap.RotateFlip(RotateFlipType.Rotate90FlipNone);
                bitmap.SetResolution(dpi, dpi);
                EncoderParameters encoderParams = new EncoderParameters(4)
                {
                    Param = 
                {
                    [0] = new EncoderParameter(System.Drawing.Imaging.Encoder.Quality, 100L),
                    [1] = new EncoderParameter(System.Drawing.Imaging.Encoder.Compression, 6L),
                    [2] = new EncoderParameter(System.Drawing.Imaging.Encoder.SaveFlag, 18L),
                    [3] = new EncoderParameter(System.Drawing.Imaging.Encoder.ColorDepth, 24L)
                }
                };
                ImageCodecInfo encoderInfo = GetEncoderInfo("image/tiff");
                bitmap.Save(imageDir + tifFileName, encoderInfo, encoderParams);
            }
        }

        /// <summary>
        /// Flattens the image onto white at its own size, so transparency prints as white, and
        /// saves it as TIFF at dpi.
        /// </summary>
        private void ConvertTif(string imagePath, string tifFileName, float dpi)
        {
            Image image = null;
            using (FileStream fileStream = new FileStream(imageDir + imagePath, FileMode.Open, FileAccess.Read))
            {
                image = Image.FromStream(fileStream);
            }
            using (Bitmap canvas = new Bitmap(image.Width, image.Height))
            {
                using (Graphics graphics = Graphics.FromImage(canvas))
                {
                    graphics.Clear(Color.White);
                    graphics.DrawImageUnscaled(image, 0, 0);
                }
                canvas.SetResolution(dpi, dpi);
                EncoderParameters encoderParams = new EncoderParameters(4)
                {
                    Param = 
                    {
                        [0] = new EncoderParameter(System.Drawing.Imaging.Encoder.Quality, 100L),
                        [1] = new EncoderParameter(System.Drawing.Imaging.Encoder.Compression, 6L),
                        [2] = new EncoderParameter(System.Drawing.Imaging.Encoder.SaveFlag, 18L),
                        [3] = new EncoderParameter(System.Drawing.Imaging.Encoder.ColorDepth, 24L)
                    }
                };
                ImageCodecInfo encoderInfo = GetEncoderInfo("image/tiff");
                canvas.Save(imageDir + tifFileName, encoderInfo, encoderParams);
            }
        }

        /// <summary>
        /// Fills the package panel: totals and remaining show the unlimited text for unlimited
        /// plans, otherwise counts with the times suffix; used count and expiry are always shown.
        /// </summary>
        private void initialEdition()
        {
            TransEdition();
            if (this.editionMark == "unlimited")
            {
                this.labelQuotaAll.Text = Language.dicLanguage["label_text_for_unlimited"];
            }
            else
            {
                this.labelQuotaAll.Text = this.allQuota.ToString() + Language.dicLanguage["label_text_for_times"];
            }
            if (this.editionMark == "unlimited")
            {
                this.labelRemain.Text = Language.dicLanguage["label_text_for_unlimited"];
            }
            else
            {
                this.labelRemain.Text = this.remainQuota.ToString() + Language.dicLanguage["label_text_for_times"];
            }
            this.labelUsed.Text = this.usedQuota.ToString() + Language.dicLanguage["label_text_for_times"];
            this.labelForExpireTime.Text = Language.dicLanguage["label_text_for_expire_time"] + " " + this.expireTime;
            this.labelForRemain.Text = Language.dicLanguage["label_text_for_remain_quota"];
            this.labelForUsed.Text = Language.dicLanguage["label_text_for_used_quota"];
            this.labelForQuotaAll.Text = Language.dicLanguage["label_text_for_all_quota"];
        }

        /// <summary>
        /// The edition label's text and font both come from language keys; the text key is
        /// label_text_ followed by editionMark.
        /// </summary>
        private void TransEdition()
        {
            string editionText = Language.dicLanguage["label_text_" + this.editionMark];
            this.labelEdition.Font = new Font(Language.dicLanguage["label_text_edition_font_family"], Convert.ToSingle(Language.dicLanguage["label_text_edition_font_size"]));
            this.labelEdition.Text = editionText;
        }

        /// <summary>
        /// Loads an image straight from the HTTP response stream of url.
        /// </summary>
        private Image GetImageFromUrl(string url)
        {
            return Image.FromStream(WebRequest.Create(url).GetResponse().GetResponseStream());
        }

        /// <summary>
        /// Draws back over img at the top-left with both set to 72 dpi, so DrawImageUnscaled lines
        /// them up pixel for pixel, and shows the result in pictureBox1.
        /// </summary>
        private void MergeImage(Image img, Image back)
        {
            using (Bitmap bitmap = new Bitmap(img, img.Width, img.Height))
            {
                bitmap.SetResolution(72f, 72f);
                using (Bitmap backBitmap = new Bitmap(back, back.Width, back.Height))
                {
                    backBitmap.SetResolution(72f, 72f);
                    img = bitmap;
                    back = backBitmap;
                    using (Graphics graphics = Graphics.FromImage(img))
                    {
                        graphics.DrawImageUnscaled(back, 0, 0);
                        pictureBox1.Image = img;
                    }
                }
            }
        }

        /// <summary>
        /// Same overlay as MergeImage, but returns the new bitmap to the caller instead of showing
        /// it.
        /// </summary>
        private Image GetMergedImage(Image img, Image back)
        {
            Bitmap bitmap = new Bitmap(img, img.Width, img.Height);
            bitmap.SetResolution(72f, 72f);
            Bitmap backBitmap = new Bitmap(back, back.Width, back.Height);
            backBitmap.SetResolution(72f, 72f);
            img = bitmap;
            back = backBitmap;
            Graphics graphics = Graphics.FromImage(img);
            graphics.DrawImageUnscaled(back, 0, 0);
            graphics.Dispose();
            return img;
        }

        /// <summary>
        /// Same overlay as GetMergedImage, written to composeFile.
        /// </summary>
        private void composeImage(string composeFile, Image img, Image back)
        {
            Bitmap bitmap = new Bitmap(img, img.Width, img.Height);
            bitmap.SetResolution(72f, 72f);
            Bitmap backBitmap = new Bitmap(back, back.Width, back.Height);
            backBitmap.SetResolution(72f, 72f);
            img = bitmap;
            back = backBitmap;
            Graphics graphics = Graphics.FromImage(img);
            graphics.DrawImageUnscaled(back, 0, 0);
            graphics.Dispose();
            img.Save(composeFile);
        }

        /// <summary>
        /// Month-day and hour:minute:second with no zero padding, so minute 5 prints as 5.
        /// </summary>
        private string GetDateTime(string dateTime)
        {
            DateTime parsed = DateTime.Parse(dateTime);
            return parsed.Month + "-" + parsed.Day + " " + parsed.Hour + ":" + parsed.Minute + ":" + parsed.Second;
        }

        /// <summary>
        /// Zero-pads month and day only and puts the time on a second line of the queue cell; month
        /// 3 prints as 03 while minute 5 prints as 5.
        /// </summary>
        private string GetFormatDateTime(string dateTime)
        {
            DateTime parsed = DateTime.Parse(dateTime);
            string month = "";
            string day = "";
            month = ((parsed.Month >= 10) ? parsed.Month.ToString() : ("0" + parsed.Month));
            day = ((parsed.Day >= 10) ? parsed.Day.ToString() : ("0" + parsed.Day));
            return month + "-" + day + " \n" + parsed.Hour + ":" + parsed.Minute + ":" + parsed.Second;
        }

        /// <summary>
        /// Downloads into phoneDir with the same tmp_ scheme as DownloadImage, skipping files
        /// already present; errors only land in error.
        /// </summary>
        private void createPhoneImage(string imageUrl)
        {
            Uri uri = new Uri(imageUrl);
            string imageName = System.Web.HttpUtility.UrlDecode(uri.Segments.Last());
            string filePath = phoneDir + imageName;
            if (!File.Exists(filePath))
            {
                string tmpPath = phoneDir + "tmp_" + imageName;
                try
                {
                    CommonDownloadImage(imageUrl, filePath, tmpPath);
                }
                catch (Exception ex)
                {
                    RennoDorForm.error = ex.Message;
                }
            }
        }

        /// <summary>
        /// Ensures the queue image sits in imageDir before ShowQueueList loads it. Download errors
        /// are stored, and the later load then fails inside ShowQueueList's try.
        /// </summary>
        private void createProductImage(string imageUrl)
        {
            Uri uri = new Uri(imageUrl);
            string imageName = System.Web.HttpUtility.UrlDecode(uri.Segments.Last());
            string filePath = imageDir + imageName;
            if (File.Exists(filePath))
            {
                return;
            }
            string tmpPath = imageDir + "tmp_" + imageName;
            try
            {
                CommonDownloadImage(imageUrl, filePath, tmpPath);
            }
            catch (Exception ex)
            {
                RennoDorForm.error = ex.Message;
            }
        }

        /// <summary>
        /// Same naming rule as DownloadImage, so the result matches the saved file name.
        /// </summary>
        private string getImageName(string imageUrl)
        {
            Uri uri = new Uri(imageUrl);
            return System.Web.HttpUtility.UrlDecode(uri.Segments.Last());
        }

        /// <summary>
        /// For any language other than zh-cn, replaces four Chinese brand prefixes in a goods name
        /// with Latin spellings followed by a space.
        /// </summary>
        private string TransGoodsName(string name)
        {
            if (RennoDorForm.configs["language"] != "zh-cn")
            {
                name = name.Replace("小米", "Xiaomi ");
                name = name.Replace("红米", "Redmi ");
                name = name.Replace("华为", "HUAWEI ");
                name = name.Replace("荣耀", "HONOR ");
            }
            return name;
        }

        /// <summary>
        /// Reads the image through a FileStream opened for reading only.
        /// </summary>
        private Image LoadImage(string path)
        {
            Image result;
            using (FileStream stream = new FileStream(path, FileMode.Open, FileAccess.Read))
            {
                result = Image.FromStream(stream);
            }
            return result;
        }

        /// <summary>
        /// GetThumbnailImage requires an abort callback; returning false never aborts.
        /// </summary>
        private static bool ThumbnailCallback()
        {
            return false;
        }

        /// <summary>
        /// Fits an image inside a box while keeping its aspect ratio; images already inside keep
        /// their size. The larger ratio decides which side is pinned. Example: box 800×800 and
        /// image 1600×1200 give ratios 2 and 1.5, so width 800 and height round(1200 / 2) = 600; a
        /// 1600×1600 image gives 800×800.
        /// </summary>
        public static PicSize AdjustSize(int spcWidth, int spcHeight, int orgWidth, int orgHeight)
        {
            PicSize result = default(PicSize);
            if (orgWidth <= spcWidth && orgHeight <= spcHeight)
            {
                result.Width = orgWidth;
                result.Height = orgHeight;
            }
            else
            {
                float widthRatio = (float)orgWidth / (float)spcWidth;
                float heightRatio = (float)orgHeight / (float)spcHeight;
                if (widthRatio > heightRatio)
                {
                    result.Width = spcWidth;
                    result.Height = (int)((widthRatio >= 1f) ? Math.Round(orgHeight / widthRatio) : Math.Round(orgHeight * widthRatio));
                }
                else if (widthRatio < heightRatio)
                {
                    result.Height = spcHeight;
                    result.Width = (int)((heightRatio >= 1f) ? Math.Round(orgWidth / heightRatio) : Math.Round(orgWidth * heightRatio));
                }
                else
                {
                    result.Width = spcWidth;
                    result.Height = spcHeight;
                }
            }
            return result;
        }

        /// <summary>
        /// Rebuilds orderQueueTable and listViewQueueList from the server's queue array while
        /// keeping the selected entry by queue id. The first pass downloads each image if needed,
        /// caches an 800-bounded thumbnail under the queue id and records its URL; load failures
        /// are swallowed, so such a row has no picture. The second pass builds the visible rows in
        /// the same order, so table row i and list item i describe the same entry.
        /// </summary>
        private void ShowQueueList(JArray data)
        {
            string selectedQueueId = "";
            if (selectQueueIndex != -1)
            {
                // Read before the table is cleared, since the old index means nothing after the
                // rebuild.
                selectedQueueId = orderQueueTable.Rows[selectQueueIndex]["order_queue_id"].ToString();
            }
            listViewQueueList.Items.Clear();
            orderQueueTable.Rows.Clear();
            int count = 0;
            int selectedIndex = 0;
            Image.GetThumbnailImageAbort callback = ThumbnailCallback;
            foreach (JObject item in data)
            {
                createProductImage(item["works_image"].ToString());
                string imageName = getImageName(item["works_image"].ToString());
                string imagePath = imageDir + imageName;
                string queueId = item["id"].ToString();
                try
                {
                    if (!imageList.Images.ContainsKey(queueId))
                    {
                        using (Image image = LoadImage(imagePath))
                        {
                            PicSize picSize = AdjustSize(800, 800, image.Width, image.Height);
                            Image thumbnail = image.GetThumbnailImage(picSize.Width, picSize.Height, callback, IntPtr.Zero);
                            imageList.Images.Add(queueId, thumbnail);
                            if (!bigImageList.ContainsKey(queueId))
                            {
                                bigImageList.Add(queueId, thumbnail);
                            }
                            // Only the first image loaded sets the shared size; later images leave
                            // it alone.
                            if (commonImgWidth == 0)
                            {
                                commonImgWidth = image.Width;
                                commonImgHeight = image.Height;
                            }
                        }
                    }
                }
                catch
                {
                }
                if (!worksImages.ContainsKey(queueId))
                {
                    worksImages[queueId] = item["works_image"].ToString();
                }
                DataRow dataRow = orderQueueTable.NewRow();
                dataRow["order_id"] = item["order_id"].ToString();
                dataRow["order_queue_id"] = item["id"].ToString();
                dataRow["works_id"] = item["works_id"].ToString();
                dataRow["copies"] = item["copies"].ToString();
                dataRow["printed_copies"] = item["printed_copies"].ToString();
                dataRow["customize_size_id"] = item["customize_size_id"].ToString();
                orderQueueTable.Rows.Add(dataRow);
            }
            // Fallback size when no image loaded at all.
            if (commonImgHeight == 0 || commonImgWidth == 0)
            {
                commonImgWidth = 280;
                commonImgHeight = 380;
            }
            // Small images show at 80×80 whatever size the stored thumbnail has.
            imageList.ImageSize = new Size(80, 80);
            listViewQueueList.SmallImageList = imageList;
            foreach (JObject item in data)
            {
                ListViewItem listViewItem = new ListViewItem();
                listViewItem.SubItems.Clear();
                // Rows whose status is "1" get green text in their first cell.
                if (item["status"].ToString() == "1")
                {
                    listViewItem.SubItems[0].ForeColor = Color.Green;
                }
                listViewItem.SubItems.Add(item["id"].ToString());
                // Mode 8 labels catalogue sizes by goods name and spec and custom sizes in
                // millimetres; other modes always show millimetres.
                if (globalUsedApplets == 8)
                {
                    if (item["customize_size_id"].ToString() == "0")
                    {
                        listViewItem.SubItems.Add(item["goods_name"].ToString() + "-" + item["goods_specs"].ToString());
                    }
                    else
                    {
                        listViewItem.SubItems.Add(item["print_width"].ToString() + " X " + item["print_height"].ToString() + "(mm)");
                    }
                }
                else
                {
                    listViewItem.SubItems.Add(item["print_width"].ToString() + " X " + item["print_height"].ToString() + "(mm)");
                }
                listViewItem.SubItems.Add(item["copies"].ToString());
                listViewItem.SubItems.Add(item["printed_copies"].ToString());
                string formatDateTime = GetFormatDateTime(item["create_time"].ToString());
                listViewItem.SubItems.Add(formatDateTime);
                // ImageKey ties the row to its thumbnail in imageList by queue id.
                listViewItem.ImageKey = item["id"].ToString();
                listViewQueueList.Items.Add(listViewItem);
                if (item["id"].ToString() == selectedQueueId)
                {
                    selectedIndex = count;
                }
                count++;
            }
            if (count >= 6)
            {
                listViewQueueList.Columns[5].Width = 63;
            }
            // Restores the earlier selection by queue id; when that id is gone, selectedIndex
            // keeps its starting 0 and the first row is selected.
            if (selectQueueIndex >= 0 && selectedIndex >= 0)
            {
                listViewQueueList.Items[selectedIndex].Selected = true;
                listViewQueueList.Items[selectedIndex].Focused = true;
            }
            else if (listViewQueueList.Items.Count >= 1)
            {
                listViewQueueList.Items[0].Selected = true;
                listViewQueueList.Items[0].Selected = true;
            }
            else
            {
                selectQueueIndex = -1;
            }
        }

        private void MessageList_SelectedIndexChanged(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Keeps selectQueueIndex in step with the list selection and shows the entry's preview:
        /// the cached image when bigImageList has one, otherwise the full file from imageDir, which
        /// is then cached. Deselecting clears the preview. The caption comes from the row's
        /// goods-or-size column.
        /// </summary>
        private void listViewQueueList_SelectedIndexChanged(object sender, EventArgs e)
        {
            int count = listViewQueueList.SelectedItems.Count;
            if (count == 0)
            {
                selectQueueIndex = -1;
                labelForProductImage.Text = "";
                pictureBox1.Image = null;
                GC.Collect();
            }
            else
            {
                if (count <= 0)
                {
                    return;
                }
                LabelShowStatus.Text = "";
                selectQueueIndex = listViewQueueList.SelectedItems[0].Index;
                string key = orderQueueTable.Rows[selectQueueIndex]["order_queue_id"].ToString();
                if (!bigImageList.ContainsKey(key))
                {
                    string imageName = getImageName(worksImages[key]);
                    string path = imageDir + imageName;
                    Image image = LoadImage(path);
                    bigImageList.Add(key, image);
                    pictureBox1.Image = image;
                    GC.Collect();
                }
                else
                {
                    pictureBox1.Image = bigImageList[key];
                    GC.Collect();
                }
                labelForProductImage.Text = listViewQueueList.SelectedItems[0].SubItems[2].Text;
            }
        }

        private void MessageList_SizeChanged(object sender, EventArgs e)
        {
        }

        private void listViewQueueList_SizeChanged(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Comma-joined MACs of WMI adapters whose description mentions neither miniport nor
        /// virtual, with colons turned to dashes; any WMI error gives "unknown".
        /// </summary>
        public static string GetAllMacAddress()
        {
            try
            {
                string macList = "";
                ManagementClass managementClass = new ManagementClass("Win32_NetworkAdapterConfiguration");
                foreach (ManagementObject instance in managementClass.GetInstances())
                {
                    if (instance["MacAddress"] != null && instance["Description"] != null)
                    {
                        string description = instance["Description"].ToString().ToLower();
                        if (!description.Contains("miniport") && !description.Contains("virtual"))
                        {
                            macList += instance["MacAddress"].ToString();
                            macList += ",";
                        }
                    }
                }
                return macList.Trim(',').Replace(':', '-');
            }
            catch
            {
                return "unknown";
            }
        }

        /// <summary>
        /// Picks the machine's main MAC for the WebSocket query: the first adapter whose
        /// description has one of four wired-adapter keywords and none of the wireless or virtual
        /// words, else the first other adapter with a MAC. Colons become dashes; an empty result
        /// means no adapter had a MAC, and any WMI error gives "unknown".
        /// </summary>
        public static string GetMainMacAddress()
        {
            try
            {
                string mac = "";
                string wiredMac = "";
                string otherMac = "";
                ManagementClass managementClass = new ManagementClass("Win32_NetworkAdapterConfiguration");
                ManagementObjectCollection instances = managementClass.GetInstances();
                string description = "";
                foreach (ManagementObject item in instances)
                {
                    if (item["MacAddress"] == null || item["Description"] == null)
                    {
                        continue;
                    }
                    try
                    {
                        description = item["Description"].ToString().ToLower();
                    }
                    catch
                    {
                        description = "";
                    }
                    mac = item["MacAddress"].ToString();
                    if (mac == "")
                    {
                        continue;
                    }
                    if (description.Contains("controller") || description.Contains("ethernet") || description.Contains("realtek") || description.Contains("gbe"))
                    {
                        if (!description.Contains("wireless") && !description.Contains("wi-fi") && !description.Contains("wifi") && !description.Contains("virtual"))
                        {
                            if (wiredMac == "")
                            {
                                wiredMac = mac;
                            }
                            continue;
                        }
                    }
                    if (otherMac == "")
                    {
                        otherMac = mac;
                    }
                }
                mac = ((wiredMac != "") ? wiredMac : otherMac);
                return mac.Replace(':', '-');
            }
            catch
            {
                return "unknown";
            }
        }

        /// <summary>
        /// BitConverter gives dash-separated hex. Among adapters with an address, the last whose
        /// description contains family controller wins, otherwise the last other one; a failure
        /// shows a message box and returns an empty string.
        /// </summary>
        public static string GetMacByNetworkInterface()
        {
            string result = "";
            try
            {
                System.Net.NetworkInformation.NetworkInterface[] allNetworkInterfaces = System.Net.NetworkInformation.NetworkInterface.GetAllNetworkInterfaces();
                string familyController = "Family Controller";
                familyController = familyController.ToLower();
                string controllerMac = "";
                string otherMac = "";
                string description = "";
                string mac = "";
                foreach (System.Net.NetworkInformation.NetworkInterface networkInterface in allNetworkInterfaces)
                {
                    try
                    {
                        description = networkInterface.Description.ToLower();
                    }
                    catch
                    {
                        description = "";
                    }
                    try
                    {
                        mac = BitConverter.ToString(networkInterface.GetPhysicalAddress().GetAddressBytes());
                    }
                    catch
                    {
                        mac = "";
                    }
                    if (mac != "")
                    {
                        if (description.Contains(familyController))
                        {
                            controllerMac = mac;
                        }
                        else
                        {
                            otherMac = mac;
                        }
                    }
                }
                result = ((controllerMac != "") ? controllerMac : otherMac);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
            return result;
        }

        /// <summary>
        /// Normalises both sides to dashes and returns true when any IP-enabled adapter's MAC
        /// occurs inside the bound string, so a list of several MACs matches any of them. Any WMI
        /// error returns false, which InitailizeSystem treats as unauthorised.
        /// </summary>
        public static bool CheckMacAddress(string macAddress)
        {
            macAddress = macAddress.Replace(':', '-');
            try
            {
                string localMac = "";
                ManagementClass managementClass = new ManagementClass("Win32_NetworkAdapterConfiguration");
                foreach (ManagementObject instance in managementClass.GetInstances())
                {
                    if ((bool)instance["IPEnabled"])
                    {
                        localMac = instance["MacAddress"].ToString().Replace(':', '-');
                        if (macAddress.Contains(localMac))
                        {
                            return true;
                        }
                    }
                }
                return false;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Hides the tray icon first so it does not linger after exit, then closes and exits.
        /// </summary>
        private void buttonExit_Click(object sender, EventArgs e)
        {
            notifyIcon1.Visible = false;
            Close();
            Dispose();
            Application.Exit();
        }

        private void buttonAbout_Click(object sender, EventArgs e)
        {
            Helper helper = new Helper();
            helper.ShowDialog();
        }

        private void ToolStripMenuItemClearLog_Click(object sender, EventArgs e)
        {
            MessageList.Items.Clear();
        }

        /// <summary>
        /// Deletes files whose age by creation time exceeds saveDay whole days and records the run
        /// time. Example with saveDay 3: a file 3 days 20 hours old has Days 3 and stays; at 4 days
        /// it is deleted. Subfolders are not touched.
        /// </summary>
        private void DeleteFile(string fileDirect, int saveDay)
        {
            DateTime now = DateTime.Now;
            RennoDorForm.deleteTime = now;
            DirectoryInfo directoryInfo = new DirectoryInfo(fileDirect);
            FileInfo[] files = directoryInfo.GetFiles();
            foreach (FileInfo fileInfo in files)
            {
                if ((now - fileInfo.CreationTime).Days > saveDay)
                {
                    File.Delete(fileInfo.FullName);
                }
            }
        }

        /// <summary>
        /// Hourly tick that prunes only when at least two whole days have passed since deleteTime;
        /// a gap of 1 day 20 hours counts as 1 and is skipped.
        /// </summary>
        private void timerDeleteImages_Tick(object sender, EventArgs e)
        {
            try
            {
                if ((DateTime.Now - RennoDorForm.deleteTime).Days > 1)
                {
                    DeleteFile(imageDir, 3);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// One resend of the pending "200" serial message when no acknowledgment removed it; the
        /// timer then stops, so there is no second retry.
        /// </summary>
        private void LoopSendTimer_Tick(object sender, EventArgs e)
        {
            try
            {
                if (RennoDorForm.serialMsgs.ContainsKey("200"))
                {
                    Invoke(new EventHandler(delegate
                    {
                        serialPort1.WriteLine(RennoDorForm.serialMsgs["200"]);
                    }));
                }
                LoopSendTimer.Stop();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Sets StaticGlobal.SYSERROR to the text, then opens the Error dialog modally.
        /// </summary>
        private void ShowError(string errorInfo)
        {
            StaticGlobal.SYSERROR = errorInfo;
            Error error = new Error();
            error.ShowDialog();
        }

        /// <summary>
        /// timerForCloseForm starts before ShowDialog because ShowDialog blocks until the dialog
        /// closes; 10 s later the tick closes it.
        /// </summary>
        private void ShowSuccess(string successInfo)
        {
            StaticGlobal.SYSERROR = successInfo;
            timerForCloseForm.Start();
            successDlg = new Success();
            successDlg.ShowDialog();
        }

        /// <summary>
        /// Handles commands from the serial device, each a query string starting with CMD=. Command
        /// 01 reports whether material is placed, 02 ink levels, 03 acknowledges one of this
        /// program's messages, and 04 a hardware error. Exceptions are stored in error and the rest
        /// of the burst is dropped.
        /// </summary>
        private void serialPort1_DataReceived(object sender, System.IO.Ports.SerialDataReceivedEventArgs e)
        {
            // Short pause so the rest of a burst reaches the buffer before everything is read in
            // one go.
            System.Threading.Thread.Sleep(20);
            try
            {
                int bytesToRead = serialPort1.BytesToRead;
                byte[] buffer = new byte[bytesToRead];
                serialPort1.Read(buffer, 0, bytesToRead);
                // Several commands can arrive together; splitting on CMD= and restoring the prefix
                // yields one query string each. Example: CMD=02&INK=1CMD=03&MSG=200 gives
                // CMD=02&INK=1 and CMD=03&MSG=200. Text before the first CMD= is dropped.
                string[] commands = Regex.Split(Encoding.Default.GetString(buffer), "CMD=");
                string singleData = "";
                for (int i = 1; i < commands.Length; i++)
                {
                    singleData = "CMD=" + commands[i];
                    Invoke(new EventHandler(delegate
                    {
                        ShowAndLog(singleData, Color.Black);
                    }));
                    Dictionary<string, string> command = HttpHelper.ParseToDictionary(singleData);
                    // Each incoming command other than an acknowledgment is answered with CMD=03
                    // and its MSG before it is handled.
                    if (command["CMD"] != "03" && command.ContainsKey("MSG"))
                    {
                        serialPort1.Write("CMD=03&MSG=" + command["MSG"]);
                    }
                    switch (command["CMD"])
                    {
                        case "01":
                            // STATUS "1" means ready, so InputedGoods asks the server to dispatch;
                            // otherwise the error is shown and the button released.
                            if (command["STATUS"] == "1")
                            {
                                Invoke(new EventHandler(delegate
                                {
                                    InputedGoods();
                                }));
                            }
                            else
                            {
                                ShowError("打印平台尚未放置材料，请检查");
                                Invoke(new EventHandler(delegate
                                {
                                    ChangeSubmitButton(enable: true);
                                }));
                            }
                            break;
                        case "02":
                            {
                                if (lastInk == command["INK"])
                                {
                                    // continue moves on to the next command in the burst, skipping
                                    // the unchanged reading.
                                    continue;
                                }
                                lastInk = command["INK"];
                                JObject sendData = new JObject();
                                sendData["ink"] = command["INK"];
                                Invoke(new EventHandler(delegate
                                {
                                    SendMsg("inkStatus", sendData);
                                }));
                                break;
                            }
                        case "03":
                            if (command.ContainsKey("MSG"))
                            {
                                // Acknowledgment for serialPortWrite's message; removing it stops
                                // LoopSendTimer_Tick's resend.
                                RennoDorForm.serialMsgs.Remove(command["MSG"]);
                            }
                            break;
                        case "04":
                            // A new hardware CODE is sent as an error keyed by that code, the
                            // button is released, the current order reset and the error shown; a
                            // repeated code is ignored.
                            if (lastHardwareError != command["CODE"])
                            {
                                lastHardwareError = command["CODE"];
                                JObject errorMsg = new JObject();
                                JObject send = new JObject();
                                errorMsg[command["CODE"]] = command["ERROR"];
                                send["msg"] = errorMsg.ToString();
                                Invoke(new EventHandler(delegate
                                {
                                    SendMsg("error", send);
                                    ChangeSubmitButton(enable: true);
                                }));
                                InitializeOrderData();
                                ShowError("错误编码：" + command["CODE"] + "  错误信息：" + command["ERROR"]);
                            }
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                RennoDorForm.error = ex.Message;
            }
        }

        /// <summary>
        /// Cancels the selected queue entry on the server and removes its row and cached images
        /// locally. isPrinting is "1" only for the first row. The preview is cleared and selection
        /// reset only when the entry is the current order in configs.
        /// </summary>
        private void ClearSelectedItem()
        {
            if (selectQueueIndex >= 0)
            {
                JObject data = new JObject();
                if (selectQueueIndex == 0)
                {
                    data["isPrinting"] = "1";
                }
                else
                {
                    data["isPrinting"] = "0";
                }
                data["cancelType"] = "single";
                string queueId = orderQueueTable.Rows[selectQueueIndex]["order_queue_id"].ToString();
                data["order_id"] = orderQueueTable.Rows[selectQueueIndex]["order_id"].ToString();
                data["order_queue_id"] = queueId;
                data["works_id"] = orderQueueTable.Rows[selectQueueIndex]["works_id"].ToString();
                SendMsg("cancelQueue", data, withId: true);
                listViewQueueList.Items.RemoveAt(selectQueueIndex);
                ClearPrintData(queueId);
                if (queueId == RennoDorForm.configs["order_queue_id"])
                {
                    pictureBox1.Image = null;
                    labelForProductImage.Text = "";
                    selectQueueIndex = -1;
                }
            }
            else
            {
                ShowError("清空失败！未选中打印订单，请选中。");
            }
        }

        private void toolStripMenuItemCancelSingle_Click(object sender, EventArgs e)
        {
            ClearSelectedItem();
        }

        /// <summary>
        /// Batch cancel: the payload carries the current order's ids from configs with isPrinting
        /// "1", and all local rows and caches are emptied.
        /// </summary>
        private void ClearAllItems()
        {
            JObject data = new JObject();
            data["cancelType"] = "batch";
            data["isPrinting"] = "1";
            data["order_id"] = RennoDorForm.configs["order_id"];
            data["order_queue_id"] = RennoDorForm.configs["order_queue_id"];
            data["works_id"] = RennoDorForm.configs["works_id"];
            SendMsg("cancelQueue", data, withId: true);
            listViewQueueList.Items.Clear();
            ClearAllPrintData();
            pictureBox1.Image = null;
            labelForProductImage.Text = "";
            selectQueueIndex = -1;
        }

        private void ToolStripMenuItemCancelAll_Click(object sender, EventArgs e)
        {
            ClearAllItems();
        }

        /// <summary>
        /// Enabled shows the blue print caption; disabled shows the gray printing caption while a
        /// job is in flight.
        /// </summary>
        private void ChangeSubmitButton(bool enable)
        {
            if (enable)
            {
                buttonSubmitPrint.Enabled = true;
                buttonSubmitPrint.BackColor = Color.DodgerBlue;
                buttonSubmitPrint.Text = Language.dicLanguage["button_text_print"];
            }
            else
            {
                buttonSubmitPrint.Enabled = false;
                buttonSubmitPrint.BackColor = Color.Gray;
                buttonSubmitPrint.Text = Language.dicLanguage["button_text_printing"];
            }
        }

        /// <summary>
        /// Locks the print button with the cleaning caption while head cleaning runs;
        /// timerClearHead_Tick unlocks it.
        /// </summary>
        private void ChangeClearHeadButton(bool enable)
        {
            if (enable)
            {
                buttonSubmitPrint.Enabled = true;
                buttonSubmitPrint.BackColor = Color.DodgerBlue;
                buttonSubmitPrint.Text = Language.dicLanguage["button_text_print"];
            }
            else
            {
                buttonSubmitPrint.Enabled = false;
                buttonSubmitPrint.BackColor = Color.Gray;
                buttonSubmitPrint.Text = Language.dicLanguage["button_text_clearing"];
            }
        }

        /// <summary>
        /// Looks for a queue entry with this order_queue_id; on a match it selects it and shows
        /// imgs and backs at that index merged in pictureBox1. It needs imgs and backs to hold an
        /// entry for each table row.
        /// </summary>
        public bool CheckCode(string code)
        {
            bool result = false;
            int index = 0;
            foreach (DataRow item in orderQueueTable.Rows)
            {
                if (code == item["order_queue_id"].ToString())
                {
                    result = true;
                    selectQueueIndex = index;
                    Image image = GetImageFromUrl(imgs[index].ToString());
                    Image back = GetImageFromUrl(backs[index].ToString());
                    MergeImage(image, back);
                }
                index++;
            }
            return result;
        }

        /// <summary>
        /// Sets the print button state and echoes flag back.
        /// </summary>
        public bool RecoveryButton(bool flag)
        {
            ChangeSubmitButton(flag);
            return flag;
        }

        /// <summary>
        /// Sends inputedGoods for the selected row and shows the printing caption, returning flag
        /// unchanged.
        /// </summary>
        public bool GoToPrint(bool flag)
        {
            InputedGoods();
            buttonSubmitPrint.Text = Language.dicLanguage["button_text_printing"];
            return flag;
        }

        /// <summary>
        /// Needs a current order in configs; it sends inputedGoods and arms the 30 s watchdog,
        /// otherwise it shows the not-selected error and releases the button.
        /// </summary>
        private void buttonSubmitPrint_Click(object sender, EventArgs e)
        {
            ChangeSubmitButton(enable: false);
            if (RennoDorForm.configs["order_queue_id"] != "0")
            {
                InputedGoods();
                sendingPrint = 1;
                timerSendingPrint.Start();
            }
            else
            {
                ShowError(Language.dicLanguage["msg_content_unselect_order"]);
                ChangeSubmitButton(enable: true);
            }
        }

        /// <summary>
        /// Sends a CMD=00 setting with the given STATUS, without waiting for an acknowledgment.
        /// </summary>
        private void SendSetting(string status)
        {
            Dictionary<string, string> serialParam = new Dictionary<string, string>
            {
                { "CMD", "00" },
                { "MSG", "200" },
                { "STATUS", status }
            };
            serialPortWriteNoResponse(serialParam);
        }

        private void button1_Click_1(object sender, EventArgs e)
        {
            Dictionary<string, string> serialParam = new Dictionary<string, string>
            {
                { "CMD", "00" },
                { "MSG", "200" },
                { "STATUS", "1" }
            };
            serialPortWriteNoResponse(serialParam);
        }

        /// <summary>
        /// Retries pcInit every 10 s with a network warning each time. On success it starts the
        /// services and applies the language once; the following tick then stops the timer.
        /// </summary>
        private void timerInitial_Tick(object sender, EventArgs e)
        {
            try
            {
                if (!RennoDorForm.isInitial)
                {
                    ShowAndLog(Language.dicLanguage["msg_content_network_exption"], Color.Orange);
                    InitailizeSystem();
                    if (RennoDorForm.isInitial)
                    {
                        StartService();
                        BindLanguage();
                    }
                }
                else
                {
                    timerInitial.Stop();
                }
            }
            catch
            {
            }
        }

        private void timerCheckCommand_Tick(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Each busy result starts this one-shot. Ticks with busyTimes 0, 1 and 2 ask the server to
        /// resend prePrint; the fourth busy tick reports the failure, resets the count and releases
        /// the button.
        /// </summary>
        private void timerCheckBusy_Tick(object sender, EventArgs e)
        {
            try
            {
                if (RennoDorForm.busyTimes < 3)
                {
                    JObject data = new JObject();
                    data["type"] = "0";
                    data["code"] = "0";
                    data["msg"] = "";
                    SendMsg("prePrint", data, withId: true);
                    InvokeShowAndLog("重发打印指令", Color.Orange);
                    RennoDorForm.busyTimes++;
                }
                else
                {
                    RennoDorForm.busyTimes = 0;
                    JObject sysData = new JObject();
                    JObject busyMsg = new JObject();
                    busyMsg["01"] = "打印机返回打印忙导致无法继续打印";
                    sysData["msg"] = busyMsg.ToString();
                    SendMsg("sysMsg", sysData);
                    ChangeSubmitButton(enable: true);
                    InvokeShowAndLog("[打印机状态]打印机返回打印忙导致无法继续打印", Color.Orange);
                }
                timerCheckBusy.Stop();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Like timerCheckBusy_Tick with a budget of five resends; the sixth tick reports a
        /// cleaning error under code 06 and resets the count.
        /// </summary>
        private void timerCheckCleanTimes_Tick(object sender, EventArgs e)
        {
            try
            {
                if (RennoDorForm.cleanTimes < 5)
                {
                    JObject data = new JObject();
                    data["type"] = "0";
                    data["code"] = "0";
                    data["msg"] = "";
                    SendMsg("prePrint", data, withId: true);
                    InvokeShowAndLog("重发打印指令", Color.Orange);
                    RennoDorForm.cleanTimes++;
                }
                else
                {
                    RennoDorForm.cleanTimes = 0;
                    JObject errorData = new JObject();
                    JObject cleanMsg = new JObject();
                    cleanMsg["06"] = "打印机清洗导致无法继续打印";
                    errorData["msg"] = cleanMsg.ToString();
                    SendMsg("error", errorData);
                    ChangeSubmitButton(enable: true);
                    InvokeShowAndLog("[打印机状态]打印机清洗导致无法继续打印", Color.Orange);
                }
                timerCheckCleanTimes.Stop();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Closes the success dialog if one was opened, then stops so it fires only once per
        /// dialog.
        /// </summary>
        private void timerForCloseForm_Tick(object sender, EventArgs e)
        {
            if (successDlg != null)
            {
                successDlg.Close();
            }
            timerForCloseForm.Stop();
        }

        /// <summary>
        /// Fires 30 s after a print request. When sendingPrint is still 1, no print or noPackage
        /// event came back, so it reports a timeout and releases the button.
        /// </summary>
        private void timerSendingPrint_Tick(object sender, EventArgs e)
        {
            try
            {
                if (sendingPrint == 1)
                {
                    sendingPrint = 0;
                    Invoke(new EventHandler(delegate
                    {
                        ShowError(Language.dicLanguage["msg_content_network_time_out"]);
                        ChangeSubmitButton(enable: true);
                    }));
                }
                timerSendingPrint.Stop();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Applies the loaded language to every caption; the package panel is shown and filled only
        /// for package plans. Column captions are set by index, so both lists need their columns
        /// added first, as RennoDorForm_Shown does.
        /// </summary>
        private void BindLanguage()
        {
            // Title is the localised name, then v and the assembly version.
            Text = Language.dicLanguage["form_common_title"] + " v" + RennoDorForm.softVersion;
            skinButtonServerStatus.Text = Language.dicLanguage["label_text_server"];
            skinButtonPrinterStatus.Text = Language.dicLanguage["label_text_printer"];
            labelForProductImage.Text = Language.dicLanguage["label_text_waiting_print"];
            skinButtonAbout.Text = Language.dicLanguage["button_text_about"];
            skinButtonExit.Text = Language.dicLanguage["button_text_exit"];
            skinButtonLanguage.Text = Language.dicLanguage["button_text_language"];
            buttonSubmitPrint.Text = Language.dicLanguage["button_text_print"];
            skinButtonClearAll.Text = Language.dicLanguage["button_text_clear_all_items"];
            skinButtonClearSelected.Text = Language.dicLanguage["button_text_clear_single_item"];
            btnWireframe.Text = Language.dicLanguage["button_text_print_wireframe"];
            MessageList.Columns[0].Text = Language.dicLanguage["listview_log_time"];
            MessageList.Columns[1].Text = Language.dicLanguage["listview_log_info"];
            listViewQueueList.Columns[0].Text = Language.dicLanguage["listview_queue_picture"];
            listViewQueueList.Columns[1].Text = Language.dicLanguage["listview_queue_code"];
            listViewQueueList.Columns[2].Text = Language.dicLanguage["listview_queue_goods_name"];
            listViewQueueList.Columns[3].Text = Language.dicLanguage["listview_queue_total"];
            listViewQueueList.Columns[4].Text = Language.dicLanguage["listview_queue_finish"];
            listViewQueueList.Columns[5].Text = Language.dicLanguage["listview_queue_order_time"];
            ToolStripMenuItemShowWindow.Text = Language.dicLanguage["content_menu_show_window"];
            ToolStripMenuItemHideWindow.Text = Language.dicLanguage["content_menu_hide_window"];
            ToolStripMenuItemExit.Text = Language.dicLanguage["content_menu_exit_window"];
            ToolStripMenuItemClearLog.Text = Language.dicLanguage["content_menu_clean_log"];
            toolStripMenuItemCancelSingle.Text = Language.dicLanguage["content_menu_cancel_single"];
            ToolStripMenuItemCancelAll.Text = Language.dicLanguage["content_menu_cancel_all"];
            if (isPackage == 1)
            {
                panelEdition.Visible = true;
                initialEdition();
            }
        }

        /// <summary>
        /// Opens the language dialog; its ChangeTextVal event applies the choice.
        /// </summary>
        private void buttonLanguage_Click(object sender, EventArgs e)
        {
            ChangeLanguage changeLanguage = new ChangeLanguage();
            changeLanguage.ChangeTextVal += ChangeTextVal;
            changeLanguage.ShowDialog();
        }

        /// <summary>
        /// Persists the chosen language, reloads the dictionary and rebinds all captions at once.
        /// </summary>
        public void ChangeTextVal(string TextVal)
        {
            iniFile.writeIni("TASKINFO", "language", TextVal);
            RennoDorForm.configs["language"] = TextVal;
            Language.LoadLanguage(TextVal);
            BindLanguage();
        }

        private void ucBtnExtAbout_BtnClick(object sender, EventArgs e)
        {
            Helper helper = new Helper();
            helper.ShowDialog();
        }

        private void ucBtnExtLanguage_BtnClick(object sender, EventArgs e)
        {
            ChangeLanguage changeLanguage = new ChangeLanguage();
            changeLanguage.ChangeTextVal += ChangeTextVal;
            changeLanguage.ShowDialog();
        }

        private void ucBtnExtExit_BtnClick(object sender, EventArgs e)
        {
            notifyIcon1.Visible = false;
            Close();
            Dispose();
            Application.Exit();
        }

        private void skinButtonAbout_Click(object sender, EventArgs e)
        {
            Helper helper = new Helper();
            helper.ShowDialog();
        }

        private void skinButtonLanguage_Click(object sender, EventArgs e)
        {
            ChangeLanguage changeLanguage = new ChangeLanguage();
            changeLanguage.ChangeTextVal += ChangeTextVal;
            changeLanguage.ShowDialog();
        }

        /// <summary>
        /// Closes the log writer and stream before exiting; AutoFlush has already written every
        /// line.
        /// </summary>
        private void skinButtonExit_Click(object sender, EventArgs e)
        {
            notifyIcon1.Visible = false;
            notifyIcon1.Dispose();
            logStreamWriter.Close();
            logFileStream.Close();
            Close();
            Dispose();
            Application.Exit();
        }

        /// <summary>
        /// Wired to buttonSubmitPrint. Locks the button, requires a selected row and opens the
        /// SurePrint dialog prefilled from that row; its SurePrint or CancelPrint callback
        /// continues the flow. printedCopies is loaded from the row here so StatusCheck counts on
        /// from copies already done.
        /// </summary>
        private void skinButtonPrint_Click(object sender, EventArgs e)
        {
            ChangeSubmitButton(enable: false);
            if (selectQueueIndex < 0)
            {
                ShowError(Language.dicLanguage["msg_content_unselect_order"]);
                ChangeSubmitButton(enable: true);
                return;
            }
            SurePrint surePrint = new SurePrint();
            surePrint.pictureBox1.Image = pictureBox1.Image;
            if (listViewQueueList.SelectedItems.Count > 0)
            {
                surePrint.productName = listViewQueueList.SelectedItems[0].SubItems[2].Text;
                surePrint.totalCopies = Convert.ToInt32(orderQueueTable.Rows[selectQueueIndex]["copies"].ToString());
                surePrint.worksId = Convert.ToInt32(orderQueueTable.Rows[selectQueueIndex]["works_id"].ToString());
                // customize_size_id is passed only in mode 6; other modes pass 0.
                surePrint.customizeSizeId = ((globalUsedApplets == 6) ? Convert.ToInt32(orderQueueTable.Rows[selectQueueIndex]["customize_size_id"].ToString()) : 0);
                surePrint.supportCopy = RennoDorForm.configs["support_copy"];
                printedCopies = Convert.ToInt32(orderQueueTable.Rows[selectQueueIndex]["printed_copies"].ToString());
            }
            surePrint.SurePrintEvent += this.SurePrint;
            surePrint.CancelPrintEvent += CancelPrint;
            surePrint.ShowDialog();
        }

        /// <summary>
        /// Confirmation callback: stores the chosen copy count, shows it in column 3, sends
        /// inputedGoods for the selected row and arms the 30 s watchdog that the server's print
        /// event stops.
        /// </summary>
        public void SurePrint(string name, int copy)
        {
            copies = copy;
            listViewQueueList.Items[selectQueueIndex].SubItems[3].Text = copies.ToString();
            InputedGoods();
            sendingPrint = 1;
            timerSendingPrint.Start();
        }

        /// <summary>
        /// Dialog cancelled: only the print button is released.
        /// </summary>
        public void CancelPrint(string name)
        {
            ChangeSubmitButton(enable: true);
        }

        /// <summary>
        /// Every colour state is set so the indicator keeps its colour under hover and press.
        /// </summary>
        private void ChangeServerStatusColor(Color color)
        {
            skinButtonServerStatus.BaseColor = color;
            skinButtonServerStatus.BorderColor = color;
            skinButtonServerStatus.DownBaseColor = color;
            skinButtonServerStatus.MouseBaseColor = color;
        }

        private void ChangePrinterStatusColor(Color color)
        {
            skinButtonPrinterStatus.BaseColor = color;
            skinButtonPrinterStatus.BorderColor = color;
            skinButtonPrinterStatus.DownBaseColor = color;
            skinButtonPrinterStatus.MouseBaseColor = color;
        }

        /// <summary>
        /// Rows use default drawing; only the header is custom drawn.
        /// </summary>
        private void listViewQueueList_DrawItem(object sender, DrawListViewItemEventArgs e)
        {
            e.DrawDefault = true;
        }

        /// <summary>
        /// Paints each header cell as a dark block with white text, leaving a 1 px gap between
        /// cells. Example: widths 85 and 50 give cells at x 0 width 85 and x 86 width 49, with text
        /// 3 px in from each cell's left edge.
        /// </summary>
        private void listViewQueueList_DrawColumnHeader(object sender, DrawListViewColumnHeaderEventArgs e)
        {
            Rectangle bounds = default(Rectangle);
            Point location = default(Point);
            Font font = new Font("宋体", 10f, FontStyle.Regular);
            SolidBrush headerBrush = new SolidBrush(Color.FromArgb(38, 38, 38));
            SolidBrush textBrush = new SolidBrush(Color.White);
            if (listViewQueueList.Columns.Count == 0)
            {
                return;
            }
            int count = listViewQueueList.Columns.Count;
            bounds.Y = 0;
            bounds.Height = e.Bounds.Height;
            location.Y = 5;
            for (int i = 0; i < count; i++)
            {
                if (i == 0)
                {
                    bounds.X = 0;
                    bounds.Width = listViewQueueList.Columns[i].Width;
                }
                else
                {
                    bounds.X += bounds.Width;
                    bounds.X += 1;
                    bounds.Width = listViewQueueList.Columns[i].Width - 1;
                }
                e.Graphics.FillRectangle(headerBrush, bounds);
                location.X = bounds.X + 3;
                e.Graphics.DrawString(listViewQueueList.Columns[i].Text, font, textBrush, location);
            }
        }

        /// <summary>
        /// Same header painting as listViewQueueList_DrawColumnHeader, applied to the log list.
        /// </summary>
        private void MessageList_DrawColumnHeader(object sender, DrawListViewColumnHeaderEventArgs e)
        {
            Rectangle bounds = default(Rectangle);
            Point location = default(Point);
            Font font = new Font("宋体", 10f, FontStyle.Regular);
            SolidBrush headerBrush = new SolidBrush(Color.FromArgb(38, 38, 38));
            SolidBrush textBrush = new SolidBrush(Color.White);
            if (MessageList.Columns.Count == 0)
            {
                return;
            }
            int count = MessageList.Columns.Count;
            bounds.Y = 0;
            bounds.Height = e.Bounds.Height;
            location.Y = 5;
            for (int i = 0; i < count; i++)
            {
                if (i == 0)
                {
                    bounds.X = 0;
                    bounds.Width = MessageList.Columns[i].Width;
                }
                else
                {
                    bounds.X += bounds.Width;
                    bounds.X += 1;
                    bounds.Width = MessageList.Columns[i].Width - 1;
                }
                e.Graphics.FillRectangle(headerBrush, bounds);
                location.X = bounds.X + 3;
                e.Graphics.DrawString(MessageList.Columns[i].Text, font, textBrush, location);
            }
        }

        private void MessageList_DrawItem(object sender, DrawListViewItemEventArgs e)
        {
            e.DrawDefault = true;
        }

        /// <summary>
        /// Outlines the area being repainted with a dark pen.
        /// </summary>
        private void pictureBox1_Paint(object sender, PaintEventArgs e)
        {
            Pen pen = new Pen(Color.FromArgb(40, 40, 40));
            e.Graphics.DrawRectangle(pen, e.ClipRectangle.X, e.ClipRectangle.Y, e.ClipRectangle.X + e.ClipRectangle.Width - 1, e.ClipRectangle.Y + e.ClipRectangle.Height - 1);
        }

        /// <summary>
        /// Shows the machine's mini-codes from pcInit in a dialog.
        /// </summary>
        private void LabelMachineCode_Click(object sender, EventArgs e)
        {
            ShowMinCode showMinCode = new ShowMinCode();
            showMinCode.minCode = minCode;
            showMinCode.partnerMinCode = partnerMinCode;
            showMinCode.ShowDialog();
        }

        /// <summary>
        /// Startup sequence: local folders, machine id, config and language come first because
        /// pcInit and the socket need them; services start only when pcInit succeeded, otherwise
        /// timerInitial takes over. The log writer, list columns, image pruning and ink reporting
        /// are set up after that.
        /// </summary>
        private void RennoDorForm_Shown(object sender, EventArgs e)
        {
            InitializeDataTable();
            InitializeDirectory(imageDir);
            InitializeDirectory(phoneDir);
            // runtime/ is emptied on every start, removing zips and backup folders left by
            // SoftwareUpdate.
            if (Directory.Exists("runtime/"))
            {
                Directory.Delete("runtime/", recursive: true);
            }
            InitializeDirectory("runtime/");
            InitializeMachineCode();
            InitializeLog();
            InitializeData();
            // The language table may already be filled when the form appears; only an empty one is
            // loaded from the configured language.
            if (Language.dicLanguage.Count == 0)
            {
                Language.LoadLanguage(configs["language"]);
            }
            InitailizeSystem();
            if (isInitial)
            {
                StartService();
            }
            // The log writer is opened here, after pcInit and StartService.
            RennoDorForm.logFileStream = new FileStream(RennoDorForm.logFile, FileMode.Append);
            RennoDorForm.logStreamWriter = new StreamWriter(RennoDorForm.logFileStream) { AutoFlush = true };
            MessageList.Columns.Add(Language.dicLanguage["listview_log_time"], 130, HorizontalAlignment.Center);
            MessageList.Columns.Add(Language.dicLanguage["listview_log_info"]);
            ImageList listViewImageList = new ImageList();
            listViewImageList.ImageSize = new Size(1, 50);
            MessageList.SmallImageList = listViewImageList;
            // The info column takes the width left after the time column.
            MessageList.Columns[1].Width = MessageList.Width - MessageList.Columns[0].Width;
            listViewQueueList.Columns.Add(Language.dicLanguage["listview_queue_picture"], 85, HorizontalAlignment.Center);
            listViewQueueList.Columns.Add(Language.dicLanguage["listview_queue_code"], 50, HorizontalAlignment.Center);
            listViewQueueList.Columns.Add(Language.dicLanguage["listview_queue_goods_name"], 70, HorizontalAlignment.Center);
            listViewQueueList.Columns.Add(Language.dicLanguage["listview_queue_total"], 50, HorizontalAlignment.Center);
            listViewQueueList.Columns.Add(Language.dicLanguage["listview_queue_finish"], 50, HorizontalAlignment.Center);
            listViewQueueList.Columns.Add(Language.dicLanguage["listview_queue_order_time"], 80, HorizontalAlignment.Center);
            listViewQueueList.Columns[5].TextAlign = HorizontalAlignment.Left;
            // The goods-name column takes whatever width the other five leave.
            listViewQueueList.Columns[2].Width = listViewQueueList.Width - listViewQueueList.Columns[0].Width - listViewQueueList.Columns[1].Width - listViewQueueList.Columns[3].Width - listViewQueueList.Columns[4].Width - listViewQueueList.Columns[5].Width;
            // Invoke from the UI thread runs inline; old images are pruned once at start and
            // hourly afterwards.
            Invoke(new EventHandler(delegate
            {
                DeleteFile(imageDir, 3);
            }));
            timerDeleteImages.Start();
            if (isInitial)
            {
                BindLanguage();
            }
            ReportInk();
            timerForInkInfo.Start();
        }

        /// <summary>
        /// Cleaning is over once INFO2 is present and not "6"; the server then gets clearHead with
        /// status "0", the button is released and polling stops. A reply without INFO2 keeps
        /// waiting.
        /// </summary>
        private void timerClearHead_Tick(object sender, EventArgs e)
        {
            if (CommonPrinter.CheckStatus(GetTaskId(), RennoDorForm.configs["mainboard"]).TryGetValue("INFO2", out string headState) && headState != "6")
            {
                timerClearHead.Stop();
                JObject data = new JObject();
                data["machine_id"] = RennoDorForm.machineId;
                data["code"] = "0";
                data["status"] = "0";
                SendMsg("clearHead", data, withId: true);
                ChangeClearHeadButton(enable: true);
                string msgInfo = "[喷头清洗]:清洗完成";
                InvokeShowAndLog(msgInfo, Color.Green);
            }
        }

        /// <summary>
        /// Sends the six ink flags, ordered c, k, m, y, w, v, whenever they change. INFO0 is
        /// lowercased with dashes removed; a single "1" flags all six, any other single character
        /// none, and longer text is read as letters each followed by its flag. Example: "C-1-K-0"
        /// becomes "c1k0", giving c 1 and k 0, so the string sent is "100000".
        /// </summary>
        private void ReportInk()
        {
            Dictionary<string, string> result = CommonPrinter.QueryInk(GetTaskId(), RennoDorForm.configs["mainboard"]);
            if (!result.ContainsKey("SERVER_ERROR"))
            {
                string overInk = result["INFO0"].ToString().ToLower().Replace("-", "");
                string inkStatus = "000000";
                Dictionary<string, string> inkOutput = new Dictionary<string, string>
                {
                    {
                        "c",
                        "0"
                    },
                    {
                        "k",
                        "0"
                    },
                    {
                        "m",
                        "0"
                    },
                    {
                        "y",
                        "0"
                    },
                    {
                        "w",
                        "0"
                    },
                    {
                        "v",
                        "0"
                    }
                };
                if (overInk.Length == 1)
                {
                    if (overInk == "1")
                    {
                        inkStatus = "111111";
                    }
                }
                else
                {
                    string[] colors = new string[6] { "c", "k", "m", "y", "w", "v" };
                    string color = "";
                    for (int i = 0; i < overInk.Length; i++)
                    {
                        color = overInk.Substring(i, 1);
                        if (colors.Contains(color))
                        {
                            inkOutput[color] = overInk.Substring(i + 1, 1);
                        }
                    }
                    inkStatus = inkOutput["c"] + inkOutput["k"] + inkOutput["m"] + inkOutput["y"] + inkOutput["w"] + inkOutput["v"];
                }
                if (inkStatus != RennoDorForm.inkInfo)
                {
                    JObject data = new JObject();
                    data["ink"] = inkStatus;
                    SendMsg("inkStatus", data);
                    RennoDorForm.inkInfo = inkStatus;
                }
            }
        }

        /// <summary>
        /// Ink report every 15 minutes; ReportInk sends only when the flags differ from inkInfo.
        /// </summary>
        private void timerForInkInfo_Tick(object sender, EventArgs e)
        {
            ReportInk();
        }

        /// <summary>
        /// Confirms before cancelling every queued entry; the prompt text travels through
        /// StaticGlobal.SYSERROR.
        /// </summary>
        private void skinButtonClearAll_Click(object sender, EventArgs e)
        {
            StaticGlobal.SYSERROR = Language.dicLanguage["msg_flag_sure_all_message"];
            Confirm confirm = new Confirm();
            confirm.SureConfirmEvent += ClearAllItems;
            confirm.ShowDialog();
        }

        /// <summary>
        /// Confirms before cancelling the selected entry; the prompt text travels through
        /// StaticGlobal.SYSERROR.
        /// </summary>
        private void skinButtonClearSelected_Click(object sender, EventArgs e)
        {
            StaticGlobal.SYSERROR = Language.dicLanguage["msg_flag_sure_selected_message"];
            Confirm confirm = new Confirm();
            confirm.SureConfirmEvent += ClearSelectedItem;
            confirm.ShowDialog();
        }

        /// <summary>
        /// Disposes the component container that owns the timers, tray icon, menus and serial port,
        /// then the base form.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds and lays out the controls and sets each timer's interval and Tick handler; the
        /// intervals noted on the timer fields come from here. Startup work begins only in the
        /// Shown handler wired at the end.
        /// </summary>
        private void InitializeComponent()
        {
            components = new Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RennoDorForm));
            WebsocketStatus = new Timer(components);
            PingTimer = new Timer(components);
            TakingMaterialTimer = new Timer(components);
            InputGoodsTimer = new Timer(components);
            InputedGoodsTimer = new Timer(components);
            SelfCheckTimer = new Timer(components);
            CheckPrinterTimer = new Timer(components);
            TakedGoodsTimer = new Timer(components);
            PrinterStatusTimer = new Timer(components);
            ReSendTimer = new Timer(components);
            notifyIcon1 = new NotifyIcon(components);
            contextMenuStripTaskMenu = new ContextMenuStrip(components);
            ToolStripMenuItemShowWindow = new ToolStripMenuItem();
            ToolStripMenuItemHideWindow = new ToolStripMenuItem();
            ToolStripMenuItemExit = new ToolStripMenuItem();
            MessageList = new ListView();
            contextMenuStripCleanLog = new ContextMenuStrip(components);
            ToolStripMenuItemClearLog = new ToolStripMenuItem();
            labelForProductImage = new Label();
            skinButtonExit = new SkinButton();
            skinButtonLanguage = new SkinButton();
            skinButtonAbout = new SkinButton();
            timerDeleteImages = new Timer(components);
            serialPort1 = new System.IO.Ports.SerialPort(components);
            LoopSendTimer = new Timer(components);
            contextMenuStripOrderQueue = new ContextMenuStrip(components);
            toolStripMenuItemCancelSingle = new ToolStripMenuItem();
            ToolStripMenuItemCancelAll = new ToolStripMenuItem();
            LabelShowStatus = new Label();
            timerInitial = new Timer(components);
            timerCheckCommand = new Timer(components);
            timerCheckBusy = new Timer(components);
            timerCheckCleanTimes = new Timer(components);
            timerForCloseForm = new Timer(components);
            timerSendingPrint = new Timer(components);
            buttonSubmitPrint = new SkinButton();
            listViewQueueList = new ListView();
            skinPanel1 = new SkinPanel();
            skinButtonPrinterStatus = new SkinButton();
            LabelMachineCode = new Label();
            skinButtonServerStatus = new SkinButton();
            pictureBox1 = new PictureBox();
            panelEdition = new SkinPanel();
            labelQuotaAll = new Label();
            labelForQuotaAll = new Label();
            labelUsed = new Label();
            labelForUsed = new Label();
            labelForExpireTime = new Label();
            labelRemain = new Label();
            labelForRemain = new Label();
            labelEdition = new Label();
            timerClearHead = new Timer(components);
            timerForInkInfo = new Timer(components);
            skinButtonClearAll = new SkinButton();
            skinButtonClearSelected = new SkinButton();
            textBoxWorksId = new TextBox();
            textBoxCustomizeSize = new TextBox();
            btnWireframe = new SkinButton();
            contextMenuStripTaskMenu.SuspendLayout();
            contextMenuStripCleanLog.SuspendLayout();
            contextMenuStripOrderQueue.SuspendLayout();
            skinPanel1.SuspendLayout();
            ((ISupportInitialize)pictureBox1).BeginInit();
            panelEdition.SuspendLayout();
            SuspendLayout();
            WebsocketStatus.Interval = 5000;
            WebsocketStatus.Tick += WebsocketStatusTick;
            PingTimer.Interval = 10000;
            PingTimer.Tick += PingTimerTick;
            TakingMaterialTimer.Interval = 1000;
            TakingMaterialTimer.Tick += TakingMaterialTimerTick;
            InputGoodsTimer.Interval = 1000;
            InputGoodsTimer.Tick += InputGoodsTimerTick;
            InputedGoodsTimer.Interval = 1000;
            InputedGoodsTimer.Tick += InputedGoodsTimerTick;
            SelfCheckTimer.Interval = 1000;
            SelfCheckTimer.Tick += SelfCheckTimerTick;
            CheckPrinterTimer.Interval = 15000;
            CheckPrinterTimer.Tick += CheckPrinterTimerTick;
            TakedGoodsTimer.Interval = 3000;
            TakedGoodsTimer.Tick += TakedGoodsTimerTick;
            PrinterStatusTimer.Interval = 3000;
            PrinterStatusTimer.Tick += PrinterStatusTimerTick;
            ReSendTimer.Interval = 5000;
            ReSendTimer.Tick += ReSendTimerTick;
            notifyIcon1.ContextMenuStrip = contextMenuStripTaskMenu;
            notifyIcon1.Icon = (Icon)resources.GetObject("notifyIcon1.Icon");
            notifyIcon1.Text = "打印终端";
            notifyIcon1.Visible = true;
            notifyIcon1.MouseClick += notifyIcon1_MouseClick;
            contextMenuStripTaskMenu.Items.AddRange(new ToolStripItem[3]
            {
                ToolStripMenuItemShowWindow,
                ToolStripMenuItemHideWindow,
                ToolStripMenuItemExit
            });
            contextMenuStripTaskMenu.Name = "contextMenuStrip1";
            contextMenuStripTaskMenu.Size = new Size(125, 70);
            ToolStripMenuItemShowWindow.Name = "ToolStripMenuItemShowWindow";
            ToolStripMenuItemShowWindow.Size = new Size(124, 22);
            ToolStripMenuItemShowWindow.Text = "显示窗口";
            ToolStripMenuItemShowWindow.Click += ToolStripMenuItemShowWindow_Click;
            ToolStripMenuItemHideWindow.Name = "ToolStripMenuItemHideWindow";
            ToolStripMenuItemHideWindow.Size = new Size(124, 22);
            ToolStripMenuItemHideWindow.Text = "隐藏窗口";
            ToolStripMenuItemHideWindow.Click += ToolStripMenuItemHideWindow_Click;
            ToolStripMenuItemExit.Name = "ToolStripMenuItemExit";
            ToolStripMenuItemExit.Size = new Size(124, 22);
            ToolStripMenuItemExit.Text = "退出";
            ToolStripMenuItemExit.Click += ToolStripMenuItemExit_Click;
            MessageList.BackColor = Color.White;
            MessageList.BorderStyle = BorderStyle.FixedSingle;
            MessageList.ContextMenuStrip = contextMenuStripCleanLog;
            MessageList.Font = new Font("宋体", 9f, FontStyle.Regular, GraphicsUnit.Point, 134);
            MessageList.ForeColor = SystemColors.WindowText;
            MessageList.FullRowSelect = true;
            MessageList.GridLines = true;
            MessageList.HeaderStyle = ColumnHeaderStyle.Nonclickable;
            MessageList.HideSelection = false;
            MessageList.LabelWrap = false;
            MessageList.Location = new Point(901, 151);
            MessageList.MultiSelect = false;
            MessageList.Name = "MessageList";
            MessageList.OwnerDraw = true;
            MessageList.Size = new Size(360, 520);
            MessageList.TabIndex = 21;
            MessageList.TabStop = false;
            MessageList.UseCompatibleStateImageBehavior = false;
            MessageList.View = View.Details;
            MessageList.DrawColumnHeader += MessageList_DrawColumnHeader;
            MessageList.DrawItem += MessageList_DrawItem;
            MessageList.SelectedIndexChanged += MessageList_SelectedIndexChanged;
            MessageList.SizeChanged += MessageList_SizeChanged;
            contextMenuStripCleanLog.Items.AddRange(new ToolStripItem[1]
            {
                ToolStripMenuItemClearLog
            });
            contextMenuStripCleanLog.Name = "contextMenuStrip2";
            contextMenuStripCleanLog.Size = new Size(175, 68);
            ToolStripMenuItemClearLog.Font = new Font("Microsoft YaHei UI", 12f, FontStyle.Regular, GraphicsUnit.Point, 134);
            ToolStripMenuItemClearLog.Margin = new Padding(0, 10, 0, 10);
            ToolStripMenuItemClearLog.Name = "ToolStripMenuItemClearLog";
            ToolStripMenuItemClearLog.Padding = new Padding(0, 10, 0, 10);
            ToolStripMenuItemClearLog.Size = new Size(174, 44);
            ToolStripMenuItemClearLog.Text = "清空当前日志";
            ToolStripMenuItemClearLog.Click += ToolStripMenuItemClearLog_Click;
            labelForProductImage.BackColor = Color.Transparent;
            labelForProductImage.FlatStyle = FlatStyle.Flat;
            labelForProductImage.Font = new Font("微软雅黑", 10.5f, FontStyle.Regular, GraphicsUnit.Point, 134);
            labelForProductImage.ForeColor = Color.White;
            labelForProductImage.Location = new Point(439, 125);
            labelForProductImage.Name = "labelForProductImage";
            labelForProductImage.Size = new Size(450, 20);
            labelForProductImage.TabIndex = 17;
            labelForProductImage.Text = "待打印作品";
            labelForProductImage.TextAlign = ContentAlignment.MiddleCenter;
            skinButtonExit.BackColor = Color.Transparent;
            skinButtonExit.BaseColor = Color.OrangeRed;
            skinButtonExit.BorderColor = Color.OrangeRed;
            skinButtonExit.ControlState = CCWin.SkinClass.ControlState.Normal;
            skinButtonExit.DownBack = null;
            skinButtonExit.DownBaseColor = Color.OrangeRed;
            skinButtonExit.ForeColor = Color.White;
            skinButtonExit.Location = new Point(1169, 41);
            skinButtonExit.MouseBack = null;
            skinButtonExit.MouseBaseColor = Color.OrangeRed;
            skinButtonExit.Name = "skinButtonExit";
            skinButtonExit.NormlBack = null;
            skinButtonExit.Radius = 5;
            skinButtonExit.RoundStyle = CCWin.SkinClass.RoundStyle.All;
            skinButtonExit.Size = new Size(85, 75);
            skinButtonExit.TabIndex = 36;
            skinButtonExit.Text = "退出";
            skinButtonExit.UseVisualStyleBackColor = false;
            skinButtonExit.Click += skinButtonExit_Click;
            skinButtonLanguage.BackColor = Color.Transparent;
            skinButtonLanguage.BaseColor = Color.Black;
            skinButtonLanguage.BorderColor = Color.Black;
            skinButtonLanguage.ControlState = CCWin.SkinClass.ControlState.Normal;
            skinButtonLanguage.DownBack = null;
            skinButtonLanguage.DownBaseColor = Color.Black;
            skinButtonLanguage.ForeColor = Color.White;
            skinButtonLanguage.Location = new Point(1071, 41);
            skinButtonLanguage.MouseBack = null;
            skinButtonLanguage.MouseBaseColor = Color.Black;
            skinButtonLanguage.Name = "skinButtonLanguage";
            skinButtonLanguage.NormlBack = null;
            skinButtonLanguage.Radius = 5;
            skinButtonLanguage.RoundStyle = CCWin.SkinClass.RoundStyle.All;
            skinButtonLanguage.Size = new Size(85, 75);
            skinButtonLanguage.TabIndex = 35;
            skinButtonLanguage.Text = "语言";
            skinButtonLanguage.UseVisualStyleBackColor = false;
            skinButtonLanguage.Click += skinButtonLanguage_Click;
            skinButtonAbout.BackColor = Color.Transparent;
            skinButtonAbout.BaseColor = Color.Black;
            skinButtonAbout.BorderColor = Color.Black;
            skinButtonAbout.ControlState = CCWin.SkinClass.ControlState.Normal;
            skinButtonAbout.DownBack = null;
            skinButtonAbout.DownBaseColor = Color.Black;
            skinButtonAbout.ForeColor = Color.White;
            skinButtonAbout.Location = new Point(972, 42);
            skinButtonAbout.MouseBack = null;
            skinButtonAbout.MouseBaseColor = Color.Black;
            skinButtonAbout.Name = "skinButtonAbout";
            skinButtonAbout.NormlBack = null;
            skinButtonAbout.Radius = 5;
            skinButtonAbout.RoundStyle = CCWin.SkinClass.RoundStyle.All;
            skinButtonAbout.Size = new Size(85, 75);
            skinButtonAbout.TabIndex = 27;
            skinButtonAbout.Text = "关于";
            skinButtonAbout.UseVisualStyleBackColor = false;
            skinButtonAbout.Click += skinButtonAbout_Click;
            timerDeleteImages.Interval = 3600000;
            timerDeleteImages.Tick += timerDeleteImages_Tick;
            serialPort1.BaudRate = 115200;
            serialPort1.DataReceived += serialPort1_DataReceived;
            LoopSendTimer.Interval = 1500;
            LoopSendTimer.Tick += LoopSendTimer_Tick;
            contextMenuStripOrderQueue.Items.AddRange(new ToolStripItem[2]
            {
                toolStripMenuItemCancelSingle,
                ToolStripMenuItemCancelAll
            });
            contextMenuStripOrderQueue.Name = "contextMenuStrip2";
            contextMenuStripOrderQueue.Size = new Size(223, 132);
            toolStripMenuItemCancelSingle.Font = new Font("Microsoft YaHei UI", 12f, FontStyle.Regular, GraphicsUnit.Point, 134);
            toolStripMenuItemCancelSingle.Margin = new Padding(0, 10, 0, 10);
            toolStripMenuItemCancelSingle.Name = "toolStripMenuItemCancelSingle";
            toolStripMenuItemCancelSingle.Padding = new Padding(0, 10, 0, 10);
            toolStripMenuItemCancelSingle.Size = new Size(222, 44);
            toolStripMenuItemCancelSingle.Text = "取消该作品打印任务";
            toolStripMenuItemCancelSingle.TextDirection = ToolStripTextDirection.Horizontal;
            toolStripMenuItemCancelSingle.Click += toolStripMenuItemCancelSingle_Click;
            ToolStripMenuItemCancelAll.Font = new Font("Microsoft YaHei UI", 12f, FontStyle.Regular, GraphicsUnit.Point, 134);
            ToolStripMenuItemCancelAll.Margin = new Padding(0, 10, 0, 10);
            ToolStripMenuItemCancelAll.Name = "ToolStripMenuItemCancelAll";
            ToolStripMenuItemCancelAll.Padding = new Padding(0, 10, 0, 10);
            ToolStripMenuItemCancelAll.Size = new Size(222, 44);
            ToolStripMenuItemCancelAll.Text = "取消全部打印任务";
            ToolStripMenuItemCancelAll.Click += ToolStripMenuItemCancelAll_Click;
            LabelShowStatus.AutoSize = true;
            LabelShowStatus.BackColor = Color.White;
            LabelShowStatus.Font = new Font("微软雅黑", 18f, FontStyle.Regular, GraphicsUnit.Point, 134);
            LabelShowStatus.Location = new Point(647, 124);
            LabelShowStatus.Name = "LabelShowStatus";
            LabelShowStatus.Size = new Size(0, 31);
            LabelShowStatus.TabIndex = 22;
            timerInitial.Interval = 10000;
            timerInitial.Tick += timerInitial_Tick;
            timerCheckCommand.Interval = 20000;
            timerCheckCommand.Tick += timerCheckCommand_Tick;
            timerCheckBusy.Interval = 10000;
            timerCheckBusy.Tick += timerCheckBusy_Tick;
            timerCheckCleanTimes.Interval = 20000;
            timerCheckCleanTimes.Tick += timerCheckCleanTimes_Tick;
            timerForCloseForm.Interval = 10000;
            timerForCloseForm.Tick += timerForCloseForm_Tick;
            timerSendingPrint.Interval = 30000;
            timerSendingPrint.Tick += timerSendingPrint_Tick;
            buttonSubmitPrint.BackColor = Color.Transparent;
            buttonSubmitPrint.BaseColor = Color.Green;
            buttonSubmitPrint.BorderColor = Color.Green;
            buttonSubmitPrint.ControlState = CCWin.SkinClass.ControlState.Normal;
            buttonSubmitPrint.DownBack = null;
            buttonSubmitPrint.DownBaseColor = Color.Green;
            buttonSubmitPrint.Font = new Font("微软雅黑", 15.75f, FontStyle.Regular, GraphicsUnit.Point, 134);
            buttonSubmitPrint.ForeColor = Color.White;
            buttonSubmitPrint.Location = new Point(439, 616);
            buttonSubmitPrint.MouseBack = null;
            buttonSubmitPrint.MouseBaseColor = Color.Green;
            buttonSubmitPrint.Name = "buttonSubmitPrint";
            buttonSubmitPrint.NormlBack = null;
            buttonSubmitPrint.Radius = 5;
            buttonSubmitPrint.RoundStyle = CCWin.SkinClass.RoundStyle.All;
            buttonSubmitPrint.Size = new Size(450, 111);
            buttonSubmitPrint.TabIndex = 36;
            buttonSubmitPrint.Text = "打印作品";
            buttonSubmitPrint.UseVisualStyleBackColor = false;
            buttonSubmitPrint.Click += skinButtonPrint_Click;
            listViewQueueList.BackColor = Color.White;
            listViewQueueList.BorderStyle = BorderStyle.FixedSingle;
            listViewQueueList.ContextMenuStrip = contextMenuStripOrderQueue;
            listViewQueueList.Font = new Font("宋体", 9f, FontStyle.Regular, GraphicsUnit.Point, 134);
            listViewQueueList.FullRowSelect = true;
            listViewQueueList.GridLines = true;
            listViewQueueList.HeaderStyle = ColumnHeaderStyle.Nonclickable;
            listViewQueueList.HideSelection = false;
            listViewQueueList.Location = new Point(18, 151);
            listViewQueueList.MultiSelect = false;
            listViewQueueList.Name = "listViewQueueList";
            listViewQueueList.OwnerDraw = true;
            listViewQueueList.Size = new Size(410, 520);
            listViewQueueList.TabIndex = 25;
            listViewQueueList.TabStop = false;
            listViewQueueList.UseCompatibleStateImageBehavior = false;
            listViewQueueList.View = View.Details;
            listViewQueueList.DrawColumnHeader += listViewQueueList_DrawColumnHeader;
            listViewQueueList.DrawItem += listViewQueueList_DrawItem;
            listViewQueueList.SelectedIndexChanged += listViewQueueList_SelectedIndexChanged;
            listViewQueueList.SizeChanged += listViewQueueList_SizeChanged;
            skinPanel1.BackColor = Color.Transparent;
            skinPanel1.BorderColor = Color.FromArgb(40, 40, 40);
            skinPanel1.BorderStyle = BorderStyle.FixedSingle;
            skinPanel1.Controls.Add(skinButtonPrinterStatus);
            skinPanel1.Controls.Add(LabelMachineCode);
            skinPanel1.Controls.Add(skinButtonServerStatus);
            skinPanel1.ControlState = CCWin.SkinClass.ControlState.Normal;
            skinPanel1.DownBack = null;
            skinPanel1.Location = new Point(25, 43);
            skinPanel1.MouseBack = null;
            skinPanel1.Name = "skinPanel1";
            skinPanel1.NormlBack = null;
            skinPanel1.Radius = 5;
            skinPanel1.Size = new Size(343, 75);
            skinPanel1.TabIndex = 49;
            skinButtonPrinterStatus.BackColor = Color.Transparent;
            skinButtonPrinterStatus.BaseColor = Color.Red;
            skinButtonPrinterStatus.BorderColor = Color.Red;
            skinButtonPrinterStatus.ControlState = CCWin.SkinClass.ControlState.Normal;
            skinButtonPrinterStatus.DownBack = null;
            skinButtonPrinterStatus.DownBaseColor = Color.Red;
            skinButtonPrinterStatus.ForeColor = Color.White;
            skinButtonPrinterStatus.Location = new Point(260, 7);
            skinButtonPrinterStatus.MouseBack = null;
            skinButtonPrinterStatus.MouseBaseColor = Color.Red;
            skinButtonPrinterStatus.Name = "skinButtonPrinterStatus";
            skinButtonPrinterStatus.NormlBack = null;
            skinButtonPrinterStatus.Radius = 60;
            skinButtonPrinterStatus.RoundStyle = CCWin.SkinClass.RoundStyle.All;
            skinButtonPrinterStatus.Size = new Size(60, 60);
            skinButtonPrinterStatus.TabIndex = 51;
            skinButtonPrinterStatus.Text = "打印机";
            skinButtonPrinterStatus.UseVisualStyleBackColor = false;
            LabelMachineCode.AutoSize = true;
            LabelMachineCode.BackColor = Color.Transparent;
            LabelMachineCode.Font = new Font("Franklin Gothic Medium", 26.25f, FontStyle.Bold, GraphicsUnit.Point, 0);
            LabelMachineCode.ForeColor = Color.White;
            LabelMachineCode.Location = new Point(4, 15);
            LabelMachineCode.Name = "LabelMachineCode";
            LabelMachineCode.Size = new Size(172, 41);
            LabelMachineCode.TabIndex = 50;
            LabelMachineCode.Text = "0000000";
            LabelMachineCode.Click += LabelMachineCode_Click;
            skinButtonServerStatus.BackColor = Color.Transparent;
            skinButtonServerStatus.BaseColor = Color.Red;
            skinButtonServerStatus.BorderColor = Color.Red;
            skinButtonServerStatus.ControlState = CCWin.SkinClass.ControlState.Normal;
            skinButtonServerStatus.DownBack = null;
            skinButtonServerStatus.DownBaseColor = Color.Red;
            skinButtonServerStatus.ForeColor = Color.White;
            skinButtonServerStatus.Location = new Point(180, 7);
            skinButtonServerStatus.MouseBack = null;
            skinButtonServerStatus.MouseBaseColor = Color.Red;
            skinButtonServerStatus.Name = "skinButtonServerStatus";
            skinButtonServerStatus.NormlBack = null;
            skinButtonServerStatus.Radius = 60;
            skinButtonServerStatus.RoundStyle = CCWin.SkinClass.RoundStyle.All;
            skinButtonServerStatus.Size = new Size(60, 60);
            skinButtonServerStatus.TabIndex = 50;
            skinButtonServerStatus.Text = "服务器";
            skinButtonServerStatus.UseVisualStyleBackColor = false;
            pictureBox1.BackColor = Color.FromArgb(83, 83, 83);
            pictureBox1.ImageLocation = "";
            pictureBox1.Location = new Point(439, 151);
            pictureBox1.Margin = new Padding(0);
            pictureBox1.Name = "pictureBox1";
            pictureBox1.Size = new Size(450, 450);
            pictureBox1.SizeMode = PictureBoxSizeMode.Zoom;
            pictureBox1.TabIndex = 51;
            pictureBox1.TabStop = false;
            pictureBox1.Paint += pictureBox1_Paint;
            panelEdition.BackColor = Color.Transparent;
            panelEdition.BorderColor = Color.FromArgb(40, 40, 40);
            panelEdition.BorderStyle = BorderStyle.FixedSingle;
            panelEdition.Controls.Add(labelQuotaAll);
            panelEdition.Controls.Add(labelForQuotaAll);
            panelEdition.Controls.Add(labelUsed);
            panelEdition.Controls.Add(labelForUsed);
            panelEdition.Controls.Add(labelForExpireTime);
            panelEdition.Controls.Add(labelRemain);
            panelEdition.Controls.Add(labelForRemain);
            panelEdition.Controls.Add(labelEdition);
            panelEdition.ControlState = CCWin.SkinClass.ControlState.Normal;
            panelEdition.DownBack = null;
            panelEdition.Location = new Point(389, 43);
            panelEdition.MouseBack = null;
            panelEdition.Name = "panelEdition";
            panelEdition.NormlBack = null;
            panelEdition.Radius = 5;
            panelEdition.Size = new Size(564, 75);
            panelEdition.TabIndex = 62;
            panelEdition.Visible = false;
            labelQuotaAll.AutoSize = true;
            labelQuotaAll.Font = new Font("微软雅黑", 10.5f, FontStyle.Regular, GraphicsUnit.Point, 134);
            labelQuotaAll.ForeColor = Color.White;
            labelQuotaAll.Location = new Point(460, 41);
            labelQuotaAll.Name = "labelQuotaAll";
            labelQuotaAll.Size = new Size(47, 20);
            labelQuotaAll.TabIndex = 67;
            labelQuotaAll.Text = "100次";
            labelForQuotaAll.AutoSize = true;
            labelForQuotaAll.Font = new Font("微软雅黑", 10.5f, FontStyle.Regular, GraphicsUnit.Point, 134);
            labelForQuotaAll.ForeColor = Color.White;
            labelForQuotaAll.Location = new Point(415, 41);
            labelForQuotaAll.Name = "labelForQuotaAll";
            labelForQuotaAll.Size = new Size(51, 20);
            labelForQuotaAll.TabIndex = 66;
            labelForQuotaAll.Text = "总量：";
            labelUsed.AutoSize = true;
            labelUsed.Font = new Font("微软雅黑", 10.5f, FontStyle.Regular, GraphicsUnit.Point, 134);
            labelUsed.ForeColor = Color.White;
            labelUsed.Location = new Point(349, 41);
            labelUsed.Name = "labelUsed";
            labelUsed.Size = new Size(47, 20);
            labelUsed.TabIndex = 65;
            labelUsed.Text = "100次";
            labelForUsed.AutoSize = true;
            labelForUsed.Font = new Font("微软雅黑", 10.5f, FontStyle.Regular, GraphicsUnit.Point, 134);
            labelForUsed.ForeColor = Color.White;
            labelForUsed.Location = new Point(304, 41);
            labelForUsed.Name = "labelForUsed";
            labelForUsed.Size = new Size(51, 20);
            labelForUsed.TabIndex = 64;
            labelForUsed.Text = "已用：";
            labelForExpireTime.AutoSize = true;
            labelForExpireTime.Font = new Font("微软雅黑", 10.5f, FontStyle.Regular, GraphicsUnit.Point, 134);
            labelForExpireTime.ForeColor = Color.White;
            labelForExpireTime.Location = new Point(158, 16);
            labelForExpireTime.Name = "labelForExpireTime";
            labelForExpireTime.Size = new Size(121, 20);
            labelForExpireTime.TabIndex = 63;
            labelForExpireTime.Text = "服务有效期截止至";
            labelRemain.AutoSize = true;
            labelRemain.Font = new Font("微软雅黑", 10.5f, FontStyle.Regular, GraphicsUnit.Point, 134);
            labelRemain.ForeColor = Color.White;
            labelRemain.Location = new Point(230, 41);
            labelRemain.Name = "labelRemain";
            labelRemain.Size = new Size(47, 20);
            labelRemain.TabIndex = 62;
            labelRemain.Text = "100次";
            labelForRemain.AutoSize = true;
            labelForRemain.Font = new Font("微软雅黑", 10.5f, FontStyle.Regular, GraphicsUnit.Point, 134);
            labelForRemain.ForeColor = Color.White;
            labelForRemain.Location = new Point(158, 41);
            labelForRemain.Name = "labelForRemain";
            labelForRemain.Size = new Size(79, 20);
            labelForRemain.TabIndex = 61;
            labelForRemain.Text = "剩余次数：";
            labelEdition.Font = new Font("微软雅黑", 26.25f, FontStyle.Regular, GraphicsUnit.Point, 134);
            labelEdition.ForeColor = Color.White;
            labelEdition.Location = new Point(3, 7);
            labelEdition.Name = "labelEdition";
            labelEdition.Size = new Size(154, 57);
            labelEdition.TabIndex = 60;
            labelEdition.Text = "标准版";
            labelEdition.TextAlign = ContentAlignment.MiddleCenter;
            timerClearHead.Interval = 45000;
            timerClearHead.Tick += timerClearHead_Tick;
            timerForInkInfo.Interval = 900000;
            timerForInkInfo.Tick += timerForInkInfo_Tick;
            skinButtonClearAll.BackColor = Color.Transparent;
            skinButtonClearAll.BaseColor = Color.Black;
            skinButtonClearAll.BorderColor = Color.Black;
            skinButtonClearAll.ControlState = CCWin.SkinClass.ControlState.Normal;
            skinButtonClearAll.DownBack = null;
            skinButtonClearAll.DownBaseColor = Color.Black;
            skinButtonClearAll.ForeColor = Color.White;
            skinButtonClearAll.Location = new Point(18, 682);
            skinButtonClearAll.MouseBack = null;
            skinButtonClearAll.MouseBaseColor = Color.Black;
            skinButtonClearAll.Name = "skinButtonClearAll";
            skinButtonClearAll.NormlBack = null;
            skinButtonClearAll.Radius = 5;
            skinButtonClearAll.RoundStyle = CCWin.SkinClass.RoundStyle.All;
            skinButtonClearAll.Size = new Size(200, 45);
            skinButtonClearAll.TabIndex = 63;
            skinButtonClearAll.Text = "清空所有订单";
            skinButtonClearAll.UseVisualStyleBackColor = false;
            skinButtonClearAll.Click += skinButtonClearAll_Click;
            skinButtonClearSelected.BackColor = Color.Transparent;
            skinButtonClearSelected.BaseColor = Color.Black;
            skinButtonClearSelected.BorderColor = Color.Black;
            skinButtonClearSelected.ControlState = CCWin.SkinClass.ControlState.Normal;
            skinButtonClearSelected.DownBack = null;
            skinButtonClearSelected.DownBaseColor = Color.Black;
            skinButtonClearSelected.ForeColor = Color.White;
            skinButtonClearSelected.Location = new Point(228, 682);
            skinButtonClearSelected.MouseBack = null;
            skinButtonClearSelected.MouseBaseColor = Color.Black;
            skinButtonClearSelected.Name = "skinButtonClearSelected";
            skinButtonClearSelected.NormlBack = null;
            skinButtonClearSelected.Radius = 5;
            skinButtonClearSelected.RoundStyle = CCWin.SkinClass.RoundStyle.All;
            skinButtonClearSelected.Size = new Size(200, 45);
            skinButtonClearSelected.TabIndex = 64;
            skinButtonClearSelected.Text = "清除选中的订单";
            skinButtonClearSelected.UseVisualStyleBackColor = false;
            skinButtonClearSelected.Click += skinButtonClearSelected_Click;
            textBoxWorksId.Font = new Font("微软雅黑", 14.25f, FontStyle.Regular, GraphicsUnit.Point, 134);
            textBoxWorksId.Location = new Point(901, 688);
            textBoxWorksId.Name = "textBoxWorksId";
            textBoxWorksId.Size = new Size(85, 33);
            textBoxWorksId.TabIndex = 65;
            textBoxCustomizeSize.Font = new Font("微软雅黑", 14.25f, FontStyle.Regular, GraphicsUnit.Point, 134);
            textBoxCustomizeSize.Location = new Point(994, 688);
            textBoxCustomizeSize.Name = "textBoxCustomizeSize";
            textBoxCustomizeSize.Size = new Size(85, 33);
            textBoxCustomizeSize.TabIndex = 66;
            btnWireframe.BackColor = Color.Transparent;
            btnWireframe.BaseColor = Color.Black;
            btnWireframe.BorderColor = Color.Black;
            btnWireframe.ControlState = CCWin.SkinClass.ControlState.Normal;
            btnWireframe.DownBack = null;
            btnWireframe.DownBaseColor = Color.Black;
            btnWireframe.ForeColor = Color.White;
            btnWireframe.Location = new Point(1087, 682);
            btnWireframe.MouseBack = null;
            btnWireframe.MouseBaseColor = Color.Black;
            btnWireframe.Name = "btnWireframe";
            btnWireframe.NormlBack = null;
            btnWireframe.Radius = 5;
            btnWireframe.RoundStyle = CCWin.SkinClass.RoundStyle.All;
            btnWireframe.Size = new Size(174, 45);
            btnWireframe.TabIndex = 67;
            btnWireframe.Text = "打印线框图";
            btnWireframe.UseVisualStyleBackColor = false;
            btnWireframe.Click += btnWireframe_Click;
            AutoScaleDimensions = new SizeF(6f, 12f);
            AutoScaleMode = AutoScaleMode.Font;
            BackColor = Color.FromArgb(83, 83, 83);
            ClientSize = new Size(1279, 759);
            Controls.Add(btnWireframe);
            Controls.Add(textBoxCustomizeSize);
            Controls.Add(textBoxWorksId);
            Controls.Add(skinButtonClearSelected);
            Controls.Add(skinButtonClearAll);
            Controls.Add(panelEdition);
            Controls.Add(pictureBox1);
            Controls.Add(skinPanel1);
            Controls.Add(skinButtonLanguage);
            Controls.Add(skinButtonExit);
            Controls.Add(buttonSubmitPrint);
            Controls.Add(skinButtonAbout);
            Controls.Add(labelForProductImage);
            Controls.Add(listViewQueueList);
            Controls.Add(LabelShowStatus);
            Controls.Add(MessageList);
            ForeColor = SystemColors.ControlText;
            Icon = (Icon)resources.GetObject("$this.Icon");
            base.InnerBorderColor = Color.FromArgb(100, 40, 40, 40);
            base.InternalBackColor = Color.FromArgb(83, 83, 83);
            base.InternalBorderColor = Color.FromArgb(100, 40, 40, 40);
            MaximizeBox = false;
            Name = "RennoDorForm";
            base.Radius = 0;
            base.ShadowColor = Color.Black;
            base.ShadowWidth = 10;
            base.ShowBorder = false;
            Text = "RennoDor 色彩Plus";
            base.TitleCenter = false;
            base.TitleColor = Color.White;
            FormClosing += RennoDorForm_FormClosing;
            Shown += RennoDorForm_Shown;
            contextMenuStripTaskMenu.ResumeLayout(performLayout: false);
            contextMenuStripCleanLog.ResumeLayout(performLayout: false);
            contextMenuStripOrderQueue.ResumeLayout(performLayout: false);
            skinPanel1.ResumeLayout(performLayout: false);
            skinPanel1.PerformLayout();
            ((ISupportInitialize)pictureBox1).EndInit();
            panelEdition.ResumeLayout(performLayout: false);
            panelEdition.PerformLayout();
            ResumeLayout(performLayout: false);
            PerformLayout();
        }
    }
}
