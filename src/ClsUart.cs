/*
 * Wraps a serial port with open and close helpers, a scan for openable COM ports, and async read
 * and write calls that can time out. Each timed call creates a fresh cancellation source,
 * registers SetCancelRegistration on its token, and starts the matching System.Timers.Timer. When
 * the timer elapses, its handler sets the timeout flag and cancels the source. The registration
 * then closes the underlying stream, so the pending stream call fails, and the call's catch blocks
 * turn that failure into a TimeoutException, an OperationCanceledException or a wrapped
 * IOException. Read calls share one source, timer and flag, and write calls share another set, so
 * overlapping timed reads use one timer and one source.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using System.IO;
using System.IO.Ports;
using System.Timers;
using System.Management;
using System.Text.RegularExpressions;

namespace ETCPRO6
{
    /// <summary>
    /// Port settings such as baud rate come from the inherited SerialPort properties; this class
    /// itself only ever sets PortName.
    /// </summary>
    public class ClsUart : SerialPort , IDisposable
    {
        // uart read timeout count
        protected System.Timers.Timer _timCancelRead ;
        /// <summary>
        /// Write-side counterpart of the read timer: on its first Elapsed it stops itself, marks a
        /// write timeout and cancels _ctsWrite.
        /// </summary>
        protected System.Timers.Timer _timCancelWrite;
        protected CancellationTokenSource _ctsRead;     // cts for readsync
        protected CancellationTokenSource _ctsWrite;    // cts for writesync
        /// <summary>
        /// Set by a timer's Elapsed handler just before it cancels the source; the catch blocks
        /// test it to tell a timeout from any other cancellation of the same source, and every
        /// timed call clears it before starting its timer.
        /// </summary>
        protected bool _bolTimeOutRead;
        protected bool _bolTimeOutWrite;
        /// <summary>
        /// Holds the name last built by ComOpen, even when the port was already open and PortName
        /// kept its earlier value.
        /// </summary>
        string ComPortName = "";

        /// <summary>
        /// クラスコンストラクタ
        /// </summary>
        public ClsUart ()
        {
            // Both timers are created stopped and their Elapsed handlers are attached once for the
            // object's lifetime; each timed call sets its own interval before enabling one.
            _bolTimeOutRead = false;
            _bolTimeOutWrite = false;
            _timCancelRead = new System.Timers.Timer();
            this._timCancelRead.Enabled = false;
            this._timCancelRead.Interval = 1000;
            this._timCancelRead.Elapsed += this._timCancelRead_Elapsed ;

            _timCancelWrite = new System.Timers.Timer();
            this._timCancelWrite.Enabled = false;
            this._timCancelWrite.Interval = 1000;
            this._timCancelWrite.Elapsed += this._timCancelWrite_Elapsed;

        }
        /// <summary>
        /// Runs on a thread-pool thread when a write overruns its timeout; the flag is set before
        /// Cancel because Cancel runs the registered close callback, which unblocks the writer, and
        /// the writer's catch block reads the flag.
        /// </summary>
        void _timCancelWrite_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            _timCancelWrite.Enabled = false;
            _bolTimeOutWrite = true;
            _ctsWrite?.Cancel();
        }
        /// <summary>
        /// Same sequence for reads; the null check covers a timer firing before any read has
        /// created _ctsRead.
        /// </summary>
        void _timCancelRead_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            _timCancelRead.Enabled = false;
            _bolTimeOutRead = true;
            _ctsRead?.Cancel();
        }
        /// <summary>
        /// Ties the token to the port: on cancellation the callback closes BaseStream, which makes
        /// a pending ReadAsync or WriteAsync on it fail, then reopens the port if it had been open
        /// so the next call finds it usable. The caller disposes the returned registration when its
        /// operation ends, as the read and write methods do in finally.
        /// </summary>
        protected void SetCancelRegistration ( out CancellationTokenRegistration tokenRegistration, CancellationToken token)
        {
            tokenRegistration = token.Register(() =>
            {
                try
                {
                    // Captured first, so the reopen below happens only for a port that was open
                    // when cancellation arrived.
                    bool bol_open = base.IsOpen;
                    base.BaseStream.Close();
                    if (bol_open)
                    {
                        base.Open();
                        while (!IsOpen)
                        {
                            Task.Delay(1);
                        }
                    }
                }
                catch { }
                return;
            });
        }

        /// <summary>
        /// リソース破棄処理
        /// </summary>
        public new void Dispose()
        {
            // Timers are stopped and then disposed; the cancellation sources are only
            // dereferenced, not cancelled. Because the class lists IDisposable again, a using
            // block or an IDisposable call reaches this method, while a call through a
            // SerialPort-typed reference reaches the base Dispose and skips this cleanup.
            _timCancelRead.Enabled = false;
            _timCancelWrite.Enabled = false;
            _timCancelRead.Dispose();
            _timCancelWrite.Dispose();
            _ctsRead = null ;
            _ctsWrite = null;
            this.Close();
            base.Dispose();
        }
        /// <summary>
        /// Uart OPEN
        /// </summary>
        /// <param name="ComPortNum"></param>
        /// <returns></returns>
        public bool ComOpen( int ComPortNum )
        {
            // The number is formatted without padding, so 3 gives COM3 and 12 gives COM12. If the
            // port is already open, PortName is left unchanged and true is still returned. Any
            // exception yields false, with the message going only to debug output.
            bool status = false;
            ComPortName = "COM" + ComPortNum.ToString("0");
            try
            {
                if (!IsOpen)
                {
                    PortName = ComPortName;
                    Open();
                }
                status = true;
            }
            catch (UnauthorizedAccessException ex) { Debug.WriteLine("Error : Port " + ComPortName + " is in use. (" + ex + ")"); }
            catch (Exception ex) { Debug.WriteLine("Uart exception: " + ex); }
            return (status);
        }

        /// <summary>
        /// Uart CLOSE
        /// </summary>
        public void ComClose()
        {
            // Closes the stream and then the port only when open, so calling it on a closed port
            // does nothing; exceptions during close are swallowed.
            try
            {
                if (this.IsOpen)
                {
                    this.BaseStream.Close();
                    this.Close();
                }
            }
            catch {}

        }

        /// <summary>
        /// 接続されているシリアルポート名を取得する
        /// </summary>
        /// <param name="dicComPort"></param>
        public static void GetSeiralPortName(out Dictionary<int, string> dicComPort )
        {
            // Builds a map from port number to name for every Plug and Play device whose WMI Name
            // contains a COM designation and whose port can actually be opened; a port already
            // held elsewhere fails to open and is left out.
            dicComPort = new Dictionary<int, string>();

            Regex r = new Regex("(COM[1-9][0-9]?[0-9]?)"); //COM1-COM999を取得する 
            ManagementClass mc = new ManagementClass("Win32_PnPEntity"); //Win32_PnPEntityオブジェクトを取得 
            ManagementObjectCollection moc = mc.GetInstances(); //指定したクラスのプロパティを取得する
            // One SerialPort instance is reused for every probe; it is closed after each
            // successful open and disposed after the loop.
            SerialPort sp = new SerialPort();

            //Nameプロパティ取得
            foreach (ManagementObject mo in moc)
            {
                //nameプロパティが取れない場合もあるのでnullかどうか判断
                object ob = mo.GetPropertyValue("Name");
                if (ob != null)
                {
                    string val = ob.ToString();
                    if (r.IsMatch(val))
                    {
                        // Takes the text after the last "(COM" and drops the closing parenthesis:
                        // "USB Serial Port (COM3)" gives "COM3", and the key becomes 3.
                        int index = val.LastIndexOf("(COM");
                        string strPortName = val.Substring(index + 1).Replace(")", "");

                        try
                        {
                            // If the text after COM is not a plain number, Parse throws and the
                            // entry is skipped.
                            int idx = Int32.Parse(strPortName.Replace("COM", ""));
                            val = strPortName;
                            sp.PortName = strPortName;
                            sp.Open();
                            if ( sp.IsOpen)
                            {
                                sp.Close();
                                // A number reported twice makes Add throw; the catch drops the
                                // duplicate and keeps the first entry.
                                dicComPort.Add(idx, val);
                            }
                        }
                        catch { }
                    }
                }
            }
            if (sp.IsOpen) { sp.Close(); }
            sp.Dispose();
        }

        /// <summary>
        /// Uart非同期書込み処理
        /// </summary>
        /// <param name="sndbuff"></param>
        /// <param name="offset"></param>
        /// <param name="sndcnt"></param>
        /// <returns></returns>
        public async Task WriteUartAsync(byte[] sndbuff, int offset, int sndcnt)
        {
            // Untimed write that waits as long as the stream does; IOExceptions are rewrapped as
            // IOExceptions, and anything else becomes a plain Exception with the original as its
            // inner exception.
            try
            {
                await base.BaseStream.WriteAsync(sndbuff, offset, sndcnt );
            }
            catch (System.IO.IOException ex)
            {
                throw new System.IO.IOException("WriteUartAsync IOException", ex);
            }
            catch (System.Exception ex)
            {
                throw new System.Exception("WriteUartAsync Exception", ex);
            }
        }
        /// <summary>
        /// tmout is in milliseconds and becomes the timer interval, so it must be positive;
        /// System.Timers.Timer rejects an interval of zero or less with ArgumentException.
        /// </summary>
        public async Task WriteUartAsync(byte[] sndbuff, int offset, int sndcnt, int tmout)
        {
            // The previous source is disposed and replaced, so each call starts with an
            // uncancelled token; the Elapsed handler cancels whichever source is current.
            _ctsWrite?.Dispose();
            _ctsWrite = new CancellationTokenSource();

            SetCancelRegistration(out var tokenRegistration, _ctsWrite.Token); // cts キャンセルしたらuart クリア

            // キャンセルタイマークリア
            this._timCancelWrite.Enabled = false;
            // The timer is already stopped here, so changing the interval cannot fire a countdown
            // left over from an earlier call.
            this._timCancelWrite.Interval = tmout;
            try
            {
                _bolTimeOutWrite = false;
                // The flag is cleared and the timer started right before the write, so the timeout
                // covers only the stream call.
                this._timCancelWrite.Enabled = true;
                await base.BaseStream.WriteAsync(sndbuff, offset, sndcnt, _ctsWrite.Token);
                // Stopping the timer on success keeps a late Elapsed from marking a timeout after
                // the write has completed.
                this._timCancelWrite.Enabled = false;
            }
            catch (System.IO.IOException ex)
            {
                this._timCancelWrite.Enabled = false;
                // With tmout 500 and a write still pending after 500 ms, the handler sets the flag
                // and cancels, the stream closes, and this branch throws TimeoutException. A
                // cancelled source without the flag comes from some other Cancel, and an
                // uncancelled one means a port error.
                if (_ctsWrite.IsCancellationRequested)
                {
                    if (_bolTimeOutWrite)
                    {
                        throw new System.TimeoutException("WiteUartAsync TimeoutException.", ex);
                    }
                    else
                    {
                        throw new System.OperationCanceledException("WriteUartAsync operation Cancelled.", ex);
                    }
                }
                else
                {
                    throw new System.IO.IOException("WriteUartAsync IOException.", ex);
                }
            }
            catch (System.Exception ex)
            {
                this._timCancelWrite.Enabled = false;
                throw new System.Exception("WriteSerialAsync Exception.", ex);
            }
            finally
            {
                // The registration is disposed before the source, so no close-and-reopen callback
                // stays attached once the write has finished.
                tokenRegistration.Dispose();
                _ctsWrite?.Dispose();
            }
        }
        /// <summary>
        /// Uart 非同期読込み
        /// </summary>
        /// <param name="revbuff"></param>
        /// <param name="offset"></param>
        /// <param name="revcnt"></param>
        /// <param name="tmout"></param>
        /// <param name="delay"></param>
        /// <returns></returns>
        public async Task<int> ReadUartAsync(byte[] revbuff, int offset, int revcnt, int tmout, int delay = 0)
        {

            // Reads exactly revcnt bytes into revbuff starting at offset, or throws. One
            // tmout-millisecond timer covers the whole loop, so all the bytes must arrive within
            // that time however they are split.
            int total = 0;
            _ctsRead?.Dispose();
            _ctsRead = new CancellationTokenSource();

            SetCancelRegistration(out var tokenRegistration, _ctsRead.Token); // cts キャンセルしたらuart クリア
            // キャンセルタイマークリア
            this._timCancelRead.Enabled = false;
            this._timCancelRead.Interval = tmout;
            // The optional delay runs before the timer starts, so it never counts against tmout.
            if (delay > 0) { await Task.Delay(delay); }

            _bolTimeOutRead = false;
            this._timCancelRead.Enabled = true;
            try
            {


                // 受信開始
                while (total < revcnt)
                {
                    // Each read asks only for what is still missing, and the local offset advances
                    // with it; for revcnt 8 with a first read of 5 bytes, total becomes 5 and the
                    // second request is for 3 bytes at offset+5.
                    int rlt = await base.BaseStream.ReadAsync(revbuff, offset, revcnt - total, _ctsRead.Token);
                    total += rlt;
                    offset += rlt;
                }
                // Reached only after all bytes have arrived; a revcnt of zero or less skips the
                // loop and returns 0.
                this._timCancelRead.Enabled = false;

            }
            catch (System.IO.IOException ex)
            {
                this._timCancelRead.Enabled = false;
                // Same three-way split as the timed write: timer fired, other cancellation, or a
                // port error.
                if (_ctsRead.IsCancellationRequested)
                {
                    if (_bolTimeOutRead)
                    {
                        throw new System.TimeoutException("ReadUartAsync TimeoutException.", ex);
                    }
                    else
                    {
                        throw new System.OperationCanceledException("ReadUartAsync operation Cancelled.", ex);
                    }
                }
                else
                {
                    throw new System.IO.IOException("ReadUartAsync IOException.", ex);
                }
            }
            catch (System.Exception ex)
            {
                this._timCancelRead.Enabled = false;
                throw new System.Exception("ReadUartAsync Exception.", ex);
            }
            finally
            {
                tokenRegistration.Dispose();
                _ctsRead?.Dispose();
            }
            // For a positive revcnt this equals revcnt, because no read can ask for more than the
            // remainder.
            return total;
        }
        /// <summary>
        /// Uart 非同期読込み
        /// </summary>
        /// <param name="revbuff"></param>
        /// <param name="offset"></param>
        /// <param name="revcnt"></param>
        /// <param name="tmout1"></param>
        /// <param name="tmout2"></param>
        /// <param name="delay"></param>
        /// <returns></returns>
        /// <exception cref="System.TimeoutException"></exception>
        /// <exception cref="System.OperationCanceledException"></exception>
        /// <exception cref="System.IO.IOException"></exception>
        /// <exception cref="System.Exception"></exception>
        public async Task<int> ReadUartAsync2(byte[] revbuff, int offset, int revcnt, int tmout1, int tmout2, int delay = 0)
        {
            // Like ReadUartAsync, but the timer restarts for each chunk: the first read gets
            // tmout1 ms and every later read gets tmout2 ms. With tmout1 1000 and tmout2 50, a
            // reply may take up to a second to begin, but fails if the bytes stop for 50 ms before
            // revcnt is reached.
            int total = 0;
            _ctsRead?.Dispose();
            _ctsRead = new CancellationTokenSource();

            SetCancelRegistration(out var tokenRegistration, _ctsRead.Token); // cts キャンセルしたらuart クリア
            // キャンセルタイマークリア
            this._timCancelRead.Enabled = false;
            this._timCancelRead.Interval = tmout1;
            if (delay > 0) { await Task.Delay(delay); }

            _bolTimeOutRead = false;
            this._timCancelRead.Enabled = true;
            try
            {
                // 受信開始
                while (total < revcnt)
                {
                    _bolTimeOutRead = false;
                    this._timCancelRead.Enabled = true;
                    int rlt = await base.BaseStream.ReadAsync(revbuff, offset, revcnt - total, _ctsRead.Token);
                    // The timer stops between reads so the interval can switch to tmout2 without a
                    // countdown running; the next iteration clears the flag and restarts the
                    // timer.
                    this._timCancelRead.Enabled = false;

                    this._timCancelRead.Interval = tmout2;
                    total += rlt;
                    offset += rlt;
                }

            }
            catch (System.IO.IOException ex)
            {
                this._timCancelRead.Enabled = false;
                if (_ctsRead.IsCancellationRequested)
                {
                    if (_bolTimeOutRead)
                    {
                        throw new System.TimeoutException("ReadUartAsync2 TimeoutException.", ex);
                    }
                    else
                    {
                        throw new System.OperationCanceledException("ReadUartAsync2 operation Cancelled.", ex);
                    }
                }
                else
                {
                    throw new System.IO.IOException("ReadUartAsync2 IOException.", ex);
                }
            }
            catch (System.Exception ex)
            {
                this._timCancelRead.Enabled = false;
                throw new System.Exception("ReadUartAsync2 Exception.", ex);
            }
            finally
            {
                tokenRegistration.Dispose();
                _ctsRead?.Dispose();
            }
            return (total);
        }
    }
}
