/*
 * Exercises the main form's input checks (GetInpData*) and the display state that related methods
 * set, all through reflection on FrmMain's private members. NewForm resets the environment for the
 * chosen soft type and creates the window handle without showing it. SetInput fills the group and
 * card either through the text boxes or by choosing the first list entry, and Check runs a check
 * method under TestEnv.WhileModal, closing each message box with OK and returning the method's
 * result with the message texts. Results are compared against ClsMessage texts or literal strings,
 * and the accepted values are read back from the form's input-info fields.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Xunit;

namespace ETCPRO6.Tests
{
    /// <summary>
    /// メイン画面の入力チェック（GetInpData*）とその表示（選択リスト・カード状態・ボタン状態）
    /// </summary>
    public class InputRuleTests
    {
        private static FrmMain NewForm(FrmMain.EN_SoftType enSoftType)
        {
            TestEnv.Init(enSoftType);
            FrmMain frm = new FrmMain(enSoftType);
            // Creating the handle lets the controls and list boxes work without showing the form.
            IntPtr _ = frm.Handle;
            return frm;
        }

        private static T Get<T>(FrmMain frm, string strName)
        {
            // Only non-public instance fields declared on FrmMain are searched.
            return (T)typeof(FrmMain).GetField(strName, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(frm);
        }

        private static object Call(FrmMain frm, string strName, params object[] args)
        {
            return typeof(FrmMain).GetMethod(strName, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(frm, args);
        }

        /// <summary>グループ名・カードNOを入力欄に入れる（null は選択リストの先頭を使う）</summary>
        private static void SetInput(FrmMain frm, string strGroup, string strCard)
        {
            // null switches to list mode and picks index 0, so the list must already hold at least
            // one entry or SelectedIndex throws.
            if (strGroup == null)
            {
                Get<RadioButton>(frm, "_optGroup_1").Checked = true;
                Get<ComboBox>(frm, "cboGroupSelect").SelectedIndex = 0;
            }
            else
            {
                Get<RadioButton>(frm, "_optGroup_0").Checked = true;
                Get<TextBox>(frm, "txtGroupInput").Text = strGroup;
            }
            if (strCard == null)
            {
                Get<RadioButton>(frm, "_optCardNo_1").Checked = true;
                Get<ComboBox>(frm, "cboCardSelect").SelectedIndex = 0;
            }
            else
            {
                Get<RadioButton>(frm, "_optCardNo_0").Checked = true;
                Get<TextBox>(frm, "txtCardInput").Text = strCard;
            }
        }

        /// <summary>GetInpData* を呼び、開いたメッセージボックスの本文を集める（OKで閉じる）</summary>
        private static bool Check(FrmMain frm, string strMethod, out List<string> lstMsg)
        {
            List<string> lstText = new List<string>();
            bool bolRet = false;
            // WhileModal takes an Action, so the check's bool result is captured into a local
            // inside it.
            TestEnv.WhileModal(box =>
            {
                lstText.Add(TestEnv.MessageText(box));
                box.DialogResult = DialogResult.OK;
            }, () => bolRet = (bool)Call(frm, strMethod));
            // Lambdas cannot capture an out parameter, so texts are gathered in a local list and
            // handed out afterwards.
            lstMsg = lstText;
            return bolRet;
        }

        private static string Msg(ClsMessage.EN_MessageType enType)
        {
            return ClsMessage.GetMsgItem(enType).strMessage;
        }

        /// <summary>
        /// 19 digits, the card length accepted under the ETC soft type; Normal expects 6.
        /// </summary>
        private const string CardEtc = "1234567890123456789";

        [Fact]
        public void GroupNameRules()
        {
            using (FrmMain frm = NewForm(FrmMain.EN_SoftType.ETC))
            {
                List<string> lstMsg;
                // Empty group gives GroupNameSetting1 and a half-width comma GroupNameSetting2.
                SetInput(frm, "", CardEtc);
                Assert.False(Check(frm, "GetInpDataDbEntry", out lstMsg));
                Assert.Equal(new[] { Msg(ClsMessage.EN_MessageType.GroupNameSetting1) }, lstMsg);

                SetInput(frm, "営業,1", CardEtc);
                Assert.False(Check(frm, "GetInpDataDbEntry", out lstMsg));
                Assert.Equal(new[] { Msg(ClsMessage.EN_MessageType.GroupNameSetting2) }, lstMsg);

                // 全角14文字 = Shift_JIS 28バイト、半角27文字
                foreach (string strLong in new[] { new string('営', 14), new string('a', 27), new string('営', 13) + "a" })
                {
                    SetInput(frm, strLong, CardEtc);
                    Assert.False(Check(frm, "GetInpDataDbEntry", out lstMsg));
                    Assert.Equal(new[] { Msg(ClsMessage.EN_MessageType.GroupNameSetting3) }, lstMsg);
                }

                // 全角13文字 = 26バイト、全角カンマは可
                string strOk = new string('営', 12) + "，";
                SetInput(frm, strOk, CardEtc);
                Assert.True(Check(frm, "GetInpDataDbEntry", out lstMsg));
                Assert.Empty(lstMsg);
                // The same instance is read again after the next check without refetching, so the
                // form updates this object in place.
                ClsGropNameInpInfo clsGrop = Get<ClsGropNameInpInfo>(frm, "_clsGropNameInpInfo");
                Assert.Equal(strOk, clsGrop.strGropName);
                Assert.Equal(ClsGropNameInpInfo.EN_SelType.Input, clsGrop.GetSelType);

                // 選択リストのときはリストの文字
                SetInput(frm, null, CardEtc);
                Assert.True(Check(frm, "GetInpDataDbEntry", out lstMsg));
                // After Init the first group list entry is "すべて", and the record notes it came
                // from the list.
                Assert.Equal("すべて", clsGrop.strGropName);
                Assert.Equal(ClsGropNameInpInfo.EN_SelType.Selection, clsGrop.GetSelType);
            }
        }

        [Fact]
        public void CardNumberRulesFollowSoftType()
        {
            List<string> lstMsg;
            using (FrmMain frm = NewForm(FrmMain.EN_SoftType.ETC))
            {
                // Empty card gives CardNoSetting1; 6 or 20 digits give the 19-digit length
                // message.
                SetInput(frm, "G", "");
                Assert.False(Check(frm, "GetInpDataDbEntry", out lstMsg));
                Assert.Equal(new[] { Msg(ClsMessage.EN_MessageType.CardNoSetting1) }, lstMsg);

                foreach (string strCard in new[] { "123456", CardEtc + "0" })
                {
                    SetInput(frm, "G", strCard);
                    Assert.False(Check(frm, "GetInpDataDbEntry", out lstMsg));
                    Assert.Equal(new[] { "カードNOの桁数が19桁ではありません。" }, lstMsg);
                }

                // 桁数は合っているが半角数字以外（英字・全角数字・空白）
                foreach (string strCard in new[] { "123456789012345678A", "１２３４５６７８９０１２３４５６７８９", "123456789 12345678" + "9" })
                {
                    SetInput(frm, "G", strCard);
                    Assert.False(Check(frm, "GetInpDataDbEntry", out lstMsg));
                    Assert.Equal(new[] { Msg(ClsMessage.EN_MessageType.CardNoSetting3) }, lstMsg);
                }

                SetInput(frm, "G", CardEtc);
                Assert.True(Check(frm, "GetInpDataDbEntry", out lstMsg));
                Assert.Empty(lstMsg);
                Assert.Equal(CardEtc, Get<ClsCardNumberInpInfo>(frm, "_clsCardNumberInpInfo").strCardNumber);
            }
            using (FrmMain frm = NewForm(FrmMain.EN_SoftType.Normal))
            {
                // Under the Normal soft type the 19-digit card fails the 6-digit length rule, and
                // "000123" is accepted with its leading zeros kept.
                SetInput(frm, "G", CardEtc);
                Assert.False(Check(frm, "GetInpDataDbEntry", out lstMsg));
                Assert.Equal(new[] { "カードNOの桁数が6桁ではありません。" }, lstMsg);

                SetInput(frm, "G", "000123");
                Assert.True(Check(frm, "GetInpDataDbEntry", out lstMsg));
                Assert.Empty(lstMsg);
                Assert.Equal("000123", Get<ClsCardNumberInpInfo>(frm, "_clsCardNumberInpInfo").strCardNumber);
            }
        }

        [Fact]
        public void DateRangeRule()
        {
            using (FrmMain frm = NewForm(FrmMain.EN_SoftType.ETC))
            {
                List<string> lstMsg;
                SetInput(frm, null, null);
                // Date comes from the date picker and time from the time picker; the time pickers'
                // own date part (2026/1/1) plays no part, so the end is 18:42:09 against a start
                // of 18:42:10, one second earlier.
                Get<DateTimePicker>(frm, "dtpDateStart").Value = new DateTime(2026, 12, 10);
                Get<DateTimePicker>(frm, "dtpTimeStart").Value = new DateTime(2026, 1, 1, 18, 42, 10);
                Get<DateTimePicker>(frm, "dtpDateEnd").Value = new DateTime(2026, 12, 10);
                Get<DateTimePicker>(frm, "dtpTimeEnd").Value = new DateTime(2026, 1, 1, 18, 42, 9);

                // すべての日時なら範囲は問わない
                Get<RadioButton>(frm, "_optSelectMode_0").Checked = true;
                // Mode 0 accepts any range and records All.
                Assert.True(Check(frm, "GetInpDataDbRead", out lstMsg));
                Assert.Empty(lstMsg);
                ClsCondSelectInpInfo clsCond = Get<ClsCondSelectInpInfo>(frm, "_clsCondSelectInpInfo");
                Assert.Equal(ClsCondSelectInpInfo.EN_SelType.All, clsCond.GetSelType);

                // 日時範囲指定で終了が開始の1秒前
                Get<RadioButton>(frm, "_optSelectMode_1").Checked = true;
                // Mode 1 rejects an end before the start.
                Assert.False(Check(frm, "GetInpDataDbRead", out lstMsg));
                Assert.Equal(new[] { Msg(ClsMessage.EN_MessageType.SelectionConditionSetting) }, lstMsg);

                // 同じ日時は可。日付と時刻の欄を合わせて読む
                Get<DateTimePicker>(frm, "dtpTimeEnd").Value = new DateTime(2026, 1, 1, 18, 42, 10);
                // Equal start and end pass, and both are formatted as yyyy/MM/dd HH:mm:ss.
                Assert.True(Check(frm, "GetInpDataDbRead", out lstMsg));
                Assert.Empty(lstMsg);
                Assert.Equal(ClsCondSelectInpInfo.EN_SelType.DateTime, clsCond.GetSelType);
                Assert.Equal("2026/12/10 18:42:10", clsCond.GetStartDateTimeString());
                Assert.Equal("2026/12/10 18:42:10", clsCond.GetEndDateTimeString());
            }
        }

        /// <summary>カードNO 0（全カード）とグループ[すべて]を受け付けるかは処理ごとに違う</summary>
        [Theory]
        [InlineData("GetInpDataCardRead", ClsMessage.EN_MessageType.CardReading1, null)]
        [InlineData("GetInpDataPrintOut", ClsMessage.EN_MessageType.StandardPrinting2, ClsMessage.EN_MessageType.StandardPrinting3)]
        [InlineData("GetInpDataCsvOutput", ClsMessage.EN_MessageType.CsvOutput1, ClsMessage.EN_MessageType.CsvOutput2)]
        [InlineData("GetInpDataDbEntry", null, null)]
        [InlineData("GetInpDataDbRead", null, null)]
        public void ZeroCardAndAllGroupPerJob(string strMethod, ClsMessage.EN_MessageType? enZero, ClsMessage.EN_MessageType? enAll)
        {
            using (FrmMain frm = NewForm(FrmMain.EN_SoftType.ETC))
            {
                List<string> lstMsg;
                // カードNO 0（入力欄でも選択リストの先頭でも同じ）
                foreach (string strCard in new[] { new string('0', 19), null })
                {
                    SetInput(frm, "G", strCard);
                    // The check returns true exactly when no message is expected.
                    Assert.Equal(enZero == null, Check(frm, strMethod, out lstMsg));
                    Assert.Equal(enZero == null ? new string[0] : new[] { Msg(enZero.Value) }, lstMsg);
                }

                SetInput(frm, null, CardEtc);
                Assert.Equal(enAll == null, Check(frm, strMethod, out lstMsg));
                Assert.Equal(enAll == null ? new string[0] : new[] { Msg(enAll.Value) }, lstMsg);
            }
        }

        [Fact]
        public void ComboListsComeFromRegisteredData()
        {
            foreach (FrmMain.EN_SoftType enType in new[] { FrmMain.EN_SoftType.ETC, FrmMain.EN_SoftType.Normal })
            {
                using (FrmMain frm = NewForm(enType))
                {
                    string strCard1 = enType == FrmMain.EN_SoftType.ETC ? CardEtc : "123456";
                    string strCard2 = enType == FrmMain.EN_SoftType.ETC ? "0000000000000000042" : "000042";
                    DataTable dtData;
                    ClsGlobal.clsMainDB.GetDataTableDataRead2(ClsOleDataBase.EN_TableName.TBL_ETC_DATA, out dtData);
                    // Three rows: two groups, with one card number used by both, so the lists show
                    // duplicates removed.
                    foreach (string[] row in new[] { new[] { "営業部", strCard1 }, new[] { "総務", strCard2 }, new[] { "営業部", strCard2 } })
                    {
                        DataRow dr = dtData.NewRow();
                        dr["ご利用日"] = "2026/12/10";
                        dr["通過時間"] = "18:42:10";
                        dr["通行料金"] = "1320円";
                        dr["DATE_TIME"] = "2026/12/10 18:42:10";
                        dr["CARD_ID"] = row[1];
                        dr["カードNO"] = row[1];
                        dr["GROUP_NAME"] = row[0];
                        dr["グループ名"] = row[0];
                        dtData.Rows.Add(dr);
                    }
                    // The key column is dropped before the rows are written.
                    dtData.Columns.Remove("主キー");
                    ClsGlobal.clsMainDB.SetDataTableDataAdd(dtData);

                    // Rebuilds both selection lists from the stored rows.
                    Call(frm, "DBComboBoxInit", 0);

                    ComboBox cboGroup = Get<ComboBox>(frm, "cboGroupSelect");
                    ComboBox cboCard = Get<ComboBox>(frm, "cboCardSelect");
                    // "すべて" comes first, then each group once.
                    Assert.Equal(new object[] { "すべて", "営業部", "総務" }, cboGroup.Items.Cast<object>());
                    // The zero card of the soft type's length comes first, then each card once in
                    // ascending order here, e.g. "0000000000000000042" before
                    // "1234567890123456789".
                    Assert.Equal(new object[] { strCard1.Length == 19 ? new string('0', 19) : "000000", strCard2, strCard1 }, cboCard.Items.Cast<object>());
                    Assert.Equal(0, cboGroup.SelectedIndex);
                    Assert.Equal(0, cboCard.SelectedIndex);
                }
            }
        }

        [Fact]
        public void CardErrorShowsErrorCodesWithoutBlockingTheUiThread()
        {
            using (FrmMain frm = NewForm(FrmMain.EN_SoftType.ETC))
            {
                ToolStripStatusLabel lblStatus = Get<ToolStripStatusLabel>(frm, "lblStatus");
                DataCS dataCS = Get<DataCS>(frm, "_dataCS");
                // Error codes 3 and 1 go into the card data; the status text must carry both code
                // texts after the card error label.
                dataCS.intErrCode1 = 3;
                dataCS.intErrCode2 = 1;
                Call(frm, "CardStatusDisplay", ClsMessage.EN_CardStatus.CardError);
                Assert.StartsWith("カードエラー", lblStatus.Text);
                Assert.Contains(ComCmdDataMsg.GetErrCode1(3), lblStatus.Text);
                Assert.Contains(ComCmdDataMsg.GetErrCode2(1), lblStatus.Text);

                // 0（正常）の欄は付けない
                dataCS.intErrCode1 = 0;
                Call(frm, "CardStatusDisplay", ClsMessage.EN_CardStatus.CardError);
                Assert.DoesNotContain(ComCmdDataMsg.GetErrCode1(3), lblStatus.Text);
                Assert.DoesNotContain("正常", lblStatus.Text);
                Assert.Contains(ComCmdDataMsg.GetErrCode2(1), lblStatus.Text);

                // ポーリングのワーカースレッドから：UIスレッドが待っていても戻る
                Task task = Task.Run(() => Call(frm, "CardStatusDisplay", ClsMessage.EN_CardStatus.CardOK));
                Assert.True(SpinWait.SpinUntil(() => task.IsCompleted, 5000));   // メッセージを処理せずに待つ
                // The label is checked only after DoEvents has run the queued update.
                Application.DoEvents();
                Assert.Equal(ClsMessage.GetCardStatus(ClsMessage.EN_CardStatus.CardOK), lblStatus.Text);
            }
        }

        [Fact]
        public void MessageResultWithNoActiveFormStillAnswers()
        {
            // ほかのプログラムが前面にあるとき（ActiveForm が null）も、メッセージの答えが返る
            Assert.Null(Form.ActiveForm);
            // With no active form and no WhileModal answering, the call still returns, here with
            // Cancel for CsvOutput4.
            Assert.Equal(DialogResult.Cancel, ClsMessage.DispMessageResult(null, ClsMessage.GetMsgItem(ClsMessage.EN_MessageType.CsvOutput4)));
        }

        /// <summary>標準印刷・デスクトップ印刷・CSV出力の間は操作を止め、終われば表示中の利用履歴に合わせて戻す</summary>
        [Theory]
        [InlineData(FrmMain.EN_DispEnableType.StandardPrinting)]
        [InlineData(FrmMain.EN_DispEnableType.DesktopPrinting)]
        [InlineData(FrmMain.EN_DispEnableType.CsvOutput)]
        public void OutputJobsLockAndRestoreControls(FrmMain.EN_DispEnableType enType)
        {
            using (FrmMain frm = NewForm(FrmMain.EN_SoftType.ETC))
            {
                DataGridView grid = Get<DataGridView>(frm, "dataGridView1");
                // One grid row makes the grid non-empty; the Tag tells whether the shown rows came
                // from a card read or a DB read.
                grid.Columns.Add("a", "a");
                grid.Rows.Add("x");
                string[] strButtons = { "btnViewCls", "btnDBEntry", "btnDBDelete", "btnPrintDefault", "btnCSVOutput", "btnDBRead", "pnlGroupSelect" };
                Func<string, bool> enabled = s => Get<Control>(frm, s).Enabled;

                foreach (string strTag in new[] { "カード読込み", "DB読込み" })
                {
                    grid.Tag = strTag;
                    // Phase 1 marks the job as running (OperatingCondition 1) and disables all
                    // seven controls.
                    frm.ButtonEnableSetting(enType, 1);
                    Assert.Equal(1, ClsStatusInfo.OperatingCondition);
                    Assert.All(strButtons, s => Assert.False(enabled(s), s));

                    // Phase 2 restores them: a card read re-enables clear and entry, a DB read
                    // re-enables delete, and print, CSV and the group panel come back in both
                    // cases.
                    frm.ButtonEnableSetting(enType, 2);
                    bool bolCard = strTag == "カード読込み";
                    Assert.Equal(bolCard, enabled("btnViewCls"));
                    Assert.Equal(bolCard, enabled("btnDBEntry"));
                    Assert.Equal(!bolCard, enabled("btnDBDelete"));
                    Assert.True(enabled("btnPrintDefault"));
                    Assert.True(enabled("btnCSVOutput"));
                    Assert.True(enabled("pnlGroupSelect"));
                    Assert.False(enabled("btnDBRead"));     // TBL_ETC_DATA は空
                }
                // Static state is reset so later tests do not start with a job marked as running.
                ClsStatusInfo.OperatingCondition = 0;
            }
        }
    }
}
