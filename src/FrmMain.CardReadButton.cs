/*
 * Handles the card-read button by running an ETC card read and showing its result in the
 * usage-history grid. It first checks that no operation is running and that the read input is
 * valid, then locks the buttons, stops polling, clears the grid and the TBL_ETC_TEMP table, and
 * copies the screen's input settings into ClsGlobal. The card is read on a worker thread; its
 * records are written to TBL_ETC_TEMP, which is then read back to fill the grid, row count and fee
 * total. Finally it restores buttons and cursors, shows an outcome message, restarts polling and
 * resets OperatingCondition to 0.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace ETCPRO6
{

    #region 画面

    /// <summary>
    /// ＥＴＣ情報読込取得印刷システム ＲＥＣＥＩＰＴ ＲＯ
    /// ClassName：frmMain
    /// ＦｏｒｍＩｄ： FrmMain
    /// <para>システムのメインフォームです。</para>   
    /// <para>作成: 2020.09.20</para>
    /// </summary>
    public partial class FrmMain : Form, IPopUpMsgBox
    {
        #region 列挙型の宣言

        public enum EN_DispEnableType
        {
            InitialDisplay, ComPortSetting, PollingConnecting, CardRead, ScreenClear, DbEntry, DbRead, DbDelete,
            StandardPrinting, DesktopPrinting, CsvOutput, DuplicateRecordDisplay, DuplicateRecordRemove
        }

        public enum EN_SoftType
        {
            ETC,
            Normal,
            Bouei,
            Futansha3,
            /// <summary>
            /// DTSLibrary has the same underlying value as ETC, so the two members compare equal.
            /// </summary>
            DTSLibrary = ETC
        }

        private enum PopUpCopyType
        {
            Count,
            Sum
        }
        #endregion
        #region メソッド
        #region ボタンイベント

        /// <summary>
        /// カード読込ボタン カスタマイズ用処理
        /// </summary>
        private async void CardReadBtnCustomDefineFunc()
        {
            bool blnRetc;
            DataTable dataTable = new DataTable();
            int irec;

            // A positive OperatingCondition means another operation is active, so the read is
            // skipped.
            if (ClsStatusInfo.OperatingCondition > 0)
            {
                return;
            }

            if (!GetInpDataCardRead())
            {
                return;
            }

            ButtonEnableSetting(EN_DispEnableType.CardRead, 1);

            Cursor = Cursors.WaitCursor;
            dataGridView1.Cursor = Cursors.WaitCursor;
            btnExit.Cursor = Cursors.AppStarting;

            Refresh();

            // Polling is stopped for the whole read and restarted near the end whether or not the
            // read succeeded.
            PollingStartEnd(false);

            ButtonEnableSetting(EN_DispEnableType.CardRead, 1);

            gbxHFlexGrid.Text = "利用履歴";
            dataGridView1.Tag = "";

            dataGridView1.Enabled = false;
            _clsViewListData.SetDataView(dataGridView1, ClsViewListData.EN_ReadMode.Init);
            _clsViewListData.SetDataTable(null, ClsViewListData.EN_ReadMode.Init);
            dataGridView1.Enabled = true;

            RirekiKensuuDisplay(null);
            TotalFeeDisplay(null);

            Refresh();

            // The read is given copies of the current group, card number and condition inputs
            // through ClsGlobal.
            ClsGlobal.clsGropNameInpInfo.Copy(_clsGropNameInpInfo);
            ClsGlobal.clsCardNumberInpInfo.Copy(_clsCardNumberInpInfo);
            ClsGlobal.clsCondSelectInpInfo.Copy(_clsCondSelectInpInfo);

            // TBL_ETC_TEMP is emptied first so that the grid shows only records from this read.
            ClsGlobal.clsMainDB.DataTableDataDelete(ClsOleDataBase.EN_TableName.TBL_ETC_TEMP, "");

            List<DataLD> lstDataLDs = new List<DataLD>();


            StatusBarProgressSetMaxValue(100);
            StatusBarProgressValue(0);
            StatusBarProgressVisibled(true, "");

            CardStatusDisplay(ClsMessage.EN_CardStatus.ReadingCard);

            // The card read runs off the UI thread. The lambda captures lstDataLDs, so the records
            // the read puts into it are visible here after the await.
            blnRetc = await Task.Run(() => EtcCardRead(ref lstDataLDs));

            Activate();

            // Setting TopMost on and then off brings the form in front of other windows without
            // keeping it on top.
            TopMost = true;
            TopMost = false;

            if (blnRetc)
            {
                // If writing the records fails, the temporary table is emptied again, so the
                // reload below shows no rows from this read.
                if (!EtcCardDataWrite(lstDataLDs))
                {
                    ClsGlobal.clsMainDB.DataTableDataDelete(ClsOleDataBase.EN_TableName.TBL_ETC_TEMP, "");
                }
            }

            // The table is reloaded even after a failed read, so the grid is refreshed in either
            // case.
            ClsGlobal.clsMainDB.GetDataTableDataRead(ClsOleDataBase.EN_TableName.TBL_ETC_TEMP, out dataTable);
            _clsViewListData.SetDataTable(dataTable, ClsViewListData.EN_ReadMode.Card);
            _clsViewListData.SetDataView(dataGridView1, ClsViewListData.EN_ReadMode.Card);

            int? count = dataTable?.Rows?.Count;

            int? totalFeeAll = null;
            // The total stays null after a failed read. Only fee cells that end in 円 are summed,
            // so "850円" adds 850 and a cell whose number won't parse adds 0.
            if (blnRetc)
            {
                totalFeeAll = 0;
                foreach (string wk in dataTable.Rows.Cast<DataRow>().Where(r => r["通行料金"].ToString().EndsWith("円")).
                                                                 Select(r => r["通行料金"].ToString().TrimEnd('円')))
                {
                    totalFeeAll += int.TryParse(wk, out irec) ? irec : 0;
                }
            }

            // Counts the rows whose 選択 cell holds the boolean true.
            int? selectCount = dataTable.Rows.Cast<DataRow>().Where(r => r["選択"].Equals(true))?.Count();

            // The row count, fee total and selected count are taken before the table is cleared
            // and disposed.
            dataTable?.Clear();
            dataTable?.Dispose();

            RirekiKensuuDisplay(count);
            TotalFeeDisplay(totalFeeAll);

            MdbFileSizeCheck();

            // Phase 2 restores the buttons that phase 1 locked at the start of the read.
            ButtonEnableSetting(EN_DispEnableType.CardRead, 2);

            Cursor = Cursors.Default;
            dataGridView1.Cursor = Cursors.Default;
            btnExit.Cursor = Cursors.Default;

            Refresh();
            ClsMessage.StMsgBoxItem msgItemCardReaderr;
            if (blnRetc)
            {
                gbxHFlexGrid.Text = "利用履歴";
                dataGridView1.Tag = "";

                CardStatusDisplay(ClsMessage.EN_CardStatus.CardOK);

                if (count == 0)
                {
                    msgItemCardReaderr = ClsMessage.GetMsgItem(ClsMessage.EN_MessageType.NoCorrespondingData);

                    DispMessage(msgItemCardReaderr);
                }
                else
                {
                    // When rows were read but none is selected, a message naming the card number
                    // is shown. Both branches set the same caption and tag.
                    if (selectCount is 0 || selectCount == null)
                    {
                        msgItemCardReaderr = ClsMessage.GetMsgItem(ClsMessage.EN_MessageType.CardReading2, ClsGlobal.clsCardNumberInpInfo.strCardNumber);

                        DispMessage(msgItemCardReaderr);

                        gbxHFlexGrid.Text = "利用履歴(ETCカード)";
                        dataGridView1.Tag = "カード読込み";

                    }
                    else
                    {
                        gbxHFlexGrid.Text = "利用履歴(ETCカード)";
                        dataGridView1.Tag = "カード読込み";
                    }
                }

                dataGridView1.Focus();
            }
            else
            {
                gbxHFlexGrid.Text = "利用履歴";
                dataGridView1.Tag = "";

                // A failed read shows an error message and moves focus back to the read button.
                msgItemCardReaderr = ClsMessage.GetMsgItem(ClsMessage.EN_MessageType.CardReading3);
                DispMessage(msgItemCardReaderr);

                btnCardRead.Focus();
            }

            PollingStartEnd(true);

            // Resetting the flag to 0 lets the next button press pass the check at the start of
            // this method.
            ClsStatusInfo.OperatingCondition = 0;
        }
        #endregion
        #endregion
    }
    #endregion
}
