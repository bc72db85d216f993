/*
 * Checks a serial command port and polls the connected device, and lets the count and sum labels
 * be copied through a right-click menu. PollingENQ opens the shared port held in ClsGlobal, sends
 * ENQ and answers each reply in a loop, updating the card status display, button state and print
 * flags in ClsStatusInfo. ComPortCheck runs a single ENQ exchange to report whether the port
 * answers with a recognized reply. Both read the outcome of each CmdSendRead from the port
 * object's _revStatus and _comRead.CmdType, and close the port when done. The two MouseDown
 * handlers record in _popCopy which label was clicked, and the menu's Click handler reads it.
 */
using System;
using System.Data;
using System.IO.Ports;
using System.Threading;
using System.Windows.Forms;

namespace ETCPRO6
{
    /// <summary>
    /// メイン画面
    /// </summary>
    public partial class FrmMain : Form,IPopUpMsgBox
    {
        #region ポーリング接続共通
        /// <summary>
        /// ENQをCOM送信する
        /// </summary>
        private void PollingENQ()
        {
            // retFlag stays false when the port number is zero or negative, so Open is never tried
            // and the failure branch below runs.
            bool retFlag = false;
            // ＣＯＭポートがある場合は、ポートを開く
            if (ClsGlobal.clsCmdComPort._intPortNum > 0)
            {
                retFlag = ClsGlobal.clsCmdComPort.Open();
            }

            // ＣＯＭポートがない場合は、メインメニューにポーリング再接続を許可
            if (retFlag == false)
            {
                // ＣＯＭポートが開けなかった場合、直前に印字中の設定を解除しておく
                ClsGlobal.clsCmdComPort._comRead.PrintFlag = false;
                // This reset of the read and send print flags, the check flag and the printer
                // status is the same one applied on timeout and in ComPortCheck.
                ClsGlobal.clsCmdComPort._comSend.PrintFlag = false;
                ClsGlobal.clsCmdComPort._bolPrnCheckFlag = true;
                ClsStatusInfo.PrnConnectFlag = false;
                CardStatusDisplay(ClsMessage.EN_CardStatus.NoConnect);
                ButtonEnableSetting(EN_DispEnableType.PollingConnecting);
                return;
            }

            // 印字確認開始
            if (ClsGlobal.clsCmdComPort._comRead.PrintFlag == false)
            {
                // When no print was under way, the check restarts and the printer shows as not
                // connected until a Print reply arrives in the loop below.
                ClsGlobal.clsCmdComPort._bolPrnCheckFlag = true;
                ClsGlobal.clsCmdComPort._comSend.PrintFlag = false;
                ClsStatusInfo.PrnConnectFlag = false;
            }

            // Enq送信
            ClsGlobal.clsCmdComPort.CmdSendRead(ComCommand.EN_CmdSendType.Cmd_ENQ, 800);

            // Each case sends the next command, and the next pass reads that command's result, so
            // the loop keeps going only while every exchange returns OK with an AC, CS or Print
            // reply.
            bool boleventFunction = true;
            while (boleventFunction)
            {
                switch (ClsGlobal.clsCmdComPort._revStatus)
                {
                    case ClsCmdComPort.EN_RevStatus.OK:
                        switch (ClsGlobal.clsCmdComPort._comRead.CmdType)
                        {
                            case ComCommand.EN_CmdReadType.Cmd_AC:
                                // DuplicateControl is set to 1 before ET is sent, here and in
                                // ComPortCheck.
                                ClsGlobal.clsCmdComPort._comSend.DuplicateControl = 1;
                                // ET送信後、CS受信(CR/LF受信はない)
                                ClsGlobal.clsCmdComPort.CmdSendRead(ComCommand.EN_CmdSendType.Cmd_ET, 800);
                                break;
                            case ComCommand.EN_CmdReadType.Cmd_CS:
                                // CSの場合、カードステータスを表示してSPを送信する
                                ClsGlobal.clsCmdComPort._comRead.GetData(ref _dataCS);
                                ClsMessage.EN_CardStatus cStatus = ComCmdDataMsg.GetCardStatus2(_dataCS.intCardStatus);
                                CardStatusDisplay(cStatus);
                                // The printer connected status follows the send-side PrintFlag,
                                // which in this loop only the Print case sets to true.
                                ClsStatusInfo.PrnConnectFlag = ClsGlobal.clsCmdComPort._comSend.PrintFlag;
                                ClsStatusInfo.cardStatus = cStatus;
                                ButtonEnableSetting(EN_DispEnableType.PollingConnecting);
                                ClsGlobal.clsCmdComPort.CmdSendRead(ComCommand.EN_CmdSendType.Cmd_SP, 800);
                                break;
                            case ComCommand.EN_CmdReadType.Cmd_Print:
                                // Printの場合、Print以降にPrintFlagを立てる
                                ClsGlobal.clsCmdComPort._comSend.PrintFlag = true;
                                // A Print reply confirms printing, so the check flag is cleared
                                // and ENQ is sent again to keep polling.
                                ClsGlobal.clsCmdComPort._bolPrnCheckFlag = false;
                                ClsStatusInfo.PrnConnectFlag = true;
                                // Enq送信
                                ClsGlobal.clsCmdComPort.CmdSendRead(ComCommand.EN_CmdSendType.Cmd_ENQ, 800);
                                break;
                            default:
                                boleventFunction = false;
                                break;
                        }//switch　(CmdType)　
                        break;
                    // A timeout leaves the flags and display in the same state as a port that
                    // could not be opened.
                    case ClsCmdComPort.EN_RevStatus.TimeOut: // Timeout;
                        // 印字未確認のため直前の印字中の設定を解除しておく
                        ClsGlobal.clsCmdComPort._comRead.PrintFlag = false;
                        ClsGlobal.clsCmdComPort._comSend.PrintFlag = false;
                        ClsGlobal.clsCmdComPort._bolPrnCheckFlag = true;
                        ClsStatusInfo.PrnConnectFlag = false;
                        CardStatusDisplay(ClsMessage.EN_CardStatus.NoConnect);
                        ButtonEnableSetting(EN_DispEnableType.PollingConnecting);
                        boleventFunction = false;
                        break;
                    // Any other receive status ends the loop without changing flags or display.
                    default:
                        boleventFunction = false;
                        break;
                }//switch　(_revStatus)　
            }
            // Every exit from the loop closes the port; only the early return after a failed open
            // skips this.
            ClsGlobal.clsCmdComPort.Close();
            return;
        }
        #endregion

        #region COMポートチェック共通
        /// <summary>
        /// 使用するコミュニケーションポートが通信可能かチェックする
        /// </summary>
        /// <returns>true:通信可  false:通信不可</returns>
        private bool ComPortCheck()
        {
            // 印字未確認のため直前の印字中の設定を解除しておく
            ClsGlobal.clsCmdComPort._comRead.PrintFlag = false;
            ClsGlobal.clsCmdComPort._comSend.PrintFlag = false;
            ClsGlobal.clsCmdComPort._bolPrnCheckFlag = true;
            ClsStatusInfo.PrnConnectFlag = false;

            bool retFlag;

            // ポートを開く
            retFlag = ClsGlobal.clsCmdComPort.Open(ClsGlobal.clsCmdComPort._intPortNum);
            // If the port cannot be opened, the method returns false with the print flags already
            // cleared above.
            if (retFlag == false)
            {
                return false;
            }

            // Enq送信
            ClsGlobal.clsCmdComPort.CmdSendRead(ComCommand.EN_CmdSendType.Cmd_ENQ, 400);
            // The check reads the status and reply type kept from the ENQ exchange. The port stays
            // open until the reply has been handled, so an AC can still be answered with ET.
            if (ClsGlobal.clsCmdComPort._revStatus != ClsCmdComPort.EN_RevStatus.OK)
            {
                ClsGlobal.clsCmdComPort.Close();
                return false;
            }

            // retFlag is reused as the result: only AC, CS and Print replies count as a working
            // port, and any other reply type gives false.
            retFlag = false;
            switch (ClsGlobal.clsCmdComPort._comRead.CmdType)
            {
                case ComCommand.EN_CmdReadType.Cmd_AC:
                    // The result of the ET exchange is not checked, so an AC reply counts as
                    // success whatever follows.
                    ClsGlobal.clsCmdComPort._comSend.DuplicateControl = 1;
                    // ET送信後、CS受信(CR/LF受信はない)
                    ClsGlobal.clsCmdComPort.CmdSendRead(ComCommand.EN_CmdSendType.Cmd_ET, 800);
                    retFlag = true;
                    break;
                case ComCommand.EN_CmdReadType.Cmd_CS:
                    retFlag = true;
                    break;
                case ComCommand.EN_CmdReadType.Cmd_Print:
                    retFlag = true;
                    break;
            }

            // ポートを閉じる
            ClsGlobal.clsCmdComPort.Close();
            return retFlag;
        }

        #endregion

        /// <summary>
        /// Both right-click handlers share mnuPopUp and only change its caption and _popCopy, which
        /// mnuPopUpCopy_Click reads later.
        /// </summary>
        private void lblCountValue_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button == System.Windows.Forms.MouseButtons.Right)
            {
                // 右クリック時、ポップアップメニューを表示する
                this.mnuPopUpCopy.Text = "件数をコピー";
                this._popCopy = PopUpCopyType.Count;
                Control ctl = (Control)sender;
                this.mnuPopUp.Show(ctl, e.Location);
            }
        }

        private void lblSumValue_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button == System.Windows.Forms.MouseButtons.Right)
            {
                // 右クリック時、ポップアップメニューを表示する
                this.mnuPopUpCopy.Text = "合計金額をコピー";
                this._popCopy = PopUpCopyType.Sum;
                Control ctl = (Control)sender;
                this.mnuPopUp.Show(ctl, e.Location);
            }
        }

        /// <summary>
        /// Any _popCopy value other than Count copies the sum label.
        /// </summary>
        private void mnuPopUpCopy_Click(object sender, EventArgs e)
        {
            string strCopy;
            if(this._popCopy == PopUpCopyType.Count)
            {
                // 件数のコピー
                strCopy = this.lblCountValue.Text;
            }
            else
            {
                // 合計のコピー
                strCopy = this.lblSumValue.Text;
            }
            // The label's last character is dropped, so a label reading "1234X" is copied as
            // "1234".
            strCopy = strCopy.Substring(0, strCopy.Length - 1);

            // Passing true keeps the copied text on the clipboard after the application exits.
            Clipboard.SetDataObject(strCopy, true);
        }

        /// <summary>
        /// 使用中のリソースをすべてクリーンアップします。
        /// </summary>
        /// <param name="disposing">マネージ リソースを破棄する場合は true、それ以外は false</param>
        protected override void Dispose(bool disposing)
        {
            // components is only disposed when disposing is true and it exists.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
