/*
 * Reads a card's usage history over the shared COM port one record at a time, newest first, and
 * then stores it. EtcCardRead opens the port and sends an LR request, first for the latest record
 * and then each time for the next older one. It copies each LD reply into the caller's list and
 * closes the port in its finally block. EtcCardDataWrite turns that list into database rows with
 * ClsCardDataDB.MakeData and passes them to the main database's add method, so it only stores what
 * the read collected.
 */
using System.Collections.Generic;
using System.Windows.Forms;

namespace ETCPRO6
{
    /// <summary>
    /// メイン画面
    /// </summary>
    public partial class FrmMain : Form, IPopUpMsgBox
    {
        #region カード読込
        /// <summary>
        /// カードの利用履歴を最新から１件ずつ読み込む（ワーカースレッドで実行）
        /// </summary>
        /// <param name="lstDataLDs">読み込んだ利用履歴（新しい順）</param>
        /// <returns>true:読込正常終了  false:読込失敗</returns>
        private bool EtcCardRead(ref List<DataLD> lstDataLDs)
        {
            bool bolResult = false;
            // One DataLD receives every reply, so each good record is copied before the next
            // GetData overwrites it.
            DataLD dataLD = new DataLD();
            // 最初は最新の履歴、以降は１つ古い履歴を要求する
            int intSelCmdLR = (int)ComCommand.EN_CmdLR.Latest;

            try
            {
                // ＣＯＭポートを開く
                if (ClsGlobal.clsCmdComPort.Open() == false)
                {
                    // Returning here still runs the finally block, so Close is called even when
                    // Open failed.
                    return false;
                }

                // The loop has no count limit and ends only through a break.
                while (true)
                {
                    // LR送信後、ACK・LD受信
                    ClsGlobal.clsCmdComPort.CmdSendRead2(ComCommand.EN_CmdSendType.Cmd_LR, 1000, intSelCmdLR: intSelCmdLR);

                    // タイムアウト・受信異常・LD以外の応答は読込失敗
                    if (ClsGlobal.clsCmdComPort._revStatus != ClsCmdComPort.EN_RevStatus.OK ||
                        ClsGlobal.clsCmdComPort._comRead.CmdType != ComCommand.EN_CmdReadType.Cmd_LD)
                    {
                        // The result stays false here, but any records already added remain in the
                        // caller's list.
                        break;
                    }

                    ClsGlobal.clsCmdComPort._comRead.GetData(ref dataLD);

                    if (dataLD.bolReadResult)
                    {
                        // 1件読込：コピーを追加して次の（１つ古い）履歴へ
                        DataLD dataLDCopy = new DataLD();
                        DataLD.Copy(dataLD, ref dataLDCopy);
                        lstDataLDs.Add(dataLDCopy);

                        // 進捗表示（最大値100）
                        StatusBarProgressValue(lstDataLDs.Count);

                        // For records A, B and C, the requests run Latest→A, OneOld→B, OneOld→C,
                        // then OneOld→end, giving the list [A, B, C] and a result of true.
                        intSelCmdLR = (int)ComCommand.EN_CmdLR.OneOld;
                    }
                    else if (dataLD.bolReadResultEnd || dataLD.bolReadResultNoData)
                    {
                        // 最後まで読込済、または履歴なし：正常終了
                        bolResult = true;
                        // A card with no history also ends here as a success, with an empty list.
                        break;
                    }
                    else
                    {
                        // アクセス異常・カード異常・その他：読込失敗
                        break;
                    }
                }
            }
            finally
            {
                // ＣＯＭポートを閉じる
                ClsGlobal.clsCmdComPort.Close();
            }

            return bolResult;
        }

        /// <summary>
        /// 読み込んだ利用履歴を一時テーブル（TBL_ETC_TEMP）に書き込む
        /// </summary>
        /// <param name="lstDataLDs">読み込んだ利用履歴</param>
        /// <returns>true:書込成功  false:書込失敗</returns>
        private bool EtcCardDataWrite(List<DataLD> lstDataLDs)
        {
            List<ClsCardDataDB> lstCardDataDBs = new List<ClsCardDataDB>();

            // マスターから名称を取得し、登録済みかどうかを確認する
            if (ClsCardDataDB.MakeData(lstDataLDs, ref lstCardDataDBs) == false)
            {
                return false;
            }

            // If MakeData fails, nothing is written.
            return ClsGlobal.clsMainDB.SetDataTableCardDataAdd(lstCardDataDBs);
        }
        #endregion
    }
}
