/*
 * Exchanges framed messages with a device over a serial line. ComPort sets the line to 19200 baud,
 * 8 data bits, no parity and one stop bit. It sends raw bytes and reads one frame at a time,
 * sizing each read from the frame's lead byte and, for STX frames, from a two-byte length. It
 * reports a byte count or one of the codes -10, -2, -1 or 0. ClsCmdComPort drives ComPort: each
 * Cmd method resets its public result fields, sends a command built by ComSendData, retries the
 * receive only on timeout, copies the frame out of a shared buffer, classifies it with ComReadData
 * and answers STX frames with an ACK when the reader asks.
 */
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Windows.Forms;

using System.Threading;
using System.Threading.Tasks;


namespace ETCPRO6
{
    /// <summary>
    /// Opening, closing, buffer discards and the cancellation sources, timers and timeout flags
    /// used below are inherited from ClsUart.
    /// </summary>
    public class ComPort : ClsUart
    {
        /// <summary>
        /// Milliseconds that the ClsCmdComPort methods block after sending an ACK when
        /// bolAckSndWait is true.
        /// </summary>
        public const int _AckSendWait = 50;


        /// <summary>
        /// Applies the line settings only, leaving PortName unchanged. init_com() with no argument
        /// resolves to the private parameterless overload, not to init_com(int) with its default.
        /// </summary>
        public ComPort()
        {
            init_com();
        }

        public ComPort(int ComPortNum)
        {
            init_com(ComPortNum);
        }

        /// <summary>
        /// PortName is set only for pnum above zero, for example 3 gives "COM3". For 0 or a
        /// negative number the current name is kept, and the fixed line settings are applied in
        /// every case.
        /// </summary>
        public void init_com(int pnum=0)
        {
            if (pnum > 0)
            {
                string strComName = "COM" + pnum.ToString("0");
                this.PortName = strComName;

            }

            // C# prefers the parameterless private overload here over this method with its default
            // value, so this is not a recursive call.
            init_com();
        }


        /// <summary>
        /// Fixed settings: 8N1 with no handshake, a 4096-byte read buffer and a 2048-byte write
        /// buffer. Read and write timeouts of -1 are the infinite timeout of System.IO.Ports, so
        /// the tmout arguments of the methods below bound each wait.
        /// </summary>
        void init_com()
        {
            this.BaudRate = 19200;
            this.Parity = Parity.None;
            this.DataBits = 8;
            this.StopBits = StopBits.One;
            this.Handshake = Handshake.None;
            this.ReadBufferSize = 4096;
            this.WriteBufferSize = 2048;
            this.ReadTimeout = -1;
            this.WriteTimeout = -1;
        }

        /// <summary>
        /// Closes first, so calling this on an open port reopens it under ComPortNum; returns
        /// ComOpen's result.
        /// </summary>
        public bool ComPortOpen(int ComPortNum)
        {
            ComClose();
            return ComOpen(ComPortNum);
        }

        /// <summary>
        /// Drops unread and unsent bytes before closing the port.
        /// </summary>
        public void ComPortClose()
        {
            DiscardInBuffer();
            DiscardOutBuffer();
            ComClose();
        }

        /// <summary>
        /// Synchronous write. Returns sndcnt on success, -10 if the port is closed and -2 for any
        /// exception; this overload never returns 0 or -1.
        /// </summary>
        public int Send(byte[] sndbuff, int offset, int sndcnt)
        {
            if (IsOpen == false)
            {
                return -10;
            }

            try
            {
                // Both buffers are cleared before every send, so bytes left over from an earlier
                // exchange cannot be read as part of the reply to this one.
                DiscardInBuffer();
                DiscardOutBuffer();

                this.BaseStream.Write(sndbuff, offset, sndcnt);

                return sndcnt;
            }
            catch
            {
                return -2;
            }
        }

        /// <summary>
        /// Same as the three-argument Send, but waits at most tmout milliseconds. A write not
        /// finished in time is reported as -2, the same as an error, not as the timeout code 0.
        /// </summary>
        public int Send(byte[] sndbuff, int offset, int sndcnt, int tmout)
        {
            if (IsOpen == false)
            {
                return -10;
            }

            try
            {
                DiscardInBuffer();
                DiscardOutBuffer();

                // WriteAsync starts the write, and Wait(tmout) blocks the caller until it finishes
                // or tmout milliseconds pass.
                var tsk = this.BaseStream.WriteAsync(sndbuff, offset, sndcnt);
                if (tsk.Wait(tmout))
                {
                    return sndcnt;
                }
                else
                {
                    return -2;
                }
            }
            catch
            {
                return -2;
            }
        }

        /// <summary>
        /// Asynchronous send bounded by the write timer. Returns sndcnt on success, -10 if the port
        /// is closed, 0 when cancelled while _bolTimeOutWrite is set, -1 when cancelled with that
        /// flag clear, and -2 for any other failure.
        /// </summary>
        public async Task<int> SendAsync(byte[] sndbuff, int offset, int sndcnt, int tmout)
        {
            if (IsOpen == false)
            {
                return -10;
            }

            // Each call needs a new token source, because a cancelled source cannot be reset; the
            // registration made by SetCancelRegistration is disposed in finally.
            _ctsWrite?.Dispose();
            _ctsWrite = new CancellationTokenSource();
            CancellationTokenRegistration tokenRegistration;
            SetCancelRegistration(out tokenRegistration, _ctsWrite.Token);

            // The timer is disabled before its interval changes, and the flag is cleared before it
            // is re-enabled. A true value left over from an earlier call therefore cannot turn
            // this call's cancellation into a 0.
            _timCancelWrite.Enabled = false;
            _timCancelWrite.Interval = tmout;
            _bolTimeOutWrite = false;
            _timCancelWrite.Enabled = true;

            try
            {
                DiscardInBuffer();
                DiscardOutBuffer();

                // Passing _ctsWrite.Token lets a cancellation of that source end the write early.
                // ConfigureAwait(false) keeps the rest of the method off the caller's
                // synchronization context.
                await this.BaseStream.WriteAsync(sndbuff, offset, sndcnt, _ctsWrite.Token).ConfigureAwait(false);

                // The timer is stopped as soon as the write completes, so it cannot act on a
                // finished send.
                _timCancelWrite.Enabled = false;

                return sndcnt;
            }
            catch
            {
                _timCancelWrite.Enabled = false;

                // The token state decides between cancellation (0 or -1) and any other exception
                // (-2).
                if (_ctsWrite.IsCancellationRequested)
                {
                    if (_bolTimeOutWrite)
                    {
                        return 0;
                    }
                    else
                    {
                        return -1;
                    }
                }
                else
                {
                    _timCancelWrite.Enabled = false;
                    return -2;
                }
            }
            finally
            {
                // Runs on every exit path, including the returns inside try.
                tokenRegistration.Dispose();
                _ctsWrite?.Dispose();
            }
        }

        /// <summary>
        /// Reads one frame into buffer and blocks the calling thread. The read starts with 5 bytes
        /// and widens once the lead byte is known: STX first reads to 7 bytes for the length, then
        /// to the full frame; NAK reads to 6; ENQ and ACK stop at 5; any other lead byte is shifted
        /// out. Returns the frame length, or -10, -2, -1 or 0 coded as in SendAsync.
        /// </summary>
        public int Recv(byte[] buffer, int tmout)
        {
            if (IsOpen == false)
            {
                return -10;
            }

            int revcnt;
            int total_revcnt = 0;
            int maxlen;
            // The lead byte is not examined until 5 bytes are in; ENQ and ACK frames end here.
            maxlen = 5;

            _ctsRead?.Dispose();
            _ctsRead = new CancellationTokenSource();
            CancellationTokenRegistration tokenRegistration;
            SetCancelRegistration(out tokenRegistration, _ctsRead.Token);

            // Same timer and flag handling as SendAsync, using the read timer, read flag and read
            // token source.
            _timCancelRead.Stop();
            _timCancelRead.Interval = tmout;
            _bolTimeOutRead = false;
            _timCancelRead.Start();

            try
            {
                bool bolrendflag = false;
                while (total_revcnt < maxlen)
                {
                    // .Result blocks until the read finishes, and a failure arrives wrapped in an
                    // AggregateException that the bare catch still handles. Each read asks only
                    // for the bytes still missing up to maxlen, so no byte beyond the current
                    // target is taken.
                    revcnt = this.BaseStream.ReadAsync(buffer, total_revcnt, maxlen - total_revcnt, _ctsRead.Token).Result;
                    total_revcnt = total_revcnt + revcnt;
                    // The frame is inspected only when the current target is reached. A continue
                    // inside this switch restarts the while loop with the larger target.
                    if (total_revcnt >= maxlen)
                    {
                        // Only the lead byte decides the frame type; the case values come from
                        // ComCommand.ConstDef.
                        switch (buffer[0])
                        {
                            case ComCommand.ConstDef.STX:
                                // 5 bytes do not yet reach an STX frame's length field, so the
                                // target moves to 7 to cover offsets 5 and 6.
                                if (maxlen < 7)
                                {
                                    maxlen = 7;
                                    continue;
                                }
                                else if (maxlen == 7)
                                {
                                    // Big-endian length from bytes 5 and 6, plus 9: for example
                                    // 0x00, 0x10 gives 16 and a target of 25 bytes. The value
                                    // 0x5052 is replaced by a fixed 12-byte target, as the comment
                                    // below states.
                                    maxlen = (buffer[5] << 8) | buffer[6];
                                    if (maxlen == 0x5052)
                                    {
                                        //印刷データ取得応答はLen=0x5052なので12byteに差し替える
                                        maxlen = 12;
                                    }
                                    else
                                    {
                                        maxlen = 9 + maxlen;
                                    }
                                    // A frame longer than the caller's buffer (1024 bytes in
                                    // ClsCmdComPort) is rejected as -2 before its body is read.
                                    if (maxlen > buffer.Length)
                                    {
                                        _timCancelRead.Enabled = false;
                                        return -2;
                                    }
                                    continue;
                                }
                                else
                                {
                                    // Reached only once the whole STX frame is in, because the
                                    // computed target is always at least 9.
                                    bolrendflag = true;
                                }
                                break;
                            case ComCommand.ConstDef.ENQ:
                            case ComCommand.ConstDef.ACK:
                                bolrendflag = true;
                                break;
                            case ComCommand.ConstDef.NAK:
                                // NAK frames are one byte longer than ENQ and ACK, so the target
                                // becomes 6.
                                if (maxlen < 6)
                                {
                                    maxlen = 6;
                                    continue;
                                }
                                else
                                {
                                    bolrendflag = true;
                                }
                                break;
                            // An unknown lead byte is dropped by shifting the buffer left one
                            // place and lowering the count. The loop then reads one more byte and
                            // checks the new lead byte. For example, 5 bytes of junk, STX, …
                            // become STX, … with 4 counted, and a fifth byte is fetched.
                            default:
                                //不正データ読み棄て
                                Array.Copy(buffer, 1, buffer, 0, maxlen);
                                total_revcnt--;
                                break;
                        }
                    }

                    // The timer is disabled as soon as a whole frame is in.
                    if (bolrendflag)
                    {
                        _timCancelRead.Enabled = false;
                        break;
                    }
                }

                // Bytes shifted out as junk are not part of this count.
                return total_revcnt;
            }
            catch
            {
                _timCancelRead.Enabled = false;
                // Mapped as in SendAsync: 0 for a timeout, -1 for other cancellation, -2 for any
                // other exception.
                if (_ctsRead.IsCancellationRequested)
                {
                    if (_bolTimeOutRead)
                    {
                        return 0;
                    }
                    else
                    {
                        return -1;
                    }
                }
                else
                {
                    return -2;
                }
            }
            finally
            {
                // Also runs after the early -2 return for an oversized frame.
                tokenRegistration.Dispose();
                _ctsRead?.Dispose();
            }
        }

        /// <summary>
        /// Non-blocking form of Recv with the same framing rules and return codes.
        /// </summary>
        public async Task<int> RecvAsync(byte[] buffer, int tmout)
        {
            if (IsOpen == false)
            {
                return -10;
            }

            int revcnt;
            int total_revcnt = 0;
            int maxlen = 5;

            _ctsRead?.Dispose();
            _ctsRead = new CancellationTokenSource();
            CancellationTokenRegistration tokenRegistration;
            SetCancelRegistration(out tokenRegistration, _ctsRead.Token);

            _timCancelRead.Stop();
            _timCancelRead.Interval = tmout;
            _bolTimeOutRead = false;
            _timCancelRead.Start();

            try
            {
                bool bolrendflag = false;
                while (total_revcnt < maxlen)
                {
                    // The read is awaited with ConfigureAwait(false). The framing logic after it
                    // is identical to Recv, so a change to one needs the same change in the other.
                    revcnt = await this.BaseStream.ReadAsync(buffer, total_revcnt, maxlen - total_revcnt, _ctsRead.Token).ConfigureAwait(false);
                    total_revcnt = total_revcnt + revcnt;
                    if (total_revcnt >= maxlen)
                    {
                        switch (buffer[0])
                        {
                            case ComCommand.ConstDef.STX:
                                if (maxlen < 7)
                                {
                                    maxlen = 7;
                                    continue;
                                }
                                else if (maxlen == 7)
                                {
                                    maxlen = (buffer[5] << 8) | buffer[6];
                                    if (maxlen == 0x5052)
                                    {
                                        //印刷データ取得応答はLen=0x5052なので12byteに差し替える
                                        maxlen = 12;
                                    }
                                    else
                                    {
                                        maxlen = 9 + maxlen;
                                    }
                                    if (maxlen > buffer.Length)
                                    {
                                        _timCancelRead.Enabled = false;
                                        return -2;
                                    }
                                    continue;
                                }
                                else
                                {
                                    bolrendflag = true;
                                }
                                break;
                            case ComCommand.ConstDef.ENQ:
                            case ComCommand.ConstDef.ACK:
                                bolrendflag = true;
                                break;
                            case ComCommand.ConstDef.NAK:
                                if (maxlen < 6)
                                {
                                    maxlen = 6;
                                    continue;
                                }
                                else
                                {
                                    bolrendflag = true;
                                }
                                break;
                            default:
                                //不正データ読み棄て
                                Array.Copy(buffer, 1, buffer, 0, maxlen);
                                total_revcnt--;
                                break;
                        }
                    }

                    if (bolrendflag)
                    {
                        _timCancelRead.Enabled = false;
                        break;
                    }
                }

               return total_revcnt;
            }
            catch
            {
                _timCancelRead.Enabled = false;
                if (_ctsRead.IsCancellationRequested)
                {
                    if (_bolTimeOutRead)
                    {
                        return 0;
                    }
                    else
                    {
                        return -1;
                    }
                }
                else
                {
                    return -2;
                }
            }
            finally
            {
                tokenRegistration.Dispose();
                _ctsRead?.Dispose();
            }
        }
    }

    /// <summary>
    /// Command layer over one ComPort. Its methods are synchronous and leave their outcome in the
    /// public result fields, which each one resets at entry, so those fields hold only the latest
    /// call's result.
    /// </summary>
    public class ClsCmdComPort
    {
        /// <summary>
        /// TimeOut, Cancel, Error and NoOpen equal the codes returned by ComPort, and any positive
        /// count maps to OK. NoSendData and RevDataInvalid are set only by this class.
        /// </summary>
        public enum EN_RevStatus
        {
            OK = 0x1,
            TimeOut = 0x00,
            Cancel = -0x01,
            Error = -0x02,
            NoOpen = -10,
            NoSendData = -20,
            RevDataInvalid = -21
        }

        ComPort _comPort;
        public ComSendData _comSend;
        public ComReadData _comRead;

        /// <summary>
        /// Shared receive buffer. Recv rejects frames longer than its 1024 bytes, and each Cmd
        /// method copies the received frame out of it.
        /// </summary>
        private byte[] _bytBuff;
        /// <summary>
        /// Copy of exactly _intRevLength received bytes, or null when the receive failed or was
        /// never reached.
        /// </summary>
        public byte[] _bytRevData;
        public int _intRevLength;
        public string _strRevMessage;
        public EN_RevStatus _revStatus;
        public int _intPortNum;
        /// <summary>
        /// One-shot request: the next STX frame processed copies PrintFlag from _comRead to
        /// _comSend, then clears this flag.
        /// </summary>
        public bool _bolPrnCheckFlag;

        public ClsCmdComPort()
        {
            _comPort = new ComPort();
            _comSend = new ComSendData();
            _comRead = new ComReadData();
            // Open() without arguments uses port 1 until Open(int) stores another number.
            _intPortNum = 1;
            _bytBuff = new byte[1024];
            _bolPrnCheckFlag = false;
        }

        /// <summary>
        /// Stores the number, so a later Open() without arguments reuses it.
        /// </summary>
        public bool Open(int PortNum)
        {
            _intPortNum = PortNum;

            return Open();
        }
        /// <summary>
        /// An open port is closed before settings are reapplied, so a new port number takes effect;
        /// returns ComOpen's result.
        /// </summary>
        public bool Open()
        {
            if (_comPort.IsOpen)
            {
                _comPort.Close();
            }

            _comPort.init_com(_intPortNum);
            return _comPort.ComOpen(_intPortNum);
        }

        /// <summary>
        /// Unlike ComPortClose, this does not discard the buffers first.
        /// </summary>
        public void Close()
        {
            _comPort.ComClose();
        }


        //コムポート一覧
        public void GetComName(ref ComboBox comboBox)
        {
            // Replaces the list's items with the ports reported by ClsUart.GetSeiralPortName.
            Dictionary<int, string> dicComPort;
            ClsUart.GetSeiralPortName(out dicComPort);

            comboBox.Items.Clear();
            foreach (KeyValuePair<int, string> item in dicComPort)
            {
                comboBox.Items.Add(item);
            }
            // Items are KeyValuePair entries: the list shows Value, and SelectedValue gives Key.
            comboBox.DisplayMember = "Value";
            comboBox.ValueMember = "Key";

            // The first entry is selected only when at least one port was found; an empty list is
            // left with no selection.
            if(comboBox.Items.Count > 0)
            {
                comboBox.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// Receives one frame without sending anything first, checks it, and acknowledges it when
        /// the reader asks. Reads are retried only on timeout.
        /// </summary>
        public void CmdRead(int tmout, int retry, bool bolAckSndWait = true)
        {
            EN_RevStatus en_revStatus;

            int intRevCnt = 0;
            string strMessage = "";

            // Reset so that a failed call leaves no data from the previous one.
            _bytRevData = null;
            _intRevLength = 0;
            _strRevMessage = "";
            _revStatus = EN_RevStatus.OK;

            int i;
            // A read is repeated only after a timeout (0); an error, a cancellation or a frame
            // ends the loop. For example, retry = 2 allows three timed-out reads before TimeOut is
            // reported.
            for (i = 0; i < retry + 1; i++)
            {
                intRevCnt = _comPort.Recv(_bytBuff, tmout);
                if (intRevCnt != 0)
                {
                    break;
                }
            }

            if (intRevCnt == -10)
            {
                strMessage = " CmdRead RecvAsync NoOpen !!";
                en_revStatus = EN_RevStatus.NoOpen;
            }
            else if (intRevCnt == 0)
            {
                strMessage = " CmdRead RecvAsync TimeOut !!";
                en_revStatus = EN_RevStatus.TimeOut;
            }
            else if (intRevCnt == -1)
            {
                strMessage = " CmdRead CmdRead RecvAsync Cancel !!";
                en_revStatus = EN_RevStatus.Cancel;
            }
            else if (intRevCnt == -2)
            {
                strMessage = " CmdRead RecvAsync Error !!";
                en_revStatus = EN_RevStatus.Error;
            }
            else
            {
                strMessage = " CmdRead RecvAsync OK !!";
                // A positive count is a whole frame. Only those bytes are copied, so
                // _bytRevData.Length equals _intRevLength.
                _intRevLength = intRevCnt;
                _bytRevData = new byte[intRevCnt];
                Array.Copy(_bytBuff, _bytRevData, intRevCnt);
                en_revStatus = EN_RevStatus.OK;
            }

            if (en_revStatus != EN_RevStatus.OK)
            {
                _strRevMessage = strMessage;
                _revStatus = en_revStatus;
                return;
            }



            bool bolCheck;
            bool bolAckSend;
            bool bolAckCheck;
            // GetFrameType sets FirstByteType and gives bolAckCheck, which becomes the verdict for
            // each of the four frame types handled below.
            _comRead.GetFrameType(_bytRevData, out bolAckCheck); //データタイプを識別 
            //データタイプで処理を分岐
            bolCheck = false;
            bolAckSend = false;

            _comRead.ResetCmdType();
            switch (_comRead.FirstByteType)
            {
                case ComCommand.EN_FirstByte.STX:
                    // For STX frames the verdict is bolAckCheck, set two lines on. The reader's
                    // PrintFlag and AckReply are read only after GetInfoData has run.
                    bolCheck = _comRead.GetInfoData(_bytRevData, _bolPrnCheckFlag);
                    if (_bolPrnCheckFlag)
                    {
                        _comSend.PrintFlag = _comRead.PrintFlag;
                        _bolPrnCheckFlag = false;
                    }
                    // AckReply decides whether an ACK goes back for this frame.
                    bolAckSend = _comRead.AckReply;
                    bolCheck = bolAckCheck;
                    break;
                case ComCommand.EN_FirstByte.ACK:
                    bolCheck = bolAckCheck;
                    break;
                case ComCommand.EN_FirstByte.ENQ:
                    bolCheck = bolAckCheck;
                    break;
                case ComCommand.EN_FirstByte.NAK:
                    // NAK frames are passed to SetNAKError before the verdict is taken.
                    _comRead.SetNAKError(_bytRevData);
                    bolCheck = bolAckCheck;
                    break;
            }

            //ACK送信チェック
            if (bolAckSend == true)
            {
                byte[] bs = null;
                _comSend.GetSendCommand(ComCommand.EN_FirstByte.ACK, out bs);

                // The ACK is sent with a 100 ms limit; the status set below depends only on
                // bolCheck, not on this send.
                intRevCnt = _comPort.Send(bs, 0, bs.Length, 100);
                strMessage = " CmdRead SendAsync ACK Send OK !!";

                if (bolAckSndWait)
                {
                    // Blocks the calling thread for _AckSendWait (50 ms).
                    System.Threading.Tasks.Task.Delay(ComPort._AckSendWait).Wait();
                }
            }

            // A lead byte other than STX, ACK, ENQ or NAK leaves bolCheck false and yields
            // RevDataInvalid.
            if (bolCheck)
            {
                strMessage = " CmdRead RecvAsync Data OK !!";
                _strRevMessage = strMessage;
                _revStatus = EN_RevStatus.OK;
            }
            else
            {
                strMessage = " CmdRead RecvAsync Data Error !!";
                _strRevMessage = strMessage;
                _revStatus = EN_RevStatus.RevDataInvalid;
            }
        }

        /// <summary>
        /// Sends a print-out command and reads one reply frame. Only send and receive failures
        /// change _revStatus; once a frame has arrived the status stays OK whatever its type, and
        /// no ACK is sent.
        /// </summary>
        public void CmdSendRead(DesktopPrintOutData printOutData, int tmout, int retry = 0)
        {
            byte[] bytSendData = null;

            _bytRevData = null;
            _intRevLength = 0;
            _strRevMessage = "";
            _revStatus = EN_RevStatus.OK;

            //送信電文作成
            _comSend.GetSendPrintOutCommand(printOutData, out bytSendData);

            // When no command could be built, nothing is sent and _strRevMessage stays empty.
            if (bytSendData == null)
            {
                _revStatus = EN_RevStatus.NoSendData;
                return;
            }


            //送信
            EN_RevStatus en_revStatus;
            int intRevCnt;
            string strMessage = "";

            // Sent with a 100 ms limit, so only -10, -2 or the byte count can come back, and a
            // write that misses the limit is reported as Error.
            intRevCnt = _comPort.Send(bytSendData, 0, bytSendData.Length, 100);

            // Each send code maps directly onto EN_RevStatus, with a message naming this method
            // and the send step.
            if (intRevCnt == -10)
            {
                strMessage = " CmdSendRead SendAsync NoOpen !!";
                en_revStatus = EN_RevStatus.NoOpen;
            }
            else if (intRevCnt == 0)
            {
                strMessage = " CmdSendRead SendAsync TimeOut !!";
                en_revStatus = EN_RevStatus.TimeOut;
            }
            else if (intRevCnt == -1)
            {
                strMessage = " CmdSendRead SendAsync Cancel !!";
                en_revStatus = EN_RevStatus.Cancel;
            }
            else if (intRevCnt == -2)
            {
                strMessage = " CmdSendRead SendAsync Error !!";
                en_revStatus = EN_RevStatus.Error;
            }
            else
            {
                en_revStatus = EN_RevStatus.OK;
            }

            if (en_revStatus != EN_RevStatus.OK)
            {
                _strRevMessage = strMessage;
                _revStatus = en_revStatus;
                return;
            }

            //受信

            int i;
            // At most retry + 1 reads, repeated only after a timeout; the default retry of 0 means
            // one read.
            for (i = 0; i <= retry; i++)
            {
                intRevCnt = _comPort.Recv(_bytBuff, tmout);
                if (intRevCnt != 0)
                {
                    break;
                }
            }

            // Receive codes are mapped the same way, and only a positive count copies data out.
            if (intRevCnt == -10)
            {
                strMessage = " CmdSendRead RecvAsync NoOpen !!";
                en_revStatus = EN_RevStatus.NoOpen;
            }
            else if (intRevCnt == 0)
            {
                strMessage = " CmdSendRead RecvAsync TimeOut !!";
                en_revStatus = EN_RevStatus.TimeOut;
            }
            else if (intRevCnt == -1)
            {
                strMessage = " CmdSendRead RecvAsync Cancel !!";
                en_revStatus = EN_RevStatus.Cancel;
            }
            else if (intRevCnt == -2)
            {
                strMessage = " CmdSendRead RecvAsync Error !!";
                en_revStatus = EN_RevStatus.Error;
            }
            else
            {
                strMessage = " CmdSendRead RecvAsync OK !!";
                _intRevLength = intRevCnt;
                _bytRevData = new byte[intRevCnt];
                Array.Copy(_bytBuff, _bytRevData, intRevCnt);
                en_revStatus = EN_RevStatus.OK;
            }

            if (en_revStatus != EN_RevStatus.OK)
            {
                _strRevMessage = strMessage;
                _revStatus = en_revStatus;
                return;
            }


            bool bolAckCheck;
            // FirstByteType is used only to route NAK frames to SetNAKError; bolAckCheck is not
            // used here.
            _comRead.GetFrameType(_bytRevData, out bolAckCheck); //データタイプを識別 
            //データタイプで処理を分岐
            switch (_comRead.FirstByteType)
            {
                case ComCommand.EN_FirstByte.ACK:
                    break;
                case ComCommand.EN_FirstByte.NAK:
                    _comRead.SetNAKError(_bytRevData);
                    break;
            }
        }


        /// <summary>
        /// Sends an ENQ, ET, SP or LR command and reads one reply. It checks the reply like CmdRead
        /// and acknowledges STX replies when the reader asks. Any other command type builds nothing
        /// and ends with NoSendData.
        /// </summary>
        public void CmdSendRead(ComCommand.EN_CmdSendType eN_Cmd, int tmout, bool bolAckSndWait = true, int retry = 0, int intSelCmdLR = 0)
        {
            byte[] bytSendData = null;

            _bytRevData = null;
            _intRevLength = 0;
            _strRevMessage = "";
            _revStatus = EN_RevStatus.OK;

            //送信電文作成
            switch (eN_Cmd)
            {
                case ComCommand.EN_CmdSendType.Cmd_ENQ:
                    _comSend.GetSendCommand(ComCommand.EN_FirstByte.ENQ, out bytSendData);
                    break;
                case ComCommand.EN_CmdSendType.Cmd_ET:
                    _comSend.GetSendCommand(ComCommand.EN_CmdSendType.Cmd_ET, false, true, out bytSendData, null);
                    break;
                case ComCommand.EN_CmdSendType.Cmd_SP:
                    _comSend.GetSendCommand(ComCommand.EN_CmdSendType.Cmd_SP, false, true, out bytSendData, null);
                    break;
                case ComCommand.EN_CmdSendType.Cmd_LR:
                    // The cast keeps only the low 8 bits of intSelCmdLR: 1 stays 1, and 257 also
                    // becomes 1.
                    byte bytTempLR = (byte)intSelCmdLR;
                    _comSend.GetSendCommand(ComCommand.EN_CmdSendType.Cmd_LR, false, true, out bytSendData, bytTempLR);
                    break;
            }


            if (bytSendData == null)
            {
                _revStatus = EN_RevStatus.NoSendData;
                return;
            }


            //送信
            EN_RevStatus en_revStatus;
            int intRevCnt;
            string strMessage = "";

            intRevCnt = _comPort.Send(bytSendData, 0, bytSendData.Length, 100);

            if (intRevCnt == -10)
            {
                strMessage = " CmdSendRead SendAsync NoOpen !!";
                en_revStatus = EN_RevStatus.NoOpen;
            }
            else if (intRevCnt == 0)
            {
                strMessage = " CmdSendRead SendAsync TimeOut !!";
                en_revStatus = EN_RevStatus.TimeOut;
            }
            else if (intRevCnt == -1)
            {
                strMessage = " CmdSendRead SendAsync Cancel !!";
                en_revStatus = EN_RevStatus.Cancel;
            }
            else if (intRevCnt == -2)
            {
                strMessage = " CmdSendRead SendAsync Error !!";
                en_revStatus = EN_RevStatus.Error;
            }
            else
            {
                en_revStatus = EN_RevStatus.OK;
            }

            if (en_revStatus != EN_RevStatus.OK)
            {
                _strRevMessage = strMessage;
                _revStatus = en_revStatus;
                return;
            }

            //受信

            int i;
            // At most retry + 1 reads, repeated only after a timeout.
            for (i = 0; i <= retry; i++)
            {
                intRevCnt = _comPort.Recv(_bytBuff, tmout);
                if (intRevCnt != 0)
                {
                    break;
                }
            }

            if (intRevCnt == -10)
            {
                strMessage = " CmdSendRead RecvAsync NoOpen !!";
                en_revStatus = EN_RevStatus.NoOpen;
            }
            else if (intRevCnt == 0)
            {
                strMessage = " CmdSendRead RecvAsync TimeOut !!";
                en_revStatus = EN_RevStatus.TimeOut;
            }
            else if (intRevCnt == -1)
            {
                strMessage = " CmdSendRead RecvAsync Cancel !!";
                en_revStatus = EN_RevStatus.Cancel;
            }
            else if (intRevCnt == -2)
            {
                strMessage = " CmdSendRead RecvAsync Error !!";
                en_revStatus = EN_RevStatus.Error;
            }
            else
            {
                strMessage = " CmdSendRead RecvAsync OK !!";
                _intRevLength = intRevCnt;
                _bytRevData = new byte[intRevCnt];
                Array.Copy(_bytBuff, _bytRevData, intRevCnt);
                en_revStatus = EN_RevStatus.OK;
            }

            if (en_revStatus != EN_RevStatus.OK)
            {
                _strRevMessage = strMessage;
                _revStatus = en_revStatus;
                return;
            }

            bool bolCheck;
            bool bolAckSend;
            bool bolAckCheck;
            // From here on the reply is handled exactly as in CmdRead, including the one-shot
            // print check and the optional ACK.
            _comRead.GetFrameType(_bytRevData, out bolAckCheck); //データタイプを識別 
            //データタイプで処理を分岐
            bolCheck = false;
            bolAckSend = false;

            _comRead.ResetCmdType();
            switch (_comRead.FirstByteType)
            {
                case ComCommand.EN_FirstByte.STX:
                    bolCheck = _comRead.GetInfoData(_bytRevData, _bolPrnCheckFlag);
                    if (_bolPrnCheckFlag)
                    {
                        _comSend.PrintFlag = _comRead.PrintFlag;
                        _bolPrnCheckFlag = false;
                    }
                    bolAckSend = _comRead.AckReply;
                    bolCheck = bolAckCheck;
                    break;
                case ComCommand.EN_FirstByte.ACK:
                    bolCheck = bolAckCheck;
                    break;
                case ComCommand.EN_FirstByte.ENQ:
                    bolCheck = bolAckCheck;
                    break;
                case ComCommand.EN_FirstByte.NAK:
                    _comRead.SetNAKError(_bytRevData);
                    bolCheck = bolAckCheck;
                    break;
            }

            //ACK送信チェック
            if (bolAckSend == true)
            {
                byte[] bs = null;
                _comSend.GetSendCommand(ComCommand.EN_FirstByte.ACK, out bs);

                intRevCnt = _comPort.Send(bs, 0, bs.Length, 100);
                strMessage = " CmdSendRead SendAsync ACK Send OK !!";

                if (bolAckSndWait)
                {
                    System.Threading.Tasks.Task.Delay(ComPort._AckSendWait).Wait();
                }
            }

            if (bolCheck)
            {
                strMessage = " CmdSendRead RecvAsync Data OK !!";
                _strRevMessage = strMessage;
                _revStatus = EN_RevStatus.OK;
            }
            else
            {
                strMessage = " CmdSendRead RecvAsync Data Error !!";
                _strRevMessage = strMessage;
                _revStatus = EN_RevStatus.RevDataInvalid;
            }
        }

        /// <summary>
        /// コマンド送信（ACK受信の後に、もう一度受信を行う）
        /// </summary>
        public void CmdSendRead2(ComCommand.EN_CmdSendType eN_Cmd, int tmout, bool bolAckSndWait = true, int retry = 0, int intSelCmdLR = 0)
        {
            // Only Cmd_LR builds a command here. Any other eN_Cmd leaves bytSendData null, and the
            // call ends with NoSendData.
            byte[] bytSendData = null;

            _bytRevData = null;
            _intRevLength = 0;
            _strRevMessage = "";
            _revStatus = EN_RevStatus.OK;

            //送信電文作成
            switch (eN_Cmd)
            {
                case ComCommand.EN_CmdSendType.Cmd_LR:
                    byte bytTempLR = (byte)intSelCmdLR;
                    _comSend.GetSendCommand(ComCommand.EN_CmdSendType.Cmd_LR, false, true, out bytSendData, bytTempLR);
                    break;
            }


            if (bytSendData == null)
            {
                _revStatus = EN_RevStatus.NoSendData;
                return;
            }


            //送信
            EN_RevStatus en_revStatus;
            int intRevCnt;
            string strMessage = "";

            // Send results map as in CmdSendRead, with messages naming CmdSendRead2.
            intRevCnt = _comPort.Send(bytSendData, 0, bytSendData.Length, 100);

            if (intRevCnt == -10)
            {
                strMessage = " CmdSendRead2 SendAsync NoOpen !!";
                en_revStatus = EN_RevStatus.NoOpen;
            }
            else if (intRevCnt == 0)
            {
                strMessage = " CmdSendRead2 SendAsync TimeOut !!";
                en_revStatus = EN_RevStatus.TimeOut;
            }
            else if (intRevCnt == -1)
            {
                strMessage = " CmdSendRead2 SendAsync Cancel !!";
                en_revStatus = EN_RevStatus.Cancel;
            }
            else if (intRevCnt == -2)
            {
                strMessage = " CmdSendRead2 SendAsync Error !!";
                en_revStatus = EN_RevStatus.Error;
            }
            else
            {
                en_revStatus = EN_RevStatus.OK;
            }

            if (en_revStatus != EN_RevStatus.OK)
            {
                _strRevMessage = strMessage;
                _revStatus = en_revStatus;
                return;
            }

            //受信

            int i;
            for (i = 0; i <= retry; i++)
            {
                intRevCnt = _comPort.Recv(_bytBuff, tmout);
                if (intRevCnt != 0)
                {
                    break;
                }
            }

            // Messages from the first receive end in "(ACK)" to set them apart from those of the
            // second receive.
            if (intRevCnt == -10)
            {
                strMessage = " CmdSendRead2 RecvAsync NoOpen !! (ACK)";
                en_revStatus = EN_RevStatus.NoOpen;
            }
            else if (intRevCnt == 0)
            {
                strMessage = " CmdSendRead2 RecvAsync TimeOut !! (ACK)";
                en_revStatus = EN_RevStatus.TimeOut;
            }
            else if (intRevCnt == -1)
            {
                strMessage = " CmdSendRead2 RecvAsync Cancel !! (ACK)";
                en_revStatus = EN_RevStatus.Cancel;
            }
            else if (intRevCnt == -2)
            {
                strMessage = " CmdSendRead2 RecvAsync Error !! (ACK)";
                en_revStatus = EN_RevStatus.Error;
            }
            else
            {
                strMessage = " CmdSendRead2 RecvAsync OK !! (ACK)";
                _intRevLength = intRevCnt;
                _bytRevData = new byte[intRevCnt];
                Array.Copy(_bytBuff, _bytRevData, intRevCnt);
                en_revStatus = EN_RevStatus.OK;
            }

            if (en_revStatus != EN_RevStatus.OK)
            {
                _strRevMessage = strMessage;
                _revStatus = en_revStatus;
                return;
            }

            bool bolCheck;
            bool bolAckSend;
            bool bolAckCheck;
            _comRead.GetFrameType(_bytRevData, out bolAckCheck); //データタイプを識別 
            //データタイプで処理を分岐
            bolCheck = false;
            bolAckSend = false;

            _comRead.ResetCmdType();
            // First reply: ACK is judged by bolAckCheck. For STX the verdict is GetInfoData's own
            // result, and an ACK is sent at once when AckReply is set. ENQ, NAK or any other lead
            // byte leaves bolCheck false.
            switch (_comRead.FirstByteType)
            {
                case ComCommand.EN_FirstByte.ACK:
                    bolCheck = bolAckCheck;
                    break;
                case ComCommand.EN_FirstByte.STX:
                    bolCheck = _comRead.GetInfoData(_bytRevData, _bolPrnCheckFlag);
                    if (_bolPrnCheckFlag)
                    {
                        _comSend.PrintFlag = _comRead.PrintFlag;
                        _bolPrnCheckFlag = false;
                    }
                    bolAckSend = _comRead.AckReply;
                    if (bolAckSend == true)
                    {
                        byte[] bs = null;
                        _comSend.GetSendCommand(ComCommand.EN_FirstByte.ACK, out bs);

                        // This ACK goes out before the second receive, so the optional 50 ms wait
                        // delays that receive.
                        intRevCnt = _comPort.Send(bs, 0, bs.Length, 100);
                        strMessage = " CmdSendRead2 SendAsync ACK Send OK !! (ACK)";

                        if (bolAckSndWait)
                        {
                            System.Threading.Tasks.Task.Delay(ComPort._AckSendWait).Wait();
                        }
                    }
                    break;
            }

            // A failed first reply ends the call before the second receive, leaving the first
            // frame in _bytRevData.
            if (bolCheck == false)
            {
                strMessage = " CmdSendRead2 RecvAsync ACK Error !!";

                _strRevMessage = strMessage;
                _revStatus = EN_RevStatus.RevDataInvalid;
                return;
            }

            //2回目受信

            for (i = 0; i <= retry; i++)
            {
                // The second receive uses the same tmout and retry count as the first.
                intRevCnt = _comPort.Recv(_bytBuff, tmout);
                if (intRevCnt != 0)
                {
                    break;
                }
            }

            if (intRevCnt == -10)
            {
                strMessage = " CmdSendRead2 RecvAsync NoOpen !!";
                en_revStatus = EN_RevStatus.NoOpen;
            }
            else if (intRevCnt == 0)
            {
                strMessage = " CmdSendRead2 RecvAsync TimeOut !!";
                en_revStatus = EN_RevStatus.TimeOut;
            }
            else if (intRevCnt == -1)
            {
                strMessage = " CmdSendRead2 RecvAsync Cancel !!";
                en_revStatus = EN_RevStatus.Cancel;
            }
            else if (intRevCnt == -2)
            {
                strMessage = " CmdSendRead2 CmdSendRead2 RecvAsync Error !!";
                en_revStatus = EN_RevStatus.Error;
            }
            else
            {
                strMessage = " CmdSendRead2 RecvAsync OK !!";
                _intRevLength = intRevCnt;
                _bytRevData = new byte[intRevCnt];
                Array.Copy(_bytBuff, _bytRevData, intRevCnt);
                en_revStatus = EN_RevStatus.OK;
            }

            if (en_revStatus != EN_RevStatus.OK)
            {
                _strRevMessage = strMessage;
                _revStatus = en_revStatus;
                return;
            }


            // The second reply is checked like CmdSendRead's reply, except that a NAK is not
            // passed to SetNAKError.
            _comRead.GetFrameType(_bytRevData, out bolAckCheck); //データタイプを識別 
            //データタイプで処理を分岐
            bolCheck = false;
            bolAckSend = false;

            _comRead.ResetCmdType();
            switch (_comRead.FirstByteType)
            {
                case ComCommand.EN_FirstByte.ACK:
                    bolCheck = bolAckCheck;
                    break;
                case ComCommand.EN_FirstByte.STX:
                    bolCheck = _comRead.GetInfoData(_bytRevData, _bolPrnCheckFlag);
                    if (_bolPrnCheckFlag)
                    {
                        _comSend.PrintFlag = _comRead.PrintFlag;
                        _bolPrnCheckFlag = false;
                    }
                    bolAckSend = _comRead.AckReply;
                    bolCheck = bolAckCheck;
                    break;
                case ComCommand.EN_FirstByte.ENQ:
                    bolCheck = bolAckCheck;
                    break;
                case ComCommand.EN_FirstByte.NAK:
                    bolCheck = bolAckCheck;
                    break;
            }

            //ACK送信チェック
            if (bolAckSend == true)
            {
                byte[] bs = null;
                _comSend.GetSendCommand(ComCommand.EN_FirstByte.ACK, out bs);

                intRevCnt = _comPort.Send(bs, 0, bs.Length, 100);
                strMessage = " CmdSendRead2 SendAsync ACK Send OK !!";

                if (bolAckSndWait)
                {
                    System.Threading.Tasks.Task.Delay(ComPort._AckSendWait).Wait();
                }
            }

            // The final status reflects only the second frame, which has replaced the first in
            // _bytRevData and _intRevLength.
            if (bolCheck)
            {
                strMessage = " CmdSendRead2 RecvAsync Data OK !!";
                _strRevMessage = strMessage;
                _revStatus = EN_RevStatus.OK;
            }
            else
            {
                strMessage = " CmdSendRead2 RecvAsync Data Error !!";
                _strRevMessage = strMessage;
                _revStatus = EN_RevStatus.RevDataInvalid;
            }
        }

    }
}
