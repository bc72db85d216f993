/*
 * Plays the card unit on a serial port. socat joins two pseudo-terminals, one linked as COM<n> in
 * the current folder for the program to open and one in the temp folder for EtcUnit.exe. The unit
 * runs through a shell so its print-record output lands in a file. Start returns only after the
 * unit reports ready on standard error, and cleans up if any step fails. Dispose stops the unit
 * before socat, caches the printed lines and deletes the links and file; after that, PrintedLines
 * returns the cache.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;

namespace ETCPRO6.Tests
{
    /// <summary>
    /// テスト用のカードユニット: socat の pty ペアの一方を作業フォルダの COM&lt;n&gt; として置き、
    /// もう一方で EtcUnit.exe（stubs/EtcUnit）を動かす。Dispose で両方を止めてリンクを消す。
    /// </summary>
    internal sealed class UnitStandIn : IDisposable
    {
        private readonly string _strComLink;
        private readonly string _strUnitLink;
        private readonly string _strPrintFile;
        private Process _procSocat;
        private Process _procUnit;
        /// <summary>
        /// This stays null until Dispose, which is how PrintedLines tells a running unit from a
        /// stopped one.
        /// </summary>
        private List<string> _lstPrinted;

        /// <summary>
        /// ユニットが受け取ったデスクトップ印刷レコード（デコード済み、1件1行）
        /// </summary>
        public List<string> PrintedLines
        {
            get
            {
                // ユニットは ACK を返す前にこのファイルへ書き終えている（Dispose 後は止めたときの内容）
                if (_lstPrinted != null)
                {
                    return _lstPrinted;
                }
                // A missing file means the unit has printed nothing yet.
                return File.Exists(_strPrintFile) ? File.ReadAllLines(_strPrintFile).ToList() : new List<string>();
            }
        }

        private UnitStandIn(int intPortNum)
        {
            // Process id and port number go into the temp names so parallel test processes and
            // several units don't share files.
            string strTag = "etcunit-" + Process.GetCurrentProcess().Id + "-" + intPortNum;
            _strComLink = Path.Combine(Directory.GetCurrentDirectory(), "COM" + intPortNum);
            _strUnitLink = Path.Combine(Path.GetTempPath(), strTag + ".pty");
            _strPrintFile = Path.Combine(Path.GetTempPath(), strTag + ".printed");
        }

        /// <summary>
        /// pty ペアと EtcUnit.exe を起動し、ユニットが応答できるようになってから返す
        /// </summary>
        /// <param name="intPortNum">プログラム側のポート番号（COM&lt;n&gt;）</param>
        /// <param name="strHistoryFile">カード利用履歴ファイル</param>
        /// <param name="options">EtcUnit.exe のオプション（--status=X, --printer, --no-paper, --printer-silent, --read-error=X）</param>
        public static UnitStandIn Start(int intPortNum, string strHistoryFile, params string[] options)
        {
            UnitStandIn unit = new UnitStandIn(intPortNum);
            try
            {
                unit.StartProcesses(strHistoryFile, options);
            }
            catch
            {
                // Dispose handles processes that never started, so a partial start is undone
                // before the exception is rethrown.
                unit.Dispose();
                throw;
            }
            return unit;
        }

        private void StartProcesses(string strHistoryFile, string[] options)
        {
            // Leftovers from an earlier run are removed so the wait below only sees links made by
            // this socat.
            File.Delete(_strComLink);
            File.Delete(_strUnitLink);
            File.Delete(_strPrintFile);

            ProcessStartInfo psiSocat = new ProcessStartInfo("socat",
                "pty,raw,echo=0,link=\"" + _strComLink + "\" pty,raw,echo=0,link=\"" + _strUnitLink + "\"")
            {
                UseShellExecute = false,
            };
            _procSocat = Process.Start(psiSocat);
            Stopwatch sw = Stopwatch.StartNew();
            // Polls every 20 ms and gives up if socat exits or 10 s pass without both links.
            while (!(File.Exists(_strComLink) && File.Exists(_strUnitLink)))
            {
                if (_procSocat.HasExited || sw.ElapsedMilliseconds > 10000)
                {
                    throw new InvalidOperationException("socat did not make the pty pair");
                }
                Thread.Sleep(20);
            }

            // EtcUnit.exe はテスト出力フォルダ（xunit がシャドウコピーしても CodeBase は元の場所）
            string strExe = Path.Combine(Path.GetDirectoryName(new Uri(typeof(UnitStandIn).Assembly.CodeBase).LocalPath), "EtcUnit.exe");
            // Each argument is wrapped in single quotes for the shell; options follow the pty link
            // and the full history-file path.
            string strArgs = string.Join(" ", new[] { strExe, _strUnitLink, Path.GetFullPath(strHistoryFile) }.Concat(options).Select(s => "'" + s + "'"));
            // 印刷レコードの行（標準出力）はファイルへ（ユニットが ACK 前に書き終えるので、読むときに取りこぼさない）
            ProcessStartInfo psiUnit = new ProcessStartInfo("/bin/sh", "-c \"exec mono " + strArgs + " > '" + _strPrintFile + "'\"")
            {
                UseShellExecute = false,
                RedirectStandardError = true,
            };
            _procUnit = Process.Start(psiUnit);

            // ユニットはポートを開いたら標準エラーに ready を書く
            string strLine;
            string strErr = "";
            // Lines before ready are kept only for the error message. A null line means standard
            // error closed, so the unit ended without getting ready.
            while ((strLine = _procUnit.StandardError.ReadLine()) != null && !strLine.Contains("ready"))
            {
                strErr += strLine + "\n";
            }
            if (strLine == null)
            {
                throw new InvalidOperationException("EtcUnit.exe did not start: " + strErr);
            }
            // 以降の標準エラーは読み捨てる（パイプが詰まらないように）
            StreamReader srErr = _procUnit.StandardError;
            // A background thread drains the rest of standard error so a full pipe can't block the
            // unit, and it doesn't keep the test host alive.
            new Thread(() => srErr.ReadToEnd()) { IsBackground = true }.Start();
        }

        /// <summary>
        /// ユニットと socat を止め、リンクを消す
        /// </summary>
        public void Dispose()
        {
            // The unit stops before socat, and the printed lines are cached after it stops but
            // before the file is deleted. A second Dispose keeps the first cache.
            StopProcess(ref _procUnit);
            StopProcess(ref _procSocat);
            if (_lstPrinted == null)
            {
                _lstPrinted = PrintedLines;
            }
            File.Delete(_strPrintFile);
            File.Delete(_strComLink);
            File.Delete(_strUnitLink);
        }

        /// <summary>
        /// Kills the process if it is still running and waits up to 5 s. InvalidOperationException
        /// is ignored so cleanup continues, and nulling the ref makes repeat calls return at once.
        /// </summary>
        private static void StopProcess(ref Process proc)
        {
            if (proc == null)
            {
                return;
            }
            try
            {
                if (!proc.HasExited)
                {
                    proc.Kill();
                }
                proc.WaitForExit(5000);
            }
            catch (InvalidOperationException)
            {
            }
            proc.Dispose();
            proc = null;
        }
    }
}
