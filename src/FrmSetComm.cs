/*
 * Lets the user pick the serial port for the device, working directly on the shared
 * ClsGlobal.clsCmdComPort. The constructor lists the ports from GetComName and preselects the
 * current _intPortNum. Search opens each listed port in turn, sends ENQ and keeps the ports that
 * answer AC, CS or PRINT. It then puts the port number back and resets the print flags. OK only
 * checks that the chosen port opens, closes it again and returns DialogResult.OK with _intPortNum
 * on that port.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;

namespace ETCPRO6
{
    /// <summary>
    /// 通信ポート設定画面
    /// </summary>
    public class FrmSetComm : Form, IPopUpMsgBox
    {
        private System.ComponentModel.IContainer components;
        private Panel panel1;
        private Button btnCancel;
        private Button btnOK;
        private Button btnSearch;
        /// <summary>
        /// Items are KeyValuePair&lt;int, string&gt; with the port number as Key, and ComPortIndex,
        /// btnSearch_Click and btnOK_Click all cast them back, so GetComName has to fill the list
        /// that way.
        /// </summary>
        private ComboBox cboComPort;
        private Label label1;
        private Label lblText1;

        public FrmSetComm()
        {
            InitializeComponent();

            AutoScaleMode = AutoScaleMode.None;
            this.StartPosition = FormStartPosition.CenterScreen;

            //シリアルポート一覧
            ClsGlobal.clsCmdComPort.GetComName(ref cboComPort);
            //現在のポートがあれば選択しておく
            int intIndex = ComPortIndex(ClsGlobal.clsCmdComPort._intPortNum);
            // If the saved port is not among the listed ports, nothing is selected, and OK does
            // nothing until the user picks a port.
            if (intIndex > -1)
            {
                cboComPort.SelectedIndex = intIndex;
            }

            // When the dialog is shown modally, a Cancel click gives it the Cancel result.
            this.btnCancel.DialogResult = DialogResult.Cancel;
            // OK is set only in btnOK_Click after the chosen port has opened. Every other way of
            // closing leaves Cancel and _intPortNum unchanged.
            this.DialogResult = DialogResult.Cancel;

            btnOK.Click += btnOK_Click;
            btnCancel.Click += btnCancel_Click;
            btnSearch.Click += btnSearch_Click;
        }

        /// <summary>
        /// 一覧の中でポート番号の項目位置を返す（無い場合は-1）
        /// </summary>
        private int ComPortIndex(int intPortNum)
        {
            // Searches the list in order by Key and returns the first match; with keys 1, 3, 5,
            // port 5 gives 2, while port 4 or an empty list gives -1.
            for (int i = 0; i < cboComPort.Items.Count; i++)
            {
                if (((KeyValuePair<int, string>)cboComPort.Items[i]).Key == intPortNum)
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// 機器検索：一覧の各ポートにENQを送り、AC / CS / PRINT の応答があったポートを機器とする
        /// </summary>
        private void btnSearch_Click(object sender, EventArgs e)
        {
            int intPortNumBak = ClsGlobal.clsCmdComPort._intPortNum;
            List<int> lstFound = new List<int>();

            this.Cursor = Cursors.WaitCursor;
            // Ports are tried one by one on the UI thread, so the form does not respond until
            // every port has had its ENQ and its wait for a reply.
            foreach (KeyValuePair<int, string> item in cboComPort.Items)
            {
                if (ComPortCheck(item.Key))
                {
                    lstFound.Add(item.Key);
                }
            }
            // Open(int) moved _intPortNum to each port tried, so the current port is put back; only
            // OK changes it.
            ClsGlobal.clsCmdComPort._intPortNum = intPortNumBak;
            // The print check starts again with the next polling, whichever port answered last.
            ClsGlobal.clsCmdComPort._comRead.PrintFlag = false;
            ClsGlobal.clsCmdComPort._comSend.PrintFlag = false;
            ClsGlobal.clsCmdComPort._bolPrnCheckFlag = true;
            ClsStatusInfo.PrnConnectFlag = false;
            this.Cursor = Cursors.Default;

            // A single answering port becomes the selection, but nothing is opened or saved until
            // OK; with several ports or none, the selection stays as it was.
            if (lstFound.Count == 1)
            {
                cboComPort.SelectedIndex = ComPortIndex(lstFound[0]);
            }
            else if (lstFound.Count > 1)
            {
                //複数の機器が見つかりました。
                DispMessage(ClsMessage.GetMsgItem(ClsMessage.EN_MessageType.ComPortSetting1));
            }
            else
            {
                //機器が見つかりませんでした。
                DispMessage(ClsMessage.GetMsgItem(ClsMessage.EN_MessageType.ComPortSetting2));
            }
        }

        /// <summary>
        /// ポートを開いてENQを送り、機器の応答があるか調べる（FrmMain.ComPortCheck と同じ手順）
        /// </summary>
        /// <returns>true:機器あり  false:機器なし</returns>
        private bool ComPortCheck(int intPortNum)
        {
            // 印字未確認のため直前の印字中の設定を解除しておく
            ClsGlobal.clsCmdComPort._comRead.PrintFlag = false;
            ClsGlobal.clsCmdComPort._comSend.PrintFlag = false;
            ClsGlobal.clsCmdComPort._bolPrnCheckFlag = true;

            if (ClsGlobal.clsCmdComPort.Open(intPortNum) == false)
            {
                return false;
            }
            // Enq送信
            ClsGlobal.clsCmdComPort.CmdSendRead(ComCommand.EN_CmdSendType.Cmd_ENQ, 400);
            // ポートを閉じる
            ClsGlobal.clsCmdComPort.Close();
            // The port is closed before the result is read, so _revStatus and _comRead.CmdType
            // hold what CmdSendRead left in them.
            if (ClsGlobal.clsCmdComPort._revStatus != ClsCmdComPort.EN_RevStatus.OK)
            {
                return false;
            }

            // Only an AC, CS or PRINT reply counts as a device; any other read type returns false.
            switch (ClsGlobal.clsCmdComPort._comRead.CmdType)
            {
                case ComCommand.EN_CmdReadType.Cmd_AC:
                case ComCommand.EN_CmdReadType.Cmd_CS:
                case ComCommand.EN_CmdReadType.Cmd_Print:
                    return true;
            }
            return false;
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            // With nothing selected the click is ignored and the dialog stays open.
            if (cboComPort.SelectedIndex < 0)
            {
                return;
            }
            // The current port is saved so that a failed Open leaves _intPortNum as it was before
            // the click.
            int intPortNumBak = ClsGlobal.clsCmdComPort._intPortNum;
            int intPortNum = ((KeyValuePair<int, string>)cboComPort.SelectedItem).Key;

            //選択されたポートが開けるか確認する
            if (ClsGlobal.clsCmdComPort.Open(intPortNum) == false)
            {
                ClsGlobal.clsCmdComPort._intPortNum = intPortNumBak;
                //選択されたCom**は存在しないか既に使用中のため選択できません。
                DispMessage(ClsMessage.GetMsgItem(ClsMessage.EN_MessageType.ComPortSetting3, intPortNum.ToString("0")));
                return;
            }
            // The chosen port is only tested for opening and is closed again at once, so the
            // dialog leaves it closed.
            ClsGlobal.clsCmdComPort.Close();

            // Open(int) has already set _intPortNum to the chosen port; the caller writes the ini.
            this.DialogResult = DialogResult.OK;
            this.Close();
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        public void DispMessage(ClsMessage.StMsgBoxItem boxItem)
        {
            // This may be called through IPopUpMsgBox from another thread; Invoke runs this same
            // method on the form's UI thread and waits until the box is closed.
            if (this.InvokeRequired)
            {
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

        /// <summary>
        /// Builds a fixed 320x148 dialog whose combo box is a DropDownList, so only listed entries
        /// can be chosen, which keeps the KeyValuePair casts valid.
        /// </summary>
        private void InitializeComponent()
        {
            panel1 = new Panel();
            btnCancel = new Button();
            btnOK = new Button();
            btnSearch = new Button();
            cboComPort = new ComboBox();
            label1 = new Label();
            lblText1 = new Label();
            panel1.SuspendLayout();
            SuspendLayout();
            // 
            // panel1
            // 
            panel1.Controls.Add(btnCancel);
            panel1.Controls.Add(btnOK);
            panel1.Controls.Add(btnSearch);
            panel1.Controls.Add(cboComPort);
            panel1.Controls.Add(label1);
            panel1.Controls.Add(lblText1);
            panel1.Dock = DockStyle.Fill;
            panel1.Location = new Point(0, 0);
            panel1.Name = "panel1";
            panel1.Size = new Size(320, 148);
            panel1.TabIndex = 0;
            // 
            // btnCancel
            // 
            btnCancel.Font = new Font("ＭＳ Ｐゴシック", 11.25F, FontStyle.Regular, GraphicsUnit.Point, 128);
            btnCancel.Location = new Point(168, 100);
            btnCancel.Name = "btnCancel";
            btnCancel.Size = new Size(96, 36);
            btnCancel.TabIndex = 5;
            btnCancel.Text = "取消";
            btnCancel.UseVisualStyleBackColor = true;
            // 
            // btnOK
            // 
            btnOK.Font = new Font("ＭＳ Ｐゴシック", 11.25F, FontStyle.Regular, GraphicsUnit.Point, 128);
            btnOK.Location = new Point(56, 100);
            btnOK.Name = "btnOK";
            btnOK.Size = new Size(96, 36);
            btnOK.TabIndex = 4;
            btnOK.Text = "決定";
            btnOK.UseVisualStyleBackColor = true;
            // 
            // btnSearch
            // 
            btnSearch.Font = new Font("ＭＳ Ｐゴシック", 11.25F, FontStyle.Regular, GraphicsUnit.Point, 128);
            btnSearch.Location = new Point(228, 44);
            btnSearch.Name = "btnSearch";
            btnSearch.Size = new Size(80, 28);
            btnSearch.TabIndex = 3;
            btnSearch.Text = "機器検索";
            btnSearch.UseVisualStyleBackColor = true;
            // 
            // cboComPort
            // 
            cboComPort.DropDownStyle = ComboBoxStyle.DropDownList;
            cboComPort.Font = new Font("ＭＳ ゴシック", 11.25F, FontStyle.Regular, GraphicsUnit.Point, 128);
            cboComPort.FormattingEnabled = true;
            cboComPort.Location = new Point(100, 46);
            cboComPort.Name = "cboComPort";
            cboComPort.Size = new Size(120, 23);
            cboComPort.TabIndex = 2;
            // 
            // label1
            // 
            label1.BorderStyle = BorderStyle.Fixed3D;
            label1.Font = new Font("ＭＳ Ｐゴシック", 11.25F, FontStyle.Regular, GraphicsUnit.Point, 128);
            label1.Location = new Point(12, 46);
            label1.Name = "label1";
            label1.Size = new Size(84, 24);
            label1.TabIndex = 1;
            label1.Text = "COMポート：";
            label1.TextAlign = ContentAlignment.MiddleCenter;
            // 
            // lblText1
            // 
            lblText1.Font = new Font("ＭＳ Ｐゴシック", 9.75F, FontStyle.Regular, GraphicsUnit.Point, 128);
            lblText1.Location = new Point(12, 10);
            lblText1.Name = "lblText1";
            lblText1.Size = new Size(296, 18);
            lblText1.TabIndex = 0;
            lblText1.Text = "機器を接続したCOMポートを選択してください。";
            lblText1.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // FrmSetComm
            // 
            AutoScaleMode = AutoScaleMode.None;
            ClientSize = new Size(320, 148);
            Controls.Add(panel1);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "FrmSetComm";
            StartPosition = FormStartPosition.CenterScreen;
            this.Text = "通信ポート設定";
            panel1.ResumeLayout(false);
            ResumeLayout(false);
        }
    }
}
