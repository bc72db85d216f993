/*
 * Tests drive the main form's tasks without showing it, using reflection on its private controls
 * and methods. Each test rebuilds the database with TestEnv.Init and seeds rows through the temp
 * table. It then builds a FrmMain whose handle exists but whose Load has not run, and fires button
 * or menu OnClick handlers inside Run. Run records the text of every modal message box and answers
 * it. Controls are found by field name through Get, Click and Call, so renaming one in FrmMain
 * breaks these tests only at run time. ClsGlobal, ClsStatusInfo and ClsIniFileData are static and
 * shared, so Dispose stops polling and resets the polling flag after each test.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using Xunit;

namespace ETCPRO6.Tests
{
    /// <summary>
    /// メイン画面の各業務（画面クリア・DB登録・データ表示・標準印刷・CSV出力・重複レコード・コピー・バージョン情報・終了）と起動
    /// </summary>
    public class MainFormTests : IDisposable
    {
        /// <summary>
        /// Two different card numbers let assertions tell rows apart by card; the duplicate test
        /// relies on deleting only CardB's twin while CardA's stays.
        /// </summary>
        private const string CardA = "1234567890123456789";
        private const string CardB = "9876543210987654321";

        #region 補助

        /// <summary>
        /// A wrong field name gives a null FieldInfo and a NullReferenceException here, and a wrong
        /// T gives an InvalidCastException, so typos fail loudly.
        /// </summary>
        private static T Get<T>(FrmMain frm, string strName)
        {
            return (T)typeof(FrmMain).GetField(strName, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(frm);
        }

        /// <summary>
        /// The arguments must match the private method's parameter types exactly, and a void method
        /// returns null. Exceptions thrown inside arrive wrapped in TargetInvocationException.
        /// </summary>
        private static object Call(FrmMain frm, string strName, params object[] args)
        {
            return typeof(FrmMain).GetMethod(strName, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(frm, args);
        }

        /// <summary>ボタン・メニューのクリック（画面は表示しないので OnClick を直接起こす）</summary>
        private static Action Click(FrmMain frm, string strName)
        {
            // The control is fetched when Click is called, but the handler runs only when the
            // returned action is invoked. Run can therefore start it under its modal watcher.
            object ctl = typeof(FrmMain).GetField(strName, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(frm);
            // The lookup asks for the protected OnClick(EventArgs) overload on the control's
            // actual type, so buttons and menu items both work without the form being shown.
            MethodInfo onClick = ctl.GetType().GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance, null, new[] { typeof(EventArgs) }, null);
            return () => onClick.Invoke(ctl, new object[] { EventArgs.Empty });
        }

        /// <summary>東名 厚木→東京 の1件（カード読込みで MakeData が作る形）</summary>
        private static ClsCardDataDB Rec(string strDate, string strTime, int intMoney, string strCard = "", string strGroup = "")
        {
            // Only date, time, amount, card and group vary; the route, company and car class are
            // fixed. bolSelect is true, so the row counts as checked unless a test clears it.
            return new ClsCardDataDB
            {
                strPASS_DATE = strDate, strPASS_TIME = strTime, intPASS_MONEY = intMoney, strPASS_UNIT = "円",
                strITC_IN = "01016", strITC_ROAD_IN = "東名高速", strITC_GATE_IN = "厚木", intJID_IN = 3, strJID_NAME = "中日本高速",
                strITC_OUT = "01001", strITC_ROAD_OUT = "東名高速", strITC_GATE_OUT = "東京", intJID_OUT = 3, strJID_NAME_OUT = "中日本高速",
                intCAR_CODE = 1, strCAR_NAME = "普通車", strCARD_NO = strCard, strGROUP_NAME = strGroup, bolSelect = true,
            };
        }

        /// <summary>登録済みデータを作る（一時テーブル経由で DataBaseEntry と同じ列を写す）</summary>
        private static void AddData(params ClsCardDataDB[] recs)
        {
            // The rows are staged in the temp table and read back, and the two temp-only columns
            // are dropped. The rest is then added to the data table, so stored rows take the same
            // shape as a real registration.
            Assert.True(ClsGlobal.clsMainDB.SetDataTableCardDataAdd(recs.ToList()));
            ClsGlobal.clsMainDB.GetDataTableDataRead2(ClsOleDataBase.EN_TableName.TBL_ETC_TEMP, out DataTable dt);
            dt.Columns.Remove("選択");
            dt.Columns.Remove("自動番号");
            Assert.True(ClsGlobal.clsMainDB.SetDataTableDataAdd(dt));
            ClsGlobal.clsMainDB.DataTableDataDelete(ClsOleDataBase.EN_TableName.TBL_ETC_TEMP, "");
        }

        private static DataTable ReadAll(ClsOleDataBase.EN_TableName table)
        {
            ClsGlobal.clsMainDB.GetDataTableDataRead2(table, out DataTable dt);
            return dt;
        }

        /// <summary>データベースを作り直して画面を作る（表示はしない。Load は呼ばない）</summary>
        private static FrmMain NewForm(params ClsCardDataDB[] recsData)
        {
            // Init must run first because it rebuilds the database; rows seeded before it would be
            // lost.
            TestEnv.Init();
            if (recsData.Length > 0)
            {
                AddData(recsData);
            }
            FrmMain frm = new FrmMain(FrmMain.EN_SoftType.ETC);
            // Reading Handle creates the window handle without showing the form, so handle-bound
            // calls such as BeginInvoke can run on it.
            IntPtr _ = frm.Handle;
            return frm;
        }

        /// <summary>
        /// Set by each test so that Dispose can stop polling on, and dispose, the form that test
        /// built.
        /// </summary>
        private FrmMain _frm;

        /// <summary>
        /// xUnit calls this after each test, and the Load test also calls it mid-test to drop its
        /// first form. The IsDisposed check lets it run after the exit test has already closed the
        /// form.
        /// </summary>
        public void Dispose()
        {
            if (_frm != null && !_frm.IsDisposed)
            {
                // Polling is stopped before disposal so no timer or port work keeps running
                // against a disposed form.
                Call(_frm, "PollingStartEnd", false);
                _frm.Dispose();
            }
            // The flag is static, so it is reset even when no form was built, keeping one test's
            // polling state out of the next.
            ClsGlobal.EnqPollingFlag = false;
        }

        /// <summary>カード読込み直後の表示（一時テーブルの行を画面に出す）</summary>
        private static void ShowCard(FrmMain frm, params ClsCardDataDB[] recs)
        {
            // This mimics a card read: rows are staged, loaded into the view in Card mode and
            // bound to the grid. The grid's Tag is set to the card-read mode text, which the
            // form's own tasks set and clear to track what the grid shows.
            Assert.True(ClsGlobal.clsMainDB.SetDataTableCardDataAdd(recs.ToList()));
            ClsGlobal.clsMainDB.GetDataTableDataRead(ClsOleDataBase.EN_TableName.TBL_ETC_TEMP, out DataTable dt);
            ClsViewListData view = Get<ClsViewListData>(frm, "_clsViewListData");
            view.SetDataTable(dt, ClsViewListData.EN_ReadMode.Card);
            view.SetDataView(Get<DataGridView>(frm, "dataGridView1"), ClsViewListData.EN_ReadMode.Card);
            Get<DataGridView>(frm, "dataGridView1").Tag = "カード読込み";
        }

        /// <summary>job を実行し、開いたメッセージボックスの本文を集める（answer で閉じる）</summary>
        private static List<string> Run(Action job, DialogResult answer = DialogResult.Yes, Action<Form> onOther = null)
        {
            // WhileModal runs job and calls the handler for each modal window that opens.
            // MessageText returns null for windows that are not message boxes, and those go to
            // onOther when one is given. Otherwise a null is recorded and the window is closed
            // with answer. Every message box gets the same answer, and texts are returned in the
            // order they appeared.
            List<string> lstText = new List<string>();
            TestEnv.WhileModal(box =>
            {
                string strText = TestEnv.MessageText(box);
                if (strText == null && onOther != null)
                {
                    onOther(box);
                    return;
                }
                lstText.Add(strText);
                box.DialogResult = answer;
            }, job);
            return lstText;
        }

        private static string Msg(ClsMessage.EN_MessageType enType)
        {
            // Expected texts come from the message table itself, so assertions compare exact
            // wording without duplicating it here.
            return ClsMessage.GetMsgItem(enType).strMessage;
        }

        /// <summary>保存ダイアログ：ファイル名を入れて保存</summary>
        private static void SaveAs(Form box, string strFile)
        {
            // The dialog is reached through private field names of the dialog classes. If those
            // lookups fail, the test throws here rather than hanging, because the save button is
            // what closes the modal window.
            FileDialog dlg = (FileDialog)box.GetType().GetField("owner", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(box);
            ((ComboBox)typeof(FileDialog).GetField("fileNameComboBox", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(dlg)).Text = strFile;
            ((Button)typeof(FileDialog).GetField("openSaveButton", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(dlg)).PerformClick();
        }

        /// <summary>データ表示（初期選択のまま：すべてのグループ・全カード・全日時）</summary>
        private static void ShowAll(FrmMain frm)
        {
            // Empty means no message box appeared, so the default criteria found rows and showed
            // them.
            Assert.Empty(Run(Click(frm, "btnDBRead")));
        }

        #endregion

        /// <summary>
        /// Option 0 of each pair enables free text input and disables the matching list, and option
        /// 1 does the reverse.
        /// </summary>
        [Fact]
        public void OptionButtons_EnableTheirInput_AndNowButtonsSetPickers()
        {
            FrmMain frm = _frm = NewForm();
            Assert.False(Get<TextBox>(frm, "txtGroupInput").Enabled);
            Get<RadioButton>(frm, "_optGroup_0").Checked = true;
            Assert.True(Get<TextBox>(frm, "txtGroupInput").Enabled);
            Assert.False(Get<ComboBox>(frm, "cboGroupSelect").Enabled);

            Get<RadioButton>(frm, "_optCardNo_0").Checked = true;
            Get<RadioButton>(frm, "_optCardNo_1").Checked = true;
            Assert.False(Get<TextBox>(frm, "txtCardInput").Enabled);
            Assert.True(Get<ComboBox>(frm, "cboCardSelect").Enabled);

            // The lower bound, with a second of slack, is taken before the clicks and the upper
            // bound after them. All four pickers must therefore hold a time from between the
            // clicks.
            DateTime dtBefore = DateTime.Now.AddSeconds(-1);
            Click(frm, "btnDateStart")();
            Click(frm, "btnDateEnd")();
            foreach (string strPicker in new[] { "dtpDateStart", "dtpTimeStart", "dtpDateEnd", "dtpTimeEnd" })
            {
                Assert.InRange(Get<DateTimePicker>(frm, strPicker).Value, dtBefore, DateTime.Now);
            }
        }

        /// <summary>
        /// The card-read state is built by hand, including a count of 1 on the label. Clearing must
        /// then empty the grid, Tag, count label and temp table, and return the operating condition
        /// to 0, without asking anything.
        /// </summary>
        [Fact]
        public void ScreenClear_EmptiesGridLabelsAndTempTable()
        {
            FrmMain frm = _frm = NewForm();
            ClsGlobal.clsMainDB.SetDataTableCardDataAdd(new List<ClsCardDataDB> { Rec("2026/12/10", "18:42:10", 1320) });
            ClsGlobal.clsMainDB.GetDataTableDataRead(ClsOleDataBase.EN_TableName.TBL_ETC_TEMP, out DataTable dt);
            ClsViewListData view = Get<ClsViewListData>(frm, "_clsViewListData");
            view.SetDataTable(dt, ClsViewListData.EN_ReadMode.Card);
            view.SetDataView(Get<DataGridView>(frm, "dataGridView1"), ClsViewListData.EN_ReadMode.Card);
            Call(frm, "RirekiKensuuDisplay", (int?)1);
            Get<DataGridView>(frm, "dataGridView1").Tag = "カード読込み";

            Assert.Empty(Run(Click(frm, "btnViewCls")));

            Assert.Equal(0, Get<DataGridView>(frm, "dataGridView1").Rows.Count);
            Assert.Equal("", Get<DataGridView>(frm, "dataGridView1").Tag);
            Assert.Equal("", Get<Label>(frm, "lblCountValue").Text);
            Assert.Equal(0, ReadAll(ClsOleDataBase.EN_TableName.TBL_ETC_TEMP).Rows.Count);
            Assert.Equal(0, ClsStatusInfo.OperatingCondition);
        }

        /// <summary>
        /// Two rows are staged and the second is unchecked. Registration must store only the
        /// checked row, with the typed group and card. Both rows leave the temp table, checked or
        /// not.
        /// </summary>
        [Fact]
        public void DbEntry_MovesCheckedTempRowsToData_UnderTypedGroupAndCard()
        {
            FrmMain frm = _frm = NewForm();
            ClsCardDataDB recOff = Rec("2026/12/08", "21:30:02", 2750);
            recOff.bolSelect = false;
            ShowCard(frm, Rec("2026/12/10", "18:42:10", 1320), recOff);
            Get<RadioButton>(frm, "_optGroup_0").Checked = true;
            Get<TextBox>(frm, "txtGroupInput").Text = "営業部";
            Get<RadioButton>(frm, "_optCardNo_0").Checked = true;
            Get<TextBox>(frm, "txtCardInput").Text = CardA;

            List<string> lstMsg = Run(Click(frm, "btnDBEntry"));

            // The first message carries the typed card number; the second is the completion
            // message.
            Assert.Equal(2, lstMsg.Count);
            Assert.Contains(CardA, lstMsg[0]);
            Assert.Equal(Msg(ClsMessage.EN_MessageType.DataBaseRegistration4), lstMsg[1]);
            DataTable dtData = ReadAll(ClsOleDataBase.EN_TableName.TBL_ETC_DATA);
            DataRow row = Assert.Single(dtData.Rows.Cast<DataRow>());
            // The stored fee keeps its unit: amount 1320 plus "円" gives "1320円".
            Assert.Equal("1320円", row["通行料金"]);
            Assert.Equal(CardA, row["カードNO"]);
            Assert.Equal("営業部", row["グループ名"]);
            Assert.Equal(0, ReadAll(ClsOleDataBase.EN_TableName.TBL_ETC_TEMP).Rows.Count);
            // 登録したグループ・カードが選択リストで選ばれる
            Assert.Equal("営業部", Get<ComboBox>(frm, "cboGroupSelect").Text);
            Assert.Equal(CardA, Get<ComboBox>(frm, "cboCardSelect").Text);

            // 選択行に合う一時テーブルの行がなければ何も登録せずに戻る
            ShowCard(frm, Rec("2026/12/11", "08:00:00", 900));
            ClsGlobal.clsMainDB.DataTableDataDelete(ClsOleDataBase.EN_TableName.TBL_ETC_TEMP, "");
            Assert.Single(Run(Click(frm, "btnDBEntry")));
            Assert.Single(ReadAll(ClsOleDataBase.EN_TableName.TBL_ETC_DATA).Rows);
            Assert.Equal(0, ClsStatusInfo.OperatingCondition);
        }

        [Fact]
        public void DbRead_ShowsRowsCountAndSum_OrSaysNoData()
        {
            // With two rows of 1320 and 2750, the labels read "2件" and 1320 + 2750 = "4070円", and
            // the Tag marks a database read.
            FrmMain frm = _frm = NewForm(Rec("2026/12/10", "18:42:10", 1320, CardA, "営業部"),
                                  Rec("2026/12/08", "21:30:02", 2750, CardA, "営業部"));
            ShowAll(frm);

            Assert.Equal(2, Get<DataGridView>(frm, "dataGridView1").Rows.Count);
            Assert.Equal("2件", Get<Label>(frm, "lblCountValue").Text);
            Assert.Equal("4070円", Get<Label>(frm, "lblSumValue").Text);
            Assert.Equal("DB読込み", Get<DataGridView>(frm, "dataGridView1").Tag);

            // 条件に合う行がない
            Get<RadioButton>(frm, "_optSelectMode_1").Checked = true;
            Get<DateTimePicker>(frm, "dtpDateStart").Value = new DateTime(2027, 1, 1);
            Get<DateTimePicker>(frm, "dtpDateEnd").Value = new DateTime(2027, 1, 2);
            List<string> lstMsg = Run(Click(frm, "btnDBRead"));
            Assert.Equal(new[] { Msg(ClsMessage.EN_MessageType.NoCorrespondingData) }, lstMsg);
            Assert.Equal("", Get<DataGridView>(frm, "dataGridView1").Tag);
        }

        [Fact]
        public void PrintNormal_SaysNoPrinter_AndPageDrawsShownRows()
        {
            // The rows have different groups so that the drawn page ends with a group subtotal.
            FrmMain frm = _frm = NewForm(Rec("2026/12/10", "18:42:10", 1320, CardA, "営業部"),
                                  Rec("2026/12/08", "21:30:02", 2750, CardB, "総務部"));
            ShowAll(frm);
            // Without a printer the combo shows the not-installed text, and standard print stops
            // with its first message.
            Assert.Equal("インストールされていません。", Get<ComboBox>(frm, "cboPrinter").Text);
            Assert.Equal(new[] { Msg(ClsMessage.EN_MessageType.StandardPrinting1) }, Run(Click(frm, "btnPrintDefault")));

            // PrintOutNormal が印刷前に用意するものを用意して1ページ描く
            ClsPrintOutInfo info = Get<ClsPrintOutInfo>(frm, "_clsPrintOutInfo");
            // These fields are set the way PrintOutNormal sets them before printing, so the page
            // can be drawn onto a bitmap instead of a printer.
            Assert.True(ClsGlobal.clsMainDB.GetDataTableDataPrintOutKey(ClsOleDataBase.EN_TableName.TBL_ETC_DATA, ref info._lstPrnOutKey));
            info._strPrintOutSql = ClsGlobal.clsMainDB.MakeSqlStringPrintOutOneData(ClsOleDataBase.EN_TableName.TBL_ETC_DATA);
            info._intPrnOutPageNum = 1;
            info._intPrnOutDataType = 1;
            info._strPrnOutDate = "2026年12月14日";
            using (Bitmap bmp = new Bitmap(1169, 827))
            using (Graphics gr = Graphics.FromImage(bmp))
            {
                gr.FillRectangle(Brushes.White, 0, 0, 1169, 827);
                // The database is opened around the draw, which reads rows itself, and closed
                // right after.
                ClsGlobal.clsMainDB.DatabaseOpen();
                Call(frm, "PrintOutOnePageDraw", gr, 1169f, 827f);
                ClsGlobal.clsMainDB.DatabaseClose();
            }
            // Both shown rows were consumed on this page, so the index stands past them.
            Assert.Equal(2, info._intPrnOutDataIndex);
            // 最後の行のグループで小計が出る
            Assert.Equal("総務部", info._dicMojiData[2][0].strMoji);
            Assert.Equal("2750円", info._dicMojiData[1][2].strMoji);
        }

        [Fact]
        public void CsvOutput_WritesShownRowsAsShiftJis_ToTheChosenFile()
        {
            // The output file is deleted first so that the read below sees only what this run
            // wrote.
            FrmMain frm = _frm = NewForm(Rec("2026/12/10", "18:42:10", 1320, CardA, "営業部"));
            string strFile = Path.Combine(TestEnv.DbFolder, "main-form-test.csv");
            File.Delete(strFile);
            ShowAll(frm);

            // The save dialog has no message text, so onOther types the file name into it. The
            // completion box is answered OK.
            List<string> lstMsg = Run(Click(frm, "mnuCSVOutput"), DialogResult.OK, box => SaveAs(box, strFile));

            Assert.Equal(new[] { Msg(ClsMessage.EN_MessageType.CsvOutput4) }, lstMsg);
            // Code page 932 is Shift_JIS, the encoding the output is expected in.
            string strCsv = File.ReadAllText(strFile, Encoding.GetEncoding(932));
            Assert.Contains("営業部", strCsv);
            Assert.Contains(CardA, strCsv);
            Assert.Contains("1320円", strCsv);
            // The chosen folder is remembered as the CSV path for the next save dialog.
            Assert.Equal(Path.GetDirectoryName(strFile), ClsIniFileData._strCsvFilePath);
            Assert.Equal(0, ClsStatusInfo.OperatingCondition);
            File.Delete(strFile);

            // INI ファイルが無ければその旨を出してやめ、次の操作を妨げない
            File.Delete(ClsIniFileData._strIniAppFileName.Replace('\\', '/'));
            lstMsg = Run(Click(frm, "mnuCSVOutput"), DialogResult.OK, box => SaveAs(box, strFile));
            Assert.Equal(new[] { ClsMessage.GetMsgItem(ClsMessage.EN_MessageType.IniFile, ClsIniFileData._strIniAppFileName).strMessage }, lstMsg);
            Assert.False(File.Exists(strFile));
            Assert.Equal(0, ClsStatusInfo.OperatingCondition);
        }

        [Fact]
        public void CsvOutput_Bouei_CancelAtTheDetailFilePromptKeepsThatFile()
        {
            // Bouei uses its own init and soft type, and its card number is six digits. The detail
            // file is created beforehand with "old" in it, so an overwrite prompt for it must
            // appear.
            TestEnv.Init(FrmMain.EN_SoftType.Bouei);
            AddData(Rec("2026/12/10", "18:42:10", 1320, "123456", "営業部"));
            FrmMain frm = _frm = new FrmMain(FrmMain.EN_SoftType.Bouei);
            IntPtr _ = frm.Handle;
            string strFile = Path.Combine(TestEnv.DbFolder, "bouei-test.csv");
            const string strDetailName = "bouei-test_詳細情報.csv";
            string strDetail = Path.Combine(TestEnv.DbFolder, strDetailName);
            File.Delete(strFile);
            File.WriteAllText(strDetail, "old");
            ShowAll(frm);
            // With this box checked the export also involves the detail file, which is what brings
            // up its overwrite prompt.
            Get<CheckBox>(frm, "chkCsvOut").Checked = true;

            // 詳細情報ファイルの上書き確認にキャンセル（もう一度聞かれたら「はい」で抜ける）
            List<string> lstMsg = new List<string>();
            TestEnv.WhileModal(box =>
            {
                string strText = TestEnv.MessageText(box);
                if (strText == null)
                {
                    SaveAs(box, strFile);
                    return;
                }
                lstMsg.Add(strText);
                // The count is taken after this text is added, so a count of 1 marks the first
                // prompt naming the detail file. Only that prompt gets Cancel; all other boxes get
                // Yes.
                bool bolFirstAsk = strText.Contains(strDetailName) && lstMsg.Count(s => s.Contains(strDetailName)) == 1;
                box.DialogResult = bolFirstAsk ? DialogResult.Cancel : DialogResult.Yes;
            }, Click(frm, "mnuCSVOutput"));

            // The detail file is asked about only once, keeps "old", and the main CSV is still
            // written.
            Assert.Single(lstMsg.Where(s => s.Contains(strDetailName)));
            Assert.Equal("old", File.ReadAllText(strDetail));
            Assert.Contains("営業部", File.ReadAllText(strFile, Encoding.GetEncoding(932)));
            Assert.Equal(0, ClsStatusInfo.OperatingCondition);
            File.Delete(strFile);
            File.Delete(strDetail);
        }

        [Fact]
        public void DuplicateRecords_ShowsTwins_ThenDeletesThoseOfTheChosenCard()
        {
            // The first two rows differ only by card, so they are twins; the third is unique.
            FrmMain frm = _frm = NewForm(Rec("2026/12/10", "18:42:10", 1320, CardA, "営業部"),
                                  Rec("2026/12/10", "18:42:10", 1320, CardB, "営業部"),
                                  Rec("2026/12/08", "21:30:02", 2750, CardB, "営業部"));
            // 全カードのデータ表示のあとで使える
            ShowAll(frm);
            // The check must follow a data display for all cards. It shows one message, then the
            // two twins, with the Tag marking the duplicate view.
            List<string> lstMsg = Run(Click(frm, "mnuRecordCheck"));
            Assert.Single(lstMsg);
            DataGridView grid = Get<DataGridView>(frm, "dataGridView1");
            Assert.Equal(2, grid.Rows.Count);
            Assert.Equal("重複レコード", grid.Tag);
            Assert.Equal("2件", Get<Label>(frm, "lblCountValue").Text);

            // The chooser window has no message text, so onOther picks CardB in it. The OK click
            // is posted with BeginInvoke so that it runs on the chooser's own message loop after
            // this handler returns.
            lstMsg = Run(Click(frm, "mnuRecordDelete"), DialogResult.Yes, box =>
            {
                // 削除するカードNOを選んで決定
                ComboBox cbo = box.Controls.Find("cboCardNo", true).OfType<ComboBox>().First();
                cbo.SelectedIndex = cbo.Items.IndexOf(CardB);
                Button btn = box.Controls.Find("btnOK", true).OfType<Button>().First();
                box.BeginInvoke(new Action(() => btn.PerformClick()));
            });

            Assert.Equal(2, lstMsg.Count);
            Assert.Contains(CardB, lstMsg[0]);
            Assert.Equal(Msg(ClsMessage.EN_MessageType.DuplicateRecordRemoval2), lstMsg[1]);
            List<string> lstLeft = ReadAll(ClsOleDataBase.EN_TableName.TBL_ETC_DATA).Rows.Cast<DataRow>()
                                    .Select(r => r["カードNO"] + " " + r["ご利用日"]).OrderBy(s => s).ToList();
            // Only CardB's twin is gone: CardA's twin and CardB's unique row remain, and the Tag
            // is cleared.
            Assert.Equal(new[] { CardA + " 2026/12/10", CardB + " 2026/12/08" }, lstLeft);
            Assert.Equal("", grid.Tag);
        }

        [Fact]
        public void PopUpCopy_CopiesCountOrSumWithoutItsUnit()
        {
            FrmMain frm = _frm = NewForm();
            // The labels are filled through the form's own display methods, so they carry their
            // units.
            Call(frm, "RirekiKensuuDisplay", (int?)12);
            Call(frm, "TotalFeeDisplay", (int?)4070);
            MethodInfo onMouseDown = typeof(Control).GetMethod("OnMouseDown", BindingFlags.NonPublic | BindingFlags.Instance);
            MouseEventArgs right = new MouseEventArgs(MouseButtons.Right, 1, 5, 5, 0);

            // 右クリックで出したメニューの「コピー」
            onMouseDown.Invoke(Get<Label>(frm, "lblSumValue"), new object[] { right });
            Get<ContextMenuStrip>(frm, "mnuPopUp").Close();
            Click(frm, "mnuPopUpCopy")();
            Assert.Equal("4070", Clipboard.GetText());

            onMouseDown.Invoke(Get<Label>(frm, "lblCountValue"), new object[] { right });
            Get<ContextMenuStrip>(frm, "mnuPopUp").Close();
            Click(frm, "mnuPopUpCopy")();
            Assert.Equal("12", Clipboard.GetText());
        }

        [Fact]
        public void About_ShowsTitleVersionAndMasterVersion()
        {
            FrmMain frm = _frm = NewForm();
            // One box names the product and shows the assembly version and the master data
            // version.
            List<string> lstMsg = Run(Click(frm, "mnuAbout"), DialogResult.OK);

            string strText = Assert.Single(lstMsg);
            Assert.Contains("ETCPRO6", strText);
            Assert.Contains(typeof(FrmMain).Assembly.GetName().Version.ToString(), strText);
            Assert.Contains("2026.11", strText);
        }

        [Fact]
        public void EndSoft_StopsPollingAndClosesTheWindow()
        {
            FrmMain frm = _frm = NewForm();
            // The flag is set first so the test can see the exit clear it.
            ClsGlobal.EnqPollingFlag = true;

            // Exit asks nothing, disposes the form and releases the view's table.
            Assert.Empty(Run(Click(frm, "btnExit")));

            Assert.False(ClsGlobal.EnqPollingFlag);
            Assert.True(frm.IsDisposed);
            Assert.Null(Get<ClsViewListData>(frm, "_clsViewListData").ViewDataTableDB);
        }

        [Fact]
        public void Load_SaysComPort_WithoutUnit_AndFollowsTheUnitWhenThere()
        {
            FrmMain frm = _frm = NewForm();
            // 機器なし
            Assert.Equal(new[] { Msg(ClsMessage.EN_MessageType.ComPort) }, Run(() => Call(frm, "FrmMain_Load", frm, EventArgs.Empty), DialogResult.OK));
            Dispose();

            // 機器あり：メッセージなしでカード状態がステータスバーに出る
            string strHistory = Path.Combine(TestEnv.RepoRoot, "stubs", "EtcUnit", "sample-history.txt");
            using (UnitStandIn unit = UnitStandIn.Start(ClsIniFileData._intComPort, strHistory, "--status=I"))
            {
                frm = _frm = NewForm();
                // 起動直後のユニットは AC を返し、ポートチェックは ET を送って CS を受け取る
                Assert.True((bool)Call(frm, "ComPortCheck"));
                Assert.Equal(ComCommand.EN_CmdReadType.Cmd_CS, ClsGlobal.clsCmdComPort._comRead.CmdType);
                Assert.Empty(Run(() => Call(frm, "FrmMain_Load", frm, EventArgs.Empty)));
                ToolStripStatusLabel lbl = Get<ToolStripStatusLabel>(frm, "lblStatus");
                // The label is polled for up to 10 seconds with DoEvents, so that the form's
                // asynchronous status updates can reach it.
                DateTime dtLimit = DateTime.Now.AddSeconds(10);
                while (lbl.Text != ClsMessage.GetCardStatus(ClsMessage.EN_CardStatus.CardOK) && DateTime.Now < dtLimit)
                {
                    Application.DoEvents();
                    System.Threading.Thread.Sleep(50);
                }
                Assert.Equal(ClsMessage.GetCardStatus(ClsMessage.EN_CardStatus.CardOK), lbl.Text);
                // Once the card reads as OK, the card-read button is enabled.
                Assert.True(Get<Button>(frm, "btnCardRead").Enabled);
                Dispose();
            }
        }
    }
}
