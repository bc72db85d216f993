/*
 * Starts the program: it takes the software type from the first argument, loads the messages and
 * allows only one running instance through a named mutex. It then reads the ini file, puts the
 * saved COM port on the shared port object, warns about a small screen or raised DPI and runs
 * FrmMain.
 */
using System;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;

namespace ETCPRO6
{
    /// <summary>
    /// アプリケーションのメインエントリポイント
    /// </summary>
    internal static class Program
    {
        /// <summary>
        /// 起動引数の1番目がソフト種別（ETC / Normal / Bouei / Futansha3、無指定はETC）
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            FrmMain.EN_SoftType enSoftType = FrmMain.EN_SoftType.ETC;
            // Only an exact, case-sensitive member name is accepted; a wrong case, a number or a
            // missing argument keeps ETC.
            if (args.Length > 0 && Enum.IsDefined(typeof(FrmMain.EN_SoftType), args[0]))
            {
                enSoftType = (FrmMain.EN_SoftType)Enum.Parse(typeof(FrmMain.EN_SoftType), args[0]);
            }

            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            //メッセージ初期化
            ComCmdDataMsg.DataInit();
            // Messages are loaded before the mutex check because the duplicate-start warning is
            // taken from them.
            ClsMessage.MessageInit(enSoftType);

            //複数起動抑止
            using (Mutex mutex = new Mutex(true, "ETCPRO6", out bool bolCreatedNew))
            {
                // The mutex name already exists, so this process shows the warning and exits
                // before reading the ini file.
                if (!bolCreatedNew)
                {
                    ClsMessage.StMsgBoxItem stMsgItem = ClsMessage.GetMsgItem(ClsMessage.EN_MessageType.MultipleActivatioPrevention);
                    MessageBox.Show(stMsgItem.strMessage, stMsgItem.strTitol, stMsgItem.buttons, stMsgItem.icon);
                    return;
                }

                //INIファイル読込
                new ClsIniFileData().IniFile_Read();

                //共有データ初期化
                ClsGlobal.DataInitialyze();
                ClsGlobal.clsCmdComPort._intPortNum = ClsIniFileData._intComPort;

                //画面領域・DPIチェック
                ClsMessage.StMsgBoxItem stCheckItem;
                Rectangle recScreen = Screen.PrimaryScreen.Bounds;
                // A screen too small on either side gives a warning, for example 1366x600 because
                // 600 < 666; it is only a warning and startup goes on.
                if (recScreen.Width < 1024 || recScreen.Height < 666)
                {
                    stCheckItem = ClsMessage.GetMsgItem(ClsMessage.EN_MessageType.ResolutionSettingOrLess, new string[0]);
                    MessageBox.Show(stCheckItem.strMessage, stCheckItem.strTitol, stCheckItem.buttons, stCheckItem.icon);
                }
                using (Graphics graphics = Graphics.FromHwnd(IntPtr.Zero))
                {
                    // Above 96 means text scaling above 100%, while these forms set AutoScaleMode
                    // to None and are not scaled, so the user is warned.
                    if (graphics.DpiX > 96f)
                    {
                        stCheckItem = ClsMessage.GetMsgItem(ClsMessage.EN_MessageType.DPISettingOrHigher);
                        MessageBox.Show(stCheckItem.strMessage, stCheckItem.strTitol, stCheckItem.buttons, stCheckItem.icon);
                    }
                }

                Application.Run(new FrmMain(enSoftType));
                mutex.ReleaseMutex();
            }
        }
    }
}
