/*
 * Drives FrmMain's card-read path and its status polling end to end over a serial line on COM8.
 * Each test builds a hidden form with NewForm, starts whatever answers on the line, runs the code,
 * and in finally calls EndForm to stop polling and clear ClsGlobal.EnqPollingFlag for the next
 * test. Private members are reached by name through Call and Get, so a rename shows up as a
 * failing test, not a build error. WaitFor pumps the message loop, so work posted to the UI thread
 * can finish while a test waits.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Xunit;

namespace ETCPRO6.Tests
{
    /// <summary>
    /// カード読込（EtcCardRead・EtcCardDataWrite・カード読込ボタンの処理）とユニット状態のポーリングを、
    /// pty の先のユニット代替（EtcUnit.exe）に対して動かす
    /// </summary>
    public class CardReadTests
    {
        /// <summary>
        /// NewForm writes this number into the shared command port, and UnitStandIn and
        /// StartSilentLine create their line under the same number, so the two must match.
        /// </summary>
        private const int _intPort = 8;
        private const string _strCardNo = "1234567890123456789";
        /// <summary>
        /// Six usage records; the counts, the 9140-yen total and the expected rows in the tests
        /// below are all taken from this file.
        /// </summary>
        private static readonly string _strSample = Path.Combine(TestEnv.RepoRoot, "stubs", "EtcUnit", "sample-history.txt");

        #region 補助

        /// <summary>
        /// GetMethod finds the member by name only, so a renamed method gives a
        /// NullReferenceException here, and an exception thrown inside the method arrives wrapped
        /// in a TargetInvocationException.
        /// </summary>
        private static object Call(FrmMain frm, string strName, params object[] args)
        {
            return typeof(FrmMain).GetMethod(strName, BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public).Invoke(frm, args);
        }

        /// <summary>
        /// A field whose type is not T fails with an InvalidCastException at the cast.
        /// </summary>
        private static T Get<T>(FrmMain frm, string strName)
        {
            return (T)typeof(FrmMain).GetField(strName, BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public).GetValue(frm);
        }

        /// <summary>
        /// Reads the private _comPort of the shared ClsGlobal.clsCmdComPort; tests use it to check
        /// that each read or poll closed the port again.
        /// </summary>
        private static bool PortIsOpen()
        {
            object comPort = typeof(ClsCmdComPort).GetField("_comPort", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(ClsGlobal.clsCmdComPort);
            return ((System.IO.Ports.SerialPort)comPort).IsOpen;
        }

        /// <summary>
        /// Gives the condition up to 20 seconds, calling Application.DoEvents every 20 ms so posted
        /// UI work keeps running; the final Assert checks the condition once more, so a timeout
        /// fails the test instead of passing silently.
        /// </summary>
        private static void WaitFor(Func<bool> until)
        {
            DateTime dtLimit = DateTime.Now.AddSeconds(20);
            while (!until() && DateTime.Now < dtLimit)
            {
                Application.DoEvents();
                Thread.Sleep(20);
            }
            Assert.True(until());
        }

        /// <summary>起動時の初期化をして画面を作る（表示はしない）。カード番号とグループ名を入力しておく</summary>
        private static FrmMain NewForm(string strCardNo = _strCardNo)
        {
            TestEnv.Init();
            // Set after TestEnv.Init, which would otherwise leave its own port number in place.
            ClsGlobal.clsCmdComPort._intPortNum = _intPort;
            FrmMain frm = new FrmMain(FrmMain.EN_SoftType.ETC);
            // Reading Handle creates the window handle without showing the form; Control.Invoke
            // and BeginInvoke need a handle to marshal calls onto this thread.
            IntPtr _ = frm.Handle;
            Get<RadioButton>(frm, "_optGroup_0").Checked = true;
            Get<TextBox>(frm, "txtGroupInput").Text = "営業部";
            Get<RadioButton>(frm, "_optCardNo_0").Checked = true;
            Get<TextBox>(frm, "txtCardInput").Text = strCardNo;
            // The same group and card are also written to the shared input objects, which code
            // reading ClsGlobal rather than the text boxes uses.
            ClsGlobal.clsGropNameInpInfo.SetGropNameInfo("営業部", ClsGropNameInpInfo.EN_SelType.Input);
            ClsGlobal.clsCardNumberInpInfo.SetCardNumberInfo(strCardNo, ClsCardNumberInpInfo.EN_SelType.Input);
            return frm;
        }

        private static void EndForm(FrmMain frm)
        {
            // Polling is stopped before the form is disposed, and the shared flag is cleared
            // afterwards, so the next test starts with polling off.
            Call(frm, "PollingStartEnd", false);
            frm.Dispose();
            ClsGlobal.EnqPollingFlag = false;
        }

        /// <summary>プログラムと同じく、ワーカースレッドで EtcCardRead、UI スレッドで EtcCardDataWrite</summary>
        private static bool ReadAndWrite(FrmMain frm, out List<DataLD> lstDataLDs)
        {
            // Invoke copies back into args, so after the call args[0] holds the list as
            // EtcCardRead left it, even if a ref parameter replaced it.
            object[] args = { new List<DataLD>() };
            // EtcCardRead runs on a worker while this thread stays in WaitFor pumping messages, as
            // the program runs it off the UI thread.
            Task<bool> task = Task.Run(() => (bool)Call(frm, "EtcCardRead", args));
            WaitFor(() => task.IsCompleted);
            lstDataLDs = (List<DataLD>)args[0];
            Assert.False(PortIsOpen());
            // The && means EtcCardDataWrite runs only when the read succeeded; a failed read
            // returns false without writing.
            return task.Result && (bool)Call(frm, "EtcCardDataWrite", lstDataLDs);
        }

        private static DataTable TempRows()
        {
            DataTable dt;
            // GetDataTableDataRead2 returns every column of the table, including 選択, 自動番号 and
            // CARD_ID, which the display read leaves out.
            Assert.True(ClsGlobal.clsMainDB.GetDataTableDataRead2(ClsOleDataBase.EN_TableName.TBL_ETC_TEMP, out dt));
            return dt;
        }

        /// <summary>カード読込ボタンの処理を最後まで動かし、出たメッセージを集める</summary>
        private static List<string> RunCardReadJob(FrmMain frm)
        {
            List<string> lstMsg = new List<string>();
            // Every modal message box that opens while the job runs is recorded and closed with
            // OK, so the job never blocks on a dialog.
            TestEnv.WhileModal(box =>
            {
                lstMsg.Add(TestEnv.MessageText(box));
                box.DialogResult = DialogResult.OK;
            }, () =>
            {
                Call(frm, "CardReadBtnCustomDefineFunc");
                // The job counts as finished when the shared operating condition is back to 0.
                WaitFor(() => ClsStatusInfo.OperatingCondition == 0);
            });
            return lstMsg;
        }

        /// <summary>何も答えないユニット: pty ペアだけ作って COM&lt;n&gt; に置く</summary>
        private static Process StartSilentLine(int intPort)
        {
            // The link goes into the current folder, where the Management stub looks for COMn
            // entries.
            string strLink = Path.Combine(Directory.GetCurrentDirectory(), "COM" + intPort);
            // Removing an old link first keeps the WaitFor below from succeeding on a line left
            // over from an earlier run.
            File.Delete(strLink);
            // socat joins two pseudo-terminals and links only the first to COMn; nothing reads or
            // answers on the second, so the program's requests go unanswered.
            Process proc = Process.Start(new ProcessStartInfo("socat", "pty,raw,echo=0,link=\"" + strLink + "\" pty,raw,echo=0") { UseShellExecute = false });
            WaitFor(() => File.Exists(strLink));
            return proc;
        }

        #endregion

        [Fact]
        public void CardReadJob_ListsEveryRecordWithCountAndTotal()
        {
            using (UnitStandIn.Start(_intPort, _strSample))
            {
                FrmMain frm = NewForm();
                try
                {
                    Assert.Empty(RunCardReadJob(frm));
                    Assert.Equal(6, Get<DataGridView>(frm, "dataGridView1").Rows.Count);
                    Assert.Equal("6件", Get<Label>(frm, "lblCountValue").Text);
                    // 1320 + 1320 + 2750 + 2750 + 700 + 300 = 9140.
                    Assert.Equal("9140円", Get<Label>(frm, "lblSumValue").Text);
                    // One progress step per record, so six records leave the bar at 6.
                    Assert.Equal(6, Get<ToolStripProgressBar>(frm, "prgStatus").Value);
                }
                finally
                {
                    EndForm(frm);
                }
            }
        }

        [Fact]
        public void EtcCardReadAndWrite_TempHoldsEveryRecordNewestFirstWithMasterNames()
        {
            using (UnitStandIn.Start(_intPort, _strSample))
            {
                FrmMain frm = NewForm();
                try
                {
                    List<DataLD> lstDataLDs;
                    Assert.True(ReadAndWrite(frm, out lstDataLDs));
                    Assert.Equal(6, lstDataLDs.Count);
                    Assert.All(lstDataLDs, ld => Assert.True(ld.bolReadResult));

                    // 自動番号 = 読んだ順（最新から）
                    string[] strExpected =
                    {
                        "2026/12/10|18:42:10|1320円|普通車|東名高速 厚木|東名高速 東京|中日本高速|中日本高速|01016|01001",
                        "2026/12/10|08:05:44|1320円|普通車|東名高速 東京|東名高速 厚木|中日本高速|中日本高速|01001|01016",
                        "2026/12/08|21:30:02|2750円|中型車|名神高速 京都東|名神高速 小牧|西日本高速|中日本高速|02020|02005",
                        "2026/12/08|13:12:36|2750円|中型車|名神高速 小牧|名神高速 京都東|中日本高速|西日本高速|02005|02020",
                        "2026/12/05|07:58:20|700円|普通車|首都高速 霞が関|首都高速 霞が関|首都高速|首都高速|03001|03001",
                        "2026/12/03|17:20:48|300円|普通車|09001 09001|09002 09002|地方道路公社|地方道路公社|09001|09002",
                    };
                    // Rows come back in no set order, so they are sorted by 自動番号 before the
                    // strings are compared.
                    DataTable dt = TempRows();
                    string[] strActual = dt.Rows.Cast<DataRow>().OrderBy(r => Convert.ToInt32(r["自動番号"]))
                        .Select(r => string.Join("|", new[] { "ご利用日", "通過時間", "通行料金", "車種", "入口料金所", "出口料金所", "JID_IN_NAME", "JID_OUT_NAME", "ITC_IN", "ITC_OUT" }
                        .Select(c => r[c].ToString()))).ToArray();
                    Assert.Equal(strExpected, strActual);
                    // 自動番号 must be exactly 0 to 5: no gap and no duplicate.
                    Assert.Equal(Enumerable.Range(0, 6), dt.Rows.Cast<DataRow>().Select(r => Convert.ToInt32(r["自動番号"])).OrderBy(i => i));
                    Assert.All(dt.Rows.Cast<DataRow>(), r =>
                    {
                        Assert.Equal(true, r["選択"]);
                        Assert.Equal(_strCardNo, r["CARD_ID"]);
                        Assert.Equal("営業部", r["グループ名"]);
                        Assert.Equal("円", r["PASS_UNIT"]);
                    });
                    // DATE_TIME joins the date and the time with one space; number 0 is the newest
                    // record.
                    Assert.Equal("2026/12/10 18:42:10", dt.Rows.Cast<DataRow>().First(r => Convert.ToInt32(r["自動番号"]) == 0)["DATE_TIME"]);
                }
                finally
                {
                    EndForm(frm);
                }
            }
        }

        [Fact]
        public void EtcCardDataWrite_RecordsRegisteredUnderTheCardComeUnchecked()
        {
            using (UnitStandIn.Start(_intPort, _strSample))
            {
                FrmMain frm = NewForm();
                try
                {
                    List<DataLD> lstDataLDs;
                    Assert.True(ReadAndWrite(frm, out lstDataLDs));

                    // 12/10 の2件だけ、DB登録と同じ形で TBL_ETC_DATA に入れる
                    DataTable dtData = TempRows();
                    // ToList copies the matches first, because removing rows while enumerating the
                    // Rows collection would throw.
                    foreach (DataRow r in dtData.Rows.Cast<DataRow>().Where(r => r["ご利用日"].ToString() != "2026/12/10").ToList())
                    {
                        dtData.Rows.Remove(r);
                    }
                    // 選択 and 自動番号 exist only in the temporary table and are dropped before the
                    // rows go into TBL_ETC_DATA.
                    dtData.Columns.Remove("選択");
                    dtData.Columns.Remove("自動番号");
                    Assert.True(ClsGlobal.clsMainDB.SetDataTableDataAdd(dtData));

                    // 同じカード番号で読み直す: 登録済みの2件だけ未選択
                    ClsGlobal.clsMainDB.DataTableDataDelete(ClsOleDataBase.EN_TableName.TBL_ETC_TEMP, "");
                    Assert.True(ReadAndWrite(frm, out lstDataLDs));
                    // 自動番号 0 and 1 are the two 12/10 records just registered under this card.
                    Assert.Equal(new[] { false, false, true, true, true, true },
                                 TempRows().Rows.Cast<DataRow>().OrderBy(r => Convert.ToInt32(r["自動番号"])).Select(r => (bool)r["選択"]));

                    // 別のカード番号ではすべて選択
                    ClsGlobal.clsCardNumberInpInfo.SetCardNumberInfo("9999999999999999999", ClsCardNumberInpInfo.EN_SelType.Input);
                    // The temporary table is emptied so the rows of this read are not mixed with
                    // the previous one.
                    ClsGlobal.clsMainDB.DataTableDataDelete(ClsOleDataBase.EN_TableName.TBL_ETC_TEMP, "");
                    Assert.True(ReadAndWrite(frm, out lstDataLDs));
                    Assert.All(TempRows().Rows.Cast<DataRow>(), r => Assert.Equal(true, r["選択"]));
                }
                finally
                {
                    EndForm(frm);
                }
            }
        }

        /// <summary>
        /// 履歴なし（'N'）は正常終了で該当データなし、アクセス異常（'S'）・無応答・ポートなしは読込失敗。
        /// どの場合もポートは閉じ、一時テーブルは空
        /// </summary>
        [Theory]
        [InlineData("empty")]
        [InlineData("access-error")]
        [InlineData("no-answer")]
        [InlineData("no-port")]
        public void CardReadJob_EmptyCardAndFailures(string strCase)
        {
            // The folder name carries the process id, so runs in separate processes do not write
            // the same file.
            string strDir = Path.Combine(Path.GetTempPath(), "cardread-" + Process.GetCurrentProcess().Id);
            Directory.CreateDirectory(strDir);
            string strEmpty = Path.Combine(strDir, "empty.txt");
            // A history with no record lines, for the case where the card holds no usage.
            File.WriteAllText(strEmpty, "# 履歴なし\n");

            UnitStandIn unit = null;
            Process procSilent = null;
            FrmMain frm = null;
            try
            {
                // "no-port" has no case here: nothing is started, so no COM8 exists for the job to
                // open.
                switch (strCase)
                {
                    case "empty":
                        unit = UnitStandIn.Start(_intPort, strEmpty);
                        break;
                    case "access-error":
                        unit = UnitStandIn.Start(_intPort, _strSample, "--read-error=S");
                        break;
                    case "no-answer":
                        procSilent = StartSilentLine(_intPort);
                        break;
                }
                frm = NewForm();
                List<string> lstMsg = RunCardReadJob(frm);
                // Only the empty card counts as success with "no corresponding data"; the other
                // three cases all expect the read-failure message.
                ClsMessage.EN_MessageType enExpected = strCase == "empty" ? ClsMessage.EN_MessageType.NoCorrespondingData : ClsMessage.EN_MessageType.CardReading3;
                // Exactly one message box, with exactly this text.
                Assert.Equal(new[] { ClsMessage.GetMsgItem(enExpected).strMessage }, lstMsg);
                Assert.Equal(0, TempRows().Rows.Count);
                Assert.Equal("0件", Get<Label>(frm, "lblCountValue").Text);
            }
            finally
            {
                if (frm != null)
                {
                    EndForm(frm);
                }
                // Cleanup runs in reverse order of setup and skips what a case never started.
                unit?.Dispose();
                if (procSilent != null)
                {
                    // Killing socat does not remove its link, so it is deleted here for the next
                    // test.
                    procSilent.Kill();
                    procSilent.WaitForExit(5000);
                    procSilent.Dispose();
                    File.Delete(Path.Combine(Directory.GetCurrentDirectory(), "COM" + _intPort));
                }
            }
        }

        [Fact]
        public void PollingENQ_CardStatusDecidesTheCardReadButton()
        {
            FrmMain frm = NewForm();
            try
            {
                Button btnCardRead = Get<Button>(frm, "btnCardRead");
                ToolStripStatusLabel lblStatus = Get<ToolStripStatusLabel>(frm, "lblStatus");
                foreach (var st in new[] { Tuple.Create("I", ClsMessage.EN_CardStatus.CardOK, true), Tuple.Create("O", ClsMessage.EN_CardStatus.CardSetRequest, false) })
                {
                    using (UnitStandIn.Start(_intPort, _strSample, "--status=" + st.Item1))
                    {
                        // PollingENQ is called straight from the test thread; the button and
                        // status label are only checked afterwards through WaitFor.
                        Call(frm, "PollingENQ");
                        Assert.Equal(st.Item2, ClsStatusInfo.cardStatus);
                        // The button and label are polled rather than asserted at once, since the
                        // test allows them to update after PollingENQ returns.
                        WaitFor(() => btnCardRead.Enabled == st.Item3 && lblStatus.Text == ClsMessage.GetCardStatus(st.Item2));
                        Assert.False(PortIsOpen());
                    }
                }
            }
            finally
            {
                EndForm(frm);
            }
        }
    }
}
