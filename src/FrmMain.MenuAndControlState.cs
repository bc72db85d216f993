/*
 * Runs the main form's duplicate-record view and delete, the sort dialog and the COM port dialog,
 * and decides which selection controls, buttons and menu items are enabled in each screen state.
 * Each action returns at once while ClsStatusInfo.OperatingCondition is above 0. The duplicate and
 * port actions then pass it through ButtonEnableSetting, with stage 1 to lock controls and stage 2
 * to restore them from grid rows, database row count, printer flag and grid Tag, and finally set
 * it back to 0. The sort action sets it to 1 directly. dataGridView1.Tag records what the grid
 * shows and is read later by sorting and by the enable rules. Card polling runs from a timer whose
 * ticks start PollingENQ on a worker thread; EnqPollingFlag gates new polls and EnqPoringStatus
 * marks one in flight, so stopping can wait for it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Data;
using System.IO;

namespace ETCPRO6
{
    public partial class FrmMain : Form, IPopUpMsgBox
    {
        // メイン画面(Form1)

        #region　重複レコード表示・重複レコード削除
        private void DuplicateRecordsDisp()
        {
            // Replaces whatever the grid holds with the duplicate records found in the database.
            // Stage 1 of ButtonEnableSetting below raises OperatingCondition to 1 and stage 2 sets
            // it to 2. The final lines put it back to 0 on both the empty path and the non-empty
            // path.
            if (ClsStatusInfo.OperatingCondition > 0) return;
            // When card option 0 is selected, selection switches to option 1 with the first combo
            // entry. _clsCardNumberInpInfo is told of that entry as a Selection, so its state
            // matches the controls.
            if (_optCardNo_0.Checked)
            {
                _optCardNo_1.Checked = true;
                cboCardSelect.SelectedIndex = 0;
                _clsCardNumberInpInfo.SetCardNumberInfo((string)cboCardSelect.Items[0], ClsCardNumberInpInfo.EN_SelType.Selection);
            }
            // The count in the confirmation message is the number of rows now in the grid, for
            // example "12件". Answering No leaves everything untouched, OperatingCondition
            // included.
            int cnt = dataGridView1.Rows.Count;
            string strmsg = cnt.ToString() + "件";
            ClsMessage.StMsgBoxItem stMsg = ClsMessage.GetMsgItem(ClsMessage.EN_MessageType.DuplicateRecordDisplay1, strmsg);
            DialogResult result = DispMessageResult(stMsg);
            if (result == DialogResult.No) return;

            // Stage 1 sets OperatingCondition to 1 and, through
            // ControlEnable_DuplicateRecordDisplay, locks card and date selection, delete, print,
            // CSV and the output and record menus.
            ButtonEnableSetting(EN_DispEnableType.DuplicateRecordDisplay, 1);
            Cursor = Cursors.WaitCursor;
            dataGridView1.Cursor = Cursors.WaitCursor;
            btnExit.Cursor = Cursors.AppStarting;
            // Refresh repaints the locked controls and wait cursors before the database work,
            // which runs on this thread.
            Refresh();
            //ボタンクリア
            dataGridView1.Enabled = false;
            // The grid is emptied and the count and fee labels are blanked with null before the
            // query. The old rows are therefore gone even when no duplicates are found.
            _clsViewListData.SetDataView(dataGridView1, ClsViewListData.EN_ReadMode.Init);
            _clsViewListData.SetDataTable(null, ClsViewListData.EN_ReadMode.Init);
            dataGridView1.Enabled = true;
            RirekiKensuuDisplay(null);
            TotalFeeDisplay(null);
            Refresh();

            DataTable dt = new DataTable();
            ClsGlobal.clsMainDB.GetDataTableDataReadDuplicateRecord(out dt, "");
            // With no duplicates, the cursors are restored, the not-found message is shown and
            // stage 2 re-enables controls. The grid stays empty from the reset above.
            if (dt?.Rows.Count < 1)
            {
                Cursor = Cursors.Default;
                dataGridView1.Cursor = Cursors.Default;
                btnExit.Cursor = Cursors.Default;
                stMsg = ClsMessage.GetMsgItem(ClsMessage.EN_MessageType.DuplicateRecordDisplay2);
                DispMessage(stMsg);
                ButtonEnableSetting(EN_DispEnableType.DuplicateRecordDisplay, 2);
                ClsStatusInfo.OperatingCondition = 0;
                return;
            }
            // The table is handed over first, and SetDataView builds the grid in Database mode
            // afterwards.
            _clsViewListData.SetDataTable(dt, ClsViewListData.EN_ReadMode.Database);

            // Only fee values ending in 円 count toward the total. The 円 is trimmed, the rest is
            // parsed as int, and anything that does not parse adds 0. For example, rows with 500円,
            // 1200円 and a blank give sumdt 1700 and cntdt 3, because cntdt counts all rows in dt.
            int? cntdt = dt?.Rows?.Count;
            int? sumdt = null;
            if(cntdt > 0)
            {
                var rows = dt.Rows.Cast<DataRow>().Where(r => r["通行料金"].ToString().EndsWith("円")).Select(r => r["通行料金"].ToString().TrimEnd('円'));
                sumdt = 0;
                foreach (var row in rows)
                {
                    sumdt += int.TryParse(row, out int intVal) ? intVal : 0;
                }
            }
            _clsViewListData.SetDataView(dataGridView1, ClsViewListData.EN_ReadMode.Database);
            // Count and total come from dt, not from the grid.
            RirekiKensuuDisplay(cntdt);
            TotalFeeDisplay(sumdt);

            dt?.Clear();
            dt?.Dispose();
            if (_optGroup_0.Checked) _optGroup_1.Checked = true;
            cboGroupSelect.SelectedIndex = 0;
            if (_optCardNo_0.Checked) _optCardNo_1.Checked = true;
            cboCardSelect.SelectedIndex = 0;
            gbxHFlexGrid.Text = "利用履歴(データベース内の重複レコード表示)";
            // Tag "重複レコード" marks the grid as the duplicate view. For this Tag, PollingConnecting
            // updates keep desktop printing off, the printing restore matches neither of its Tag
            // cases, and DataDispAscendingOrder reloads TBL_ETC_DATA.
            dataGridView1.Tag = "重複レコード";
            Cursor = Cursors.Default;
            dataGridView1.Cursor = Cursors.Default;
            btnExit.Cursor = Cursors.Default;
            // Stage 2 enables card and date selection only when the grid is empty. It turns on
            // mnuRecordDelete when the grid has rows, so record deletion is the action left open
            // on this view.
            ButtonEnableSetting(EN_DispEnableType.DuplicateRecordDisplay, 2);
            dataGridView1.Focus();
            ClsStatusInfo.OperatingCondition = 0;
        }

        /// <summary>
        /// Deletes duplicates for one card number chosen in FrmDelRecord, then resets the grid and
        /// combos. It is guarded by OperatingCondition, and it does nothing when the grid has no
        /// rows to choose from.
        /// </summary>
        private void DuplicateRecordsDelete()
        {
            if (ClsStatusInfo.OperatingCondition > 0) return;
            if (dataGridView1.Rows?.Count < 1) return;
            // Candidates are the distinct values of the カードNO cell over the displayed rows. For
            // example, rows with cards A, A and B offer two entries.
            List<object> numbers = dataGridView1.Rows.Cast<DataGridViewRow>().Select(r => r.Cells["カードNO"].Value).Distinct().ToList();
            FrmDelRecord frmDelRecord = new FrmDelRecord(_SoftType, _ComboBoxCardNoZerGrayFlag, numbers);
            DialogResult result = frmDelRecord.ShowDialog();
            // The chosen number is read before the dialog is disposed. A result other than OK
            // returns before OperatingCondition or any control is changed.
            string selectNo = frmDelRecord._strSelectNumber;
            frmDelRecord.Dispose();
            if (result != DialogResult.OK) return;
            // Stage 1 sets OperatingCondition to 1 and locks group, card and date selection, the
            // data display button and mnuRecordDelete while the delete runs.
            ButtonEnableSetting(EN_DispEnableType.DuplicateRecordRemove, 1);
            Cursor = Cursors.WaitCursor;
            dataGridView1.Cursor = Cursors.WaitCursor;
            btnExit.Cursor = Cursors.AppStarting;
            Refresh();
            // The delete is keyed by the number string from the dialog. The grid is cleared only
            // after it.
            ClsGlobal.clsMainDB.DataTableDataDeleteDuplicateRecord(selectNo);
            //ボタンクリア
            dataGridView1.Enabled = false;
            _clsViewListData.SetDataView(dataGridView1, ClsViewListData.EN_ReadMode.Init);
            _clsViewListData.SetDataTable(null, ClsViewListData.EN_ReadMode.Init);
            dataGridView1.Enabled = true;
            RirekiKensuuDisplay(null);
            TotalFeeDisplay(null);
            // The caption returns to the plain history title and Tag becomes empty. Tag checks
            // elsewhere then treat the grid as neither a card read nor a database read.
            gbxHFlexGrid.Text = "利用履歴";
            dataGridView1.Tag = "";
            DBComboBoxInit(0);
            MdbFileSizeCheck();
            Cursor = Cursors.Default;
            dataGridView1.Cursor = Cursors.Default;
            btnExit.Cursor = Cursors.Default;
            // When the grid is empty, as after the reset above, stage 2 turns group, card and date
            // selection on and mnuRecordDelete off. btnDBRead follows whether TBL_ETC_DATA still
            // has rows.
            ButtonEnableSetting(EN_DispEnableType.DuplicateRecordRemove, 2);
            // The completion message appears after controls are restored and before
            // OperatingCondition returns to 0.
            ClsMessage.StMsgBoxItem stMsg = ClsMessage.GetMsgItem(ClsMessage.EN_MessageType.DuplicateRecordRemoval2);
            DispMessage(stMsg);
            ClsStatusInfo.OperatingCondition = 0;
        }
        #endregion
        #region　データ並び替え
        /// <summary>
        /// Opens the sort dialog and, on OK, reloads the grid from its source table.
        /// OperatingCondition is set to 1 directly rather than through ButtonEnableSetting. No
        /// controls are disabled while the dialog is open; the flag alone blocks the other actions.
        /// </summary>
        private void DataDispAscendingOrder()
        {
            if (ClsStatusInfo.OperatingCondition > 0) return;
            ClsStatusInfo.OperatingCondition = 1;
            FrmSetSort frm = new FrmSetSort();
            DialogResult result = frm.ShowDialog();
            frm.Dispose();
            if(result == DialogResult.OK)
            {
                dataGridView1.Enabled = false;
                _clsViewListData.SetDataView(dataGridView1, ClsViewListData.EN_ReadMode.Init);
                _clsViewListData.SetDataTable(null, ClsViewListData.EN_ReadMode.Init);
                dataGridView1.Enabled = true;
                // The source comes from the grid Tag. "カード読込み" reads TBL_ETC_TEMP in Card mode.
                // Any other Tag, such as "DB読込み", "重複レコード" or "", reads TBL_ETC_DATA in Database
                // mode. For example, sorting while duplicates are shown brings back TBL_ETC_DATA
                // rather than the duplicate list.
                ClsOleDataBase.EN_TableName tbl = (dataGridView1.Tag.Equals("カード読込み")) ? ClsOleDataBase.EN_TableName.TBL_ETC_TEMP: ClsOleDataBase.EN_TableName.TBL_ETC_DATA;
                ClsViewListData.EN_ReadMode mode = (tbl == ClsOleDataBase.EN_TableName.TBL_ETC_TEMP) ? ClsViewListData.EN_ReadMode.Card : ClsViewListData.EN_ReadMode.Database;
                DataTable dataTable = new DataTable();
                ClsGlobal.clsMainDB.GetDataTableDataRead(tbl, out dataTable);
                // The table is set first and the view second, the same order DuplicateRecordsDisp
                // uses.
                _clsViewListData.SetDataTable(dataTable, mode);
                _clsViewListData.SetDataView(dataGridView1, mode);
            }
            // Reset to 0 whether the dialog returned OK or not.
            ClsStatusInfo.OperatingCondition = 0;
        }
        #endregion
        #region　通信ポート設定
        /// <summary>
        /// Lets the user choose a COM port while card polling is stopped. The steps run in this
        /// order: lock controls and clear the grid, stop polling and wait for it, run the dialog,
        /// update the ini file or revert the port, restart polling, then return OperatingCondition
        /// to 0.
        /// </summary>
        private void ComPortSetting()
        {
            if (ClsStatusInfo.OperatingCondition > 0) return;
            // Card status shows NoConnect for the whole time polling is off.
            CardStatusDisplay(ClsMessage.EN_CardStatus.NoConnect);
            ButtonEnableSetting(EN_DispEnableType.ComPortSetting, 1);
            Cursor = Cursors.WaitCursor;
            dataGridView1.Cursor = Cursors.WaitCursor;
            btnExit.Cursor = Cursors.AppStarting;
            Refresh();
            // PollingStartEnd(false) blocks this UI thread until any poll in flight has finished,
            // then pumps pending messages.
            PollingStartEnd(false);
            // This second call comes after polling stops. The DoEvents inside
            // PollingStartEnd(false) can run a ControlEnable_PollingConnecting update queued by
            // BeginInvoke, which sets btnCardRead and btnPrintDesktop. This call turns them off
            // again.
            ButtonEnableSetting(EN_DispEnableType.ComPortSetting, 1);
            //ボタンクリア
            dataGridView1.Tag = "";
            gbxHFlexGrid.Text = "利用履歴";
            dataGridView1.Enabled = false;
            _clsViewListData.SetDataView(dataGridView1, ClsViewListData.EN_ReadMode.Init);
            _clsViewListData.SetDataTable(null, ClsViewListData.EN_ReadMode.Init);
            dataGridView1.Enabled = true;
            RirekiKensuuDisplay(null);
            TotalFeeDisplay(null);

            // The modal dialog runs with polling stopped. Its result and the port it leaves in
            // clsCmdComPort decide what follows.
            FrmSetComm frmSetComm = new FrmSetComm();
            DialogResult result = frmSetComm.ShowDialog();
            frmSetComm.Dispose();
            Cursor = Cursors.Default;
            dataGridView1.Cursor = Cursors.Default;
            btnExit.Cursor = Cursors.Default;
            Refresh();

            // Acts only on OK, and only when the dialog left clsCmdComPort with a port different
            // from the ini value. If the ini file exists, the new port is written to it. If not,
            // the port is set back to the ini value and the IniFile message names the file. For
            // example, with ini 3 and dialog 5, a present file becomes 5, and a missing file sends
            // the port back to 3.
            if (result == DialogResult.OK && ClsGlobal.clsCmdComPort._intPortNum != ClsIniFileData._intComPort)
            {
                if (File.Exists(ClsIniFileData._strIniAppFileName))
                {
                    ClsIniFileData._intComPort = ClsGlobal.clsCmdComPort._intPortNum;
                    ClsIniFileData.IniFile_Write(ClsIniFileData.EN_IniItem.ComPort);
                }
                else
                {
                    ClsGlobal.clsCmdComPort._intPortNum = ClsIniFileData._intComPort;
                    ClsMessage.StMsgBoxItem stMsg = ClsMessage.GetMsgItem(ClsMessage.EN_MessageType.IniFile, ClsIniFileData._strIniAppFileName);
                    DispMessage(stMsg);
                }
            }

            // Stage 2 only records OperatingCondition 2. ControlEnable_ComPortSetting ignores the
            // stage, so the same controls stay off.
            ButtonEnableSetting(EN_DispEnableType.ComPortSetting, 2);
            // Activate returns focus to the main form after the modal dialog and any message,
            // before polling restarts.
            Activate();
            // Polling restarts with one immediate poll followed by the timer.
            PollingStartEnd(true);
            ClsStatusInfo.OperatingCondition = 0;
        }
        #endregion
        /// <summary>
        /// Applies the enable rules for one screen state. Every case except PollingConnecting first
        /// stores stsflag in OperatingCondition: 1 marks an operation as running and 2 as
        /// finishing. The ControlEnable methods that switch on the flag act only for 1 or 2, so the
        /// default 0 stores 0 and changes none of their controls. InitialDisplay and ComPortSetting
        /// apply their settings for any value.
        /// </summary>
        public void ButtonEnableSetting(EN_DispEnableType en_dtype, int stsflag = 0)
        {
            switch (en_dtype)
            {
                case EN_DispEnableType.InitialDisplay:
                    ClsStatusInfo.OperatingCondition = stsflag;
                    ControlEnable_InitialDisplay();
                    break;
                case EN_DispEnableType.ComPortSetting:
                    ClsStatusInfo.OperatingCondition = stsflag;
                    ControlEnable_ComPortSetting();
                    break;
                // PollingConnecting leaves OperatingCondition alone and computes two flags. Card
                // read is allowed when the card status is CardOK. Desktop printing is allowed when
                // the printer flag is set and the grid has rows, except in the duplicate view. For
                // example, CardOK, a connected printer, 4 rows and Tag "重複レコード" give true and
                // false.
                case EN_DispEnableType.PollingConnecting:
                    bool[] blnsts = new bool[2] { (ClsStatusInfo.cardStatus == ClsMessage.EN_CardStatus.CardOK), (ClsStatusInfo.PrnConnectFlag && dataGridView1.Rows.Count > 0) };
                    if (dataGridView1.Tag.ToString() == "重複レコード") blnsts[1] = false;
                    ControlEnable_PollingConnecting(blnsts);
                    break;
                case EN_DispEnableType.CardRead:
                    ClsStatusInfo.OperatingCondition = stsflag;
                    ControlEnable_CardRead();
                    break;
                case EN_DispEnableType.ScreenClear:
                    ClsStatusInfo.OperatingCondition = stsflag;
                    ControlEnable_ScreenClear();
                    break;
                case EN_DispEnableType.DbEntry:
                    ClsStatusInfo.OperatingCondition = stsflag;
                    ControlEnable_DbEntry();
                    break;
                case EN_DispEnableType.DbRead:
                    ClsStatusInfo.OperatingCondition = stsflag;
                    ControlEnable_DbRead();
                    break;
                case EN_DispEnableType.DbDelete:
                    ClsStatusInfo.OperatingCondition = stsflag;
                    ControlEnable_DbDelete();
                    break;
                case EN_DispEnableType.StandardPrinting:
                    ClsStatusInfo.OperatingCondition = stsflag;
                    ControlEnable_StandardPrinting();
                    break;
                case EN_DispEnableType.DesktopPrinting:
                    ClsStatusInfo.OperatingCondition = stsflag;
                    ControlEnable_DesktopPrinting();
                    break;
                case EN_DispEnableType.CsvOutput:
                    ClsStatusInfo.OperatingCondition = stsflag;
                    ControlEnable_CsvOutput();
                    break;
                case EN_DispEnableType.DuplicateRecordDisplay:
                    ClsStatusInfo.OperatingCondition = stsflag;
                    ControlEnable_DuplicateRecordDisplay();
                    break;
                case EN_DispEnableType.DuplicateRecordRemove:
                    ClsStatusInfo.OperatingCondition = stsflag;
                    ControlEnable_DuplicateRecordRemove();
                    break;
            }
        }
        /// <summary>
        /// Sets the initial layout. All selection controls and top-level menus are on, and every
        /// action button and output or record menu is off. The exception is the data display
        /// button, which is on only when TBL_ETC_DATA holds at least one row. OperatingCondition is
        /// not read here.
        /// </summary>
        private void ControlEnable_InitialDisplay()
        {
            bool blnDBEnable; // データベースが使用出来るか
            // This is the row count of TBL_ETC_DATA in the database, not of the grid.
            ClsGlobal.clsMainDB.GetDataTableDataCount(ClsOleDataBase.EN_TableName.TBL_ETC_DATA, out var intDataCnt);
            pnlGroupSelect.Enabled = true;
            pnlCardSelect.Enabled = true;
            _optSelectMode_0.Enabled = true;// 開始日時で選択
            _optSelectMode_1.Enabled = true;// 降りた日時で選択
            btnDateStart.Enabled = true;
            dtpDateStart.Enabled = true;
            dtpTimeStart.Enabled = true;
            btnDateEnd.Enabled = true;
            dtpDateEnd.Enabled = true;
            dtpTimeEnd.Enabled = true;
            // Card read starts off. ControlEnable_PollingConnecting turns it on when the card
            // status is CardOK.
            btnCardRead.Enabled = false;// カード読込　ボタン
            btnViewCls.Enabled = false;// 画面クリア　ボタン
            btnDBEntry.Enabled = false;// 生データ登録　ボタン

            blnDBEnable = intDataCnt > 0;
            btnDBRead.Enabled = blnDBEnable;// データ表示　ボタン
            btnDBDelete.Enabled = false;// DB参照　ボタン

            btnPrintDefault.Enabled = false;// 標準印刷　ボタン 
            btnPrintDesktop.Enabled = false;// デスクトップ印刷　ボタン 
            btnCSVOutput.Enabled = false;// CSV出力　ボタン 

            mnuCSVOutput.Enabled = false; // マルチドキュメントメニューCSV出力　項目 Enable
            mnuPrintDefault.Enabled = false; // マルチドキュメントメニュー標準印刷　項目 Enable
            mnuPrintDesktop.Enabled = false; // マルチドキュメントメニューデスクトップ印刷　項目 Enable
            mnuRecordCheck.Enabled = false; // マルチドキュメントメニューデータ削除　項目 Enable
            mnuRecordDelete.Enabled = false; // マルチドキュメントメニューデータ削除サブメニュー　項目 Enable

            mnuExit.Enabled = true;// マルチドキュメントメニュー
            mnuView.Enabled = true;// マルチドキュメントメニュー
            mnuPort.Enabled = true;// マルチドキュメントメニュー
            mnuAbout.Enabled = true;// マルチドキュメントメニュー

            // マルチドキュメントメニュー メニュー全体
            mnuFile.Enabled = true;
            mnuEdit.Enabled = true;
            mnuConfig.Enabled = true;
            mnuHelp.Enabled = true;
        }
        /// <summary>
        /// Every element of blnFlag stays false, whatever the stage. This turns off every action
        /// button except btnDBRead, and all five output and record menus. Selection controls and
        /// top-level menus keep their current state.
        /// </summary>
        private void ControlEnable_ComPortSetting()
        {
            bool[] blnFlag = new bool[3];

            btnCardRead.Enabled = blnFlag[0];
            btnViewCls.Enabled = blnFlag[0];
            btnDBEntry.Enabled = blnFlag[0];
            btnDBDelete.Enabled = blnFlag[0];
            btnPrintDefault.Enabled = blnFlag[0];
            btnPrintDesktop.Enabled = blnFlag[0];
            btnCSVOutput.Enabled = blnFlag[0];

            mnuCSVOutput.Enabled = blnFlag[0];
            mnuPrintDefault.Enabled = blnFlag[0];
            mnuPrintDesktop.Enabled = blnFlag[0];
            mnuRecordCheck.Enabled = blnFlag[0];
            mnuRecordDelete.Enabled = blnFlag[0];
        }
        /// <summary>
        /// May be called from a non-UI thread. In that case it re-posts itself to the UI thread
        /// with BeginInvoke and returns without waiting, so the change happens later, in message
        /// order. Index 0 drives the card read button; index 1 drives the desktop print button and
        /// menu. Exceptions while setting them are swallowed.
        /// </summary>
        private void ControlEnable_PollingConnecting(bool[] bolflag)
        {
            if(this.InvokeRequired)
            {
                this.BeginInvoke(new Action<bool[]>(ControlEnable_PollingConnecting), new object[] { bolflag });
                return;
            }
            try
            {
                if (this != null)
                {
                    btnCardRead.Enabled = bolflag[0];
                    btnPrintDesktop.Enabled = bolflag[1];
                    mnuPrintDesktop.Enabled = bolflag[1];
                }
            }
            catch { }
        }
        /// <summary>
        /// Stage 1 locks selection, all action buttons and the output, record, edit, config and
        /// help menus; mnuFile is not touched. Stage 2 is the state after a card read. Other values
        /// change nothing.
        /// </summary>
        private void ControlEnable_CardRead()
        {
            int istsflg = ClsStatusInfo.OperatingCondition;
            bool[] blnFlag = new bool[5];
            switch (istsflg)
            {
                case 1:
                    pnlGroupSelect.Enabled = false;
                    pnlCardSelect.Enabled = false;
                    _optSelectMode_0.Enabled = false;
                    _optSelectMode_1.Enabled = false;
                    btnDateStart.Enabled = false;
                    dtpDateStart.Enabled = false;
                    dtpTimeStart.Enabled = false;
                    btnDateEnd.Enabled = false;
                    dtpDateEnd.Enabled = false;
                    dtpTimeEnd.Enabled = false;

                    btnCardRead.Enabled = false;// カード読込　ボタン
                    btnViewCls.Enabled = false;// 画面クリア　ボタン
                    btnDBEntry.Enabled = false;// 生データ登録　ボタン
                    btnDBRead.Enabled = false;// データ表示　ボタン
                    btnDBDelete.Enabled = false;// DB参照　ボタン
                    btnPrintDefault.Enabled = false;// 標準印刷　ボタン 
                    btnPrintDesktop.Enabled = false;// デスクトップ印刷　ボタン 
                    btnCSVOutput.Enabled = false;// CSV出力　ボタン 

                    mnuCSVOutput.Enabled = false; // マルチドキュメントメニューCSV出力　項目 Enable
                    mnuPrintDefault.Enabled = false; // マルチドキュメントメニュー標準印刷　項目 Enable
                    mnuPrintDesktop.Enabled = false; // マルチドキュメントメニューデスクトップ印刷　項目 Enable
                    mnuRecordCheck.Enabled = false; // マルチドキュメントメニューデータ削除　項目 Enable
                    mnuRecordDelete.Enabled = false; // マルチドキュメントメニューデータ削除サブメニュー　項目 Enable

                    mnuEdit.Enabled = false;// マルチドキュメントメニュー
                    mnuConfig.Enabled = false;// マルチドキュメントメニュー
                    mnuHelp.Enabled = false;// マルチドキュメントメニュー
                    break;
                case 2:
                    // blnFlag[0] is never set, so controls bound to it stay off. [1] is always
                    // true, [2] means the grid has rows, [3] adds the printer flag, and [4] means
                    // TBL_ETC_DATA has rows. For example, 10 grid rows, no printer and an empty
                    // database turn on clear, entry, standard print and CSV. Desktop print, data
                    // display, card read, delete and both record menus stay off.
                    ClsGlobal.clsMainDB.GetDataTableDataCount(ClsOleDataBase.EN_TableName.TBL_ETC_DATA, out int intDataCnt);
                    blnFlag[1] = true;
                    blnFlag[2] = dataGridView1.Rows.Count > 0;
                    blnFlag[3] = blnFlag[2] && ClsStatusInfo.PrnConnectFlag;
                    blnFlag[4] = intDataCnt > 0;

                    pnlGroupSelect.Enabled = blnFlag[1];
                    pnlCardSelect.Enabled = blnFlag[1];
                    _optSelectMode_0.Enabled = blnFlag[1];
                    _optSelectMode_1.Enabled = blnFlag[1];
                    btnDateStart.Enabled = blnFlag[1];
                    dtpDateStart.Enabled = blnFlag[1];
                    dtpTimeStart.Enabled = blnFlag[1];
                    btnDateEnd.Enabled = blnFlag[1];
                    dtpDateEnd.Enabled = blnFlag[1];
                    dtpTimeEnd.Enabled = blnFlag[1];

                    btnCardRead.Enabled = blnFlag[0];
                    btnViewCls.Enabled = blnFlag[2];
                    btnDBEntry.Enabled = blnFlag[2];
                    btnDBRead.Enabled = blnFlag[4];
                    btnDBDelete.Enabled = blnFlag[0];
                    btnPrintDefault.Enabled = blnFlag[2];
                    btnPrintDesktop.Enabled = blnFlag[3];
                    btnCSVOutput.Enabled = blnFlag[2];

                    mnuCSVOutput.Enabled = blnFlag[2];
                    mnuPrintDefault.Enabled = blnFlag[2];
                    mnuPrintDesktop.Enabled = blnFlag[3];
                    mnuRecordCheck.Enabled = blnFlag[0]; // マルチドキュメントメニューデータ削除　項目 Enable
                    mnuRecordDelete.Enabled = blnFlag[0]; // マルチドキュメントメニュー

                    mnuEdit.Enabled = blnFlag[1];// マルチドキュメントメニュー
                    mnuConfig.Enabled = blnFlag[1];// マルチドキュメントメニュー
                    mnuHelp.Enabled = blnFlag[1];// マルチドキュメントメニュー
                    break;
            }
        }
        /// <summary>
        /// For screen clear, stage 1 turns off all action buttons and the output and record menus.
        /// Stage 2 keeps them all off except data display, which is on when TBL_ETC_DATA has rows.
        /// Selection controls and top-level menus are not touched.
        /// </summary>
        private void ControlEnable_ScreenClear()
        {
            int istsflg = ClsStatusInfo.OperatingCondition;
            bool[] blnFlag = new bool[3];
            switch (istsflg)
            {
                case 1:
                    btnCardRead.Enabled = false;// カード読込　ボタン
                    btnViewCls.Enabled = false;// 画面クリア　ボタン
                    btnDBEntry.Enabled = false;// 生データ登録　ボタン
                    btnDBRead.Enabled = false;// データ表示　ボタン
                    btnDBDelete.Enabled = false;// DB参照　ボタン
                    btnPrintDefault.Enabled = false;// 標準印刷　ボタン 
                    btnPrintDesktop.Enabled = false;// デスクトップ印刷　ボタン 
                    btnCSVOutput.Enabled = false;// CSV出力　ボタン 

                    mnuCSVOutput.Enabled = false; // マルチドキュメントメニューCSV出力　項目 Enable
                    mnuPrintDefault.Enabled = false; // マルチドキュメントメニュー標準印刷　項目 Enable
                    mnuPrintDesktop.Enabled = false; // マルチドキュメントメニューデスクトップ印刷　項目 Enable
                    mnuRecordCheck.Enabled = false; // マルチドキュメントメニューデータ削除　項目 Enable
                    mnuRecordDelete.Enabled = false; // マルチドキュメントメニューデータ削除サブメニュー　項目 Enable
                    break;
                case 2:
                    ClsGlobal.clsMainDB.GetDataTableDataCount(ClsOleDataBase.EN_TableName.TBL_ETC_DATA, out int intDataCnt);
                    blnFlag[1] = true;
                    blnFlag[2] = intDataCnt > 0;

                    btnCardRead.Enabled = blnFlag[0];
                    btnViewCls.Enabled = blnFlag[0];
                    btnDBEntry.Enabled = blnFlag[0];
                    btnDBRead.Enabled = blnFlag[2];
                    btnDBDelete.Enabled = blnFlag[0];
                    btnPrintDefault.Enabled = blnFlag[0];
                    btnPrintDesktop.Enabled = blnFlag[0];
                    btnCSVOutput.Enabled = blnFlag[0];

                    mnuCSVOutput.Enabled = blnFlag[0];
                    mnuPrintDefault.Enabled = blnFlag[0];
                    mnuPrintDesktop.Enabled = blnFlag[0];
                    mnuRecordCheck.Enabled = blnFlag[0];
                    mnuRecordDelete.Enabled = blnFlag[0];
                    break;
            }
        }
        /// <summary>
        /// Database entry follows the screen clear rules, except that neither stage touches
        /// mnuRecordCheck or mnuRecordDelete.
        /// </summary>
        private void ControlEnable_DbEntry()
        {
            int istsflg = ClsStatusInfo.OperatingCondition;
            bool[] blnFlag = new bool[3];
            switch (istsflg)
            {
                case 1:
                    btnCardRead.Enabled = false;// カード読込　ボタン
                    btnViewCls.Enabled = false;// 画面クリア　ボタン
                    btnDBEntry.Enabled = false;// 生データ登録　ボタン
                    btnDBRead.Enabled = false;// データ表示　ボタン
                    btnDBDelete.Enabled = false;// DB参照　ボタン
                    btnPrintDefault.Enabled = false;// 標準印刷　ボタン 
                    btnPrintDesktop.Enabled = false;// デスクトップ印刷　ボタン 
                    btnCSVOutput.Enabled = false;// CSV出力　ボタン 

                    mnuCSVOutput.Enabled = false; // マルチドキュメントメニューCSV出力　項目 Enable
                    mnuPrintDefault.Enabled = false; // マルチドキュメントメニュー標準印刷　項目 Enable
                    mnuPrintDesktop.Enabled = false; // マルチドキュメントメニューデスクトップ印刷　項目 Enable
                    break;
                case 2:
                    ClsGlobal.clsMainDB.GetDataTableDataCount(ClsOleDataBase.EN_TableName.TBL_ETC_DATA, out int intDataCnt);
                    blnFlag[1] = true;
                    blnFlag[2] = intDataCnt > 0;

                    btnCardRead.Enabled = blnFlag[0];
                    btnViewCls.Enabled = blnFlag[0];
                    btnDBEntry.Enabled = blnFlag[0];
                    btnDBRead.Enabled = blnFlag[2];
                    btnDBDelete.Enabled = blnFlag[0];
                    btnPrintDefault.Enabled = blnFlag[0];
                    btnPrintDesktop.Enabled = blnFlag[0];
                    btnCSVOutput.Enabled = blnFlag[0];

                    mnuCSVOutput.Enabled = blnFlag[0];
                    mnuPrintDefault.Enabled = blnFlag[0];
                    mnuPrintDesktop.Enabled = blnFlag[0];
                    break;
            }
        }
        /// <summary>
        /// Stage 2 is the state after a database read. With grid rows, delete, standard print and
        /// CSV turn on, and desktop print also needs the printer flag. Card read, clear, entry and
        /// mnuRecordDelete stay off.
        /// </summary>
        private void ControlEnable_DbRead()
        {
            int istsflg = ClsStatusInfo.OperatingCondition;
            bool[] blnFlag = new bool[7];
            switch (istsflg)
            {
                case 1:
                    pnlGroupSelect.Enabled = false;
                    pnlCardSelect.Enabled = false;
                    _optSelectMode_0.Enabled = false;
                    _optSelectMode_1.Enabled = false;
                    btnDateStart.Enabled = false;
                    dtpDateStart.Enabled = false;
                    dtpTimeStart.Enabled = false;
                    btnDateEnd.Enabled = false;
                    dtpDateEnd.Enabled = false;
                    dtpTimeEnd.Enabled = false;

                    btnCardRead.Enabled = false;// カード読込　ボタン
                    btnViewCls.Enabled = false;// 画面クリア　ボタン
                    btnDBEntry.Enabled = false;// 生データ登録　ボタン
                    btnDBRead.Enabled = false;// データ表示　ボタン
                    btnDBDelete.Enabled = false;// DB参照　ボタン
                    btnPrintDefault.Enabled = false;// 標準印刷　ボタン 
                    btnPrintDesktop.Enabled = false;// デスクトップ印刷　ボタン 
                    btnCSVOutput.Enabled = false;// CSV出力　ボタン 

                    mnuCSVOutput.Enabled = false; // マルチドキュメントメニューCSV出力　項目 Enable
                    mnuPrintDefault.Enabled = false; // マルチドキュメントメニュー標準印刷　項目 Enable
                    mnuPrintDesktop.Enabled = false; // マルチドキュメントメニューデスクトップ印刷　項目 Enable
                    mnuRecordCheck.Enabled = false; // マルチドキュメントメニューデータ削除　項目 Enable
                    mnuRecordDelete.Enabled = false; // マルチドキュメントメニューデータ削除サブメニュー　項目 Enable

                    mnuEdit.Enabled = false;// マルチドキュメントメニュー
                    mnuConfig.Enabled = false;// マルチドキュメントメニュー
                    mnuHelp.Enabled = false;// マルチドキュメントメニュー
                    break;
                case 2:
                    ClsGlobal.clsMainDB.GetDataTableDataCount(ClsOleDataBase.EN_TableName.TBL_ETC_DATA, out int intDataCnt);
                    blnFlag[1] = true;
                    blnFlag[2] = dataGridView1.Rows.Count > 0;
                    blnFlag[3] = blnFlag[2] && ClsStatusInfo.PrnConnectFlag;
                    blnFlag[4] = intDataCnt > 0;
                    // mnuRecordCheck follows [5], which needs grid rows and CheckZero true. For
                    // example, 5 rows with CheckZero false leave it off.
                    blnFlag[5] = blnFlag[2] && ClsGlobal.clsCardNumberInpInfo.CheckZero;//データ削除の活性化
                    blnFlag[6] = blnFlag[2] && !ClsGlobal.clsCardNumberInpInfo.CheckZero;//データ削除の活性化

                    pnlGroupSelect.Enabled = blnFlag[1];
                    pnlCardSelect.Enabled = blnFlag[1];
                    _optSelectMode_0.Enabled = blnFlag[1];
                    _optSelectMode_1.Enabled = blnFlag[1];
                    btnDateStart.Enabled = blnFlag[1];
                    dtpDateStart.Enabled = blnFlag[1];
                    dtpTimeStart.Enabled = blnFlag[1];
                    btnDateEnd.Enabled = blnFlag[1];
                    dtpDateEnd.Enabled = blnFlag[1];
                    dtpTimeEnd.Enabled = blnFlag[1];

                    btnCardRead.Enabled = blnFlag[0];
                    btnViewCls.Enabled = blnFlag[0];
                    btnDBEntry.Enabled = blnFlag[0];
                    btnDBRead.Enabled = blnFlag[4];
                    btnDBDelete.Enabled = blnFlag[2];
                    btnPrintDefault.Enabled = blnFlag[2];
                    btnPrintDesktop.Enabled = blnFlag[3];
                    btnCSVOutput.Enabled = blnFlag[2];

                    mnuCSVOutput.Enabled = blnFlag[2];
                    mnuPrintDefault.Enabled = blnFlag[2];
                    mnuPrintDesktop.Enabled = blnFlag[3];
                    mnuRecordCheck.Enabled = blnFlag[5]; // マルチドキュメントメニューデータ削除　項目 Enable
                    mnuRecordDelete.Enabled = blnFlag[0]; // マルチドキュメントメニュー

                    mnuEdit.Enabled = blnFlag[1];// マルチドキュメントメニュー
                    mnuConfig.Enabled = blnFlag[1];// マルチドキュメントメニュー
                    mnuHelp.Enabled = blnFlag[1];// マルチドキュメントメニュー
                    break;
            }
        }
        /// <summary>
        /// Stage 1 disables data display, delete, print, CSV and the output, record, edit, config
        /// and help menus. Card read, clear, entry and the selection controls are left unchanged.
        /// In stage 2 the two record menus exclude each other. With grid rows, mnuRecordCheck is on
        /// when CheckZero is true and mnuRecordDelete when it is false; with no rows both are off.
        /// </summary>
        private void ControlEnable_DbDelete()
        {
            int istsflg = ClsStatusInfo.OperatingCondition;
            bool[] blnFlag = new bool[7];
            switch (istsflg)
            {
                case 1:
                    btnDBRead.Enabled = false;// データ表示　ボタン
                    btnDBDelete.Enabled = false;// DB参照　ボタン
                    btnPrintDefault.Enabled = false;// 標準印刷　ボタン 
                    btnPrintDesktop.Enabled = false;// デスクトップ印刷　ボタン 
                    btnCSVOutput.Enabled = false;// CSV出力　ボタン 

                    mnuCSVOutput.Enabled = false; // マルチドキュメントメニューCSV出力　項目 Enable
                    mnuPrintDefault.Enabled = false; // マルチドキュメントメニュー標準印刷　項目 Enable
                    mnuPrintDesktop.Enabled = false; // マルチドキュメントメニューデスクトップ印刷　項目 Enable
                    mnuRecordCheck.Enabled = false; // マルチドキュメントメニューデータ削除　項目 Enable
                    mnuRecordDelete.Enabled = false; // マルチドキュメントメニューデータ削除サブメニュー　項目 Enable

                    mnuEdit.Enabled = false;// マルチドキュメントメニュー
                    mnuConfig.Enabled = false;// マルチドキュメントメニュー
                    mnuHelp.Enabled = false;// マルチドキュメントメニュー
                    break;
                case 2:
                    ClsGlobal.clsMainDB.GetDataTableDataCount(ClsOleDataBase.EN_TableName.TBL_ETC_DATA, out int intDataCnt);
                    blnFlag[1] = true;
                    blnFlag[2] = dataGridView1.Rows.Count > 0;
                    blnFlag[3] = blnFlag[2] && ClsStatusInfo.PrnConnectFlag;
                    blnFlag[4] = intDataCnt > 0;
                    blnFlag[5] = blnFlag[2] && ClsGlobal.clsCardNumberInpInfo.CheckZero;//データ削除の活性化
                    blnFlag[6] = blnFlag[2] && !ClsGlobal.clsCardNumberInpInfo.CheckZero;//データ削除の活性化

                    btnDBRead.Enabled = blnFlag[4];
                    btnDBDelete.Enabled = blnFlag[2];
                    btnPrintDefault.Enabled = blnFlag[2];
                    btnPrintDesktop.Enabled = blnFlag[3];
                    btnCSVOutput.Enabled = blnFlag[2];

                    mnuCSVOutput.Enabled = blnFlag[2];
                    mnuPrintDefault.Enabled = blnFlag[2];
                    mnuPrintDesktop.Enabled = blnFlag[3];
                    mnuRecordCheck.Enabled = blnFlag[5]; // マルチドキュメントメニューデータ削除　項目 Enable
                    mnuRecordDelete.Enabled = blnFlag[6]; // マルチドキュメントメニュー
                    mnuEdit.Enabled = blnFlag[1];// マルチドキュメントメニュー
                    mnuConfig.Enabled = blnFlag[1];// マルチドキュメントメニュー
                    mnuHelp.Enabled = blnFlag[1];// マルチドキュメントメニュー
                    break;
            }
        }
        /// <summary>
        /// Shared by standard printing, desktop printing and CSV output. Stage 1 locks everything
        /// except mnuFile. Stage 2 restores the buttons that belong to the view named by the grid
        /// Tag.
        /// </summary>
        private void ControlEnable_StandardPrinting()
        {
            // 標準印刷（デスクトップ印刷・CSV出力も同じ）
            int istsflg = ClsStatusInfo.OperatingCondition;
            bool[] blnFlag = new bool[7];
            switch (istsflg)
            {
                case 1:
                    pnlGroupSelect.Enabled = false;
                    pnlCardSelect.Enabled = false;
                    _optSelectMode_0.Enabled = false;
                    _optSelectMode_1.Enabled = false;
                    btnDateStart.Enabled = false;
                    dtpDateStart.Enabled = false;
                    dtpTimeStart.Enabled = false;
                    btnDateEnd.Enabled = false;
                    dtpDateEnd.Enabled = false;
                    dtpTimeEnd.Enabled = false;

                    btnCardRead.Enabled = false;// カード読込　ボタン
                    btnViewCls.Enabled = false;// 画面クリア　ボタン
                    btnDBEntry.Enabled = false;// 生データ登録　ボタン
                    btnDBRead.Enabled = false;// データ表示　ボタン
                    btnDBDelete.Enabled = false;// DB参照　ボタン
                    btnPrintDefault.Enabled = false;// 標準印刷　ボタン 
                    btnPrintDesktop.Enabled = false;// デスクトップ印刷　ボタン 
                    btnCSVOutput.Enabled = false;// CSV出力　ボタン 

                    mnuCSVOutput.Enabled = false; // マルチドキュメントメニューCSV出力　項目 Enable
                    mnuPrintDefault.Enabled = false; // マルチドキュメントメニュー標準印刷　項目 Enable
                    mnuPrintDesktop.Enabled = false; // マルチドキュメントメニューデスクトップ印刷　項目 Enable
                    mnuRecordCheck.Enabled = false; // マルチドキュメントメニューデータ削除　項目 Enable
                    mnuRecordDelete.Enabled = false; // マルチドキュメントメニューデータ削除サブメニュー　項目 Enable

                    mnuEdit.Enabled = false;// マルチドキュメントメニュー
                    mnuConfig.Enabled = false;// マルチドキュメントメニュー
                    mnuHelp.Enabled = false;// マルチドキュメントメニュー
                    break;
                case 2:
                    ClsGlobal.clsMainDB.GetDataTableDataCount(ClsOleDataBase.EN_TableName.TBL_ETC_DATA, out int intDataCnt);
                    blnFlag[1] = true;
                    blnFlag[2] = dataGridView1.Rows.Count > 0;
                    blnFlag[3] = blnFlag[2] && ClsStatusInfo.PrnConnectFlag;
                    blnFlag[4] = intDataCnt > 0;
                    // 表示中の利用履歴に合わせて戻す（カード読込み：画面クリア・DB登録、DB読込み：DB削除・重複レコード表示）
                    blnFlag[5] = blnFlag[2] && dataGridView1.Tag.Equals("カード読込み");
                    blnFlag[6] = blnFlag[2] && dataGridView1.Tag.Equals("DB読込み");

                    pnlGroupSelect.Enabled = blnFlag[1];
                    pnlCardSelect.Enabled = blnFlag[1];
                    _optSelectMode_0.Enabled = blnFlag[1];
                    _optSelectMode_1.Enabled = blnFlag[1];
                    btnDateStart.Enabled = blnFlag[1];
                    dtpDateStart.Enabled = blnFlag[1];
                    dtpTimeStart.Enabled = blnFlag[1];
                    btnDateEnd.Enabled = blnFlag[1];
                    dtpDateEnd.Enabled = blnFlag[1];
                    dtpTimeEnd.Enabled = blnFlag[1];

                    btnCardRead.Enabled = blnFlag[0];
                    btnViewCls.Enabled = blnFlag[5];
                    btnDBEntry.Enabled = blnFlag[5];
                    btnDBRead.Enabled = blnFlag[4];
                    btnDBDelete.Enabled = blnFlag[6];
                    btnPrintDefault.Enabled = blnFlag[2];
                    btnPrintDesktop.Enabled = blnFlag[3];
                    btnCSVOutput.Enabled = blnFlag[2];

                    mnuCSVOutput.Enabled = blnFlag[2];
                    mnuPrintDefault.Enabled = blnFlag[2];
                    mnuPrintDesktop.Enabled = blnFlag[3];
                    // mnuRecordCheck needs a database view, grid rows and CheckZero together.
                    mnuRecordCheck.Enabled = blnFlag[6] && ClsGlobal.clsCardNumberInpInfo.CheckZero; // マルチドキュメントメニューデータ削除　項目 Enable
                    mnuRecordDelete.Enabled = blnFlag[0]; // マルチドキュメントメニュー

                    mnuEdit.Enabled = blnFlag[1];// マルチドキュメントメニュー
                    mnuConfig.Enabled = blnFlag[1];// マルチドキュメントメニュー
                    mnuHelp.Enabled = blnFlag[1];// マルチドキュメントメニュー
                    break;
            }
        }
        private void ControlEnable_DesktopPrinting()
        {
            // デスクトップ印刷（標準印刷と同じ）
            ControlEnable_StandardPrinting();
        }
        private void ControlEnable_CsvOutput()
        {
            // CSV出力（標準印刷と同じ）
            ControlEnable_StandardPrinting();
        }
        /// <summary>
        /// Stage 1 locks card and date selection, delete, print, CSV and the output and record
        /// menus. pnlGroupSelect and the card read, clear, entry and data display buttons are left
        /// unchanged. Stage 2 unlocks card and date selection only when the grid is empty, and
        /// turns on mnuRecordDelete only when it has rows. For example, 3 duplicate rows keep
        /// selection locked and leave mnuRecordDelete as the only enabled record menu.
        /// </summary>
        private void ControlEnable_DuplicateRecordDisplay()
        {
            int istsflg = ClsStatusInfo.OperatingCondition;
            bool[] blnFlag = new bool[4];
            switch (istsflg)
            {
                case 1:
                    pnlCardSelect.Enabled = false;
                    _optSelectMode_0.Enabled = false;
                    _optSelectMode_1.Enabled = false;
                    btnDateStart.Enabled = false;
                    dtpDateStart.Enabled = false;
                    dtpTimeStart.Enabled = false;
                    btnDateEnd.Enabled = false;
                    dtpDateEnd.Enabled = false;
                    dtpTimeEnd.Enabled = false;

                    btnDBDelete.Enabled = false;// DB参照　ボタン
                    btnPrintDefault.Enabled = false;// 標準印刷　ボタン 
                    btnPrintDesktop.Enabled = false;// デスクトップ印刷　ボタン 
                    btnCSVOutput.Enabled = false;// CSV出力　ボタン 

                    mnuCSVOutput.Enabled = false; // マルチドキュメントメニューCSV出力　項目 Enable
                    mnuPrintDefault.Enabled = false; // マルチドキュメントメニュー標準印刷　項目 Enable
                    mnuPrintDesktop.Enabled = false; // マルチドキュメントメニューデスクトップ印刷　項目 Enable
                    mnuRecordCheck.Enabled = false; // マルチドキュメントメニューデータ削除　項目 Enable
                    mnuRecordDelete.Enabled = false; // マルチドキュメントメニューデータ削除サブメニュー　項目 Enable
                    break;
                case 2:
                    blnFlag[1] = true;
                    blnFlag[2] = dataGridView1.Rows.Count > 0;
                    blnFlag[3] = !blnFlag[2];

                    pnlCardSelect.Enabled = blnFlag[3];
                    _optSelectMode_0.Enabled = blnFlag[3];
                    _optSelectMode_1.Enabled = blnFlag[3];
                    btnDateStart.Enabled = blnFlag[3];
                    dtpDateStart.Enabled = blnFlag[3];
                    dtpTimeStart.Enabled = blnFlag[3];
                    btnDateEnd.Enabled = blnFlag[3];
                    dtpDateEnd.Enabled = blnFlag[3];
                    dtpTimeEnd.Enabled = blnFlag[3];

                    btnDBDelete.Enabled = blnFlag[0];
                    btnPrintDefault.Enabled = blnFlag[0];
                    btnPrintDesktop.Enabled = blnFlag[0];
                    btnCSVOutput.Enabled = blnFlag[0];

                    mnuCSVOutput.Enabled = blnFlag[0];
                    mnuPrintDefault.Enabled = blnFlag[0];
                    mnuPrintDesktop.Enabled = blnFlag[0];
                    mnuRecordCheck.Enabled = blnFlag[0];
                    mnuRecordDelete.Enabled = blnFlag[2];
                    break;
            }
        }
        /// <summary>
        /// Stage 1 locks group, card and date selection, the data display button and
        /// mnuRecordDelete. Stage 2 always turns group selection back on. Card and date selection
        /// come on only when the grid is empty, mnuRecordDelete only when it has rows, and data
        /// display when TBL_ETC_DATA has rows.
        /// </summary>
        private void ControlEnable_DuplicateRecordRemove()
        {
            int istsflg = ClsStatusInfo.OperatingCondition;
            bool[] blnFlag = new bool[5];
            switch (istsflg)
            {
                case 1:
                    pnlGroupSelect.Enabled = false;
                    pnlCardSelect.Enabled = false;
                    _optSelectMode_0.Enabled = false;
                    _optSelectMode_1.Enabled = false;
                    btnDateStart.Enabled = false;
                    dtpDateStart.Enabled = false;
                    dtpTimeEnd.Enabled = false;
                    btnDateEnd.Enabled = false;
                    dtpDateEnd.Enabled = false;
                    dtpTimeStart.Enabled = false;

                    btnDBRead.Enabled = false;
                    mnuRecordDelete.Enabled = false;
                    break;
                case 2:
                    ClsGlobal.clsMainDB.GetDataTableDataCount(ClsOleDataBase.EN_TableName.TBL_ETC_DATA, out int intDataCnt);
                    blnFlag[1] = true;
                    blnFlag[2] = dataGridView1.Rows.Count > 0;
                    blnFlag[3] = !blnFlag[2];
                    blnFlag[4] = intDataCnt > 0;

                    pnlGroupSelect.Enabled = blnFlag[1]; 
                    pnlCardSelect.Enabled = blnFlag[3];
                    _optSelectMode_0.Enabled = blnFlag[3];
                    _optSelectMode_1.Enabled = blnFlag[3];
                    btnDateStart.Enabled = blnFlag[3];
                    dtpDateStart.Enabled = blnFlag[3];
                    dtpTimeEnd.Enabled = blnFlag[3];
                    btnDateEnd.Enabled = blnFlag[3];
                    dtpDateEnd.Enabled = blnFlag[3];
                    dtpTimeStart.Enabled = blnFlag[3];

                    btnDBRead.Enabled = blnFlag[4];
                    mnuRecordDelete.Enabled = blnFlag[2];
                    break;
            }
        }
        /// <summary>
        /// Each tick starts a poll only while EnqPollingFlag is set. StartPollingENQ also skips the
        /// tick if a poll is still running.
        /// </summary>
        private void _tmrPolling_Tick(object sender, EventArgs e)
        {
            if(ClsGlobal.EnqPollingFlag) StartPollingENQ();
        }
        /// <summary>
        /// Starting sets EnqPollingFlag, polls once at once, waits 100 ms without blocking, then
        /// starts the timer. Because the method is async void, callers continue past the start
        /// branch at its first await. Stopping clears the flag and stops the timer. It then blocks
        /// the calling thread in 100 ms steps until EnqPoringStatus shows no poll in flight.
        /// </summary>
        private async void PollingStartEnd(bool bolflag)
        {
            if (bolflag)
            {
                ClsGlobal.EnqPollingFlag = true;
                StartPollingENQ();
                await System.Threading.Tasks.Task.Delay(100);
                _tmrPolling.Start();
            }
            else
            {
                ClsGlobal.EnqPollingFlag = false;
                _tmrPolling.Stop();
                while (ClsGlobal.EnqPoringStatus) System.Threading.Tasks.Task.Delay(100).Wait();

                // The extra 250 ms wait and DoEvents run after the in-flight poll has ended. They
                // let already queued messages, such as BeginInvoke calls from
                // ControlEnable_PollingConnecting, be processed before the caller continues.
                System.Threading.Tasks.Task.Delay(250).Wait();
                Application.DoEvents();
            }
        }
        private async void StartPollingENQ()
        {
            // Returns when polling is off or a poll is already marked as running, so a tick that
            // arrives during a slow poll is dropped rather than stacked.
            if (!ClsGlobal.EnqPollingFlag || ClsGlobal.EnqPoringStatus) return;
            ClsGlobal.EnqPoringStatus = true;
            // PollingENQ runs on a thread-pool thread. ConfigureAwait(false) lets the line that
            // clears EnqPoringStatus run there too, without needing the UI thread. The stop branch
            // of PollingStartEnd blocks the UI thread while it waits for that flag, so a
            // continuation posted back to the UI thread would not run during the wait.
            await System.Threading.Tasks.Task.Run(() => { PollingENQ(); }).ConfigureAwait(false);
            ClsGlobal.EnqPoringStatus = false;
        }
    }
}
