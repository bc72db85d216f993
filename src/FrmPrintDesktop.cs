/*
 * A small progress window that starts when shown, sends each record of the given table to the
 * desktop printer one at a time over the shared command port, and then closes itself. The sending
 * runs on a thread-pool thread in DesktopPrintOut, which fetches one row per key, builds a
 * DesktopPrintOutData, and waits for the printer's reply before moving to the next. The loop stops
 * at the first record that gets no OK reply or a no-paper NAK, and the resulting message type is
 * shown on the UI thread. Progress updates and messages from the worker reach the UI thread
 * through synchronous Invoke calls.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Drawing;

namespace ETCPRO6
{
    /// <summary>
    /// デスクトップ印刷（卓上プリンタへの送信）画面
    /// </summary>
    public class FrmPrintDesktop : Form, IPopUpMsgBox
    {
        /// <summary>
        /// 卓上プリンタの1件当たりの応答待ち時間(ms)
        /// </summary>
        private const int _intPrintTimeOut = 3000;

        /// <summary>
        /// Selects which table's keys and SQL are used for printing.
        /// </summary>
        private ClsOleDataBase.EN_TableName _tableName;

        private System.ComponentModel.IContainer components;
        private Panel panel1;
        private Label lblText1;
        private Label lblCount;
        private ProgressBar prgPrint;

        public FrmPrintDesktop(ClsOleDataBase.EN_TableName tableName)
        {
            InitializeComponent();

            AutoScaleMode = AutoScaleMode.None;
            this.StartPosition = FormStartPosition.CenterScreen;
            _tableName = tableName;

            // Printing starts from Shown rather than the constructor, so the window is already on
            // screen before the work begins.
            this.Shown += new System.EventHandler(this.Form_Shown);
        }

        /// <summary>
        /// 表示されたら印刷を始め、終わったら自分で閉じる
        /// </summary>
        private async void Form_Shown(object sender, EventArgs e)
        {
            // Paints the labels before the worker starts, since the UI thread is then only waiting
            // on the await.
            Refresh();
            // The records are sent off the UI thread so the progress can be drawn; the message and
            // the close run back on the UI thread after the await.
            ClsMessage.EN_MessageType? enMsg = await Task.Run(() => DesktopPrintOut());
            // A null result means every record was sent; otherwise it names the message to show.
            if (enMsg != null)
            {
                DispMessage(ClsMessage.GetMsgItem(enMsg.Value));
            }
            // When a message was shown, the form closes only after the modal message box is
            // dismissed.
            this.Close();
        }

        /// <summary>
        /// グリッドに表示されている利用履歴を1件ずつ卓上プリンタに送る
        /// </summary>
        /// <returns>null:正常終了  それ以外:表示するメッセージ</returns>
        private ClsMessage.EN_MessageType? DesktopPrintOut()
        {
            //印刷するレコードのキー（表示順）
            List<object> lstKey = new List<object>();
            // The keys come back in display order; with an empty list the loop is skipped and
            // progress shows "0 / 0件".
            ClsGlobal.clsMainDB.GetDataTableDataPrintOutKey(_tableName, ref lstKey);
            // The SQL for one record is built once and reused for every key.
            string strSql = ClsGlobal.clsMainDB.MakeSqlStringPrintOutOneData(_tableName);
            // Invoke waits for the UI thread, so the progress bar is reset to 0 of the total
            // before any record is sent.
            this.Invoke(new Action<int, int>(PrintProgress), 0, lstKey.Count);

            // A port that cannot be opened makes the first send end with NoOpen, which is
            // reported as no answer below.
            ClsGlobal.clsCmdComPort.Open();

            ClsMessage.EN_MessageType? enMsg = null;
            // One connection is opened for all rows and closed after the loop, including when the
            // loop ends early.
            ClsGlobal.clsMainDB.DatabaseOpen();
            for (int i = 0; i < lstKey.Count; i++)
            {
                DataTable dt;
                ClsGlobal.clsMainDB.GetDataTableDataOneData(ClsGlobal.clsMainDB._oleDbConnection, strSql, lstKey[i], out dt);
                DataRow row = dt.Rows[0];

                DateTime dtPassing;
                DesktopPrintOutData printOutData = new DesktopPrintOutData();
                // A DATE_TIME value that does not parse is passed as null instead of failing the
                // record.
                printOutData.SetData(new int[] { Convert.ToInt32(row["JID_IN"]), Convert.ToInt32(row["JID_OUT"]) },
                                     new string[] { row["ITC_IN"].ToString(), row["ITC_OUT"].ToString() },
                                     DateTime.TryParse(row["DATE_TIME"].ToString(), out dtPassing) ? dtPassing : (DateTime?)null,
                                     row["CAR_CODE"].ToString(),
                                     Convert.ToInt32(row["PASS_MONEY"]),
                                     row["PASS_UNIT"].ToString());
                dt.Dispose();

                //送信して応答を待つ
                ClsGlobal.clsCmdComPort.CmdSendRead(printOutData, _intPrintTimeOut);
                // Any receive status other than OK ends the run with the no-answer message, and
                // the records after it are not sent.
                if (ClsGlobal.clsCmdComPort._revStatus != ClsCmdComPort.EN_RevStatus.OK)
                {
                    //卓上プリンタからの応答がありません。
                    enMsg = ClsMessage.EN_MessageType.DesktopPrinting1;
                    break;
                }
                // A reply can be OK yet carry a NAK; only the NoPaper NAK stops the run, and other
                // NAKs are counted as printed.
                if (ClsGlobal.clsCmdComPort._comRead.FirstByteType == ComCommand.EN_FirstByte.NAK &&
                    ClsGlobal.clsCmdComPort._comRead.NAKErrType == ComCommand.EN_ErrorNAK.NoPaper)
                {
                    //用紙切れです。
                    enMsg = ClsMessage.EN_MessageType.DesktopPrinting2;
                    break;
                }
                // Progress advances to i + 1 only after the record's reply has passed both checks.
                this.Invoke(new Action<int, int>(PrintProgress), i + 1, lstKey.Count);
            }
            ClsGlobal.clsMainDB.DatabaseClose();
            ClsGlobal.clsCmdComPort.Close();

            return enMsg;
        }

        /// <summary>
        /// 進捗表示
        /// </summary>
        private void PrintProgress(int intValue, int intMax)
        {
            // Maximum is set before Value so the new value stays inside the bar's range when the
            // count grows.
            prgPrint.Maximum = intMax;
            prgPrint.Value = intValue;
            lblCount.Text = intValue.ToString("0") + " / " + intMax.ToString("0") + "件";
            lblCount.Refresh();
        }

        public void DispMessage(ClsMessage.StMsgBoxItem boxItem)
        {
            if (this.InvokeRequired)
            {
                // Invoke blocks the worker until the message box is closed on the UI thread.
                this.Invoke(new Action<ClsMessage.StMsgBoxItem>(this.DispMessage), boxItem);
                return;
            }
            MessageBox.Show(this, boxItem.strMessage, boxItem.strTitol, boxItem.buttons, boxItem.icon, MessageBoxDefaultButton.Button1);
        }

        public DialogResult DispMessageResult(ClsMessage.StMsgBoxItem boxItem)
        {
            DialogResult dlgResult = DialogResult.Cancel;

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

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            panel1 = new Panel();
            lblText1 = new Label();
            lblCount = new Label();
            prgPrint = new ProgressBar();
            panel1.SuspendLayout();
            SuspendLayout();
            // 
            // panel1
            // 
            panel1.Controls.Add(prgPrint);
            panel1.Controls.Add(lblCount);
            panel1.Controls.Add(lblText1);
            panel1.Dock = DockStyle.Fill;
            panel1.Location = new Point(0, 0);
            panel1.Name = "panel1";
            panel1.Size = new Size(320, 104);
            panel1.TabIndex = 0;
            // 
            // lblText1
            // 
            lblText1.Font = new Font("ＭＳ Ｐゴシック", 11.25F, FontStyle.Regular, GraphicsUnit.Point, 128);
            lblText1.Location = new Point(12, 12);
            lblText1.Name = "lblText1";
            lblText1.Size = new Size(296, 20);
            lblText1.TabIndex = 0;
            lblText1.Text = "卓上プリンタに印刷しています。";
            lblText1.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // lblCount
            // 
            lblCount.Font = new Font("ＭＳ Ｐゴシック", 11.25F, FontStyle.Regular, GraphicsUnit.Point, 128);
            lblCount.Location = new Point(12, 36);
            lblCount.Name = "lblCount";
            lblCount.Size = new Size(296, 20);
            lblCount.TabIndex = 1;
            lblCount.Text = "";
            lblCount.TextAlign = ContentAlignment.MiddleRight;
            // 
            // prgPrint
            // 
            prgPrint.Location = new Point(12, 64);
            prgPrint.Name = "prgPrint";
            prgPrint.Size = new Size(296, 24);
            prgPrint.TabIndex = 2;
            // 
            // FrmPrintDesktop
            // 
            AutoScaleMode = AutoScaleMode.None;
            ClientSize = new Size(320, 104);
            ControlBox = false;
            Controls.Add(panel1);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "FrmPrintDesktop";
            StartPosition = FormStartPosition.CenterScreen;
            this.Text = "デスクトップ印刷";
            panel1.ResumeLayout(false);
            ResumeLayout(false);
        }
    }
}
