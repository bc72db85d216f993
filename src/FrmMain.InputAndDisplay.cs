/*
 * Reads the group-name, card-number and date-range controls of the main form, validates them, and
 * stores accepted values in the shared input-info objects that later operations read. Each
 * operation-specific check runs the shared group and card checks first, stopping at the first
 * failure with a message from DispMessage, and only then applies its own extra bans such as the
 * zero card or the すべて group. The same part rebuilds the two selection combo boxes from the ETC
 * data table, each headed by an "all" entry, and updates the count, fee, status and progress
 * labels. The methods that worker threads call post their UI work to the UI thread with
 * BeginInvoke.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;

namespace ETCPRO6
{
    /// <summary>
    /// メイン画面（入力チェック・表示）
    /// </summary>
    public partial class FrmMain : Form, IPopUpMsgBox
    {
        #region 入力チェック

        /// <summary>
        /// カード読込の入力情報取得・チェック
        /// </summary>
        /// <returns>true:入力正常  false:入力異常</returns>
        private bool GetInpDataCardRead()
        {
            // The || short-circuits, so the card number is checked only when the group name passes
            // and at most one message shows.
            if (GetInpDataGropName() == false || GetInpDataCardNumber() == false)
            {
                return false;
            }

            //カード番号0では読み込みできない
            if (_clsCardNumberInpInfo.CheckZero == true)
            {
                // This runs after GetInpDataCardNumber has stored the number, so CheckZero
                // reflects the current input rather than an older one.
                DispMessage(ClsMessage.GetMsgItem(ClsMessage.EN_MessageType.CardReading1));
                return false;
            }
            return true;
        }

        /// <summary>
        /// DB登録の入力情報取得・チェック
        /// </summary>
        /// <returns>true:入力正常  false:入力異常</returns>
        private bool GetInpDataDbEntry()
        {
            //グループ名[すべて]・カード番号0は呼び出し元でチェックする
            return GetInpDataGropName() && GetInpDataCardNumber();
        }

        /// <summary>
        /// データ表示の入力情報取得・チェック
        /// </summary>
        /// <returns>true:入力正常  false:入力異常</returns>
        private bool GetInpDataDbRead()
        {
            //グループ名[すべて]・カード番号0は全件を表す
            return GetInpDataGropName() && GetInpDataCardNumber() && GetInpDataCondSelect();
        }

        /// <summary>
        /// 標準印刷の入力情報取得・チェック
        /// </summary>
        /// <returns>true:入力正常  false:入力異常</returns>
        private bool GetInpDataPrintOut()
        {
            // Printing follows the same order as card reading: first the shared checks, then its
            // own bans, each with its own message.
            if (GetInpDataGropName() == false || GetInpDataCardNumber() == false)
            {
                return false;
            }

            //カード番号0では印刷できない
            if (_clsCardNumberInpInfo.CheckZero == true)
            {
                DispMessage(ClsMessage.GetMsgItem(ClsMessage.EN_MessageType.StandardPrinting2));
                return false;
            }
            //グループ名[すべて]では印刷できない
            if (_clsGropNameInpInfo.strGropName == "すべて")
            {
                // The test uses the stored name, so すべて is refused whether it was typed or picked
                // from the list.
                DispMessage(ClsMessage.GetMsgItem(ClsMessage.EN_MessageType.StandardPrinting3));
                return false;
            }
            return true;
        }

        /// <summary>
        /// CSV出力の入力情報取得・チェック
        /// </summary>
        /// <returns>true:入力正常  false:入力異常</returns>
        private bool GetInpDataCsvOutput()
        {
            // The zero-card test comes before the all-groups test, so input with both shows only
            // the card message.
            if (GetInpDataGropName() == false || GetInpDataCardNumber() == false)
            {
                return false;
            }

            //カード番号0ではCSV出力できない
            if (_clsCardNumberInpInfo.CheckZero == true)
            {
                DispMessage(ClsMessage.GetMsgItem(ClsMessage.EN_MessageType.CsvOutput1));
                return false;
            }
            //グループ名[すべて]ではCSV出力できない
            if (_clsGropNameInpInfo.strGropName == "すべて")
            {
                DispMessage(ClsMessage.GetMsgItem(ClsMessage.EN_MessageType.CsvOutput2));
                return false;
            }
            return true;
        }

        /// <summary>
        /// グループ名の入力情報取得・チェック
        /// </summary>
        /// <returns>true:入力正常  false:入力異常</returns>
        private bool GetInpDataGropName()
        {
            // The _optGroup_0 radio button decides whether the text box or the combo box supplies
            // the name, and the matching selection type is stored with it.
            ClsGropNameInpInfo.EN_SelType enSelType;
            string strGropName;
            if (_optGroup_0.Checked == true)
            {
                enSelType = ClsGropNameInpInfo.EN_SelType.Input;
                strGropName = txtGroupInput.Text;
            }
            else
            {
                enSelType = ClsGropNameInpInfo.EN_SelType.Selection;
                strGropName = cboGroupSelect.Text;
            }

            //未入力
            if (strGropName == "")
            {
                // Empty text from either source fails here; a name of only spaces is not caught by
                // this test.
                DispMessage(ClsMessage.GetMsgItem(ClsMessage.EN_MessageType.GroupNameSetting1));
                return false;
            }
            //半角カンマ
            if (strGropName.Contains(","))
            {
                // Only the half-width comma is matched; a full-width comma passes.
                DispMessage(ClsMessage.GetMsgItem(ClsMessage.EN_MessageType.GroupNameSetting2));
                return false;
            }
            //桁数（Shift_JISのバイト数）
            if (Encoding.GetEncoding(932).GetByteCount(strGropName) > ClsGropNameInpInfo._MaxMojiLength)
            {
                // Length is counted in code page 932 (Shift_JIS) bytes, so ten full-width
                // characters count as 20 against _MaxMojiLength, the same as twenty ASCII letters.
                DispMessage(ClsMessage.GetMsgItem(ClsMessage.EN_MessageType.GroupNameSetting3));
                return false;
            }

            // Only input that passed every test reaches the shared object; after a failure the
            // previously stored name stays as it was.
            _clsGropNameInpInfo.SetGropNameInfo(strGropName, enSelType);
            return true;
        }

        /// <summary>
        /// カード番号の入力情報取得・チェック
        /// </summary>
        /// <returns>true:入力正常  false:入力異常</returns>
        private bool GetInpDataCardNumber()
        {
            // The card source is chosen by _optCardNo_0 in the same way as the group name.
            ClsCardNumberInpInfo.EN_SelType enSelType;
            string strCardNumber;
            if (_optCardNo_0.Checked == true)
            {
                enSelType = ClsCardNumberInpInfo.EN_SelType.Input;
                strCardNumber = txtCardInput.Text;
            }
            else
            {
                enSelType = ClsCardNumberInpInfo.EN_SelType.Selection;
                strCardNumber = cboCardSelect.Text;
            }

            //未入力
            if (strCardNumber == "")
            {
                DispMessage(ClsMessage.GetMsgItem(ClsMessage.EN_MessageType.CardNoSetting1));
                return false;
            }
            //桁数（ETC:19桁 その他:6桁）
            int intMaxMojiLength = _clsCardNumberInpInfo._MaxMojiLength;
            // The length must match exactly rather than stay under a limit; the required length
            // comes from the info object and is passed into the message text.
            if (strCardNumber.Length != intMaxMojiLength)
            {
                DispMessage(ClsMessage.GetMsgItem(ClsMessage.EN_MessageType.CardNoSetting2, intMaxMojiLength.ToString()));
                return false;
            }
            //半角数字以外
            if (strCardNumber.Any(c => c < '0' || c > '9'))
            {
                // Only the characters '0' to '9' pass, so full-width digits, spaces and signs
                // fail; this runs after the length test, so a short entry reports length first.
                DispMessage(ClsMessage.GetMsgItem(ClsMessage.EN_MessageType.CardNoSetting3));
                return false;
            }

            _clsCardNumberInpInfo.SetCardNumberInfo(strCardNumber, enSelType);
            return true;
        }

        /// <summary>
        /// 読込条件（日時範囲）の入力情報取得・チェック
        /// </summary>
        /// <returns>true:入力正常  false:入力異常</returns>
        private bool GetInpDataCondSelect()
        {
            // In All mode the dates are still read and stored; they are only exempt from the order
            // check.
            ClsCondSelectInpInfo.EN_SelType enSelType = (_optSelectMode_0.Checked == true) ?
                                            ClsCondSelectInpInfo.EN_SelType.All : ClsCondSelectInpInfo.EN_SelType.DateTime;

            //日付と時刻を合わせる（秒まで）
            DateTime dtStart = dtpDateStart.Value.Date.Add(dtpTimeStart.Value.TimeOfDay);
            // The date comes from the date picker and the time of day from the time picker;
            // subtracting the tick remainder truncates to whole seconds, e.g. 10:15:30.750 becomes
            // 10:15:30.
            dtStart = dtStart.AddTicks(-(dtStart.Ticks % TimeSpan.TicksPerSecond));
            DateTime dtEnd = dtpDateEnd.Value.Date.Add(dtpTimeEnd.Value.TimeOfDay);
            // The end time is truncated the same way, so start and end compare at second
            // precision.
            dtEnd = dtEnd.AddTicks(-(dtEnd.Ticks % TimeSpan.TicksPerSecond));

            //終了日時が開始日時より前
            if (enSelType == ClsCondSelectInpInfo.EN_SelType.DateTime && dtEnd < dtStart)
            {
                // Equal start and end pass; only an end strictly earlier than the start is
                // refused.
                DispMessage(ClsMessage.GetMsgItem(ClsMessage.EN_MessageType.SelectionConditionSetting));
                return false;
            }

            // The range and mode are stored even in All mode, which the DB read check combines
            // with the group and card results.
            _clsCondSelectInpInfo.SetDateTime(dtStart, dtEnd, enSelType);
            return true;
        }

        #endregion

        #region 選択リスト

        /// <summary>
        /// グループ名・カード番号の選択リストをデータベースから作り直す
        /// </summary>
        /// <param name="intIndex">選択する項目の位置</param>
        private void DBComboBoxInit(int intIndex)
        {
            DataTable dtData = new DataTable();
            // The whole ETC data table is read; if dtData comes back null both lists stay empty
            // and each combo box gets only its leading entry.
            ClsGlobal.clsMainDB.GetDataTableDataRead2(ClsOleDataBase.EN_TableName.TBL_ETC_DATA, out dtData);

            List<string> lstGropName = new List<string>();
            List<string> lstCardNumber = new List<string>();
            if (dtData != null)
            {
                // Distinct is applied before an ordinal sort, so order follows character codes
                // rather than culture, e.g. "B" sorts before "a".
                lstGropName = dtData.AsEnumerable().Select(r => r["グループ名"].ToString())
                                    .Distinct().OrderBy(s => s, StringComparer.Ordinal).ToList();
                lstCardNumber = dtData.AsEnumerable().Select(r => r["カードNO"].ToString())
                                    .Distinct().OrderBy(s => s, StringComparer.Ordinal).ToList();
                // The table is released once both lists have been copied out of it.
                dtData.Clear();
                dtData.Dispose();
            }

            //グループ名：先頭は[すべて]
            cboGroupSelect.BeginUpdate();
            cboGroupSelect.Items.Clear();
            // すべて is always at index 0, so index 0 in this list means all groups.
            cboGroupSelect.Items.Add("すべて");
            cboGroupSelect.Items.AddRange(lstGropName.ToArray());
            cboGroupSelect.EndUpdate();

            //カード番号：先頭は0（全カード）
            cboCardSelect.BeginUpdate();
            cboCardSelect.Items.Clear();
            // The leading entry is a string of zeros as long as _MaxMojiLength, e.g. "000000" for
            // a 6-digit length, so it passes the length and digit tests in GetInpDataCardNumber
            // and reaches the CheckZero rules.
            cboCardSelect.Items.Add(new string('0', _clsCardNumberInpInfo._MaxMojiLength));
            cboCardSelect.Items.AddRange(lstCardNumber.ToArray());
            cboCardSelect.EndUpdate();

            // The same index is applied to both lists; index 0 selects the two "all" entries
            // together.
            cboGroupSelect.SelectedIndex = intIndex;
            cboCardSelect.SelectedIndex = intIndex;
        }

        #endregion

        #region 件数・合計金額表示

        /// <summary>
        /// 履歴件数表示
        /// </summary>
        /// <param name="intCount">件数（null:表示なし）</param>
        private void RirekiKensuuDisplay(int? intCount)
        {
            // Null clears the label; 12 shows as "12件".
            lblCountValue.Text = (intCount == null) ? "" : intCount.ToString() + "件";
        }

        /// <summary>
        /// 料金総額表示
        /// </summary>
        /// <param name="intSum">合計金額（null:表示なし）</param>
        private void TotalFeeDisplay(int? intSum)
        {
            // No thousands separator is added, so 3500 shows as "3500円".
            lblSumValue.Text = (intSum == null) ? "" : intSum.ToString() + "円";
        }

        #endregion

        #region ステータスバー

        /// <summary>
        /// カード状態をステータスバーに表示する（ポーリングのワーカースレッドからも呼ばれる）
        /// </summary>
        /// <param name="enCardStatus">カード状態</param>
        private void CardStatusDisplay(ClsMessage.EN_CardStatus enCardStatus)
        {
            string strStatus = ClsMessage.GetCardStatus(enCardStatus);

            //カードエラーの場合はエラー内容を付け加える
            if (enCardStatus == ClsMessage.EN_CardStatus.CardError)
            {
                List<string> lstErr = new List<string>();
                // A code of 0 means no error, and each nonzero code adds its text.
                if (_dataCS.intErrCode1 != 0)
                {
                    lstErr.Add(ComCmdDataMsg.GetErrCode1(_dataCS.intErrCode1));
                }
                if (_dataCS.intErrCode2 != 0)
                {
                    lstErr.Add(ComCmdDataMsg.GetErrCode2(_dataCS.intErrCode2));
                }
                // Codes whose text is empty are dropped; if nothing remains only the base status
                // is shown.
                lstErr.RemoveAll(s => s == "");
                if (lstErr.Count > 0)
                {
                    // Two error texts A and B give the base status followed by "（A／B）".
                    strStatus += "（" + string.Join("／", lstErr) + "）";
                }
            }

            //UIスレッドに任せて戻る（Invokeは使わない）
            if (this.InvokeRequired)
            {
                // The text, including the _dataCS error codes, is built on the calling thread
                // before posting; BeginInvoke returns without waiting, so the polling thread is
                // never blocked by the UI thread.
                this.BeginInvoke(new Action(() => lblStatus.Text = strStatus));
                return;
            }
            lblStatus.Text = strStatus;
        }

        /// <summary>
        /// 進捗バーの最大値設定
        /// </summary>
        /// <param name="intMax">最大値</param>
        private void StatusBarProgressSetMaxValue(int intMax)
        {
            if (this.InvokeRequired)
            {
                // The method posts itself with the same argument; when the UI thread runs it,
                // InvokeRequired is false and the direct path is taken.
                this.BeginInvoke(new Action<int>(StatusBarProgressSetMaxValue), intMax);
                return;
            }
            prgStatus.Maximum = intMax;
        }

        /// <summary>
        /// 進捗バーの値設定（カード読込のワーカースレッドからも呼ばれる）
        /// </summary>
        /// <param name="intValue">値</param>
        private void StatusBarProgressValue(int intValue)
        {
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new Action<int>(StatusBarProgressValue), intValue);
                return;
            }
            // The value is clamped into [Minimum, Maximum] because ProgressBar.Value throws
            // outside that range, e.g. with a maximum of 50, 60 shows as 50.
            prgStatus.Value = Math.Max(prgStatus.Minimum, Math.Min(intValue, prgStatus.Maximum));
        }

        /// <summary>
        /// 進捗バーの表示切替
        /// </summary>
        /// <param name="bolVisible">true:表示 false:非表示</param>
        /// <param name="strInfo">ステータスバーに表示する文字</param>
        private void StatusBarProgressVisibled(bool bolVisible, string strInfo)
        {
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new Action<bool, string>(StatusBarProgressVisibled), bolVisible, strInfo);
                return;
            }
            prgStatus.Visible = bolVisible;
            lblStatusInfo.Text = strInfo;
        }

        /// <summary>
        /// メインデータベースの空き容量を検査する（ETC_DAT.mdbのサイズとドライブの空き容量を表示）
        /// </summary>
        private void MdbFileSizeCheck()
        {
            // A missing database file counts as size 0; the free space is read from the drive that
            // holds the startup folder.
            FileInfo fileInfo = new FileInfo(Application.StartupPath + @"\ETC_DAT.mdb");
            long lngMdbSize = fileInfo.Exists ? fileInfo.Length : 0;
            DriveInfo driveInfo = new DriveInfo(Path.GetPathRoot(fileInfo.FullName));
            long lngFreeSize = driveInfo.AvailableFreeSpace;

            // Integer division truncates both sizes: 1,536,000 bytes shows as "1,500KB", and
            // 5,368,709,120 free bytes shows as "5,120MB".
            lblStatusInfo.Text = "データベース：" + (lngMdbSize / 1024).ToString("#,0") + "KB　"
                               + "空き容量：" + (lngFreeSize / 1024 / 1024).ToString("#,0") + "MB";
        }

        #endregion
    }
}
