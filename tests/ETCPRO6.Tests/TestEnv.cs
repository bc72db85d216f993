/*
 * Puts the program into its post-start-up state for tests: Init runs the start-up steps, then
 * ResetDatabases rebuilds both databases from the checked-in SQL schema and points ClsGlobal at
 * them. WhileModal lets a test answer message boxes and dialogs that would otherwise block its
 * thread. MessageText reads a message box's text for assertions.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

namespace ETCPRO6.Tests
{
    /// <summary>
    /// テストの共通準備: Program.Main と同じ順の初期化、スキーマから作り直したデータベース、
    /// テスト中に開くモーダル画面（メッセージボックス・ダイアログ）への応答。
    /// </summary>
    internal static class TestEnv
    {
        /// <summary>チェックアウトのルートフォルダ</summary>
        public static readonly string RepoRoot = GetRepoRoot();

        /// <summary>
        /// テスト用データベースの置き場所。テストホストの StartupPath は SDK のフォルダなので、
        /// データベースはプロセスごとの一時フォルダに作り、ClsGlobal の両DBをそこへ向ける。
        /// </summary>
        public static readonly string DbFolder = Path.Combine(Path.GetTempPath(), "etcpro6-tests-" + Process.GetCurrentProcess().Id);

        /// <summary>
        /// CallerFilePath supplies this source file's path at build time, and going two folders up
        /// from its folder reaches the checkout root.
        /// </summary>
        private static string GetRepoRoot([CallerFilePath] string strPath = "")
        {
            return Path.GetFullPath(Path.Combine(Path.GetDirectoryName(strPath), "..", ".."));
        }

        /// <summary>
        /// Program.Main と同じ初期化をして、両データベースを作り直す
        /// </summary>
        public static void Init(FrmMain.EN_SoftType enSoftType = FrmMain.EN_SoftType.ETC)
        {
            ComCmdDataMsg.DataInit();
            ClsMessage.MessageInit(enSoftType);
            new ClsIniFileData().IniFile_Read();
            ClsGlobal.DataInitialyze();
            // The port number comes from the INI value just read, so IniFile_Read has to run
            // before this line.
            ClsGlobal.clsCmdComPort._intPortNum = ClsIniFileData._intComPort;
            ClsStatusInfo.OperatingCondition = 0;
            ResetDatabases();
        }

        /// <summary>
        /// src/db/*.sql から両データベースを作り直し、ClsGlobal をそれに向ける
        /// </summary>
        public static void ResetDatabases()
        {
            Directory.CreateDirectory(DbFolder);
            foreach (string strName in new[] { "ETC_DAT", "ETC_MST" })
            {
                string strMdb = Path.Combine(DbFolder, strName + ".mdb");
                // The old file is deleted so the schema is applied to a new file rather than on
                // top of earlier data.
                File.Delete(strMdb);
                ProcessStartInfo psi = new ProcessStartInfo("sqlite3", "\"" + strMdb + "\"")
                {
                    UseShellExecute = false,
                    RedirectStandardInput = true,
                };
                using (Process proc = Process.Start(psi))
                {
                    // The schema is piped to sqlite3 on standard input. Closing the input ends the
                    // session, so WaitForExit returns once the database has been written.
                    proc.StandardInput.Write(File.ReadAllText(Path.Combine(RepoRoot, "src", "db", strName + ".sql")));
                    proc.StandardInput.Close();
                    proc.WaitForExit();
                }
            }
            ClsGlobal.clsMasterDB = new ClsOleDataBase(DbFolder + @"\ETC_MST.mdb");
            ClsGlobal.clsMainDB = new ClsOleDataBase(DbFolder + @"\ETC_DAT.mdb");
        }

        /// <summary>
        /// job を呼び出しスレッドで実行し、その間に開いたモーダル画面を1回ずつ onModal に渡す
        /// （UI スレッド上。閉じるのは onModal の役目）
        /// </summary>
        public static void WhileModal(Action<Form> onModal, Action job)
        {
            List<Form> lstSeen = new List<Form>();
            // This Timer is the Windows Forms one, which ticks on the calling thread only while
            // messages are pumped. onModal therefore runs while job sits in a modal loop such as a
            // message box.
            using (Timer timer = new Timer { Interval = 50 })
            {
                timer.Tick += (sender, e) =>
                {
                    // OpenForms is copied first because onModal may close forms and change the
                    // collection mid-loop. lstSeen stops a form that is still open on the next
                    // tick from being passed again.
                    foreach (Form form in new ArrayList(Application.OpenForms))
                    {
                        if (form.Modal && form.Visible && !lstSeen.Contains(form))
                        {
                            lstSeen.Add(form);
                            onModal(form);
                        }
                    }
                };
                timer.Start();
                job();
                timer.Stop();
            }
        }

        /// <summary>
        /// メッセージボックス画面の本文
        /// </summary>
        public static string MessageText(Form box)
        {
            // Reads the non-public instance field msgbox_text by reflection, and returns null if
            // there is no such field or it doesn't hold a string.
            FieldInfo field = box.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
            return field?.GetValue(box) as string;
        }
    }
}
