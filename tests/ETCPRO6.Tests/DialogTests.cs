/*
 * Drives four dialogs of the main form by calling its private handlers through reflection, with
 * TestEnv.WhileModal answering each modal window that opens while a handler runs. Each test starts
 * with Init for a fresh database and INI, seeds usage rows with AddDataRows where needed, and
 * builds a FrmMain whose handle exists but which is not shown. It then invokes a handler such as
 * DataBaseDelete or ComPortSetting and checks the grid, the stored table, the collected message
 * texts and the INI as read back. Port tests create COMn links in the current directory with socat
 * (SilentPort) or UnitStandIn, and handlers that end by starting polling are closed through
 * EndMain.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace ETCPRO6.Tests
{
    /// <summary>
    /// 4つのダイアログ（DB削除・並び替え・通信ポート設定・デスクトップ印刷）を FrmMain の処理から動かす
    /// </summary>
    public class DialogTests
    {
        /// <summary>
        /// History file handed to every UnitStandIn started here.
        /// </summary>
        private static readonly string _strHistory = Path.Combine(TestEnv.RepoRoot, "stubs", "EtcUnit", "sample-history.txt");

        #region 準備・操作（テスト側）

        /// <summary>
        /// 新しいデータベースと既定の INI（表示順 NEW、ポート1）で始める
        /// </summary>
        private static void Init()
        {
            // Each value is written to the INI right after it is set, so a later IniFile_Read
            // starts from NEW and port 1 rather than from what an earlier test left.
            TestEnv.Init();
            ClsIniFileData._strViewSort = "NEW";
            ClsIniFileData.IniFile_Write(ClsIniFileData.EN_IniItem.ViewSort);
            ClsIniFileData._intComPort = 1;
            ClsIniFileData.IniFile_Write(ClsIniFileData.EN_IniItem.ComPort);
            // The live port number is reset as well; the port tests check that it is still 1 when
            // no port is taken.
            ClsGlobal.clsCmdComPort._intPortNum = 1;
        }

        /// <summary>
        /// 登録済みの利用履歴を入れる（通過日時,入口ID,入口,出口ID,出口,車種,金額）
        /// </summary>
        private static void AddDataRows(params string[] rows)
        {
            DataTable dt;
            // Reading the table first gives a DataTable with the stored schema; the new rows are
            // appended to it and written back in one SetDataTableDataAdd call.
            ClsGlobal.clsMainDB.GetDataTableDataRead2(ClsOleDataBase.EN_TableName.TBL_ETC_DATA, out dt);
            foreach (string strRow in rows)
            {
                // Field layout, e.g. "2026/12/08 21:30:02,4,02020,3,02005,2,2750" gives f[0] the
                // date and time, f[1]=4 and f[2]="02020" for the entry, f[3]=3 and f[4]="02005"
                // for the exit, f[5]=2 for the vehicle code and f[6]=2750 for the toll.
                string[] f = strRow.Split(',');
                DataRow r = dt.NewRow();
                // Relies on the fixed 19-character stamp: Substring(0, 10) gives "2026/12/08" and
                // Substring(11) gives "21:30:02".
                r["ご利用日"] = f[0].Substring(0, 10);
                r["通過時間"] = f[0].Substring(11);
                // 2750 becomes "2750円" in the display column, while PASS_MONEY keeps the number.
                r["通行料金"] = f[6] + "円";
                // The display text is the same for every row; the vehicle code from f[5] goes only
                // into CAR_CODE.
                r["車種"] = "普通車";
                r["入口料金所"] = f[2];
                r["出口料金所"] = f[4];
                r["DATE_TIME"] = f[0];
                // The chained assignment stores the same card number in both card columns; the
                // group name below is handled the same way.
                r["CARD_ID"] = r["カードNO"] = "1234567890123456789";
                r["GROUP_NAME"] = r["グループ名"] = "営業部";
                r["CAR_CODE"] = int.Parse(f[5]);
                r["JID_IN"] = int.Parse(f[1]);
                r["JID_OUT"] = int.Parse(f[3]);
                r["ITC_IN"] = f[2];
                r["ITC_OUT"] = f[4];
                r["PASS_MONEY"] = int.Parse(f[6]);
                r["PASS_UNIT"] = "円";
                dt.Rows.Add(r);
            }
            ClsGlobal.clsMainDB.SetDataTableDataAdd(dt);
        }

        /// <summary>
        /// The rows are deliberately out of date order (12/08, 12/10, 12/05), so newest-first gives
        /// 12/10, 12/08, 12/05 and any sort change is visible.
        /// </summary>
        private static readonly string[] _strRows =
        {
            "2026/12/08 21:30:02,4,02020,3,02005,2,2750",
            "2026/12/10 18:42:10,3,01016,3,01001,1,1320",
            "2026/12/05 07:58:20,1,03001,1,03001,1,700",
        };

        private static object Call(object obj, string strName, params object[] args)
        {
            // Finds a non-public instance method on the runtime type; an exception thrown inside
            // the method reaches the test wrapped in TargetInvocationException.
            return obj.GetType().GetMethod(strName, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(obj, args);
        }

        private static T Field<T>(object obj, string strName)
        {
            // Public and non-public fields are both searched so designer-generated control fields
            // can be reached.
            return (T)obj.GetType().GetField(strName, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance).GetValue(obj);
        }

        /// <summary>
        /// ダイアログのボタンを、いま処理中のタイマーの外で押す（押した先でモーダル画面が開いてもよいように）
        /// </summary>
        private static void Click(Form form, string strButton)
        {
            // BeginInvoke posts the click to the message queue so it runs after the current
            // WhileModal callback has returned; a direct click that opened a message box would
            // block inside the callback.
            form.BeginInvoke(new Action(() => Field<Button>(form, strButton).PerformClick()));
        }

        /// <summary>
        /// 画面を作る（表示はしない）。データ表示までしておく
        /// </summary>
        private static FrmMain NewMain(bool bolRead = true)
        {
            FrmMain frm = new FrmMain(FrmMain.EN_SoftType.ETC);
            // Reading Handle creates the window so BeginInvoke and the grid work without showing
            // the form.
            IntPtr h = frm.Handle;
            if (bolRead)
            {
                // Fills the grid from the database; the port tests pass false because they need no
                // rows.
                Call(frm, "DataBaseRead");
            }
            return frm;
        }

        /// <summary>
        /// 処理の最後に始まったポーリングを止めてから画面を閉じる
        /// </summary>
        private static void EndMain(FrmMain frm)
        {
            // Pumps messages for 300 ms so clicks and callbacks the handler queued still run
            // before polling is stopped and the form disposed.
            Stopwatch sw = Stopwatch.StartNew();
            while (sw.ElapsedMilliseconds < 300)
            {
                Application.DoEvents();
                Thread.Sleep(10);
            }
            Call(frm, "PollingStartEnd", false);
            frm.Dispose();
        }

        private static List<string> GridColumn(FrmMain frm, string strColumn)
        {
            // Returns the named column of every grid row as text, in displayed order.
            return Field<DataGridView>(frm, "dataGridView1").Rows.Cast<DataGridViewRow>().Select(r => r.Cells[strColumn].Value.ToString()).ToList();
        }

        /// <summary>
        /// 応答の無い COM ポート（pty の相手側に誰もいない）
        /// </summary>
        private sealed class SilentPort : IDisposable
        {
            private readonly Process _proc;
            private readonly string _strLink;

            /// <summary>
            /// socat creates two linked pseudo-terminals and a COMn symlink to one of them; nothing
            /// reads the other end, so the port opens but never answers.
            /// </summary>
            public SilentPort(int intPortNum)
            {
                _strLink = Path.Combine(Directory.GetCurrentDirectory(), "COM" + intPortNum);
                _proc = Process.Start(new ProcessStartInfo("socat", "pty,raw,echo=0,link=\"" + _strLink + "\" pty,raw,echo=0") { UseShellExecute = false });
                // Waits until socat has created the link, so the port exists before the dialog
                // lists ports.
                while (!File.Exists(_strLink))
                {
                    Thread.Sleep(20);
                }
            }

            public void Dispose()
            {
                // Kills socat, waits up to 5 seconds, then removes the link so the next test does
                // not find the port.
                _proc.Kill();
                _proc.WaitForExit(5000);
                _proc.Dispose();
                File.Delete(_strLink);
            }
        }

        #endregion

        #region DB削除（FrmDeleteSelect）

        /// <summary>
        /// 0 deletes every shown row and 1 only the selected row; the value also picks the radio
        /// button _optDeleteType_0 or _optDeleteType_1.
        /// </summary>
        [Theory]
        [InlineData(0)]
        [InlineData(1)]
        public void DbDelete_AsksThenDeletesAllShownOrOnlySelectedRows(int intDeleteType)
        {
            Init();
            AddDataRows(_strRows);
            FrmMain frm = NewMain();
            DataGridView grid = Field<DataGridView>(frm, "dataGridView1");
            Assert.Equal(3, grid.Rows.Count);
            // 2行目をクリックして選ぶ
            grid.CurrentCell = grid.Rows[1].Cells["ご利用日"];
            string strSelected = grid.Rows[1].Cells["DATE_TIME"].Value.ToString();

            // 確認に「いいえ」で答えて取消すと何も消えない。もう一度「はい」で答えると消える
            string strAsk = "現在表示されている" + (intDeleteType == 0 ? "全件" : "選択行") + "の利用履歴をデータベースから削除します。\r\nよろしいですか?";
            // Two passes on the same form and data: the first answers No, the second Yes.
            foreach (DialogResult answer in new[] { DialogResult.No, DialogResult.Yes })
            {
                List<string> lstMsg = new List<string>();
                Form dlg = null;
                // FrmDeleteSelect gets the delete type and a posted OK; every other window is
                // taken as a message box.
                TestEnv.WhileModal(form =>
                {
                    if (form is FrmDeleteSelect)
                    {
                        dlg = form;
                        Field<RadioButton>(form, "_optDeleteType_" + intDeleteType).Checked = true;
                        Click(form, "btnOK");
                        return;
                    }
                    lstMsg.Add(TestEnv.MessageText(form));
                    // The first message is the confirmation and gets the answer under test; any
                    // later one, such as the completion notice, is acknowledged with OK.
                    form.DialogResult = (lstMsg.Count == 1) ? answer : DialogResult.OK;
                    if (answer == DialogResult.No)
                    {
                        // After a No the remembered dialog is cancelled so the handler returns
                        // with just one message.
                        Click(dlg, "btnCancel");
                    }
                }, () => Call(frm, "DataBaseDelete"));

                if (answer == DialogResult.No)
                {
                    Assert.Equal(new[] { strAsk }, lstMsg);
                    Assert.Equal(3, grid.Rows.Count);
                }
                else
                {
                    Assert.Equal(new[] { strAsk, "DB削除が完了しました。" }, lstMsg);
                }
            }
            // Rereads the table so the check covers what is stored, not only the grid.
            DataTable dt;
            ClsGlobal.clsMainDB.GetDataTableDataRead2(ClsOleDataBase.EN_TableName.TBL_ETC_DATA, out dt);
            List<string> lstLeft = dt.AsEnumerable().Select(r => r["DATE_TIME"].ToString()).ToList();
            // Type 0 leaves nothing; type 1 leaves the two rows whose DATE_TIME differs from the
            // selected one.
            if (intDeleteType == 0)
            {
                Assert.Empty(lstLeft);
                Assert.Equal(0, grid.Rows.Count);
            }
            else
            {
                Assert.Equal(2, lstLeft.Count);
                Assert.DoesNotContain(strSelected, lstLeft);
            }
            frm.Dispose();
        }

        #endregion

        #region 並び替え（FrmSetSort）

        [Fact]
        public void ViewSort_TurnsGridOrder_AndIniKeepsIt()
        {
            Init();
            AddDataRows(_strRows);
            FrmMain frm = NewMain();
            List<string> lstNew = GridColumn(frm, "DATE_TIME");
            // Ordinal descending order of the 19-character stamps equals newest-first because the
            // format is fixed-width.
            Assert.Equal(_strRows.Select(s => s.Substring(0, 19)).OrderByDescending(s => s, StringComparer.Ordinal), lstNew);

            TestEnv.WhileModal(form =>
            {
                // The OK button is clicked directly, since no further window is answered in this
                // callback.
                Field<RadioButton>(form, "_optSort_1").Checked = true;
                Field<Button>(form, "btnOK").PerformClick();
            }, () => Call(frm, "DataDispAscendingOrder"));

            // Oldest-first is exactly the reverse here because all three stamps differ.
            Assert.Equal(Enumerable.Reverse(lstNew), GridColumn(frm, "DATE_TIME"));
            // 次の起動（INI 読込み）でも古い順
            new ClsIniFileData().IniFile_Read();
            Assert.Equal("OLD", ClsIniFileData._strViewSort);
            frm.Dispose();
        }

        #endregion

        #region 通信ポート設定（FrmSetComm）

        [Fact]
        public void PortSetting_ListsPorts_SearchFindsUnit_AndIniKeepsChosenPort()
        {
            Init();
            FrmMain frm = NewMain(false);
            List<string> lstPorts = null;
            string strFound = null;
            using (new SilentPort(2))
            using (UnitStandIn.Start(6, _strHistory))
            {
                TestEnv.WhileModal(form =>
                {
                    ComboBox cbo = Field<ComboBox>(form, "cboComPort");
                    // Items are KeyValuePair<int, string>; Value is the shown port name.
                    lstPorts = cbo.Items.Cast<KeyValuePair<int, string>>().Select(kv => kv.Value).ToList();
                    Field<Button>(form, "btnSearch").PerformClick();
                    // After the search the selected item should be the port where the unit
                    // answered.
                    strFound = ((KeyValuePair<int, string>)cbo.SelectedItem).Value;
                    Field<Button>(form, "btnOK").PerformClick();
                }, () => Call(frm, "ComPortSetting"));
                // Runs inside the using blocks so polling stops before the ports disappear.
                EndMain(frm);
            }

            Assert.Equal(new[] { "COM2", "COM6" }, lstPorts);
            Assert.Equal("COM6", strFound);
            Assert.Equal(6, ClsGlobal.clsCmdComPort._intPortNum);
            new ClsIniFileData().IniFile_Read();
            Assert.Equal(6, ClsIniFileData._intComPort);
        }

        /// <summary>
        /// "none": only a silent port; "two": two answering units; "gone": a listed unit removed
        /// before OK is pressed.
        /// </summary>
        [Theory]
        [InlineData("none")]
        [InlineData("two")]
        [InlineData("gone")]
        public void PortSetting_SaysWhyNoPortIsTaken(string strCase)
        {
            Init();
            FrmMain frm = NewMain(false);
            List<IDisposable> lstPorts = new List<IDisposable>();
            switch (strCase)
            {
                case "none":
                    lstPorts.Add(new SilentPort(3));
                    break;
                case "two":
                    lstPorts.Add(UnitStandIn.Start(3, _strHistory));
                    lstPorts.Add(UnitStandIn.Start(4, _strHistory));
                    break;
                case "gone":
                    lstPorts.Add(UnitStandIn.Start(5, _strHistory));
                    break;
            }

            List<string> lstMsg = new List<string>();
            Form dlg = null;
            TestEnv.WhileModal(form =>
            {
                if (form is FrmSetComm)
                {
                    dlg = form;
                    if (strCase == "gone")
                    {
                        // 一覧に載ったポートが、決定の前に無くなる
                        lstPorts.ForEach(p => p.Dispose());
                        Click(form, "btnOK");
                    }
                    else
                    {
                        Click(form, "btnSearch");
                    }
                    return;
                }
                // The single message is acknowledged, then the dialog is cancelled so no port is
                // taken.
                lstMsg.Add(TestEnv.MessageText(form));
                form.DialogResult = DialogResult.OK;
                Click(dlg, "btnCancel");
            }, () => Call(frm, "ComPortSetting"));
            EndMain(frm);
            lstPorts.ForEach(p => p.Dispose());

            string strExpected = strCase == "none" ? ClsMessage.GetMsgItem(ClsMessage.EN_MessageType.ComPortSetting2).strMessage
                               : strCase == "two" ? ClsMessage.GetMsgItem(ClsMessage.EN_MessageType.ComPortSetting1).strMessage
                               : "選択されたCom5は存在しないか既に使用中のため選択できません。";
            Assert.Equal(new[] { strExpected }, lstMsg);
            // Port 1 must survive both in memory and in the INI.
            Assert.Equal(1, ClsGlobal.clsCmdComPort._intPortNum);
            new ClsIniFileData().IniFile_Read();
            Assert.Equal(1, ClsIniFileData._intComPort);
        }

        #endregion

        #region デスクトップ印刷（FrmPrintDesktop）

        /// <summary>
        /// 印刷機能付きのユニットで、データ表示した利用履歴をデスクトップ印刷する
        /// </summary>
        private static List<string> PrintShownRows(out List<string> lstPrinted, params string[] options)
        {
            Init();
            AddDataRows(_strRows);
            ClsGlobal.clsCmdComPort._intPortNum = 3;
            List<string> lstMsg = new List<string>();
            using (UnitStandIn unit = UnitStandIn.Start(3, _strHistory, new[] { "--printer" }.Concat(options).ToArray()))
            {
                FrmMain frm = NewMain();
                // ポーリングでユニットの PRINT 応答を受けて印刷モードになる
                Call(frm, "PollingENQ");
                Assert.True(ClsGlobal.clsCmdComPort._comSend.PrintFlag);

                TestEnv.WhileModal(form =>
                {
                    if (!(form is FrmPrintDesktop))
                    {
                        lstMsg.Add(TestEnv.MessageText(form));
                        form.DialogResult = DialogResult.OK;
                    }
                }, () => Call(frm, "PrintOutDeskTop"));
                EndMain(frm);
                lstPrinted = unit.PrintedLines;
            }
            return lstMsg;
        }

        [Fact]
        public void DesktopPrint_SendsEveryShownRecordInGridOrder()
        {
            List<string> lstPrinted;
            List<string> lstMsg = PrintShownRows(out lstPrinted);

            Assert.Empty(lstMsg);
            // Lines follow the grid's newest-first order; entry and exit IDs are zero-padded to
            // four digits, e.g. ID 3 with "01016" prints as "入口 0003 01016".
            Assert.Equal(new[]
            {
                "入口 0003 01016 出口 0003 01001 通過 2026/12/10 18:42:10 車種 1 金額 1320",
                "入口 0004 02020 出口 0003 02005 通過 2026/12/08 21:30:02 車種 2 金額 2750",
                "入口 0001 03001 出口 0001 03001 通過 2026/12/05 07:58:20 車種 1 金額 700",
            }, lstPrinted);
        }

        /// <summary>
        /// --no-paper should give DesktopPrinting2 and --printer-silent DesktopPrinting1.
        /// </summary>
        [Theory]
        [InlineData("--no-paper", ClsMessage.EN_MessageType.DesktopPrinting2)]
        [InlineData("--printer-silent", ClsMessage.EN_MessageType.DesktopPrinting1)]
        public void DesktopPrint_StopsWithItsMessage_WhenPrinterOutOfPaperOrSilent(string strOption, ClsMessage.EN_MessageType enMsg)
        {
            List<string> lstPrinted;
            List<string> lstMsg = PrintShownRows(out lstPrinted, strOption);

            Assert.Equal(new[] { ClsMessage.GetMsgItem(enMsg).strMessage }, lstMsg);
            // In both cases exactly one message appears and nothing is printed.
            Assert.Empty(lstPrinted);
        }

        #endregion
    }
}
