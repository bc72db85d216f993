/*
 * Prints ETC usage statements on paper and exports them to CSV from the main form. Desktop
 * printing saves the three global input settings, opens a print dialog on the temporary or the
 * stored table depending on the grid's Tag, and restores the settings afterwards. The page methods
 * share the state in _clsPrintOutInfo: PrintOutPosition builds the slot layout once into
 * _dicMojiData (key 0 for the upper record line, key 1 for the lower line, key 2 for a group
 * subtotal), PrintOutHeaderDraw draws the header and returns the Y below it, and
 * PrintOutOneDataDraw draws one slot row at a given Y. Because the data index and the group
 * counters persist between calls, each page call continues where the previous one stopped. CSV
 * export picks the table, asks for a file, stores the folder in the INI file, then writes the CSV
 * and, for the Bouei type, an optional detail CSV.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using System.Linq;
using System.Management;
using System.Drawing.Printing;
using System.Security.Cryptography;
using System.Drawing.Text;

namespace ETCPRO6
{
    /// <summary>
    /// ＥＴＣ利用明細表印刷ソフトTOP画面
    /// </summary>
    public partial class FrmMain : Form, IPopUpMsgBox
    {
        #region "プリントアウト処理"
        /// <summary>
        /// 印刷情報をデスクトップに出力
        /// </summary>
        private void PrintOutDeskTop()
        {
            // Nothing happens while another operation holds OperatingCondition above zero.
            // CsvOutput sets it to 1 for its duration.
            if (ClsStatusInfo.OperatingCondition > 0)
            {
                return;
            }

            // Phase 1 of the desktop-printing button state. The matching call with phase 2 near
            // the end restores the buttons.
            ButtonEnableSetting(EN_DispEnableType.DesktopPrinting, 1);
            this.Cursor = Cursors.WaitCursor;
            this.dataGridView1.Cursor = Cursors.WaitCursor;
            this.btnExit.Cursor = Cursors.AppStarting;
            // The repaint makes the wait cursors visible before the modal dialog blocks the form.
            this.Refresh();

            //初期情報
            PollingStartEnd(false);

            // The phase-1 button state is applied a second time, now after polling has been
            // stopped.
            ButtonEnableSetting(EN_DispEnableType.DesktopPrinting, 1);

            //データ取得前にグローバル情報退避
            ClsGropNameInpInfo clsGropNameInpInfo = new ClsGropNameInpInfo();
            // These locals receive snapshots of the group-name, card-number and
            // condition-selection globals. The print dialog can change the globals while it runs,
            // and the snapshots are copied back once it closes.
            ClsCardNumberInpInfo clsCardNumberInpInfo = new ClsCardNumberInpInfo();
            ClsCondSelectInpInfo clsCondSelectInpInfo = new ClsCondSelectInpInfo();

            clsGropNameInpInfo.Copy(ClsGlobal.clsGropNameInpInfo);
            clsCardNumberInpInfo.Copy(ClsGlobal.clsCardNumberInpInfo);
            clsCondSelectInpInfo.Copy(ClsGlobal.clsCondSelectInpInfo);

            // The table depends on the grid Tag: "カード読込み" prints from TBL_ETC_TEMP, and any other
            // tag prints from TBL_ETC_DATA.
            FrmPrintDesktop frmPrnDesktop = null;
            //プリンタ選択画面(初期値でプリント)-----
            if (dataGridView1.Tag.Equals("カード読込み"))
            {
                frmPrnDesktop = new FrmPrintDesktop(ClsOleDataBase.EN_TableName.TBL_ETC_TEMP);
            }
            else
            {
                frmPrnDesktop = new FrmPrintDesktop(ClsOleDataBase.EN_TableName.TBL_ETC_DATA);
            }

            //印刷途中
            frmPrnDesktop.ShowDialog();
            // A form shown with ShowDialog is not disposed when it closes, so it is disposed
            // explicitly here.
            frmPrnDesktop.Dispose();

            //データ取得前にグローバル情報を戻す
            ClsGlobal.clsGropNameInpInfo.Copy(clsGropNameInpInfo);
            // This restores the global inputs to the state they had before the dialog, whatever
            // the dialog did to them.
            ClsGlobal.clsCardNumberInpInfo.Copy(clsCardNumberInpInfo);
            ClsGlobal.clsCondSelectInpInfo.Copy(clsCondSelectInpInfo);
            
            // The cursors are reset before phase 2 re-enables the buttons.
            this.Cursor = Cursors.Default;
            this.dataGridView1.Cursor = Cursors.Default;
            this.btnExit.Cursor = Cursors.Default;
            ButtonEnableSetting(EN_DispEnableType.DesktopPrinting, 2);

            //復元
            PollingStartEnd(true);

            // OperatingCondition is cleared at the end, even though this method never set it.
            ClsStatusInfo.OperatingCondition = 0;

        }
        /// <summary>
        /// プリントアウト１ページ目処理
        /// </summary>
        private void PrintOutOnePageDraw(System.Drawing.Graphics gr, float width, float height)
        {
            string strData = null;
            string strWork = null;
            // A page has 20 loop steps. Each record and each group subtotal uses one step, and
            // each step moves Y down by two text heights.
            int intPrnRow = 20;
            int intIndex = 0;

            //印刷位置初期化-----
            if (_clsPrintOutInfo._dicMojiData.Count < 1)
            {
                // The layout is computed only while the dictionary is empty, so the first call
                // builds it and later calls reuse it. The same call also sets _fltMojiHeight.
                PrintOutPosition(gr, (int)width, out _clsPrintOutInfo._fltMojiHeight, ref _clsPrintOutInfo._dicMojiData);
            }

            //ヘッダ部印刷-----
            float lngYpsi;
            // The header is drawn on every page, including an empty one. lngYpsi receives the Y
            // position below the header rule and label line.
            PrintOutHeaderDraw(gr, (int)width, _clsPrintOutInfo._intPrnOutPageNum, _clsPrintOutInfo._strPrnOutDate, out lngYpsi);

            //データがない場合の処理-----
            if (_clsPrintOutInfo._lstPrnOutKey.Count() == 0)
            {
                // With no keys, the page holds only the header and no group subtotal is printed.
                return;
            }

            System.Data.DataTable dt = null;
            //データ印刷
            for (int intFor = 0; intFor < intPrnRow; intFor++)
            {
                // The loop stops once every key has been printed. Because _intPrnOutDataIndex
                // lives in _clsPrintOutInfo, the next page call resumes at the first unprinted
                // key.
                if (_clsPrintOutInfo._intPrnOutDataIndex >= _clsPrintOutInfo._lstPrnOutKey.Count())
                {
                    break;
                }
                // One row is fetched for each key through the stored SQL. Only dt.Rows[0] is read
                // below.
                ClsGlobal.clsMainDB.GetDataTableDataOneData(ClsGlobal.clsMainDB._oleDbConnection, _clsPrintOutInfo._strPrintOutSql, _clsPrintOutInfo._lstPrnOutKey[_clsPrintOutInfo._intPrnOutDataIndex], out dt);

                #region "グループ名印刷判断"
                //グループ名印刷判断
                if (_clsPrintOutInfo._intPrnOutGroupCount < 1)
                {
                    // At the start of a group, when its count is 0, the key name is set. Data type
                    // 0 uses the fixed _strPrnOutGroupName, and any other type uses the row's
                    // グループ名.
                    _clsPrintOutInfo._strPrnOutKeyGroupName = (_clsPrintOutInfo._intPrnOutDataType == 0) ? _clsPrintOutInfo._strPrnOutGroupName : dt.Rows[0]["グループ名"].ToString();
                }

                //カード読込データ印刷-----
                if (_clsPrintOutInfo._intPrnOutDataType == 1)
                {
                    // Only data type 1 (card-read data) splits records into groups by グループ名. A
                    // change in the name closes the current group with a subtotal line.
                    strData = dt.Rows[0]["グループ名"].ToString();

                    //グループ名変更チェック-----
                    if (_clsPrintOutInfo._strPrnOutKeyGroupName != strData)
                    {
                        #region "グループ印刷"
                        int intIndex1 = 0;

                        // Group row slots in order are the name, the count with "件", and the money
                        // with "円". For example, 3 records totalling 2450 print "3件" and "2450円".
                        _clsPrintOutInfo._dicMojiData[2][intIndex1].strMoji = _clsPrintOutInfo._strPrnOutKeyGroupName;
                        intIndex1++;
                        _clsPrintOutInfo._dicMojiData[2][intIndex1].strMoji = _clsPrintOutInfo._intPrnOutGroupCount.ToString("0") + "件";
                        intIndex1++;
                        _clsPrintOutInfo._dicMojiData[2][intIndex1].strMoji = _clsPrintOutInfo._intPrnOutGroupMoney.ToString("0") + "円";
                        intIndex1++;

                        PrintOutOneDataDraw(gr, _clsPrintOutInfo._dicMojiData[2], lngYpsi);
                        #endregion "グループ印刷"

                        // A subtotal takes two text heights, the same as a record.
                        lngYpsi += _clsPrintOutInfo._fltMojiHeight * 2;

                        // The new group starts with this row's name and zeroed counters. The
                        // current record is counted after it is drawn.
                        _clsPrintOutInfo._strPrnOutKeyGroupName = strData;
                        _clsPrintOutInfo._intPrnOutGroupCount = 0;
                        _clsPrintOutInfo._intPrnOutGroupMoney = 0;
                        // The subtotal uses one of the 20 page steps. If that fills the page, the
                        // method returns below before drawing the record. Because the index was
                        // not advanced, that record opens the next page, where a count of 0 sets
                        // the key name again.
                        intFor++;
                    }

                }
                #endregion "グループ名印刷判断"

                // This return is reached only through the step taken by a subtotal on the last row
                // of a page.
                if (intFor >= intPrnRow)
                {
                    return;
                }

                //印刷処理-----
                intIndex = 0;
                // Data type 0 prints the fixed _strPrnOutCardNumber. Any other type uses the row's
                // カードNO.
                strData = (_clsPrintOutInfo._intPrnOutDataType == 0) ? _clsPrintOutInfo._strPrnOutCardNumber : dt.Rows[0]["カードNO"].ToString();
                // Upper line slots 0 to 4 take the card number, CAR_CODE, JID_IN, ITC_IN and
                // ITC_OUT, matching the five rectangles built for key 0.
                _clsPrintOutInfo._dicMojiData[0][intIndex].strMoji = strData;
                intIndex++;
                strData = dt.Rows[0]["CAR_CODE"].ToString();
                _clsPrintOutInfo._dicMojiData[0][intIndex].strMoji = strData;
                intIndex++;
                strData = dt.Rows[0]["JID_IN"].ToString();
                _clsPrintOutInfo._dicMojiData[0][intIndex].strMoji = strData;
                intIndex++;
                strData = dt.Rows[0]["ITC_IN"].ToString();
                _clsPrintOutInfo._dicMojiData[0][intIndex].strMoji = strData;
                intIndex++;
                strData = dt.Rows[0]["ITC_OUT"].ToString();
                _clsPrintOutInfo._dicMojiData[0][intIndex].strMoji = strData;
                intIndex++;
                
                // Lower line slots 0 to 6 take the date, passing time, fee, vehicle class,
                // JID_IN_NAME and the entry and exit booths, matching key 1's seven rectangles.
                intIndex = 0;
                strData = dt.Rows[0]["ご利用日"].ToString();
                _clsPrintOutInfo._dicMojiData[1][intIndex].strMoji = strData;
                intIndex++;
                strData = dt.Rows[0]["通過時間"].ToString();
                _clsPrintOutInfo._dicMojiData[1][intIndex].strMoji = strData;
                intIndex++;
                // The fee string is kept in strWork so that it can be added to the group money
                // below.
                strWork = dt.Rows[0]["通行料金"].ToString();
                _clsPrintOutInfo._dicMojiData[1][intIndex].strMoji = strWork;
                intIndex++;
                strData = dt.Rows[0]["車種"].ToString();
                _clsPrintOutInfo._dicMojiData[1][intIndex].strMoji = strData;
                intIndex++;
                strData = dt.Rows[0]["JID_IN_NAME"].ToString();
                _clsPrintOutInfo._dicMojiData[1][intIndex].strMoji = strData;
                intIndex++;
                strData = dt.Rows[0]["入口料金所"].ToString();
                _clsPrintOutInfo._dicMojiData[1][intIndex].strMoji = strData;
                intIndex++;
                strData = dt.Rows[0]["出口料金所"].ToString();
                _clsPrintOutInfo._dicMojiData[1][intIndex].strMoji = strData;
                intIndex++;

                // Only fees ending in "円" are summed. The trailing 円 is trimmed and the rest
                // parsed, so "850円" adds 850. A value that does not parse adds 0.
                if (strWork.EndsWith("円"))
                {
                    strWork = strWork.TrimEnd('円');
                    int intWork;
                    _clsPrintOutInfo._intPrnOutGroupMoney += Int32.TryParse(strWork, out intWork) ? intWork : 0;
                }

                // Both lines are drawn at the same base Y. The lower line's rectangles already
                // carry its one-line offset in their own Y.
                PrintOutOneDataDraw(gr, _clsPrintOutInfo._dicMojiData[0], lngYpsi);
                PrintOutOneDataDraw(gr, _clsPrintOutInfo._dicMojiData[1], lngYpsi);

                // Y advances by two heights, then the data index and the group count are advanced
                // so the next call or iteration moves to the next key.
                lngYpsi += _clsPrintOutInfo._fltMojiHeight * 2;
                _clsPrintOutInfo._intPrnOutDataIndex++;
                _clsPrintOutInfo._intPrnOutGroupCount++;
            }

            //グループ最終処理-----
            if (_clsPrintOutInfo._intPrnOutDataIndex >= _clsPrintOutInfo._lstPrnOutKey.Count())
            {
                int intIndex1 = 0;

                //グループ印刷-------------
                _clsPrintOutInfo._dicMojiData[2][intIndex1].strMoji = _clsPrintOutInfo._strPrnOutKeyGroupName;
                intIndex1++;
                _clsPrintOutInfo._dicMojiData[2][intIndex1].strMoji = _clsPrintOutInfo._intPrnOutGroupCount.ToString("0") + "件";
                intIndex1++;
                _clsPrintOutInfo._dicMojiData[2][intIndex1].strMoji = _clsPrintOutInfo._intPrnOutGroupMoney.ToString("0") + "円";
                intIndex1++;

                PrintOutOneDataDraw(gr, _clsPrintOutInfo._dicMojiData[2], lngYpsi);
                lngYpsi += _clsPrintOutInfo._fltMojiHeight * 2;
                _clsPrintOutInfo._intPrnOutGroupCount = 0;
                _clsPrintOutInfo._intPrnOutGroupMoney = 0;
            }


        }
        /// <summary>
        /// プリントアウト ヘッダ部印刷
        /// </summary>
        private void PrintOutHeaderDraw(System.Drawing.Graphics gr, int grwidth, int intPageNum, string strDate, out float ypsi)
        {
            // A single StringFormat is reused for every header string, and its alignment is set
            // again before each use.
            using (StringFormat sf = new StringFormat())
            {
                float lngXpsi = 0f; //横座標
                float lngYpsi = 0f; //縦座標
                string strPos;
                SizeF strSize;
                RectangleF layoutArea;
                float lngLineY;

                #region "タイトル部"
                // The title is drawn in 16pt bold at x = 106 from y = 0. Y then moves down by its
                // measured height.
                using (System.Drawing.Font fnt = new System.Drawing.Font("ＭＳ ゴシック", 16f, FontStyle.Bold))
                {
                    lngXpsi = 106f; //横座標
                    strPos = "ＥＴＣ利用履歴明細表";
                    sf.LineAlignment = StringAlignment.Center;
                    sf.Alignment = StringAlignment.Near;
                    strSize = gr.MeasureString(strPos, fnt, grwidth, sf);
                    layoutArea = new RectangleF(lngXpsi, lngYpsi, strSize.Width, strSize.Height);
                    gr.DrawString(strPos, fnt, Brushes.Black, layoutArea, sf);
                    lngYpsi += strSize.Height;
                }
                using (System.Drawing.Font fnt = new System.Drawing.Font("ＭＳ ゴシック", 11f))
                {
                    // The output date starts at x = 834. Its rectangle is exactly the measured
                    // size, so after lngXpsi += width, lngXpsi marks the date's right edge.
                    lngXpsi = 834f; //横座標
                    strPos = "出力日： " + strDate;
                    sf.LineAlignment = StringAlignment.Center;
                    sf.Alignment = StringAlignment.Far;
                    strSize = gr.MeasureString(strPos, fnt, grwidth, sf);
                    layoutArea = new RectangleF(lngXpsi, lngYpsi, strSize.Width, strSize.Height);
                    gr.DrawString(strPos, fnt, Brushes.Black, layoutArea, sf);
                    lngYpsi += strSize.Height;
                    lngXpsi += strSize.Width;

                    strPos = intPageNum.ToString("0") + "頁";
                    sf.LineAlignment = StringAlignment.Center;
                    sf.Alignment = StringAlignment.Far;
                    strSize = gr.MeasureString(strPos, fnt, grwidth, sf);
                    // The page number is right-aligned under the date: its rectangle starts at the
                    // date's right edge minus its own width. For a 120-wide date and a 30-wide
                    // "3頁", it starts at 834 + 120 - 30 = 924. The two height increments leave a
                    // blank line before the labels.
                    layoutArea = new RectangleF(lngXpsi - strSize.Width, lngYpsi, strSize.Width, strSize.Height);
                    gr.DrawString(strPos, fnt, Brushes.Black, layoutArea, sf);
                    lngYpsi += strSize.Height;
                    lngYpsi += strSize.Height;

                }
                #endregion タイトル部

                #region "ラベル部"
                // The labels use fixed column widths of 90, 91, 76, 92, 134, 316 and 336, so they
                // start at x = 0, 90, 181, 257, 349, 483 and 799. Several of these match the x
                // positions used by the record slots in PrintOutPosition.
                using (System.Drawing.Font fnt = new System.Drawing.Font("ＭＳ ゴシック", 12f, FontStyle.Bold))
                {
                    lngXpsi = 0f; //横座標
                    strPos = "ご利用日";
                    sf.LineAlignment = StringAlignment.Center;
                    sf.Alignment = StringAlignment.Near;
                    strSize = gr.MeasureString(strPos, fnt, grwidth, sf);
                    layoutArea = new RectangleF(lngXpsi, lngYpsi, 90, strSize.Height);
                    gr.DrawString(strPos, fnt, Brushes.Black, layoutArea, sf);
                    lngXpsi += layoutArea.Width;

                    strPos = "通過時間";
                    sf.LineAlignment = StringAlignment.Center;
                    sf.Alignment = StringAlignment.Near;
                    strSize = gr.MeasureString(strPos, fnt, grwidth, sf);
                    layoutArea = new RectangleF(lngXpsi, lngYpsi, 91, strSize.Height);
                    gr.DrawString(strPos, fnt, Brushes.Black, layoutArea, sf);
                    lngXpsi += layoutArea.Width;

                    strPos = "通行料金";
                    sf.LineAlignment = StringAlignment.Center;
                    sf.Alignment = StringAlignment.Near;
                    strSize = gr.MeasureString(strPos, fnt, grwidth, sf);
                    layoutArea = new RectangleF(lngXpsi, lngYpsi, 76, strSize.Height);
                    gr.DrawString(strPos, fnt, Brushes.Black, layoutArea, sf);
                    lngXpsi += layoutArea.Width;

                    strPos = "車種";
                    sf.LineAlignment = StringAlignment.Center;
                    sf.Alignment = StringAlignment.Near;
                    strSize = gr.MeasureString(strPos, fnt, grwidth, sf);
                    layoutArea = new RectangleF(lngXpsi, lngYpsi, 92, strSize.Height);
                    gr.DrawString(strPos, fnt, Brushes.Black, layoutArea, sf);
                    lngXpsi += layoutArea.Width;

                    strPos = "事業所";
                    sf.LineAlignment = StringAlignment.Center;
                    sf.Alignment = StringAlignment.Near;
                    strSize = gr.MeasureString(strPos, fnt, grwidth, sf);
                    layoutArea = new RectangleF(lngXpsi, lngYpsi, 134, strSize.Height);
                    gr.DrawString(strPos, fnt, Brushes.Black, layoutArea, sf);
                    lngXpsi += layoutArea.Width;

                    strPos = "入口料金所";
                    sf.LineAlignment = StringAlignment.Center;
                    sf.Alignment = StringAlignment.Near;
                    strSize = gr.MeasureString(strPos, fnt, grwidth, sf);
                    layoutArea = new RectangleF(lngXpsi, lngYpsi, 316, strSize.Height);
                    gr.DrawString(strPos, fnt, Brushes.Black, layoutArea, sf);
                    lngXpsi += layoutArea.Width;

                    strPos = "出口料金所";
                    sf.LineAlignment = StringAlignment.Center;
                    sf.Alignment = StringAlignment.Near;
                    strSize = gr.MeasureString(strPos, fnt, grwidth, sf);
                    layoutArea = new RectangleF(lngXpsi, lngYpsi, 336, strSize.Height);
                    gr.DrawString(strPos, fnt, Brushes.Black, layoutArea, sf);
                    lngXpsi += layoutArea.Width;
                    // Y moves below the label line. The 2-pixel rule is drawn there across the
                    // full width, one more line height is added, and that value is returned as the
                    // start Y for data.
                    lngYpsi += strSize.Height;

                    lngLineY = lngYpsi;
                    lngYpsi += strSize.Height;

                    Pen lnPen = new Pen(Color.Black, 2);
                    gr.DrawLine(lnPen, 0f, lngLineY, grwidth, lngLineY);
                    lnPen.Dispose();
                    ypsi = lngYpsi;
                }
                #endregion ラベル部
            }
        }
        /// <summary>
        /// プリントアウト データ印刷処理
        /// </summary>
        private void PrintOutOneDataDraw(System.Drawing.Graphics gr, ClsPrintOutData[] clsPrnData, float ypsi)
        {
            // A new 11pt font is created for each row drawn. Each slot is drawn at its stored
            // rectangle moved down by ypsi, so the stored layout stays independent of page
            // position.
            using (System.Drawing.Font fnt = new System.Drawing.Font("ＭＳ ゴシック", 11f))
            {
                var layoutAreas = new RectangleF[clsPrnData.Length];
                for (int intFor = 0; intFor < layoutAreas.Length; intFor++)
                {
                    layoutAreas[intFor] = new RectangleF(clsPrnData[intFor].recWaku.X, clsPrnData[intFor].recWaku.Y + ypsi, clsPrnData[intFor].recWaku.Width, clsPrnData[intFor].recWaku.Height);
                }

                for (int intFor = 0; intFor < clsPrnData.Length; intFor++)
                {
                    // Slots holding an empty string are skipped.
                    if (clsPrnData[intFor].strMoji != "")
                    {
                        gr.DrawString(clsPrnData[intFor].strMoji, fnt, Brushes.Black, layoutAreas[intFor], clsPrnData[intFor].sfmMoji);
                    }
                }
            }
        }
        /// <summary>
        /// プリントアウト位置判断処理
        /// </summary>
        private void PrintOutPosition(System.Drawing.Graphics gr, int grwidth, out float MojiHeight, ref Dictionary<int, ClsPrintOutData[]> dicMojiData)
        {
            // Dictionary.Add throws on a key that already exists, so the dictionary is cleared
            // before the entries for keys 0, 1 and 2 are added again. The entries are added
            // through _clsPrintOutInfo._dicMojiData, which is the same dictionary the caller
            // passes by ref.
            dicMojiData.Clear();

            using (StringFormat sf = new StringFormat())
            {
                using (System.Drawing.Font fnt = new System.Drawing.Font("ＭＳ ゴシック", 11f))
                {
                    _clsPrintOutInfo.ClearDicMojiData();

                    #region "明細-----"
                    int intfor2;
                    SizeF sSize;
                    string strWork;
                    float fltXps;
                    float fltYps;

                    // Each upper-line slot is as wide as a run of '0' characters in the 11pt font
                    // (19, 12, 18, 42 and 40 characters). The slots start at x = 0, 257, 349, 483
                    // and 799, from fixed steps of 257, 92, 134 and 316.
                    ClsPrintOutData[] workData0 = new ClsPrintOutData[5];    //座標作業用領域

                    intfor2 = 0;
                    fltXps = 0f;
                    fltYps = 0f;

                    workData0[intfor2] = new ClsPrintOutData();
                    workData0[intfor2].sfmMoji = new StringFormat();
                    workData0[intfor2].sfmMoji.LineAlignment = StringAlignment.Center;
                    workData0[intfor2].sfmMoji.Alignment = StringAlignment.Near;
                    strWork = new string('0', 19);
                    sSize = gr.MeasureString(strWork, fnt, grwidth, sf);
                    workData0[intfor2].recWaku = new RectangleF(fltXps, fltYps, sSize.Width, sSize.Height);
                    intfor2++;
                    fltXps += 257f;

                    workData0[intfor2] = new ClsPrintOutData();
                    workData0[intfor2].sfmMoji = new StringFormat();
                    workData0[intfor2].sfmMoji.LineAlignment = StringAlignment.Center;
                    workData0[intfor2].sfmMoji.Alignment = StringAlignment.Near;
                    strWork = new string('0', 12);
                    sSize = gr.MeasureString(strWork, fnt, grwidth);
                    workData0[intfor2].recWaku = new RectangleF(fltXps, fltYps, sSize.Width, sSize.Height);
                    intfor2++;
                    fltXps += 92f;

                    workData0[intfor2] = new ClsPrintOutData();
                    workData0[intfor2].sfmMoji = new StringFormat();
                    workData0[intfor2].sfmMoji.LineAlignment = StringAlignment.Center;
                    workData0[intfor2].sfmMoji.Alignment = StringAlignment.Near;
                    strWork = new string('0', 18);
                    sSize = gr.MeasureString(strWork, fnt, grwidth);
                    workData0[intfor2].recWaku = new RectangleF(fltXps, fltYps, sSize.Width, sSize.Height);
                    intfor2++;
                    fltXps += 134f;

                    workData0[intfor2] = new ClsPrintOutData();
                    workData0[intfor2].sfmMoji = new StringFormat();
                    workData0[intfor2].sfmMoji.LineAlignment = StringAlignment.Center;
                    workData0[intfor2].sfmMoji.Alignment = StringAlignment.Near;
                    strWork = new string('0', 42);
                    sSize = gr.MeasureString(strWork, fnt, grwidth);
                    workData0[intfor2].recWaku = new RectangleF(fltXps, fltYps, sSize.Width, sSize.Height);
                    intfor2++;
                    fltXps += 316f;

                    workData0[intfor2] = new ClsPrintOutData();
                    workData0[intfor2].sfmMoji = new StringFormat();
                    workData0[intfor2].sfmMoji.LineAlignment = StringAlignment.Center;
                    workData0[intfor2].sfmMoji.Alignment = StringAlignment.Near;
                    strWork = new string('0', 40);
                    sSize = gr.MeasureString(strWork, fnt, grwidth);
                    workData0[intfor2].recWaku = new RectangleF(fltXps, fltYps, sSize.Width, sSize.Height);
                    intfor2++;
                    fltXps += 332f;

                    _clsPrintOutInfo._dicMojiData.Add(0, workData0);

                    #endregion "明細"

                    #region "明細（下段）-----"
                    ClsPrintOutData[] workData1 = new ClsPrintOutData[7];    //座標作業用領域

                    intfor2 = 0;
                    fltXps = 0f;
                    // The lower line's Y offset is the upper line's measured height truncated to
                    // an int. PrintOutOneDataDraw adds this offset to the row's base Y.
                    fltYps = (int)sSize.Height;

                    workData1[intfor2] = new ClsPrintOutData();
                    workData1[intfor2].sfmMoji = new StringFormat();
                    workData1[intfor2].sfmMoji.LineAlignment = StringAlignment.Center;
                    workData1[intfor2].sfmMoji.Alignment = StringAlignment.Near;
                    strWork = new string('0', 12);
                    sSize = gr.MeasureString(strWork, fnt, grwidth, sf);
                    workData1[intfor2].recWaku = new RectangleF(fltXps, fltYps, sSize.Width, sSize.Height);
                    intfor2++;
                    fltXps += sSize.Width;

                    workData1[intfor2] = new ClsPrintOutData();
                    workData1[intfor2].sfmMoji = new StringFormat();
                    workData1[intfor2].sfmMoji.LineAlignment = StringAlignment.Center;
                    workData1[intfor2].sfmMoji.Alignment = StringAlignment.Near;
                    strWork = new string('0', 10);
                    sSize = gr.MeasureString(strWork, fnt, grwidth, sf);
                    // The second lower slot starts 5 units left of the end of the 12-zero date
                    // slot. After it, x jumps to the fixed 181, where the fee label column starts.
                    workData1[intfor2].recWaku = new RectangleF(fltXps - 5, fltYps, sSize.Width, sSize.Height);
                    intfor2++;
                    fltXps = 181f;

                    workData1[intfor2] = new ClsPrintOutData();
                    workData1[intfor2].sfmMoji = new StringFormat();
                    workData1[intfor2].sfmMoji.LineAlignment = StringAlignment.Center;
                    workData1[intfor2].sfmMoji.Alignment = StringAlignment.Far;
                    strWork = new string('0', 8) + "円";
                    sSize = gr.MeasureString(strWork, fnt, grwidth, sf);
                    // The fee slot is right-aligned to end at 181 + 71 = 252, whatever its
                    // measured width. A 70-wide "00000000円" would start at 182. The remaining
                    // slots start at 257, 349, 483 and 799.
                    workData1[intfor2].recWaku = new RectangleF(fltXps + 71 - sSize.Width, fltYps, sSize.Width, sSize.Height);
                    intfor2++;
                    fltXps += 76f;

                    workData1[intfor2] = new ClsPrintOutData();
                    workData1[intfor2].sfmMoji = new StringFormat();
                    workData1[intfor2].sfmMoji.LineAlignment = StringAlignment.Center;
                    workData1[intfor2].sfmMoji.Alignment = StringAlignment.Near;
                    strWork = new string('0', 10);
                    sSize = gr.MeasureString(strWork, fnt, grwidth, sf);
                    workData1[intfor2].recWaku = new RectangleF(fltXps, fltYps, sSize.Width, sSize.Height);
                    intfor2++;
                    fltXps += 92f;

                    workData1[intfor2] = new ClsPrintOutData();
                    workData1[intfor2].sfmMoji = new StringFormat();
                    workData1[intfor2].sfmMoji.LineAlignment = StringAlignment.Center;
                    workData1[intfor2].sfmMoji.Alignment = StringAlignment.Near;
                    strWork = new string('0', 16);
                    sSize = gr.MeasureString(strWork, fnt, grwidth, sf);
                    workData1[intfor2].recWaku = new RectangleF(fltXps, fltYps, sSize.Width, sSize.Height);
                    intfor2++;
                    fltXps += 134f;

                    workData1[intfor2] = new ClsPrintOutData();
                    workData1[intfor2].sfmMoji = new StringFormat();
                    workData1[intfor2].sfmMoji.LineAlignment = StringAlignment.Center;
                    workData1[intfor2].sfmMoji.Alignment = StringAlignment.Near;
                    strWork = new string('0', 40);
                    sSize = gr.MeasureString(strWork, fnt, grwidth, sf);
                    workData1[intfor2].recWaku = new RectangleF(fltXps, fltYps, sSize.Width, sSize.Height);
                    intfor2++;
                    fltXps += 316f;

                    workData1[intfor2] = new ClsPrintOutData();
                    workData1[intfor2].sfmMoji = new StringFormat();
                    workData1[intfor2].sfmMoji.LineAlignment = StringAlignment.Center;
                    workData1[intfor2].sfmMoji.Alignment = StringAlignment.Near;
                    strWork = new string('0', 40);
                    sSize = gr.MeasureString(strWork, fnt, grwidth, sf);
                    workData1[intfor2].recWaku = new RectangleF(fltXps, fltYps, sSize.Width, sSize.Height);
                    intfor2++;
                    fltXps += 332f;

                    _clsPrintOutInfo._dicMojiData.Add(1, workData1);
                    #endregion "明細（下段）"

                    #region "グループ-----"
                    // The group subtotal uses two lines. The name sits at (0, 0), 100 zeros wide.
                    // The count starts at x = 1 and the money ends at 179 + 71 = 250, both on the
                    // second line at the truncated line height.
                    ClsPrintOutData[] workData2 = new ClsPrintOutData[3];    //座標作業用

                    intfor2 = 0;
                    fltXps = 0f;
                    fltYps = 0f;

                    workData2[intfor2] = new ClsPrintOutData();
                    workData2[intfor2].sfmMoji = new StringFormat();
                    workData2[intfor2].sfmMoji.LineAlignment = StringAlignment.Center;
                    workData2[intfor2].sfmMoji.Alignment = StringAlignment.Near;
                    strWork = new string('0', 100);
                    sSize = gr.MeasureString(strWork, fnt, grwidth, sf);
                    workData2[intfor2].recWaku = new RectangleF(fltXps, fltYps, sSize.Width, sSize.Height);
                    intfor2++;
                    fltXps += sSize.Width;
                    fltXps = 0f; //横座標
                    fltYps += (int)sSize.Height;

                    workData2[intfor2] = new ClsPrintOutData();
                    workData2[intfor2].sfmMoji = new StringFormat();
                    workData2[intfor2].sfmMoji.LineAlignment = StringAlignment.Center;
                    workData2[intfor2].sfmMoji.Alignment = StringAlignment.Far;
                    strWork = new string('0', 18) + "件";
                    sSize = gr.MeasureString(strWork, fnt, grwidth, sf);
                    workData2[intfor2].recWaku = new RectangleF(fltXps + 1, fltYps, sSize.Width, sSize.Height);
                    intfor2++;
                    fltXps += 179f;

                    workData2[intfor2] = new ClsPrintOutData();
                    workData2[intfor2].sfmMoji = new StringFormat();
                    workData2[intfor2].sfmMoji.LineAlignment = StringAlignment.Center;
                    workData2[intfor2].sfmMoji.Alignment = StringAlignment.Far;
                    strWork = new string('0', 10) + "円";
                    sSize = gr.MeasureString(strWork, fnt, grwidth, sf);
                    workData2[intfor2].recWaku = new RectangleF(fltXps + 71 - sSize.Width, fltYps, sSize.Width, sSize.Height);
                    intfor2++;
                    fltXps += 78f;

                    _clsPrintOutInfo._dicMojiData.Add(2, workData2);
                    #endregion "グループ"

                    // MojiHeight is the last measured height, the money string, truncated to an
                    // int. Callers advance Y by twice this value for each record and each
                    // subtotal, matching their two lines.
                    MojiHeight = (int)sSize.Height;
                }
            }   
        }
        #endregion プリントアウト処理

        #region "CSV処理"

        /// <summary>
        /// プリントアウト処理－CSV出力
        /// </summary>
        private void CsvOutput()
        {
            // This is the same guard as desktop printing, so a CSV export cannot start while
            // another operation holds OperatingCondition.
            if (ClsStatusInfo.OperatingCondition > 0)
            {
                return; 
            }

            ClsMessage.EN_MessageType enMessageType;
            ClsMessage.StMsgBoxItem MsgItem;
            DialogResult dlgResType;

            ClsOleDataBase.EN_TableName? tenTableName = null;
            bool blnProc = false;
            string strCardGrop = "";
            string strCardNumber = "";

            // "カード読込み" proceeds only if GetInpDataCsvOutput returns true, and it filters by the
            // form's group and card inputs on TBL_ETC_TEMP. "DB読込み" writes TBL_ETC_DATA with empty
            // filters. Any other tag leaves blnProc false, so the method returns with nothing
            // changed.
            switch (dataGridView1.Tag.ToString())
            {
                case "カード読込み":
                    blnProc = GetInpDataCsvOutput();
                    strCardGrop = _clsGropNameInpInfo.strGropName;
                    strCardNumber = _clsCardNumberInpInfo.strCardNumber;

                    tenTableName = ClsOleDataBase.EN_TableName.TBL_ETC_TEMP;
                    break;
                case "DB読込み":
                    strCardGrop = "";
                    strCardNumber = "";

                    tenTableName = ClsOleDataBase.EN_TableName.TBL_ETC_DATA;
                    blnProc = true;
                    break;
                default:
                    break;
            }

            if (!blnProc)
            {
                return;
            }
            // OperatingCondition is set only once the export will proceed. Each return below
            // resets it to 0.
            ClsStatusInfo.OperatingCondition = 1;

            ButtonEnableSetting(EN_DispEnableType.CsvOutput, 1);
            Cursor = Cursors.WaitCursor;
            this.dataGridView1.Cursor = Cursors.WaitCursor;
            this.btnExit.Cursor = Cursors.AppStarting;
            this.Refresh();

            bool blnOverwrite;
            string strFilePath;
            string strFileWork;

            //保存先フォルダ決定-----
            do
            {
                // A new dialog is created on each loop pass. OverwritePrompt is off because an
                // existing file is handled by this method's own message.
                using (System.Windows.Forms.SaveFileDialog fileCsv = new System.Windows.Forms.SaveFileDialog())
                {
                    fileCsv.OverwritePrompt = false;    //既存ファイル処理
                    fileCsv.CheckFileExists = false;    //同名ファイル存在
                    fileCsv.Title = "CSVファイルを保存";
                    fileCsv.Filter = "CSVファイル (*.csv)|*.csv|すべてのファイル (*.*)|*.*";
                    // The Bouei type proposes "yyyyMM_<group>_使用実績.csv". Other types propose a
                    // "yyyyMMdd_HHmmss.csv" timestamp name.
                    if (_SoftType == EN_SoftType.Bouei)
                    {
                        strFileWork = System.DateTime.Now.ToString("yyyyMM") + "_" + _clsGropNameInpInfo.strGropName + "_使用実績.csv";
                    }
                    else
                    {
                        strFileWork = System.DateTime.Now.ToString("yyyyMMdd_HHmmss") + ".csv";
                    }
                    fileCsv.InitialDirectory = ClsIniFileData._strCsvFilePath;
                    fileCsv.FileName = strFileWork;

                    dlgResType = fileCsv.ShowDialog();
                    strFilePath = fileCsv.FileName;
                }
                // Any result other than OK restores the cursors and buttons and leaves without
                // writing.
                if (dlgResType != System.Windows.Forms.DialogResult.OK)
                {
                    this.Cursor = Cursors.Default;
                    this.dataGridView1.Cursor = Cursors.Default;
                    this.btnExit.Cursor = Cursors.Default;
                    ButtonEnableSetting(EN_DispEnableType.CsvOutput, 2);
                    ClsStatusInfo.OperatingCondition = 0;
                    return;
                }

                //存在チェック
                blnOverwrite = false;
                // Yes is preset so that a new file path leaves the loop and is written with
                // blnOverwrite false.
                dlgResType = System.Windows.Forms.DialogResult.Yes;
                if (System.IO.File.Exists(strFilePath))
                {
                    enMessageType = ClsMessage.EN_MessageType.CsvOutput3;
                    MsgItem = ClsMessage.GetMsgItem(enMessageType, strFilePath);
                    dlgResType = DispMessageResult(MsgItem);
                    // The answer is read this way: Yes means overwrite the file, No means append
                    // to it (the writer's flag is true for append), and Cancel loops back to the
                    // save dialog.
                    blnOverwrite = dlgResType == System.Windows.Forms.DialogResult.No ? true : false;
                }


            } while (dlgResType == System.Windows.Forms.DialogResult.Cancel);

            //CSV保存先をINIファイルへ保存-----
            ClsIniFileData._strCsvFilePath = System.IO.Path.GetDirectoryName(strFilePath);
            // The chosen folder is saved to the INI file only if the INI already exists. If it is
            // missing, the export is abandoned with a message, and OperatingCondition is cleared.
            if (System.IO.File.Exists(ClsIniFileData._strIniAppFileName) == false)
            {
                // The in-memory CSV folder was already updated above, so the next save dialog
                // opens in the new folder even though nothing is written here.
                this.Cursor = Cursors.Default;
                this.dataGridView1.Cursor = Cursors.Default;
                this.btnExit.Cursor = Cursors.Default;
                ButtonEnableSetting(EN_DispEnableType.CsvOutput, 2);
                enMessageType = ClsMessage.EN_MessageType.IniFile;
                MsgItem = ClsMessage.GetMsgItem(enMessageType, ClsIniFileData._strIniAppFileName);
                DispMessage(MsgItem);
                ClsStatusInfo.OperatingCondition = 0;
                return;
            }
            else
            {
                // The new folder is persisted only when the INI file already exists.
                ClsIniFileData.IniFile_Write(ClsIniFileData.EN_IniItem.CSVPath);
            }

            // This stays false for types other than Bouei and decides which completion message is
            // shown.
            bool blnDetailsCsv = false;

            //明細CSV処理
            if (_SoftType == EN_SoftType.Bouei)
            {
                // The checkbox decides whether a detail CSV follows the main one.
                blnDetailsCsv = chkCsvOut.Checked;

                // The main CSV is written with the last argument false. The detail CSV below uses
                // the same call with true.
                ClsGlobal.clsMainDB.DataTableDataCsvFileWrite2(tenTableName, strFilePath, blnOverwrite, strCardGrop, strCardNumber, false);

                //詳細情報CSV処理
                if (blnDetailsCsv)
                {
                    // The main file's completion message is shown before the detail file is
                    // prepared.
                    enMessageType = ClsMessage.EN_MessageType.CsvOutput4;
                    MsgItem = ClsMessage.GetMsgItem(enMessageType);
                    DispMessage(MsgItem);

                    // The detail file sits beside the main file with "_詳細情報" added, so "out.csv"
                    // becomes "out_詳細情報.csv".
                    strFilePath = System.IO.Path.GetDirectoryName(strFilePath) + "\\" + System.IO.Path.GetFileNameWithoutExtension(strFilePath) + "_詳細情報.csv";

                    //上書きチェック------
                    blnOverwrite = false;
                    // As with the main file, Yes is preset so that a new detail file is written,
                    // and the answer to the existing-file prompt is mapped the same way.
                    dlgResType = System.Windows.Forms.DialogResult.Yes;
                    if (System.IO.File.Exists(strFilePath))
                    {
                        enMessageType = ClsMessage.EN_MessageType.DetailedInformationCsvOutput1;
                        MsgItem = ClsMessage.GetMsgItem(enMessageType, strFilePath);
                        dlgResType = DispMessageResult(MsgItem);
                        blnOverwrite = dlgResType == System.Windows.Forms.DialogResult.No ? true : false;
                    }

                    // Cancel at the overwrite prompt leaves the detail file as it is.
                    if (dlgResType != System.Windows.Forms.DialogResult.Cancel)
                    {
                        ClsGlobal.clsMainDB.DataTableDataCsvFileWrite2(tenTableName, strFilePath, blnOverwrite, strCardGrop, strCardNumber, true);
                    }
                }
            }
            else
            {
                // Other software types write one CSV through DataTableDataCsvFileWrite, with no
                // detail file.
                ClsGlobal.clsMainDB.DataTableDataCsvFileWrite(tenTableName, strFilePath, blnOverwrite, strCardGrop, strCardNumber);
            }

            //後処理
            this.Cursor = Cursors.Default;
            this.dataGridView1.Cursor = Cursors.Default;
            this.btnExit.Cursor = Cursors.Default;
            ButtonEnableSetting(EN_DispEnableType.CsvOutput, 2);

            // The detail-output message is chosen whenever the checkbox was ticked, even if the
            // detail overwrite prompt was cancelled and no detail file was written.
            if (blnDetailsCsv == false)
            {
                enMessageType = ClsMessage.EN_MessageType.CsvOutput4;
            }
            else
            {
                enMessageType = ClsMessage.EN_MessageType.DetailedInformationCsvOutput2;
            }
            MsgItem = ClsMessage.GetMsgItem(enMessageType);

            DispMessage(MsgItem);

            // OperatingCondition is cleared so that printing or another export can start.
            ClsStatusInfo.OperatingCondition = 0;
        }

        #endregion CSV処理

        #region "ソフト終了処理"
        /// <summary>
        /// 【終了】ボタンクリック処理
        /// </summary>
        private void EndSoft()
        {
            //ポーリング停止
            PollingStartEnd(false);

            //画面クローズ
            //本体停止
            Close();
        }
        #endregion ソフト終了処理
    }
}
