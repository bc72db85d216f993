/*
 * Runs the main form's database and print actions on the ETC usage history. These actions clear
 * the card data held in the temporary table, register checked temporary rows into the main data
 * table under a group and card number, read and delete main-table rows, and print the history on
 * screen. Each of the five actions returns at once while ClsStatusInfo.OperatingCondition is above
 * zero, and sets it back to 0 when it finishes. Around the work they call ButtonEnableSetting with
 * phase 1 and a wait cursor, then phase 2 and the default cursor; card-data clearing and
 * registration also stop and restart polling. The grid's Tag records what the grid shows
 * ("カード読込み", "DB読込み" or empty), and DataBaseRead and PrintOutNormal branch on it.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Printing;
using System.Linq;
using System.Windows.Forms;

namespace ETCPRO6
{
    /// <summary>
    /// メイン画面オブジェクト
    /// </summary>
    public partial class FrmMain : System.Windows.Forms.Form, IPopUpMsgBox
    {
        #region Process

        /// <summary>
        /// カードデータ消去
        /// </summary>
        private void DataBaseCardDataDelete()
        {
            //パラメータチェック
            if (ClsStatusInfo.OperatingCondition > 0)
            {
                // Nothing is changed while OperatingCondition is above zero, not even the buttons,
                // the cursor or polling.
                return;
            }

            //-----------------------------------------------
            //データ読込ボタンを押せないようにする
            //-----------------------------------------------
            ButtonEnableSetting(EN_DispEnableType.ScreenClear, 1);

            //カーソルを砂時計にする
            this.Cursor = Cursors.WaitCursor;
            this.dataGridView1.Cursor = Cursors.WaitCursor;
            this.btnExit.Cursor = Cursors.AppStarting;

            // Refresh repaints the disabled buttons and wait cursors now, before the blocking
            // database work below keeps the UI thread busy.
            this.Refresh();

            //-----------------------------------------------
            //ポーリングログを停止する
            //-----------------------------------------------
            PollingStartEnd(false);

            //-----------------------------------------------
            //データ読込ボタンを押せないようにする
            //-----------------------------------------------
            ButtonEnableSetting(EN_DispEnableType.ScreenClear, 1);

            //-----------------------------------------------
            //利用履歴をクリアする
            //-----------------------------------------------
            gbxHFlexGrid.Text = "利用履歴";
            // A blank Tag means the grid shows neither card-read nor database data, so
            // PrintOutNormal will not print and DataBaseRead will not ask for confirmation.
            this.dataGridView1.Tag = "";
            this.dataGridView1.Enabled = false;
            // Calling SetDataView and SetDataTable in Init mode with a null table, then passing
            // null to the count and fee displays, is the reset pattern this file uses each time
            // the history is emptied.
            _clsViewListData.SetDataView(this.dataGridView1, ClsViewListData.EN_ReadMode.Init);
            _clsViewListData.SetDataTable(null, ClsViewListData.EN_ReadMode.Init);
            this.dataGridView1.Enabled = true;
            RirekiKensuuDisplay(null);
            TotalFeeDisplay(null);

            //-----------------------------------------------
            //一時テーブルのデータを消去する
            //-----------------------------------------------
            ClsGlobal.clsMainDB.DataTableDataDelete(ClsOleDataBase.EN_TableName.TBL_ETC_TEMP, "");

            //カーソル 通常
            this.Cursor = Cursors.Default;
            this.dataGridView1.Cursor = Cursors.Default;
            this.btnExit.Cursor = Cursors.Default;

            // Phase 2 of ScreenClear is applied before polling restarts, so the buttons come back
            // while polling is still stopped.
            ButtonEnableSetting(EN_DispEnableType.ScreenClear, 2);
            this.Refresh();

            //-----------------------------------------------
            //ポーリングログを開始する
            //-----------------------------------------------
            PollingStartEnd(true);

            //通常値に戻す
            ClsStatusInfo.OperatingCondition = 0;

        }


        /// <summary>
        /// データベースEntry
        /// </summary>
        private void DataBaseEntry()
        {

            //パラメータチェック
            if (ClsStatusInfo.OperatingCondition > 0)
            {
                return;
            }

            //入力チェック
            if (GetInpDataDbEntry() == false)
            {
                // The checks below read _clsGropNameInpInfo and _clsCardNumberInpInfo, but only
                // after GetInpDataDbEntry has passed.
                return;
            }

            ClsMessage.StMsgBoxItem stMsgItem;
            string strGropName = _clsGropNameInpInfo.strGropName;

            //選択項目依存チェック
            if (strGropName == "すべて")
            {
                //エラーメッセージ編集・表示
                stMsgItem = ClsMessage.GetMsgItem(ClsMessage.EN_MessageType.DataBaseRegistration2);
                // A group name of "すべて" is refused with message DataBaseRegistration2, and nothing
                // is written.
                DispMessage(stMsgItem);
                return;
            }
            // When CheckZero is set the card number is refused: message DataBaseRegistration7 when
            // _SoftType is Futansha3, and DataBaseRegistration6 otherwise.
            if (_clsCardNumberInpInfo.CheckZero == true)
            {
                //エラーメッセージ編集・表示
                if (_SoftType == EN_SoftType.Futansha3)
                {
                    stMsgItem = ClsMessage.GetMsgItem(ClsMessage.EN_MessageType.DataBaseRegistration7);
                }
                else
                {
                    stMsgItem = ClsMessage.GetMsgItem(ClsMessage.EN_MessageType.DataBaseRegistration6);
                }
                DispMessage(stMsgItem);
                return;
            }

            string strCardNumber = _clsCardNumberInpInfo.strCardNumber;

            // selectKeys is a deferred query that reads the 選択 check cells each time it is
            // enumerated, so it reflects the grid at that moment. It must be consumed by Count
            // below and by the ToArray further down before the grid is reset, or it would find no
            // keys.
            var selectKeys = from DataGridViewRow r in dataGridView1.Rows
                             where (bool)r.Cells["選択"].Value
                             select r.Cells["主キー"].Value;

            // With no checked row the method returns before any message, button change or polling
            // stop.
            if (selectKeys.Count() < 1)
            {
                //なにもしない。
                return;
            }

            //エラーメッセージ編集・表示(処理結果確認)
            //終了確認メッセージを出してどちらのボタンが押されたか判定する。
            stMsgItem = ClsMessage.GetMsgItem(ClsMessage.EN_MessageType.DataBaseRegistration3,
                                               new string[] { strCardNumber, strGropName });
            // The confirmation message gets the card number and the group name as its two
            // arguments; answering No leaves everything untouched.
            if (DispMessageResult(stMsgItem) == DialogResult.No)
            {
                //なにもしない。
                return;
            }

            //-----------------------------------------------
            //データ読込ボタンを押せないようにする
            //-----------------------------------------------
            ButtonEnableSetting(EN_DispEnableType.DbEntry, 1);

            //カーソルを砂時計にする
            this.Cursor = Cursors.WaitCursor;
            this.dataGridView1.Cursor = Cursors.WaitCursor;
            this.btnExit.Cursor = Cursors.AppStarting;

            this.Refresh();

            //-----------------------------------------------
            //ポーリングログを停止する
            //-----------------------------------------------
            PollingStartEnd(false);

            //-----------------------------------------------
            //データ読込ボタンを押せないようにする
            //-----------------------------------------------
            ButtonEnableSetting(EN_DispEnableType.DbEntry, 1);


            //一時テーブルを読み込む
            DataTable dttmp = new DataTable();
            // The whole temporary table is read, and only rows whose 主キー equals one of the checked
            // keys are kept. Example: keys {3, 7} against temp rows 1 to 9 give a two-row array.
            // Equals on the boxed values matches only when both sides have the same type and
            // value.
            ClsGlobal.clsMainDB.GetDataTableDataRead2(ClsOleDataBase.EN_TableName.TBL_ETC_TEMP, out dttmp);
            DataRow[] drs = dttmp
                        .AsEnumerable()
                        .Cast<DataRow>()
                        .Where(r => selectKeys.Any(key => key.Equals(r["主キー"])))
                        ?.ToArray();
            // dtData is null when no temp row matched. Nothing is registered then, and the screen
            // goes back to the state it had after the card read.
            DataTable dtData = drs.Count() > 0 ? drs.CopyToDataTable() : null;
            // CopyToDataTable built dtData as a separate table, so the temp DataTable can be
            // cleared and disposed here.
            dttmp.Clear();
            dttmp.Dispose();
            if (dtData == null)
            {
                // Cursors, buttons, polling and OperatingCondition are restored here too, because
                // the wait state and the polling stop above are already in effect.
                this.Cursor = Cursors.Default;
                this.dataGridView1.Cursor = Cursors.Default;
                this.btnExit.Cursor = Cursors.Default;
                ButtonEnableSetting(EN_DispEnableType.CardRead, 2);
                PollingStartEnd(true);
                ClsStatusInfo.OperatingCondition = 0;
                return;
            }

            // The 選択 and 自動番号 columns are removed from the copy, so only the remaining temp
            // columns go to SetDataTableDataAdd.
            dtData.Columns.Remove("選択");
            dtData.Columns.Remove("自動番号");

            // Each row gets the entered card number and group name in both the CARD_ID/カードNO and
            // the GROUP_NAME/グループ名 columns, overwriting the values the temp row held.
            foreach (DataRow dataRow in dtData.Rows)
            {
                dataRow["CARD_ID"] = strCardNumber;
                dataRow["カードNO"] = strCardNumber;
                dataRow["GROUP_NAME"] = strGropName;
                dataRow["グループ名"] = strGropName;
            }

            //DBに書き込む
            ClsGlobal.clsMainDB.SetDataTableDataAdd(dtData);
            dtData.Clear();
            dtData.Dispose();

            //一時テーブルのデータを消去する
            dataGridView1.Enabled = false;
            // After registration the grid and counters are reset and the temp table data is
            // deleted, so the registered rows no longer show as card-read data.
            _clsViewListData.SetDataView(this.dataGridView1, ClsViewListData.EN_ReadMode.Init);
            _clsViewListData.SetDataTable(null, ClsViewListData.EN_ReadMode.Init);
            this.dataGridView1.Enabled = true;
            ClsGlobal.clsMainDB.DataTableDataDelete(ClsOleDataBase.EN_TableName.TBL_ETC_TEMP, "");

            RirekiKensuuDisplay(null);
            TotalFeeDisplay(null);
            gbxHFlexGrid.Text = "利用履歴";
            this.dataGridView1.Tag = "";

            //-----------------------------------------------
            //削除空き処理
            //-----------------------------------------------

            //選択条件入力グループ初期化
            DBComboBoxInit(0);
            // After DBComboBoxInit(0) both selectors switch to their combo option (_optGroup_1,
            // _optCardNo_1), and the just-registered group and card are selected. A value that
            // IndexOf cannot find (-1) falls back to index 0.
            _optGroup_1.Checked = true;
            txtGroupInput.Text = "";
            int num = cboGroupSelect.Items.IndexOf(strGropName);
            if (num < 0)
            {
                cboGroupSelect.SelectedIndex = 0;
            }
            else
            {
                cboGroupSelect.SelectedIndex = num;
            }

            //選択条件入力MICOICプレートNO
            _optCardNo_1.Checked = true;
            txtCardInput.Text = "";
            num = cboCardSelect.Items.IndexOf(strCardNumber);
            if (num < 0)
            {
                cboCardSelect.SelectedIndex = 0;
            }
            else
            {
                cboCardSelect.SelectedIndex = num;
            }

            //カーソル 通常
            this.Cursor = Cursors.Default;
            this.dataGridView1.Cursor = Cursors.Default;
            this.btnExit.Cursor = Cursors.Default;

            //HDDの空きデータ容量を検査する
            MdbFileSizeCheck();

            // MdbFileSizeCheck runs before the buttons are re-enabled and the success message is
            // shown.
            ButtonEnableSetting(EN_DispEnableType.DbEntry, 2);

            //正常終了メッセージ編集・表示
            stMsgItem = ClsMessage.GetMsgItem(ClsMessage.EN_MessageType.DataBaseRegistration4);
            DispMessage(stMsgItem);

            this.dataGridView1.Focus();

            this.Refresh();

            //-----------------------------------------------
            //ポーリングログを開始する
            //-----------------------------------------------
            PollingStartEnd(true);

            //通常値に戻す
            ClsStatusInfo.OperatingCondition = 0;

        }


        /// <summary>
        /// データベース読込み
        /// </summary>
        private void DataBaseRead()
        {
            //パラメータチェック
            if (ClsStatusInfo.OperatingCondition > 0)
            {
                return;
            }

            //DbReadだけは一時テーブルの内容も問う。
            int intCount;
            // The count label's trailing 件 is stripped before parsing, so "12件" gives 12. Text
            // that is not an integer gives 0, which skips the prompt below.
            intCount = int.TryParse(lblCountValue.Text.TrimEnd('件'), out intCount) ? intCount : 0;

            //読込画面に一時保存してあるが未登録のデータを表示してる場合だけ
            if (this.dataGridView1.Tag.Equals("カード読込み") && intCount > 0)
            {
                ClsMessage.StMsgBoxItem stMsgItem;
                //読込画面で未登録のデータが表示されています。指定したデータベースを読込処理しますか？
                stMsgItem = ClsMessage.GetMsgItem(ClsMessage.EN_MessageType.DataBaseRead);
                // Only card-read data that is still unregistered triggers this confirmation;
                // answering No keeps it on screen.
                if (DispMessageResult(stMsgItem) == DialogResult.No)
                {
                    return;
                }
            }
            //入力チェック
            if (GetInpDataDbRead() == false)
            {
                // The input check comes after the confirmation, so a No answer never reaches it.
                return;
            }
            //-----------------------------------------------
            //データ読込ボタンを押せないようにする
            //-----------------------------------------------
            ButtonEnableSetting(EN_DispEnableType.DbRead, 1);

            //カーソルを砂時計にする
            this.Cursor = Cursors.WaitCursor;
            this.dataGridView1.Cursor = Cursors.WaitCursor;
            this.btnExit.Cursor = Cursors.AppStarting;

            this.Refresh();

            gbxHFlexGrid.Text = "利用履歴";

            this.dataGridView1.Tag = "";
            // The grid and counters are reset before the read, so a read that finds nothing leaves
            // an empty history.
            this.dataGridView1.Enabled = false;
            _clsViewListData.SetDataView(this.dataGridView1, ClsViewListData.EN_ReadMode.Init);
            _clsViewListData.SetDataTable(null, ClsViewListData.EN_ReadMode.Init);
            this.dataGridView1.Enabled = true;
            RirekiKensuuDisplay(null);
            TotalFeeDisplay(null);

            // This empty table is replaced through the out parameter of GetDataTableDataRead.
            DataTable dtData = new DataTable();

            //クラス間の値のやり取りで不具合が発生するのでコピーに変更
            ClsGlobal.clsGropNameInpInfo.Copy(_clsGropNameInpInfo);
            ClsGlobal.clsCardNumberInpInfo.Copy(_clsCardNumberInpInfo);
            ClsGlobal.clsCondSelectInpInfo.Copy(_clsCondSelectInpInfo);

            //データベースを読み込む
            ClsGlobal.clsMainDB.GetDataTableDataRead(ClsOleDataBase.EN_TableName.TBL_ETC_DATA, out dtData);

            //利用履歴の中身を更新する(ListView)
            _clsViewListData.SetDataTable(dtData, ClsViewListData.EN_ReadMode.Database);

            //利用履歴の中身を更新する(FlexGrid)
            _clsViewListData.SetDataView(this.dataGridView1, ClsViewListData.EN_ReadMode.Database);

            // intTmpRows is null if the read returned no table. A null int? compares false with >
            // 0, so that case shows the no-data message just like zero rows.
            int? intTmpRows = dtData?.Rows?.Count;
            int? intTmpSum = null;

            // Only 通行料金 values ending in 円 are summed. Example: "850円" and "1200円" give 2050. A
            // value without the trailing 円 is skipped, and one whose remainder is not a plain
            // integer adds 0.
            if (intTmpRows > 0)
            {
                //料金合計
                var divs = dtData.AsEnumerable()
                    .Where(r => r["通行料金"].ToString().EndsWith("円"))
                    .Select(r => r["通行料金"].ToString())
                    .Select(x =>
                    {
                        return int.TryParse(x.TrimEnd('円'), out int v) ? v : 0;
                    });


                // intTmpSum stays null when there are no rows, and TotalFeeDisplay then receives
                // that null.
                intTmpSum = 0;
                foreach (var num in divs)
                {
                    intTmpSum += num;
                }
            }

            //テーブルクリア
            dtData?.Clear();
            dtData?.Dispose();

            //履歴件数表示
            RirekiKensuuDisplay(intTmpRows);
            //料金総額表示
            TotalFeeDisplay(intTmpSum);

            //カーソル 通常
            this.Cursor = Cursors.Default;
            this.dataGridView1.Cursor = Cursors.Default;
            this.btnExit.Cursor = Cursors.Default;

            //HDDの空きデータ容量を検査する
            MdbFileSizeCheck();

            ButtonEnableSetting(EN_DispEnableType.DbRead, 2);

            this.Refresh();

            // Tag becomes DB読込み only when rows were found, and that Tag makes PrintOutNormal print
            // from TBL_ETC_DATA.
            if (intTmpRows > 0)
            {
                gbxHFlexGrid.Text = "利用履歴(データベース)";
                this.dataGridView1.Tag = "DB読込み";
                this.dataGridView1.Focus();
            }
            else
            {
                gbxHFlexGrid.Text = "利用履歴";
                this.dataGridView1.Tag = "";
                ClsMessage.StMsgBoxItem stMsgItem;
                //該当するデータがありません。
                stMsgItem = ClsMessage.GetMsgItem(ClsMessage.EN_MessageType.NoCorrespondingData);
                DispMessage(stMsgItem);
            }

            //通常値に戻す
            ClsStatusInfo.OperatingCondition = 0;

        }


        /// <summary>
        /// データベース削除
        /// </summary>
        private void DataBaseDelete()
        {
            //パラメータチェック
            if (ClsStatusInfo.OperatingCondition > 0)
            {
                return;
            }

            //削除前の値を保持しておく
            string grp = cboGroupSelect.Text;
            // The combo texts are saved before the dialog, so the same group and card can be
            // reselected after DBComboBoxInit rebuilds the lists.
            string micoic = cboCardSelect.Text;

            //削除条件を選択してもらう。
            FrmDeleteSelect frmDeleteSelect = new FrmDeleteSelect();
            // Cancelling the dialog returns with nothing deleted; the dialog is disposed on this
            // path and after its result is read below.
            if (frmDeleteSelect.ShowDialog() != DialogResult.OK)
            {
                frmDeleteSelect.Dispose();
                return;
            }

            //-----------------------------------------------
            //データ読込ボタンを押せないようにする
            //-----------------------------------------------
            ButtonEnableSetting(EN_DispEnableType.DbDelete, 1);

            //カーソルを砂時計にする
            this.Cursor = Cursors.WaitCursor;
            this.dataGridView1.Cursor = Cursors.WaitCursor;
            this.btnExit.Cursor = Cursors.AppStarting;

            this.Refresh();

            // _intDeleteType is read before the dialog is disposed. A value of 0 deletes
            // everything, and any other value deletes the rows selected in the grid.
            int intDeleteType = frmDeleteSelect._intDeleteType;
            frmDeleteSelect.Dispose();

            int? intTmpRows = null;
            int? intTmpSum = null;

            // The delete-all path passes _strAllDeleteMoji as the condition, empties the grid
            // directly and sets both the count and the sum to 0.
            if (intDeleteType == 0)
            {
                //全件削除する。
                ClsGlobal.clsMainDB.DataTableDataDelete(ClsOleDataBase.EN_TableName.TBL_ETC_DATA, ClsGlobal.clsMainDB._strAllDeleteMoji);
                this.dataGridView1.DataSource = null;
                this.dataGridView1.Rows.Clear();

                intTmpRows = 0;
                intTmpSum = 0;
            }
            else
            {
                //選択した行だけ削除

                //選択行を取得
                var rows = dataGridView1.Rows.Cast<DataGridViewRow>()
                       .Where(r => r.Selected)
                       .OrderByDescending(value => value.Index);


                // The selected rows are ordered highest index first, and their 主キー values are
                // listed for the delete. The rows are removed from the grid in place only when the
                // delete returns true and fewer than 100 were selected; otherwise the view is
                // rebuilt from a fresh read. Example: 3 selected rows are removed one by one,
                // while 150 trigger a full reload.
                var delLst = rows.Select(r => r.Cells["主キー"].Value).ToList();
                //削除を実施
                if (ClsGlobal.clsMainDB.DataTableDataDelete(ClsOleDataBase.EN_TableName.TBL_ETC_DATA, delLst) && rows?.Count() < 100)
                {
                    // SuspendLayout and ResumeLayout bracket the removals, so layout is not redone
                    // for each removed row.
                    this.dataGridView1.SuspendLayout();
                    foreach (var r in rows)
                    {
                        dataGridView1.Rows.Remove(r);
                    }
                    this.dataGridView1.ResumeLayout();
                }
                else
                {
                    _clsViewListData.SetDataView(this.dataGridView1, ClsViewListData.EN_ReadMode.Init);
                    _clsViewListData.SetDataTable(null, ClsViewListData.EN_ReadMode.Init);
                    DataTable dtData = new DataTable();
                    ClsGlobal.clsMainDB.GetDataTableDataRead(ClsOleDataBase.EN_TableName.TBL_ETC_DATA, out dtData);
                    _clsViewListData.SetDataTable(dtData, ClsViewListData.EN_ReadMode.Database);
                    _clsViewListData.SetDataView(this.dataGridView1, ClsViewListData.EN_ReadMode.Database);
                    dtData?.Clear();
                    dtData?.Dispose();
                }

                // The count and fee are taken from the grid cells rather than from the database,
                // using the same 円 rule as DataBaseRead.
                if (dataGridView1.Rows.Count > 0)
                {
                    //履歴の数
                    intTmpRows = dataGridView1.Rows.Count;

                    //合計金額
                    var divs = dataGridView1.Rows.Cast<DataGridViewRow>()
                    .Where(r => r.Cells["通行料金"].Value.ToString().EndsWith("円"))
                    .Select(r => r.Cells["通行料金"].Value.ToString().TrimEnd('円'))
                    .Select(x =>
                    {
                        return int.TryParse(x, out int v) ? v : 0;
                    });

                    intTmpSum = 0;
                    foreach (var num in divs)
                    {
                        intTmpSum += num;
                    }
                }
                else
                {
                    intTmpRows = 0;
                    intTmpSum = 0;
                }

            }

            // A grid that is empty after either path goes back to the Init state with a blank Tag,
            // so printing and the read prompt treat it as showing nothing.
            if (dataGridView1.Rows.Count < 1)
            {
                this.dataGridView1.Tag = "";
                gbxHFlexGrid.Text = "利用履歴";
                this.dataGridView1.Enabled = false;
                _clsViewListData.SetDataView(this.dataGridView1, ClsViewListData.EN_ReadMode.Init);
                _clsViewListData.SetDataTable(null, ClsViewListData.EN_ReadMode.Init);
                this.dataGridView1.Enabled = true;
            }

            //履歴件数表示
            RirekiKensuuDisplay(intTmpRows);

            //料金総額表示
            TotalFeeDisplay(intTmpSum);

            //-----------------------------------------------
            //削除空き処理
            //-----------------------------------------------

            //選択条件入力グループ初期化
            DBComboBoxInit(0);

            // With the free-text option chosen, the typed group is kept only if it is among the
            // rebuilt combo items. Otherwise the text box is cleared and the combo option at index
            // 0 is chosen.
            if (_optGroup_0.Checked == true)
            {
                grp = txtGroupInput.Text;
                int num = cboGroupSelect.Items.IndexOf(grp);
                if (num < 0)
                {
                    if (txtGroupInput.Text != "")
                    {
                        txtGroupInput.Text = "";
                    }
                    _optGroup_1.Checked = true;
                    cboGroupSelect.SelectedIndex = 0;
                }
            }
            else
            {
                // With the combo option chosen, the saved combo text is reselected if it is still
                // present, and index 0 is selected if not.
                int num = cboGroupSelect.Items.IndexOf(grp);
                if (num < 0)
                {
                    if (txtGroupInput.Text != "")
                    {
                        txtGroupInput.Text = "";
                    }
                    _optGroup_1.Checked = true;
                    cboGroupSelect.SelectedIndex = 0;
                }
                else
                {
                    cboGroupSelect.SelectedIndex = num;
                }
            }

            //選択条件入力MICOICプレートNO
            if (_optCardNo_0.Checked == true)
            {
                // The card selector follows the same rules as the group selector, using either the
                // typed card text or the saved combo text.
                micoic = txtCardInput.Text;
                int num = cboCardSelect.Items.IndexOf(micoic);
                if (num < 0)
                {
                    if (txtCardInput.Text != "")
                    {
                        txtCardInput.Text = "";
                    }
                    _optCardNo_1.Checked = true;
                    cboCardSelect.SelectedIndex = 0;
                }
            }
            else
            {
                int num = cboCardSelect.Items.IndexOf(micoic);
                if (num < 0)
                {
                    if (txtCardInput.Text != "")
                    {
                        txtCardInput.Text = "";
                    }
                    _optCardNo_1.Checked = true;
                    cboCardSelect.SelectedIndex = 0;
                }
                else
                {
                    cboCardSelect.SelectedIndex = num;
                }
            }

            //カーソル 通常
            this.Cursor = Cursors.Default;
            this.dataGridView1.Cursor = Cursors.Default;
            this.btnExit.Cursor = Cursors.Default;

            ButtonEnableSetting(EN_DispEnableType.DbDelete, 2);
            //空きデータ容量を検査する            
            MdbFileSizeCheck();
            this.Refresh();

            //処理成功メッセージ編集・表示
            ClsMessage.StMsgBoxItem stMsgItem;
            // This message is shown for both delete types, whether the rows were removed in place
            // or the view was reloaded.
            stMsgItem = ClsMessage.GetMsgItem(ClsMessage.EN_MessageType.DataDelete2);
            DispMessage(stMsgItem);

            //通常値に戻す
            ClsStatusInfo.OperatingCondition = 0;
        }

        #endregion
        #region Print



        /// <summary>
        /// プリンタ出力 標準
        /// </summary>

        private void PrintOutNormal()
        {
            //パラメータチェック
            if (ClsStatusInfo.OperatingCondition > 0)
            {
                return;
            }

            //値チェック
            ClsMessage.StMsgBoxItem stMsgItem;
            ClsOleDataBase.EN_TableName? tableName = null;
            // Printing is refused when the printer combo shows the not-installed text or the
            // system lists no installed printers.
            if (this.cboPrinter.Text == "インストールされていません。" ||
                PrinterSettings.InstalledPrinters.Count == 0)
            {
                //プリンタが無効の場合は、終了
                stMsgItem = ClsMessage.GetMsgItem(ClsMessage.EN_MessageType.StandardPrinting1);
                DispMessage(stMsgItem);
                return;
            }

            bool chkEnableFlg = false;      //有効フラグ
            string strGropName = "";        //グループ名
            string strCardNumber = "";      //カード番号
            string strPrinter = cboPrinter.Text;        //プリンタ名
            // The count label text goes unchanged into the confirmation message, together with the
            // printer name.
            string strDataMax = lblCountValue.Text;     //データ件数

            // The grid Tag picks the source. Card-read data prints from TBL_ETC_TEMP with data
            // type 0, once GetInpDataPrintOut passes. Database data prints from TBL_ETC_DATA with
            // type 1 and blank group and card names. Any other Tag, such as the empty one after a
            // clear, leaves chkEnableFlg false, and the method returns with no message.
            switch (this.dataGridView1.Tag.ToString())
            {
                case "カード読込み":
                    //入力情報クラス初期化    
                    chkEnableFlg = GetInpDataPrintOut();
                    strGropName = _clsGropNameInpInfo.strGropName;
                    strCardNumber = _clsCardNumberInpInfo.strCardNumber;
                    tableName = ClsOleDataBase.EN_TableName.TBL_ETC_TEMP;
                    _clsPrintOutInfo._intPrnOutDataType = 0;
                    break;
                case "DB読込み":
                    strGropName = "";
                    strCardNumber = "";
                    tableName = ClsOleDataBase.EN_TableName.TBL_ETC_DATA;
                    _clsPrintOutInfo._intPrnOutDataType = 1;
                    chkEnableFlg = true;
                    break;
            }

            //入力項目チェック
            if (chkEnableFlg == false)
            {
                return;
            }

            //印刷確認メッセージを出してどちらのボタンが押されたか判定する。
            stMsgItem = ClsMessage.GetMsgItem(ClsMessage.EN_MessageType.StandardPrinting4,
                                new string[] { strDataMax, strPrinter });
            if (DispMessageResult(stMsgItem) == DialogResult.No)
            {
                return;
            }

            //-----------------------------------------------
            //クラス＆DB等共通処理
            //-----------------------------------------------
            //操作中状態にする
            ButtonEnableSetting(EN_DispEnableType.StandardPrinting, 1);

            //カーソルを砂時計にする
            this.Cursor = Cursors.WaitCursor;
            this.dataGridView1.Cursor = Cursors.WaitCursor;
            this.btnExit.Cursor = Cursors.AppStarting;

            this.Refresh();

            //-----------------------------------------------
            //クラス処理
            //-----------------------------------------------
            //プリントアウト用データ取得
            chkEnableFlg = ClsGlobal.clsMainDB.GetDataTableDataPrintOutKey(tableName, ref _clsPrintOutInfo._lstPrnOutKey);
            //プリントアウト用sql生成
            _clsPrintOutInfo._strPrintOutSql = ClsGlobal.clsMainDB.MakeSqlStringPrintOutOneData(tableName);
            //プリントアウト用中間データクリア
            _clsPrintOutInfo._intPrnOutPageNum = 1;
            // The page number starts at 1 and the data index at 0, so the first page starts from
            // the first key of _lstPrnOutKey; the group money total starts at 0.
            _clsPrintOutInfo._intPrnOutDataIndex = 0;
            _clsPrintOutInfo._intPrnOutGroupMoney = 0;
            _clsPrintOutInfo._strPrnOutGroupName = strGropName;
            _clsPrintOutInfo._strPrnOutCardNumber = strCardNumber;
            //プリントアウト用印刷日出力
            DateTime nw = DateTime.Now;
            // Year, month and day are padded with spaces, not zeros, so month 3 and day 5 come out
            // as " 3月" and " 5日".
            _clsPrintOutInfo._strPrnOutDate =
                        nw.Year.ToString().PadLeft(4) + "年" +
                        nw.Month.ToString().PadLeft(2) + "月" +
                        nw.Day.ToString().PadLeft(2) + "日";

            //-----------------------------------------------
            //プリンタに出力する文字
            //-----------------------------------------------
            ClsGlobal.clsMainDB.DatabaseOpen();

            // The database is opened before Print and closed after it. Print raises PrintPage for
            // every page before it returns, so the connection stays open across all pages.
            using (System.Drawing.Printing.PrintDocument printDoc = new System.Drawing.Printing.PrintDocument())
            {
                printDoc.PrinterSettings.PrinterName = strPrinter;
                // The first A4 size the chosen printer reports becomes the default paper size; any
                // exception here is swallowed and printing continues.
                try
                {
                    //指定プリンタのA4を指定する
                    var a4pr = from PaperSize p in printDoc.PrinterSettings.PaperSizes
                               where p.Kind == PaperKind.A4
                               select p;
                    printDoc.DefaultPageSettings.PaperSize = a4pr.FirstOrDefault();
                }
                catch { }
                // Pages print landscape with all margins at 0, and PrintDocument_PrintPage derives
                // the drawing offset from the printer's printable area.
                printDoc.DefaultPageSettings.Landscape = true;
                printDoc.PrintPage += new System.Drawing.Printing.PrintPageEventHandler(PrintDocument_PrintPage);
                printDoc.DefaultPageSettings.Margins.Top = 0;
                printDoc.DefaultPageSettings.Margins.Left = 0;
                printDoc.DefaultPageSettings.Margins.Bottom = 0;
                printDoc.DefaultPageSettings.Margins.Right = 0;
                printDoc.Print();
            }

            ClsGlobal.clsMainDB.DatabaseClose();

            // The key list is emptied once every page has printed.
            _clsPrintOutInfo._lstPrnOutKey.Clear();

            //-----------------------------------------------
            //画面処理
            //-----------------------------------------------
            //カーソル 通常
            this.Cursor = Cursors.Default;
            this.dataGridView1.Cursor = Cursors.Default;
            this.btnExit.Cursor = Cursors.Default;

            //-----------------------------------------------
            //クラス＆DB等共通処理
            //-----------------------------------------------
            //通常状態にする
            ButtonEnableSetting(EN_DispEnableType.StandardPrinting, 2);
            this.Refresh();

            //正常終了メッセージ編集・表示
            stMsgItem = ClsMessage.GetMsgItem(ClsMessage.EN_MessageType.StandardPrinting5);
            DispMessage(stMsgItem);

            //通常値に戻す
            ClsStatusInfo.OperatingCondition = 0;

        }


        /// <summary>
        /// 標準用印刷イベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void PrintDocument_PrintPage(object sender,
                                            System.Drawing.Printing.PrintPageEventArgs e)
        {

            // Each page is drawn into a metafile the size of the printer graphics' visible area,
            // then drawn scaled onto the page, never enlarged.
            Metafile mf;

            // 印刷可能領域
            float pageWidth = e.Graphics.VisibleClipBounds.Width;
            float pageHeight = e.Graphics.VisibleClipBounds.Height;
            // 用紙の印刷可能領域
            float prnWidth = e.PageSettings.PrintableArea.Width;
            // PrintableArea is the paper's printable rectangle; for landscape its width and height
            // are swapped to match the rotated page.
            float prnHeight = e.PageSettings.PrintableArea.Height;

            // 横向きの場合は入替
            if (e.PageSettings.Landscape)
            {
                float tmpWidth = prnWidth;
                prnWidth = prnHeight;
                prnHeight = tmpWidth;
            }

            // 余白部分を計算する
            float marginLeft = e.PageSettings.Margins.Left * 96f / 100f - e.PageSettings.PrintableArea.Left;
            // Margins are in hundredths of an inch. With the zero margins set by PrintOutNormal, a
            // printable-area left of 16 gives 0 - 16 = -16, which is clamped to 0 below.
            float marginTop = e.PageSettings.Margins.Top * 96f / 100f - e.PageSettings.PrintableArea.Top;
            // マイナスの余白は使用出来ないため、０に補正
            if (marginLeft < 0f)
            {
                marginLeft = 0f;
            }
            if (marginTop < 0f)
            {
                marginTop = 0f;
            }
            // 余白部分を引く
            pageWidth -= marginLeft;
            // These offsets shrink the printable width and height that bound the scale factor
            // below.
            prnWidth -= marginLeft;
            prnHeight -= marginTop;

            // グラフィックオブジェクトを作成する
            float mfWidth = e.Graphics.VisibleClipBounds.Width;
            float mfHeight = e.Graphics.VisibleClipBounds.Height;
            // The form's own screen Graphics supplies the reference device context for the
            // metafile. Its HDC is released and the Graphics disposed once the metafile exists,
            // and the metafile is still drawn into afterwards.
            Graphics graphics = CreateGraphics();
            IntPtr graphicsHdc = graphics.GetHdc();
            mf = new Metafile(graphicsHdc
                              , new RectangleF(0, 0, mfWidth, mfHeight)
                              , MetafileFrameUnit.Pixel
                              , EmfType.EmfPlusDual);

            graphics.ReleaseHdc(graphicsHdc);
            graphics.Dispose();

            // PrintOutOnePageDraw draws the current page's content into the metafile, on top of
            // the white background filled first.
            using (System.Drawing.Graphics graphics2 = Graphics.FromImage(mf))
            {
                RectangleF rectangle = new RectangleF(0, 0, mfWidth, mfHeight);
                //印刷する値を指定する前に背景を白で塗りつぶして下さい。
                graphics2.FillRectangle(Brushes.White, rectangle);

                //文字描画
                PrintOutOnePageDraw(graphics2, mfWidth, mfHeight);

            }   //グラフィックオブジェクト破棄

            // 印刷する範囲はこの部分
            e.Graphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
            // zs is the smaller of the width and height ratios, capped at 1 so that small pages
            // are not enlarged. Example: a printable 900×700 and a 1000×800 metafile give 0.9 and
            // 0.875, so zs is 0.875 and the page prints at 875×700.
            float zs = Math.Min(prnWidth / mf.Width, prnHeight / mf.Height);
            if (zs >= 1f) // 拡大はしない
            {
                zs = 1f;
            }
            int printWid = (int)(mf.Width * zs);
            int printHei = (int)(mf.Height * zs);

            e.Graphics.DrawImage(mf, marginLeft, marginTop, printWid, printHei);

            // 次ページ印刷判定をする
            _clsPrintOutInfo._intPrnOutPageNum++;
            // The page number goes up on every page. More pages follow while _intPrnOutDataIndex
            // is below the number of keys in _lstPrnOutKey, and this handler does not change that
            // index itself.
            if (_clsPrintOutInfo._intPrnOutDataIndex < _clsPrintOutInfo._lstPrnOutKey.Count())
            {
                //次ページ印刷する
                e.HasMorePages = true;
            }
            else
            {
                //次ページ印刷しない
                e.HasMorePages = false;
            }
            // The metafile is disposed after DrawImage has used it, one metafile per page.
            mf?.Dispose();
        }
        #endregion

    }
}
