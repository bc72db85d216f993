using System;
using System.Drawing;
using System.Drawing.Printing;
using System.Reflection;
using System.Windows.Forms;

namespace ETCPRO6
{
    /// <summary>
    /// メイン画面（画面部品・フィールド・起動終了・イベント接続）
    /// </summary>
    public partial class FrmMain : Form, IPopUpMsgBox
    {
        #region フィールド

        private System.ComponentModel.IContainer components = null;

        // ソフト種別
        private EN_SoftType _SoftType = EN_SoftType.ETC;
        // カードNO選択リストの0000表示をグレーにするか
        private bool _ComboBoxCardNoZerGrayFlag = false;
        // 利用履歴表示データ
        private ClsViewListData _clsViewListData;
        // 標準印刷情報
        private ClsPrintOutInfo _clsPrintOutInfo;
        // グループ名入力情報
        private ClsGropNameInpInfo _clsGropNameInpInfo;
        // カード番号入力情報
        private ClsCardNumberInpInfo _clsCardNumberInpInfo;
        // 読込条件入力情報
        private ClsCondSelectInpInfo _clsCondSelectInpInfo;
        // カードステータス受信データ
        private DataCS _dataCS;
        // ポップアップメニューのコピー対象
        private PopUpCopyType _popCopy = PopUpCopyType.Count;

        #endregion

        #region 画面部品

        private MenuStrip menuStrip1;
        private ToolStripMenuItem mnuFile;
        private ToolStripMenuItem mnuCSVOutput;
        private ToolStripMenuItem mnuPrintDefault;
        private ToolStripMenuItem mnuPrintDesktop;
        private ToolStripSeparator mnuFileSeparator1;
        private ToolStripMenuItem mnuExit;
        private ToolStripMenuItem mnuEdit;
        private ToolStripMenuItem mnuRecordCheck;
        private ToolStripMenuItem mnuRecordDelete;
        private ToolStripSeparator mnuEditSeparator1;
        private ToolStripMenuItem mnuView;
        private ToolStripMenuItem mnuConfig;
        private ToolStripMenuItem mnuPort;
        private ToolStripMenuItem mnuHelp;
        private ToolStripMenuItem mnuAbout;
        private ContextMenuStrip mnuPopUp;
        private ToolStripMenuItem mnuPopUpCopy;
        private Timer _tmrPolling;
        private StatusStrip statusStrip1;
        private ToolStripStatusLabel lblStatus;
        private ToolStripProgressBar prgStatus;
        private ToolStripStatusLabel lblStatusInfo;
        private GroupBox gbxHFlexGrid;
        private DataGridView dataGridView1;
        private Label lblCount;
        private Label lblCountValue;
        private Label lblSum;
        private Label lblSumValue;
        private Label lblGroupTitle;
        private Panel pnlGroupSelect;
        private RadioButton _optGroup_0;
        private TextBox txtGroupInput;
        private RadioButton _optGroup_1;
        private ComboBox cboGroupSelect;
        private Label lblCardTitle;
        private Panel pnlCardSelect;
        private RadioButton _optCardNo_0;
        private TextBox txtCardInput;
        private RadioButton _optCardNo_1;
        private ComboBox cboCardSelect;
        private Label lblSelectTitle;
        private Panel pnlSelectMode;
        private RadioButton _optSelectMode_0;
        private RadioButton _optSelectMode_1;
        private Label lblDateStart;
        private DateTimePicker dtpDateStart;
        private DateTimePicker dtpTimeStart;
        private Button btnDateStart;
        private Label lblDateEnd;
        private DateTimePicker dtpDateEnd;
        private DateTimePicker dtpTimeEnd;
        private Button btnDateEnd;
        private Label lblPrinterTitle;
        private ComboBox cboPrinter;
        private CheckBox chkCsvOut;
        private Button btnCardRead;
        private Button btnViewCls;
        private Button btnDBEntry;
        private Button btnDBRead;
        private Button btnDBDelete;
        private Button btnCSVOutput;
        private Button btnPrintDefault;
        private Button btnPrintDesktop;
        private Button btnExit;

        #endregion

        #region コンストラクタ

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="softType">ソフト種別</param>
        public FrmMain(EN_SoftType softType)
        {
            InitializeComponent();

            AutoScaleMode = AutoScaleMode.None;
            _SoftType = softType;

            // 入力情報・表示情報生成
            _clsViewListData = new ClsViewListData();
            _clsPrintOutInfo = new ClsPrintOutInfo();
            _clsGropNameInpInfo = new ClsGropNameInpInfo();
            _clsCardNumberInpInfo = new ClsCardNumberInpInfo();
            _clsCondSelectInpInfo = new ClsCondSelectInpInfo();
            _dataCS = new DataCS();

            // カードNOの桁数（ETC:19桁 それ以外:6桁）
            int intCardLength = (_SoftType == EN_SoftType.ETC) ? 19 : 6;
            _clsCardNumberInpInfo._MaxMojiLength = intCardLength;
            ClsGlobal.clsCardNumberInpInfo._MaxMojiLength = intCardLength;

            // 詳細情報CSVは防衛のみ
            chkCsvOut.Visible = (_SoftType == EN_SoftType.Bouei);

            // プリンタ一覧
            cboPrinter.Items.Clear();
            if (PrinterSettings.InstalledPrinters.Count > 0)
            {
                foreach (string strPrinter in PrinterSettings.InstalledPrinters)
                {
                    cboPrinter.Items.Add(strPrinter);
                }
            }
            else
            {
                cboPrinter.Items.Add("インストールされていません。");
            }
            cboPrinter.SelectedIndex = 0;

            // グループ名・カードNOの選択リスト
            DBComboBoxInit(0);

            // 読込条件（本日 00:00:00 ～ 23:59:59）
            DateTime dtStart = new DateTime();
            DateTime dtEnd = new DateTime();
            _clsCondSelectInpInfo.GetDateTime(ref dtStart, ref dtEnd);
            dtpDateStart.Value = dtStart;
            dtpTimeStart.Value = dtStart;
            dtpDateEnd.Value = dtEnd;
            dtpTimeEnd.Value = dtEnd;

            // 利用履歴は空
            dataGridView1.Tag = "";

            // 初期表示状態
            ButtonEnableSetting(EN_DispEnableType.InitialDisplay, 0);

            this.Load += new EventHandler(this.FrmMain_Load);
            this.FormClosing += new FormClosingEventHandler(this.FrmMain_FormClosing);
        }

        #endregion

        #region 起動・終了

        /// <summary>
        /// 画面表示時：機器の接続確認とポーリング開始
        /// </summary>
        private void FrmMain_Load(object sender, EventArgs e)
        {
            // 機器に接続できない場合はメッセージを表示する
            if (ComPortCheck() == false)
            {
                ClsMessage.StMsgBoxItem stMsgItem = ClsMessage.GetMsgItem(ClsMessage.EN_MessageType.ComPort);
                DispMessage(stMsgItem);
            }

            //-----------------------------------------------
            //ポーリングを開始する
            //-----------------------------------------------
            PollingStartEnd(true);
        }

        /// <summary>
        /// 画面終了時：ポーリング停止、ポートクローズ、表示データ破棄
        /// </summary>
        private void FrmMain_FormClosing(object sender, FormClosingEventArgs e)
        {
            PollingStartEnd(false);
            ClsGlobal.clsCmdComPort.Close();
            _clsViewListData.Dispose();
        }

        #endregion

        #region メッセージ表示

        public void DispMessage(ClsMessage.StMsgBoxItem boxItem)
        {
            // UIスレッド以外からはUIスレッドで表示する
            if (this.InvokeRequired)
            {
                this.Invoke(new Action<ClsMessage.StMsgBoxItem>(this.DispMessage), boxItem);
                return;
            }
            MessageBox.Show(this, boxItem.strMessage, boxItem.strTitol, boxItem.buttons, boxItem.icon, MessageBoxDefaultButton.Button1);
        }

        public DialogResult DispMessageResult(ClsMessage.StMsgBoxItem boxItem)
        {
            DialogResult dlgResult = DialogResult.Cancel;

            // UIスレッド以外からは表示のみ行い、結果はCancelとする
            if (this.InvokeRequired)
            {
                this.Invoke(new Action<ClsMessage.StMsgBoxItem>(this.DispMessage), boxItem);
            }
            else
            {
                dlgResult = MessageBox.Show(this, boxItem.strMessage, boxItem.strTitol, boxItem.buttons, boxItem.icon, MessageBoxDefaultButton.Button1);
            }
            return dlgResult;
        }

        #endregion

        #region ボタン・メニューイベント

        private void btnCardRead_Click(object sender, EventArgs e)
        {
            CardReadBtnCustomDefineFunc();
        }

        private void btnViewCls_Click(object sender, EventArgs e)
        {
            DataBaseCardDataDelete();
        }

        private void btnDBEntry_Click(object sender, EventArgs e)
        {
            DataBaseEntry();
        }

        private void btnDBRead_Click(object sender, EventArgs e)
        {
            DataBaseRead();
        }

        private void btnDBDelete_Click(object sender, EventArgs e)
        {
            DataBaseDelete();
        }

        private void btnPrintDefault_Click(object sender, EventArgs e)
        {
            PrintOutNormal();
        }

        private void btnPrintDesktop_Click(object sender, EventArgs e)
        {
            PrintOutDeskTop();
        }

        private void btnCSVOutput_Click(object sender, EventArgs e)
        {
            CsvOutput();
        }

        private void btnExit_Click(object sender, EventArgs e)
        {
            EndSoft();
        }

        private void mnuRecordCheck_Click(object sender, EventArgs e)
        {
            DuplicateRecordsDisp();
        }

        private void mnuRecordDelete_Click(object sender, EventArgs e)
        {
            DuplicateRecordsDelete();
        }

        private void mnuView_Click(object sender, EventArgs e)
        {
            DataDispAscendingOrder();
        }

        private void mnuPort_Click(object sender, EventArgs e)
        {
            ComPortSetting();
        }

        /// <summary>
        /// バージョン情報（ソフト名・バージョン・マスターデータバージョン）
        /// </summary>
        private void mnuAbout_Click(object sender, EventArgs e)
        {
            Assembly asm = Assembly.GetExecutingAssembly();
            AssemblyTitleAttribute asmTitle = (AssemblyTitleAttribute)Attribute.GetCustomAttribute(asm, typeof(AssemblyTitleAttribute));

            // マスターデータバージョン取得
            string strMstVersion;
            ClsGlobal.clsMasterDB.DatabaseOpen();
            new ClsSqlMasterVersion("MST_VERSION").GetMasterVersion(ClsGlobal.clsMasterDB._oleDbConnection, out strMstVersion);
            ClsGlobal.clsMasterDB.DatabaseClose();

            ClsMessage.StMsgBoxItem stMsgItem;
            stMsgItem.strTitol = asmTitle.Title;
            stMsgItem.strMessage = asmTitle.Title + "\r\n"
                                 + "バージョン " + asm.GetName().Version.ToString() + "\r\n"
                                 + "マスターデータバージョン " + strMstVersion;
            stMsgItem.buttons = MessageBoxButtons.OK;
            stMsgItem.icon = MessageBoxIcon.Information;
            DispMessage(stMsgItem);
        }

        /// <summary>
        /// グループ名：入力／選択の切替
        /// </summary>
        private void optGroup_CheckedChanged(object sender, EventArgs e)
        {
            txtGroupInput.Enabled = _optGroup_0.Checked;
            cboGroupSelect.Enabled = _optGroup_1.Checked;
        }

        /// <summary>
        /// カードNO：入力／選択の切替
        /// </summary>
        private void optCardNo_CheckedChanged(object sender, EventArgs e)
        {
            txtCardInput.Enabled = _optCardNo_0.Checked;
            cboCardSelect.Enabled = _optCardNo_1.Checked;
        }

        /// <summary>
        /// 開始日時を現在の日時にする
        /// </summary>
        private void btnDateStart_Click(object sender, EventArgs e)
        {
            DateTime dtNow = DateTime.Now;
            dtpDateStart.Value = dtNow;
            dtpTimeStart.Value = dtNow;
        }

        /// <summary>
        /// 終了日時を現在の日時にする
        /// </summary>
        private void btnDateEnd_Click(object sender, EventArgs e)
        {
            DateTime dtNow = DateTime.Now;
            dtpDateEnd.Value = dtNow;
            dtpTimeEnd.Value = dtNow;
        }

        #endregion

        #region InitializeComponent

        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            menuStrip1 = new MenuStrip();
            mnuFile = new ToolStripMenuItem();
            mnuCSVOutput = new ToolStripMenuItem();
            mnuPrintDefault = new ToolStripMenuItem();
            mnuPrintDesktop = new ToolStripMenuItem();
            mnuFileSeparator1 = new ToolStripSeparator();
            mnuExit = new ToolStripMenuItem();
            mnuEdit = new ToolStripMenuItem();
            mnuRecordCheck = new ToolStripMenuItem();
            mnuRecordDelete = new ToolStripMenuItem();
            mnuEditSeparator1 = new ToolStripSeparator();
            mnuView = new ToolStripMenuItem();
            mnuConfig = new ToolStripMenuItem();
            mnuPort = new ToolStripMenuItem();
            mnuHelp = new ToolStripMenuItem();
            mnuAbout = new ToolStripMenuItem();
            mnuPopUp = new ContextMenuStrip(components);
            mnuPopUpCopy = new ToolStripMenuItem();
            _tmrPolling = new Timer(components);
            statusStrip1 = new StatusStrip();
            lblStatus = new ToolStripStatusLabel();
            prgStatus = new ToolStripProgressBar();
            lblStatusInfo = new ToolStripStatusLabel();
            gbxHFlexGrid = new GroupBox();
            dataGridView1 = new DataGridView();
            lblCount = new Label();
            lblCountValue = new Label();
            lblSum = new Label();
            lblSumValue = new Label();
            lblGroupTitle = new Label();
            pnlGroupSelect = new Panel();
            _optGroup_0 = new RadioButton();
            txtGroupInput = new TextBox();
            _optGroup_1 = new RadioButton();
            cboGroupSelect = new ComboBox();
            lblCardTitle = new Label();
            pnlCardSelect = new Panel();
            _optCardNo_0 = new RadioButton();
            txtCardInput = new TextBox();
            _optCardNo_1 = new RadioButton();
            cboCardSelect = new ComboBox();
            lblSelectTitle = new Label();
            pnlSelectMode = new Panel();
            _optSelectMode_0 = new RadioButton();
            _optSelectMode_1 = new RadioButton();
            lblDateStart = new Label();
            dtpDateStart = new DateTimePicker();
            dtpTimeStart = new DateTimePicker();
            btnDateStart = new Button();
            lblDateEnd = new Label();
            dtpDateEnd = new DateTimePicker();
            dtpTimeEnd = new DateTimePicker();
            btnDateEnd = new Button();
            lblPrinterTitle = new Label();
            cboPrinter = new ComboBox();
            chkCsvOut = new CheckBox();
            btnCardRead = new Button();
            btnViewCls = new Button();
            btnDBEntry = new Button();
            btnDBRead = new Button();
            btnDBDelete = new Button();
            btnCSVOutput = new Button();
            btnPrintDefault = new Button();
            btnPrintDesktop = new Button();
            btnExit = new Button();
            menuStrip1.SuspendLayout();
            mnuPopUp.SuspendLayout();
            statusStrip1.SuspendLayout();
            gbxHFlexGrid.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)dataGridView1).BeginInit();
            pnlGroupSelect.SuspendLayout();
            pnlCardSelect.SuspendLayout();
            pnlSelectMode.SuspendLayout();
            SuspendLayout();
            // 
            // menuStrip1
            // 
            menuStrip1.Font = new Font("ＭＳ Ｐゴシック", 9.75F, FontStyle.Regular, GraphicsUnit.Point, 128);
            menuStrip1.Items.AddRange(new ToolStripItem[] { mnuFile, mnuEdit, mnuConfig, mnuHelp });
            menuStrip1.Location = new Point(0, 0);
            menuStrip1.Name = "menuStrip1";
            menuStrip1.Size = new Size(1008, 24);
            menuStrip1.TabIndex = 0;
            // 
            // mnuFile
            // 
            mnuFile.DropDownItems.AddRange(new ToolStripItem[] { mnuCSVOutput, mnuPrintDefault, mnuPrintDesktop, mnuFileSeparator1, mnuExit });
            mnuFile.Name = "mnuFile";
            mnuFile.Text = "ファイル(&F)";
            // 
            // mnuCSVOutput
            // 
            mnuCSVOutput.Name = "mnuCSVOutput";
            mnuCSVOutput.Text = "CSV出力";
            mnuCSVOutput.Click += new EventHandler(this.btnCSVOutput_Click);
            // 
            // mnuPrintDefault
            // 
            mnuPrintDefault.Name = "mnuPrintDefault";
            mnuPrintDefault.Text = "標準印刷";
            mnuPrintDefault.Click += new EventHandler(this.btnPrintDefault_Click);
            // 
            // mnuPrintDesktop
            // 
            mnuPrintDesktop.Name = "mnuPrintDesktop";
            mnuPrintDesktop.Text = "デスクトップ印刷";
            mnuPrintDesktop.Click += new EventHandler(this.btnPrintDesktop_Click);
            // 
            // mnuFileSeparator1
            // 
            mnuFileSeparator1.Name = "mnuFileSeparator1";
            // 
            // mnuExit
            // 
            mnuExit.Name = "mnuExit";
            mnuExit.Text = "終了(&X)";
            mnuExit.Click += new EventHandler(this.btnExit_Click);
            // 
            // mnuEdit
            // 
            mnuEdit.DropDownItems.AddRange(new ToolStripItem[] { mnuRecordCheck, mnuRecordDelete, mnuEditSeparator1, mnuView });
            mnuEdit.Name = "mnuEdit";
            mnuEdit.Text = "編集(&E)";
            // 
            // mnuRecordCheck
            // 
            mnuRecordCheck.Name = "mnuRecordCheck";
            mnuRecordCheck.Text = "重複レコード表示";
            mnuRecordCheck.Click += new EventHandler(this.mnuRecordCheck_Click);
            // 
            // mnuRecordDelete
            // 
            mnuRecordDelete.Name = "mnuRecordDelete";
            mnuRecordDelete.Text = "重複レコード削除";
            mnuRecordDelete.Click += new EventHandler(this.mnuRecordDelete_Click);
            // 
            // mnuEditSeparator1
            // 
            mnuEditSeparator1.Name = "mnuEditSeparator1";
            // 
            // mnuView
            // 
            mnuView.Name = "mnuView";
            mnuView.Text = "並び替え";
            mnuView.Click += new EventHandler(this.mnuView_Click);
            // 
            // mnuConfig
            // 
            mnuConfig.DropDownItems.AddRange(new ToolStripItem[] { mnuPort });
            mnuConfig.Name = "mnuConfig";
            mnuConfig.Text = "設定(&S)";
            // 
            // mnuPort
            // 
            mnuPort.Name = "mnuPort";
            mnuPort.Text = "通信ポート設定";
            mnuPort.Click += new EventHandler(this.mnuPort_Click);
            // 
            // mnuHelp
            // 
            mnuHelp.DropDownItems.AddRange(new ToolStripItem[] { mnuAbout });
            mnuHelp.Name = "mnuHelp";
            mnuHelp.Text = "ヘルプ(&H)";
            // 
            // mnuAbout
            // 
            mnuAbout.Name = "mnuAbout";
            mnuAbout.Text = "バージョン情報";
            mnuAbout.Click += new EventHandler(this.mnuAbout_Click);
            // 
            // mnuPopUp
            // 
            mnuPopUp.Items.AddRange(new ToolStripItem[] { mnuPopUpCopy });
            mnuPopUp.Name = "mnuPopUp";
            mnuPopUp.Size = new Size(160, 26);
            // 
            // mnuPopUpCopy
            // 
            mnuPopUpCopy.Name = "mnuPopUpCopy";
            mnuPopUpCopy.Text = "件数をコピー";
            mnuPopUpCopy.Click += new EventHandler(this.mnuPopUpCopy_Click);
            // 
            // _tmrPolling
            // 
            _tmrPolling.Interval = 1000;
            _tmrPolling.Tick += new EventHandler(this._tmrPolling_Tick);
            // 
            // statusStrip1
            // 
            statusStrip1.Font = new Font("ＭＳ Ｐゴシック", 9.75F, FontStyle.Regular, GraphicsUnit.Point, 128);
            statusStrip1.Items.AddRange(new ToolStripItem[] { lblStatus, prgStatus, lblStatusInfo });
            statusStrip1.Location = new Point(0, 605);
            statusStrip1.Name = "statusStrip1";
            statusStrip1.Size = new Size(1008, 22);
            statusStrip1.TabIndex = 40;
            // 
            // lblStatus
            // 
            lblStatus.AutoSize = false;
            lblStatus.BorderSides = ToolStripStatusLabelBorderSides.All;
            lblStatus.Name = "lblStatus";
            lblStatus.Size = new Size(320, 17);
            lblStatus.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // prgStatus
            // 
            prgStatus.Name = "prgStatus";
            prgStatus.Size = new Size(200, 16);
            prgStatus.Visible = false;
            // 
            // lblStatusInfo
            // 
            lblStatusInfo.Name = "lblStatusInfo";
            lblStatusInfo.Size = new Size(460, 17);
            lblStatusInfo.Spring = true;
            lblStatusInfo.TextAlign = ContentAlignment.MiddleRight;
            // 
            // gbxHFlexGrid
            // 
            gbxHFlexGrid.Controls.Add(dataGridView1);
            gbxHFlexGrid.Font = new Font("ＭＳ Ｐゴシック", 9.75F, FontStyle.Regular, GraphicsUnit.Point, 128);
            gbxHFlexGrid.Location = new Point(8, 30);
            gbxHFlexGrid.Name = "gbxHFlexGrid";
            gbxHFlexGrid.Size = new Size(676, 532);
            gbxHFlexGrid.TabIndex = 1;
            gbxHFlexGrid.TabStop = false;
            gbxHFlexGrid.Text = "利用履歴";
            // 
            // dataGridView1
            // 
            dataGridView1.AllowUserToAddRows = false;
            dataGridView1.AllowUserToDeleteRows = false;
            dataGridView1.AllowUserToResizeRows = false;
            dataGridView1.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            dataGridView1.Dock = DockStyle.Fill;
            dataGridView1.Location = new Point(3, 16);
            dataGridView1.Name = "dataGridView1";
            dataGridView1.RowHeadersVisible = false;
            dataGridView1.RowTemplate.Height = 21;
            dataGridView1.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            dataGridView1.Size = new Size(670, 513);
            dataGridView1.TabIndex = 0;
            // 
            // lblCount
            // 
            lblCount.Font = new Font("ＭＳ Ｐゴシック", 11.25F, FontStyle.Regular, GraphicsUnit.Point, 128);
            lblCount.Location = new Point(8, 572);
            lblCount.Name = "lblCount";
            lblCount.Size = new Size(84, 24);
            lblCount.TabIndex = 2;
            lblCount.Text = "履歴件数：";
            lblCount.TextAlign = ContentAlignment.MiddleRight;
            // 
            // lblCountValue
            // 
            lblCountValue.BorderStyle = BorderStyle.Fixed3D;
            lblCountValue.Font = new Font("ＭＳ Ｐゴシック", 11.25F, FontStyle.Regular, GraphicsUnit.Point, 128);
            lblCountValue.Location = new Point(96, 572);
            lblCountValue.Name = "lblCountValue";
            lblCountValue.Size = new Size(120, 24);
            lblCountValue.TabIndex = 3;
            lblCountValue.TextAlign = ContentAlignment.MiddleRight;
            lblCountValue.MouseDown += new MouseEventHandler(this.lblCountValue_MouseDown);
            // 
            // lblSum
            // 
            lblSum.Font = new Font("ＭＳ Ｐゴシック", 11.25F, FontStyle.Regular, GraphicsUnit.Point, 128);
            lblSum.Location = new Point(232, 572);
            lblSum.Name = "lblSum";
            lblSum.Size = new Size(84, 24);
            lblSum.TabIndex = 4;
            lblSum.Text = "合計金額：";
            lblSum.TextAlign = ContentAlignment.MiddleRight;
            // 
            // lblSumValue
            // 
            lblSumValue.BorderStyle = BorderStyle.Fixed3D;
            lblSumValue.Font = new Font("ＭＳ Ｐゴシック", 11.25F, FontStyle.Regular, GraphicsUnit.Point, 128);
            lblSumValue.Location = new Point(320, 572);
            lblSumValue.Name = "lblSumValue";
            lblSumValue.Size = new Size(140, 24);
            lblSumValue.TabIndex = 5;
            lblSumValue.TextAlign = ContentAlignment.MiddleRight;
            lblSumValue.MouseDown += new MouseEventHandler(this.lblSumValue_MouseDown);
            // 
            // lblGroupTitle
            // 
            lblGroupTitle.Font = new Font("ＭＳ Ｐゴシック", 9.75F, FontStyle.Regular, GraphicsUnit.Point, 128);
            lblGroupTitle.Location = new Point(692, 32);
            lblGroupTitle.Name = "lblGroupTitle";
            lblGroupTitle.Size = new Size(308, 18);
            lblGroupTitle.TabIndex = 6;
            lblGroupTitle.Text = "グループ名";
            lblGroupTitle.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // pnlGroupSelect
            // 
            pnlGroupSelect.BorderStyle = BorderStyle.FixedSingle;
            pnlGroupSelect.Controls.Add(_optGroup_0);
            pnlGroupSelect.Controls.Add(txtGroupInput);
            pnlGroupSelect.Controls.Add(_optGroup_1);
            pnlGroupSelect.Controls.Add(cboGroupSelect);
            pnlGroupSelect.Location = new Point(692, 52);
            pnlGroupSelect.Name = "pnlGroupSelect";
            pnlGroupSelect.Size = new Size(308, 66);
            pnlGroupSelect.TabIndex = 7;
            // 
            // _optGroup_0
            // 
            _optGroup_0.Font = new Font("ＭＳ Ｐゴシック", 9.75F, FontStyle.Regular, GraphicsUnit.Point, 128);
            _optGroup_0.Location = new Point(4, 5);
            _optGroup_0.Name = "_optGroup_0";
            _optGroup_0.Size = new Size(60, 24);
            _optGroup_0.TabIndex = 0;
            _optGroup_0.Text = "入力";
            _optGroup_0.UseVisualStyleBackColor = true;
            _optGroup_0.CheckedChanged += new EventHandler(this.optGroup_CheckedChanged);
            // 
            // txtGroupInput
            // 
            txtGroupInput.Enabled = false;
            txtGroupInput.Font = new Font("ＭＳ ゴシック", 11.25F, FontStyle.Regular, GraphicsUnit.Point, 128);
            txtGroupInput.Location = new Point(68, 5);
            txtGroupInput.Name = "txtGroupInput";
            txtGroupInput.Size = new Size(232, 23);
            txtGroupInput.TabIndex = 1;
            // 
            // _optGroup_1
            // 
            _optGroup_1.Checked = true;
            _optGroup_1.Font = new Font("ＭＳ Ｐゴシック", 9.75F, FontStyle.Regular, GraphicsUnit.Point, 128);
            _optGroup_1.Location = new Point(4, 35);
            _optGroup_1.Name = "_optGroup_1";
            _optGroup_1.Size = new Size(60, 24);
            _optGroup_1.TabIndex = 2;
            _optGroup_1.TabStop = true;
            _optGroup_1.Text = "選択";
            _optGroup_1.UseVisualStyleBackColor = true;
            _optGroup_1.CheckedChanged += new EventHandler(this.optGroup_CheckedChanged);
            // 
            // cboGroupSelect
            // 
            cboGroupSelect.DropDownStyle = ComboBoxStyle.DropDownList;
            cboGroupSelect.Font = new Font("ＭＳ ゴシック", 11.25F, FontStyle.Regular, GraphicsUnit.Point, 128);
            cboGroupSelect.FormattingEnabled = true;
            cboGroupSelect.Location = new Point(68, 35);
            cboGroupSelect.Name = "cboGroupSelect";
            cboGroupSelect.Size = new Size(232, 23);
            cboGroupSelect.TabIndex = 3;
            // 
            // lblCardTitle
            // 
            lblCardTitle.Font = new Font("ＭＳ Ｐゴシック", 9.75F, FontStyle.Regular, GraphicsUnit.Point, 128);
            lblCardTitle.Location = new Point(692, 122);
            lblCardTitle.Name = "lblCardTitle";
            lblCardTitle.Size = new Size(308, 18);
            lblCardTitle.TabIndex = 8;
            lblCardTitle.Text = "カードNO";
            lblCardTitle.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // pnlCardSelect
            // 
            pnlCardSelect.BorderStyle = BorderStyle.FixedSingle;
            pnlCardSelect.Controls.Add(_optCardNo_0);
            pnlCardSelect.Controls.Add(txtCardInput);
            pnlCardSelect.Controls.Add(_optCardNo_1);
            pnlCardSelect.Controls.Add(cboCardSelect);
            pnlCardSelect.Location = new Point(692, 142);
            pnlCardSelect.Name = "pnlCardSelect";
            pnlCardSelect.Size = new Size(308, 66);
            pnlCardSelect.TabIndex = 9;
            // 
            // _optCardNo_0
            // 
            _optCardNo_0.Font = new Font("ＭＳ Ｐゴシック", 9.75F, FontStyle.Regular, GraphicsUnit.Point, 128);
            _optCardNo_0.Location = new Point(4, 5);
            _optCardNo_0.Name = "_optCardNo_0";
            _optCardNo_0.Size = new Size(60, 24);
            _optCardNo_0.TabIndex = 0;
            _optCardNo_0.Text = "入力";
            _optCardNo_0.UseVisualStyleBackColor = true;
            _optCardNo_0.CheckedChanged += new EventHandler(this.optCardNo_CheckedChanged);
            // 
            // txtCardInput
            // 
            txtCardInput.Enabled = false;
            txtCardInput.Font = new Font("ＭＳ ゴシック", 11.25F, FontStyle.Regular, GraphicsUnit.Point, 128);
            txtCardInput.Location = new Point(68, 5);
            txtCardInput.Name = "txtCardInput";
            txtCardInput.Size = new Size(232, 23);
            txtCardInput.TabIndex = 1;
            // 
            // _optCardNo_1
            // 
            _optCardNo_1.Checked = true;
            _optCardNo_1.Font = new Font("ＭＳ Ｐゴシック", 9.75F, FontStyle.Regular, GraphicsUnit.Point, 128);
            _optCardNo_1.Location = new Point(4, 35);
            _optCardNo_1.Name = "_optCardNo_1";
            _optCardNo_1.Size = new Size(60, 24);
            _optCardNo_1.TabIndex = 2;
            _optCardNo_1.TabStop = true;
            _optCardNo_1.Text = "選択";
            _optCardNo_1.UseVisualStyleBackColor = true;
            _optCardNo_1.CheckedChanged += new EventHandler(this.optCardNo_CheckedChanged);
            // 
            // cboCardSelect
            // 
            cboCardSelect.DropDownStyle = ComboBoxStyle.DropDownList;
            cboCardSelect.Font = new Font("ＭＳ ゴシック", 11.25F, FontStyle.Regular, GraphicsUnit.Point, 128);
            cboCardSelect.FormattingEnabled = true;
            cboCardSelect.Location = new Point(68, 35);
            cboCardSelect.Name = "cboCardSelect";
            cboCardSelect.Size = new Size(232, 23);
            cboCardSelect.TabIndex = 3;
            // 
            // lblSelectTitle
            // 
            lblSelectTitle.Font = new Font("ＭＳ Ｐゴシック", 9.75F, FontStyle.Regular, GraphicsUnit.Point, 128);
            lblSelectTitle.Location = new Point(692, 212);
            lblSelectTitle.Name = "lblSelectTitle";
            lblSelectTitle.Size = new Size(308, 18);
            lblSelectTitle.TabIndex = 10;
            lblSelectTitle.Text = "読込条件";
            lblSelectTitle.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // pnlSelectMode
            // 
            pnlSelectMode.BorderStyle = BorderStyle.FixedSingle;
            pnlSelectMode.Controls.Add(_optSelectMode_0);
            pnlSelectMode.Controls.Add(_optSelectMode_1);
            pnlSelectMode.Controls.Add(lblDateStart);
            pnlSelectMode.Controls.Add(dtpDateStart);
            pnlSelectMode.Controls.Add(dtpTimeStart);
            pnlSelectMode.Controls.Add(btnDateStart);
            pnlSelectMode.Controls.Add(lblDateEnd);
            pnlSelectMode.Controls.Add(dtpDateEnd);
            pnlSelectMode.Controls.Add(dtpTimeEnd);
            pnlSelectMode.Controls.Add(btnDateEnd);
            pnlSelectMode.Location = new Point(692, 232);
            pnlSelectMode.Name = "pnlSelectMode";
            pnlSelectMode.Size = new Size(308, 100);
            pnlSelectMode.TabIndex = 11;
            // 
            // _optSelectMode_0
            // 
            _optSelectMode_0.Checked = true;
            _optSelectMode_0.Font = new Font("ＭＳ Ｐゴシック", 9.75F, FontStyle.Regular, GraphicsUnit.Point, 128);
            _optSelectMode_0.Location = new Point(4, 5);
            _optSelectMode_0.Name = "_optSelectMode_0";
            _optSelectMode_0.Size = new Size(120, 24);
            _optSelectMode_0.TabIndex = 0;
            _optSelectMode_0.TabStop = true;
            _optSelectMode_0.Text = "すべての日時";
            _optSelectMode_0.UseVisualStyleBackColor = true;
            // 
            // _optSelectMode_1
            // 
            _optSelectMode_1.Font = new Font("ＭＳ Ｐゴシック", 9.75F, FontStyle.Regular, GraphicsUnit.Point, 128);
            _optSelectMode_1.Location = new Point(132, 5);
            _optSelectMode_1.Name = "_optSelectMode_1";
            _optSelectMode_1.Size = new Size(120, 24);
            _optSelectMode_1.TabIndex = 1;
            _optSelectMode_1.Text = "日時範囲指定";
            _optSelectMode_1.UseVisualStyleBackColor = true;
            // 
            // lblDateStart
            // 
            lblDateStart.Font = new Font("ＭＳ Ｐゴシック", 9.75F, FontStyle.Regular, GraphicsUnit.Point, 128);
            lblDateStart.Location = new Point(4, 36);
            lblDateStart.Name = "lblDateStart";
            lblDateStart.Size = new Size(36, 23);
            lblDateStart.TabIndex = 2;
            lblDateStart.Text = "開始";
            lblDateStart.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // dtpDateStart
            // 
            dtpDateStart.CustomFormat = "yyyy/MM/dd";
            dtpDateStart.Font = new Font("ＭＳ ゴシック", 9.75F, FontStyle.Regular, GraphicsUnit.Point, 128);
            dtpDateStart.Format = DateTimePickerFormat.Custom;
            dtpDateStart.Location = new Point(40, 36);
            dtpDateStart.Name = "dtpDateStart";
            dtpDateStart.Size = new Size(118, 23);
            dtpDateStart.TabIndex = 3;
            // 
            // dtpTimeStart
            // 
            dtpTimeStart.CustomFormat = "HH:mm:ss";
            dtpTimeStart.Font = new Font("ＭＳ ゴシック", 9.75F, FontStyle.Regular, GraphicsUnit.Point, 128);
            dtpTimeStart.Format = DateTimePickerFormat.Custom;
            dtpTimeStart.Location = new Point(162, 36);
            dtpTimeStart.Name = "dtpTimeStart";
            dtpTimeStart.ShowUpDown = true;
            dtpTimeStart.Size = new Size(94, 23);
            dtpTimeStart.TabIndex = 4;
            // 
            // btnDateStart
            // 
            btnDateStart.Font = new Font("ＭＳ Ｐゴシック", 9.75F, FontStyle.Regular, GraphicsUnit.Point, 128);
            btnDateStart.Location = new Point(260, 35);
            btnDateStart.Name = "btnDateStart";
            btnDateStart.Size = new Size(44, 25);
            btnDateStart.TabIndex = 5;
            btnDateStart.Text = "現在";
            btnDateStart.UseVisualStyleBackColor = true;
            btnDateStart.Click += new EventHandler(this.btnDateStart_Click);
            // 
            // lblDateEnd
            // 
            lblDateEnd.Font = new Font("ＭＳ Ｐゴシック", 9.75F, FontStyle.Regular, GraphicsUnit.Point, 128);
            lblDateEnd.Location = new Point(4, 68);
            lblDateEnd.Name = "lblDateEnd";
            lblDateEnd.Size = new Size(36, 23);
            lblDateEnd.TabIndex = 6;
            lblDateEnd.Text = "終了";
            lblDateEnd.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // dtpDateEnd
            // 
            dtpDateEnd.CustomFormat = "yyyy/MM/dd";
            dtpDateEnd.Font = new Font("ＭＳ ゴシック", 9.75F, FontStyle.Regular, GraphicsUnit.Point, 128);
            dtpDateEnd.Format = DateTimePickerFormat.Custom;
            dtpDateEnd.Location = new Point(40, 68);
            dtpDateEnd.Name = "dtpDateEnd";
            dtpDateEnd.Size = new Size(118, 23);
            dtpDateEnd.TabIndex = 7;
            // 
            // dtpTimeEnd
            // 
            dtpTimeEnd.CustomFormat = "HH:mm:ss";
            dtpTimeEnd.Font = new Font("ＭＳ ゴシック", 9.75F, FontStyle.Regular, GraphicsUnit.Point, 128);
            dtpTimeEnd.Format = DateTimePickerFormat.Custom;
            dtpTimeEnd.Location = new Point(162, 68);
            dtpTimeEnd.Name = "dtpTimeEnd";
            dtpTimeEnd.ShowUpDown = true;
            dtpTimeEnd.Size = new Size(94, 23);
            dtpTimeEnd.TabIndex = 8;
            // 
            // btnDateEnd
            // 
            btnDateEnd.Font = new Font("ＭＳ Ｐゴシック", 9.75F, FontStyle.Regular, GraphicsUnit.Point, 128);
            btnDateEnd.Location = new Point(260, 67);
            btnDateEnd.Name = "btnDateEnd";
            btnDateEnd.Size = new Size(44, 25);
            btnDateEnd.TabIndex = 9;
            btnDateEnd.Text = "現在";
            btnDateEnd.UseVisualStyleBackColor = true;
            btnDateEnd.Click += new EventHandler(this.btnDateEnd_Click);
            // 
            // lblPrinterTitle
            // 
            lblPrinterTitle.Font = new Font("ＭＳ Ｐゴシック", 9.75F, FontStyle.Regular, GraphicsUnit.Point, 128);
            lblPrinterTitle.Location = new Point(692, 338);
            lblPrinterTitle.Name = "lblPrinterTitle";
            lblPrinterTitle.Size = new Size(308, 18);
            lblPrinterTitle.TabIndex = 12;
            lblPrinterTitle.Text = "標準印刷プリンタ";
            lblPrinterTitle.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // cboPrinter
            // 
            cboPrinter.DropDownStyle = ComboBoxStyle.DropDownList;
            cboPrinter.Font = new Font("ＭＳ Ｐゴシック", 11.25F, FontStyle.Regular, GraphicsUnit.Point, 128);
            cboPrinter.FormattingEnabled = true;
            cboPrinter.Location = new Point(692, 358);
            cboPrinter.Name = "cboPrinter";
            cboPrinter.Size = new Size(308, 23);
            cboPrinter.TabIndex = 13;
            // 
            // chkCsvOut
            // 
            chkCsvOut.Font = new Font("ＭＳ Ｐゴシック", 9.75F, FontStyle.Regular, GraphicsUnit.Point, 128);
            chkCsvOut.Location = new Point(692, 388);
            chkCsvOut.Name = "chkCsvOut";
            chkCsvOut.Size = new Size(308, 24);
            chkCsvOut.TabIndex = 14;
            chkCsvOut.Text = "詳細情報CSVも出力する";
            chkCsvOut.UseVisualStyleBackColor = true;
            // 
            // btnCardRead
            // 
            btnCardRead.Font = new Font("ＭＳ Ｐゴシック", 11.25F, FontStyle.Regular, GraphicsUnit.Point, 128);
            btnCardRead.Location = new Point(692, 420);
            btnCardRead.Name = "btnCardRead";
            btnCardRead.Size = new Size(100, 40);
            btnCardRead.TabIndex = 15;
            btnCardRead.Text = "カード読込";
            btnCardRead.UseVisualStyleBackColor = true;
            btnCardRead.Click += new EventHandler(this.btnCardRead_Click);
            // 
            // btnViewCls
            // 
            btnViewCls.Font = new Font("ＭＳ Ｐゴシック", 11.25F, FontStyle.Regular, GraphicsUnit.Point, 128);
            btnViewCls.Location = new Point(796, 420);
            btnViewCls.Name = "btnViewCls";
            btnViewCls.Size = new Size(100, 40);
            btnViewCls.TabIndex = 16;
            btnViewCls.Text = "画面クリア";
            btnViewCls.UseVisualStyleBackColor = true;
            btnViewCls.Click += new EventHandler(this.btnViewCls_Click);
            // 
            // btnDBEntry
            // 
            btnDBEntry.Font = new Font("ＭＳ Ｐゴシック", 11.25F, FontStyle.Regular, GraphicsUnit.Point, 128);
            btnDBEntry.Location = new Point(900, 420);
            btnDBEntry.Name = "btnDBEntry";
            btnDBEntry.Size = new Size(100, 40);
            btnDBEntry.TabIndex = 17;
            btnDBEntry.Text = "DB登録";
            btnDBEntry.UseVisualStyleBackColor = true;
            btnDBEntry.Click += new EventHandler(this.btnDBEntry_Click);
            // 
            // btnDBRead
            // 
            btnDBRead.Font = new Font("ＭＳ Ｐゴシック", 11.25F, FontStyle.Regular, GraphicsUnit.Point, 128);
            btnDBRead.Location = new Point(692, 468);
            btnDBRead.Name = "btnDBRead";
            btnDBRead.Size = new Size(100, 40);
            btnDBRead.TabIndex = 18;
            btnDBRead.Text = "データ表示";
            btnDBRead.UseVisualStyleBackColor = true;
            btnDBRead.Click += new EventHandler(this.btnDBRead_Click);
            // 
            // btnDBDelete
            // 
            btnDBDelete.Font = new Font("ＭＳ Ｐゴシック", 11.25F, FontStyle.Regular, GraphicsUnit.Point, 128);
            btnDBDelete.Location = new Point(796, 468);
            btnDBDelete.Name = "btnDBDelete";
            btnDBDelete.Size = new Size(100, 40);
            btnDBDelete.TabIndex = 19;
            btnDBDelete.Text = "DB削除";
            btnDBDelete.UseVisualStyleBackColor = true;
            btnDBDelete.Click += new EventHandler(this.btnDBDelete_Click);
            // 
            // btnCSVOutput
            // 
            btnCSVOutput.Font = new Font("ＭＳ Ｐゴシック", 11.25F, FontStyle.Regular, GraphicsUnit.Point, 128);
            btnCSVOutput.Location = new Point(900, 468);
            btnCSVOutput.Name = "btnCSVOutput";
            btnCSVOutput.Size = new Size(100, 40);
            btnCSVOutput.TabIndex = 20;
            btnCSVOutput.Text = "CSV出力";
            btnCSVOutput.UseVisualStyleBackColor = true;
            btnCSVOutput.Click += new EventHandler(this.btnCSVOutput_Click);
            // 
            // btnPrintDefault
            // 
            btnPrintDefault.Font = new Font("ＭＳ Ｐゴシック", 11.25F, FontStyle.Regular, GraphicsUnit.Point, 128);
            btnPrintDefault.Location = new Point(692, 516);
            btnPrintDefault.Name = "btnPrintDefault";
            btnPrintDefault.Size = new Size(100, 40);
            btnPrintDefault.TabIndex = 21;
            btnPrintDefault.Text = "標準印刷";
            btnPrintDefault.UseVisualStyleBackColor = true;
            btnPrintDefault.Click += new EventHandler(this.btnPrintDefault_Click);
            // 
            // btnPrintDesktop
            // 
            btnPrintDesktop.Font = new Font("ＭＳ Ｐゴシック", 9.75F, FontStyle.Regular, GraphicsUnit.Point, 128);
            btnPrintDesktop.Location = new Point(796, 516);
            btnPrintDesktop.Name = "btnPrintDesktop";
            btnPrintDesktop.Size = new Size(100, 40);
            btnPrintDesktop.TabIndex = 22;
            btnPrintDesktop.Text = "デスクトップ\r\n印刷";
            btnPrintDesktop.UseVisualStyleBackColor = true;
            btnPrintDesktop.Click += new EventHandler(this.btnPrintDesktop_Click);
            // 
            // btnExit
            // 
            btnExit.Font = new Font("ＭＳ Ｐゴシック", 11.25F, FontStyle.Regular, GraphicsUnit.Point, 128);
            btnExit.Location = new Point(900, 516);
            btnExit.Name = "btnExit";
            btnExit.Size = new Size(100, 40);
            btnExit.TabIndex = 23;
            btnExit.Text = "終了";
            btnExit.UseVisualStyleBackColor = true;
            btnExit.Click += new EventHandler(this.btnExit_Click);
            // 
            // FrmMain
            // 
            AutoScaleMode = AutoScaleMode.None;
            ClientSize = new Size(1008, 627);
            Controls.Add(gbxHFlexGrid);
            Controls.Add(lblCount);
            Controls.Add(lblCountValue);
            Controls.Add(lblSum);
            Controls.Add(lblSumValue);
            Controls.Add(lblGroupTitle);
            Controls.Add(pnlGroupSelect);
            Controls.Add(lblCardTitle);
            Controls.Add(pnlCardSelect);
            Controls.Add(lblSelectTitle);
            Controls.Add(pnlSelectMode);
            Controls.Add(lblPrinterTitle);
            Controls.Add(cboPrinter);
            Controls.Add(chkCsvOut);
            Controls.Add(btnCardRead);
            Controls.Add(btnViewCls);
            Controls.Add(btnDBEntry);
            Controls.Add(btnDBRead);
            Controls.Add(btnDBDelete);
            Controls.Add(btnCSVOutput);
            Controls.Add(btnPrintDefault);
            Controls.Add(btnPrintDesktop);
            Controls.Add(btnExit);
            Controls.Add(statusStrip1);
            Controls.Add(menuStrip1);
            Font = new Font("ＭＳ Ｐゴシック", 9.75F, FontStyle.Regular, GraphicsUnit.Point, 128);
            FormBorderStyle = FormBorderStyle.FixedSingle;
            MainMenuStrip = menuStrip1;
            MaximizeBox = false;
            Name = "FrmMain";
            StartPosition = FormStartPosition.CenterScreen;
            this.Text = "ETCPRO6";
            menuStrip1.ResumeLayout(false);
            menuStrip1.PerformLayout();
            mnuPopUp.ResumeLayout(false);
            statusStrip1.ResumeLayout(false);
            statusStrip1.PerformLayout();
            gbxHFlexGrid.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)dataGridView1).EndInit();
            pnlGroupSelect.ResumeLayout(false);
            pnlGroupSelect.PerformLayout();
            pnlCardSelect.ResumeLayout(false);
            pnlCardSelect.PerformLayout();
            pnlSelectMode.ResumeLayout(false);
            ResumeLayout(false);
            PerformLayout();
        }

        #endregion
    }
}
