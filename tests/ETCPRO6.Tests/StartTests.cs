/*
 * Runs the built program as a separate mono process to check that start-up writes the INI file and
 * that a second copy is held back. It then drives ClsIniFileData directly through TestEnv.Init to
 * check how INI values are read, kept or replaced. Both tests delete the INI file first, and the
 * second also deletes the registry key, so each starts from nothing.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;
using Xunit;

namespace ETCPRO6.Tests
{
    /// <summary>
    /// 起動（Program.Main）と INI ファイル（ClsIniFileData）
    /// </summary>
    public class StartTests
    {
        /// <summary>
        /// The program is started from, and its INI expected in, the test output folder.
        /// </summary>
        private static readonly string _strExeDir = AppDomain.CurrentDomain.BaseDirectory;

        private static Process StartProgram()
        {
            ProcessStartInfo psi = new ProcessStartInfo("mono", "ETCPRO6.exe")
            {
                WorkingDirectory = _strExeDir,
                UseShellExecute = false,
            };
            return Process.Start(psi);
        }

        /// <summary>
        /// Polls cond every 200 ms until it holds or time runs out, then checks once more so a
        /// condition met during the last sleep still counts.
        /// </summary>
        private static bool WaitFor(Func<bool> cond, int intMilliseconds)
        {
            Stopwatch sw = Stopwatch.StartNew();
            while (sw.ElapsedMilliseconds < intMilliseconds)
            {
                if (cond())
                {
                    return true;
                }
                Thread.Sleep(200);
            }
            return cond();
        }

        [Fact]
        public void Start_WritesIniBesideExe_AndASecondCopyStopsBeforeIt()
        {
            string strIni = Path.Combine(_strExeDir, "ETCPRO6.ini");
            File.Delete(strIni);
            Process first = StartProgram();
            Process second = null;
            try
            {
                // Waiting for the ComPort key rather than for the file alone avoids reading the
                // file before that key is written. Up to 30 s is allowed for the first start.
                Assert.True(WaitFor(() => File.Exists(strIni) && File.ReadAllText(strIni).Contains("ComPort="), 30000));
                string strText = File.ReadAllText(strIni);
                foreach (string strKey in new[] { "[ETCPRO]", "AppPath=", "CSVPath=", "ViewSort=NEW", "[RS232C]", "ComPort=1" })
                {
                    Assert.Contains(strKey, strText);
                }

                // 2つ目は複数起動抑止のメッセージで止まり、INI を読み書きするところまで進まない
                File.Delete(strIni);
                second = StartProgram();
                Assert.False(WaitFor(() => File.Exists(strIni), 5000));
                Assert.False(second.HasExited);
            }
            finally
            {
                // Both programs are killed even when an assertion fails; second is still null if
                // the test failed before starting it.
                first.Kill();
                second?.Kill();
                first.WaitForExit();
                second?.WaitForExit();
            }
        }

        [Fact]
        public void IniFile_Read_KeepsChangedKeys_AndFallsBackOnBadValues()
        {
            // INI のパスは現在のユーザーのレジストリ Software\VB and VBA Program Settings\ETCPRO6\vUP に記録される
            Registry.CurrentUser.DeleteSubKeyTree(@"Software\VB and VBA Program Settings\ETCPRO6", false);
            TestEnv.Init();
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(@"Software\VB and VBA Program Settings\ETCPRO6\vUP"))
            {
                Assert.Equal(ClsIniFileData._strIniAppFileName, key?.GetValue("string"));
            }
            // The recorded path uses backslashes, which are swapped for slashes to reach the file
            // here.
            string strIni = ClsIniFileData._strIniAppFileName.Replace('\\', '/');

            File.WriteAllText(strIni, "[ETCPRO]\r\nAppPath=/old\r\nCSVPath=/data/csv\r\nViewSort=OLD\r\n[RS232C]\r\nComPort=3\r\n");
            new ClsIniFileData().IniFile_Read();
            Assert.Equal("/data/csv", ClsIniFileData._strCsvFilePath);
            Assert.Equal("OLD", ClsIniFileData._strViewSort);
            Assert.Equal(3, ClsIniFileData._intComPort);
            // Reading rewrites AppPath with the current startup folder, while the other valid keys
            // keep the file's values.
            Assert.Contains("AppPath=" + Application.StartupPath, File.ReadAllText(strIni));

            // 範囲外の番号と知らない並び順はメモリ上だけ既定値、数字でない番号は既定値で書き直す
            File.WriteAllText(strIni, "[ETCPRO]\r\nViewSort=SIDE\r\n[RS232C]\r\nComPort=17\r\n");
            new ClsIniFileData().IniFile_Read();
            Assert.Equal("NEW", ClsIniFileData._strViewSort);
            Assert.Equal(1, ClsIniFileData._intComPort);
            Assert.Contains("ViewSort=SIDE", File.ReadAllText(strIni));
            Assert.Contains("ComPort=17", File.ReadAllText(strIni));

            File.WriteAllText(strIni, "[RS232C]\r\nComPort=COM2\r\n");
            new ClsIniFileData().IniFile_Read();
            // A non-numeric port is rewritten in the file as 1, unlike the out-of-range 17 above,
            // which stayed in the file.
            Assert.Contains("ComPort=1", File.ReadAllText(strIni));
            File.Delete(strIni);
        }
    }
}
