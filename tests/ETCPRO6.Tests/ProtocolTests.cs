/*
 * Checks the card unit message layer in both directions. Frames are built by hand with the helpers
 * at the top and fed to ComReadData, which classifies them with GetFrameType, parses them with
 * GetInfoData and hands back fields through GetData. ComSendData and DesktopPrintOutData are asked
 * for outgoing bytes, which are compared with frames built the same way. ComSendData keeps state
 * between calls, so in the send test the order of calls fixes the expected control bytes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Xunit;

namespace ETCPRO6.Tests
{
    /// <summary>
    /// カードユニットの電文（UNIT-PROTOCOL.md）: 受信フレームの解析と送信フレームの生成
    /// </summary>
    public class ProtocolTests
    {
        #region フレーム作成（テスト側）

        /// <summary>SUM: 先頭を除き ETX までの合計の下位8ビット</summary>
        private static byte Sum(IList<byte> bytFrame, int intEnd)
        {
            // The sum starts at index 1, so the leading control byte is skipped. It runs up to but
            // not including intEnd, and callers pass the index just past ETX. Example: ENQ 05 30
            // 31 03 gives 0x30+0x31+0x03 = 0x64.
            int intSum = 0;
            for (int i = 1; i < intEnd; i++) intSum += bytFrame[i];
            return (byte)(intSum & 0xFF);
        }

        /// <summary>コマンドフレーム 02 30 31 C1 C2 LH LL DATA 03 SUM</summary>
        private static byte[] CmdFrame(byte[] bytData, byte bytC1 = 0x00, byte bytC2 = 0x80)
        {
            // The header is STX, the two fixed bytes, control bytes C1 and C2, then a big-endian
            // 16-bit data length.
            List<byte> lst = new List<byte> { 0x02, 0x30, 0x31, bytC1, bytC2, (byte)(bytData.Length >> 8), (byte)bytData.Length };
            lst.AddRange(bytData);
            lst.Add(0x03);
            // The sum is taken after ETX is appended, so lst.Count takes in ETX and leaves out the
            // sum byte itself.
            lst.Add(Sum(lst, lst.Count));
            return lst.ToArray();
        }

        /// <summary>経路ブロック（6バイト）: 国コード10ビット、事業者ID14ビット、路線2桁・IC3桁（BCD）</summary>
        private static byte[] RouteBlock(int intCountry, int intJid, int intRoute, int intIc)
        {
            // Example for country 392, ID 0x1234, route 2, IC 905: byte 0 = 392>>2 = 0x62, byte 1
            // = (0<<6)|0x12 = 0x12, byte 2 = 0x34, byte 3 = 0, byte 4 = (2<<4)|9 = 0x29, byte 5 =
            // (0<<4)|5 = 0x05.
            return new byte[]
            {
                (byte)(intCountry >> 2),
                (byte)(((intCountry & 0x03) << 6) | ((intJid >> 8) & 0x3F)),
                (byte)(intJid & 0xFF),
                (byte)(intRoute / 10),
                (byte)(((intRoute % 10) << 4) | (intIc / 100)),
                (byte)((((intIc / 10) % 10) << 4) | (intIc % 10)),
            };
        }

        /// <summary>LD フレーム（データ長25）</summary>
        private static byte[] LdFrame(char chrResult, byte[] bytIn, byte[] bytOut, DateTime dt, int intCar, int intAmount, int intUnit)
        {
            // The data holds 'L', 'D', the result character, 6-byte entry and exit blocks, 4
            // date-time bytes, 1 byte from intCar, 3 amount bytes and 2 unit bytes, 25 in all.
            List<byte> lst = new List<byte> { (byte)'L', (byte)'D', (byte)chrResult };
            lst.AddRange(bytIn);
            lst.AddRange(bytOut);
            // Date and time pack into 32 bits: year offset from 1997 in 7 bits, month 4, day 5,
            // hour 5, minute 6 and halved seconds 5. For 18:42:10 the third byte is
            // (18<<3)|(42>>3) = 0x95 and the fourth is ((42&7)<<5)|5 = 0x45. Odd seconds lose one,
            // so the tests use even seconds.
            lst.Add((byte)(((dt.Year - 1997) << 1) | (dt.Month >> 3)));
            lst.Add((byte)(((dt.Month & 0x07) << 5) | dt.Day));
            lst.Add((byte)((dt.Hour << 3) | (dt.Minute >> 3)));
            lst.Add((byte)(((dt.Minute & 0x07) << 5) | (dt.Second / 2)));
            lst.Add((byte)intCar);
            // The amount goes out with 0x800000 added, so 1320 becomes 0x800528 and -100 becomes
            // 0x7FFF9C. Only the low 24 bits are written.
            int intRaw = intAmount + 0x800000;
            lst.AddRange(new[] { (byte)(intRaw >> 16), (byte)(intRaw >> 8), (byte)intRaw });
            lst.AddRange(new[] { (byte)(intUnit >> 8), (byte)intUnit });
            return CmdFrame(lst.ToArray());
        }

        /// <summary>
        /// Fails the test unless GetInfoData accepts the frame as Cmd_LD. GetData then copies the
        /// parsed fields into the DataLD passed by ref.
        /// </summary>
        private static DataLD ParseLd(byte[] bytFrame)
        {
            ComReadData comRead = new ComReadData();
            Assert.True(comRead.GetInfoData(bytFrame));
            Assert.Equal(ComCommand.EN_CmdReadType.Cmd_LD, comRead.CmdType);
            DataLD dataLD = new DataLD();
            comRead.GetData(ref dataLD);
            return dataLD;
        }

        #endregion

        #region 受信

        [Fact]
        public void GetFrameType_SortsByLeadByteAndChecksIt()
        {
            ComReadData comRead = new ComReadData();
            // Control frames carry no length or control bytes. Their sums are 0x30+0x31+0x03 =
            // 0x64 and, with the NAK code 0x11 added, 0x75.
            byte[] bytEnq = { 0x05, 0x30, 0x31, 0x03, 0x64 };
            byte[] bytAck = { 0x06, 0x30, 0x31, 0x03, 0x64 };
            byte[] bytNak = { 0x15, 0x30, 0x31, 0x11, 0x03, 0x75 };
            byte[] bytCs = CmdFrame(Encoding.ASCII.GetBytes("CSIC000"));
            bool bolSum;

            comRead.GetFrameType(bytEnq, out bolSum);
            Assert.Equal(ComCommand.EN_FirstByte.ENQ, comRead.FirstByteType);
            Assert.True(bolSum);
            comRead.GetFrameType(bytAck, out bolSum);
            Assert.Equal(ComCommand.EN_FirstByte.ACK, comRead.FirstByteType);
            comRead.GetFrameType(bytNak, out bolSum);
            Assert.Equal(ComCommand.EN_FirstByte.NAK, comRead.FirstByteType);
            Assert.True(bolSum);
            // SetNAKError reads the code byte of the NAK frame, and the test expects 0x11 to map
            // to NoPaper.
            comRead.SetNAKError(bytNak);
            Assert.Equal(ComCommand.EN_ErrorNAK.NoPaper, comRead.NAKErrType);
            comRead.GetFrameType(bytCs, out bolSum);
            Assert.Equal(ComCommand.EN_FirstByte.STX, comRead.FirstByteType);
            Assert.True(bolSum);

            // SUM が合わないフレーム、知らない先頭バイト
            bytCs[bytCs.Length - 1]++;
            comRead.GetFrameType(bytCs, out bolSum);
            Assert.False(bolSum);
            // 0x41 is not among the recognised lead bytes, so FirstByteType falls back to NUL.
            comRead.GetFrameType(new byte[] { 0x41, 0x30, 0x31, 0x03, 0x64 }, out bolSum);
            Assert.Equal(ComCommand.EN_FirstByte.NUL, comRead.FirstByteType);
        }

        [Fact]
        public void GetInfoData_CsAcAndUnknownCommands()
        {
            ComReadData comRead = new ComReadData();

            // CS: 状態 'I'、種別 'C'、e1 は下位ニブルのみ、制御コード C1 bit7=0 → ACK を返す
            Assert.True(comRead.GetInfoData(CmdFrame(new byte[] { 0x43, 0x53, 0x49, 0x43, 0x37, 0x01, 0x00 }, 0x02, 0x80)));
            Assert.Equal(ComCommand.EN_CmdReadType.Cmd_CS, comRead.CmdType);
            DataCS dataCS = new DataCS();
            comRead.GetData(ref dataCS);
            Assert.Equal('I', (char)dataCS.intCardStatus);
            Assert.Equal('C', (char)dataCS.intCardType);
            Assert.Equal(7, dataCS.intErrCode1);
            Assert.Equal(1, dataCS.intErrCode2);
            Assert.True(comRead.AckReply);
            Assert.Equal(2, comRead.RetryCount);
            Assert.Equal(1, comRead.DuplicateControl);

            // 長さの違う CS は不正、C1 bit7=1 は ACK 不要
            Assert.False(comRead.GetInfoData(CmdFrame(Encoding.ASCII.GetBytes("CSIC00"), 0x80)));
            Assert.False(comRead.AckReply);

            Assert.True(comRead.GetInfoData(CmdFrame(Encoding.ASCII.GetBytes("AC"))));
            Assert.Equal(ComCommand.EN_CmdReadType.Cmd_AC, comRead.CmdType);

            // An unknown command name is rejected, and CmdType is reset to Cmd_Nothing rather than
            // left at the earlier Cmd_AC.
            Assert.False(comRead.GetInfoData(CmdFrame(Encoding.ASCII.GetBytes("ZZ"))));
            Assert.Equal(ComCommand.EN_CmdReadType.Cmd_Nothing, comRead.CmdType);
        }

        [Fact]
        public void GetInfoData_PrintReplyOnlyWhilePrinterIsChecked()
        {
            ComReadData comRead = new ComReadData();
            // The print reply has no C1 or C2 bytes: after 02 30 31 come the length 00 05 and the
            // text PRINT, then ETX and the sum over indices 1 to 10.
            byte[] bytPrint = { 0x02, 0x30, 0x31, 0x00, 0x05, 0x50, 0x52, 0x49, 0x4E, 0x54, 0x03, 0x00 };
            bytPrint[11] = Sum(bytPrint, 11);

            // The second argument says whether the printer is being checked; with true, the PRINT
            // reply sets PrintFlag.
            Assert.True(comRead.GetInfoData(bytPrint, true));
            Assert.Equal(ComCommand.EN_CmdReadType.Cmd_Print, comRead.CmdType);
            Assert.True(comRead.PrintFlag);

            // 印字確認中でなければ印字フラグはそのまま、CS は普通に解析される
            Assert.True(comRead.GetInfoData(CmdFrame(Encoding.ASCII.GetBytes("CSOC000")), false));
            Assert.Equal(ComCommand.EN_CmdReadType.Cmd_CS, comRead.CmdType);
            Assert.True(comRead.PrintFlag);

            // 印字確認中の CS: 印字フラグが下りる
            Assert.True(comRead.GetInfoData(CmdFrame(Encoding.ASCII.GetBytes("CSOC000")), true));
            Assert.Equal(ComCommand.EN_CmdReadType.Cmd_CS, comRead.CmdType);
            Assert.False(comRead.PrintFlag);
        }

        [Fact]
        public void GetInfoData_LdReadsEntryAndExitBlocksDateTimeAndAmount()
        {
            // Entry and exit differ in every field, including an ID above 0xFF and a three-digit
            // IC, so a swapped or misaligned block would fail.
            byte[] bytFrame = LdFrame('Y', RouteBlock(392, 3, 1, 16), RouteBlock(393, 0x1234, 2, 905),
                                      new DateTime(2026, 12, 10, 18, 42, 10), 2, 1320, 0x0392);
            DataLD dataLD = ParseLd(bytFrame);

            Assert.True(dataLD.bolReadResult);
            // 入口（3～8バイト目）
            Assert.Equal(392, dataLD.intCountryCode[0]);
            Assert.Equal(3, dataLD.intJigyousyaID[0]);
            Assert.Equal(1, dataLD.intRouteNumber[0]);
            Assert.Equal(16, dataLD.intInterchangeNumber[0]);
            // 出口（9～14バイト目）
            Assert.Equal(393, dataLD.intCountryCode[1]);
            Assert.Equal(0x1234, dataLD.intJigyousyaID[1]);
            Assert.Equal(2, dataLD.intRouteNumber[1]);
            Assert.Equal(905, dataLD.intInterchangeNumber[1]);

            Assert.Equal("2026/12/10", dataLD.strKakinDate);
            Assert.Equal("18:42:10", dataLD.strKakinTime);
            Assert.Equal(new DateTime(2026, 12, 10, 18, 42, 10), dataLD.dtKakinDateTime);
            Assert.Equal(2, dataLD.intKakinSyasyu);
            Assert.Equal(1320, dataLD.intRyoukin);

            // 0x800000 を引いた値: それより小さい生値は負の金額
            dataLD = ParseLd(LdFrame('Y', RouteBlock(392, 3, 1, 16), RouteBlock(392, 3, 1, 1),
                                     new DateTime(2026, 1, 31, 0, 0, 0), 1, -100, 0x0392));
            Assert.Equal(-100, dataLD.intRyoukin);
            Assert.Equal("2026/01/31", dataLD.strKakinDate);

            // 長さが25でない LD は不正
            Assert.False(new ComReadData().GetInfoData(CmdFrame(bytFrame.Skip(7).Take(24).ToArray())));
        }

        /// <summary>
        /// Each row pairs a unit word with the unit text and the GetRyoukin result expected for a
        /// stored amount of 1320. For example, 0x1392 expects 13200 and 0x4392 expects 132, while
        /// intTani keeps the word as sent.
        /// </summary>
        [Theory]
        [InlineData(0x0392, "円", 1320)]
        [InlineData(0x1392, "円", 13200)]
        [InlineData(0x4392, "円", 132)]
        [InlineData(0xBBBB, "未確定", 1320)]
        [InlineData(0x9001, "度数", 1320)]
        [InlineData(0xA001, "単位", 1320)]
        [InlineData(0x0001, "単位", 1320)]
        public void GetInfoData_LdUnitWordGivesUnitAndScale(int intUnit, string strTani, int intRyoukin)
        {
            DataLD dataLD = ParseLd(LdFrame('Y', RouteBlock(392, 3, 1, 16), RouteBlock(392, 3, 1, 1),
                                            new DateTime(2026, 12, 10, 8, 5, 44), 1, 1320, intUnit));

            Assert.Equal(intUnit, dataLD.intTani);
            Assert.Equal(strTani, dataLD.strTani);
            Assert.Equal(intRyoukin, dataLD.GetRyoukin());
        }

        #endregion

        #region 送信

        [Fact]
        public void GetSendCommand_ControlFramesAndCommandFrames()
        {
            ComSendData comSend = new ComSendData();
            byte[] bytData;

            // The NAK overload appends the given code before ETX, so the sum becomes
            // 0x30+0x31+0x05+0x03 = 0x69.
            Assert.True(comSend.GetSendCommand(ComCommand.EN_FirstByte.ENQ, out bytData));
            Assert.Equal(new byte[] { 0x05, 0x30, 0x31, 0x03, 0x64 }, bytData);
            Assert.True(comSend.GetSendCommand(ComCommand.EN_FirstByte.NAK, out bytData, 0x05));
            Assert.Equal(new byte[] { 0x15, 0x30, 0x31, 0x05, 0x03, 0x69 }, bytData);

            // LR 'O': ACK 要求（C1 bit7=0）、新しい送信ごとに重複ビットが反転
            Assert.True(comSend.GetSendCommand(ComCommand.EN_CmdSendType.Cmd_LR, false, true, out bytData, (byte)ComCommand.EN_CmdLR.Latest));
            Assert.Equal(CmdFrame(new byte[] { 0x4C, 0x52, 0x4F }, 0x00, 0x80), bytData);
            Assert.True(comSend.GetSendCommand(ComCommand.EN_CmdSendType.Cmd_LR, false, true, out bytData, (byte)ComCommand.EN_CmdLR.OneOld));
            Assert.Equal(CmdFrame(new byte[] { 0x4C, 0x52, 0x42 }, 0x00, 0x00), bytData);
            // 再送: 重複ビットはそのまま、再送回数が増える
            Assert.True(comSend.GetSendCommand(ComCommand.EN_CmdSendType.Cmd_LR, true, true, out bytData, (byte)ComCommand.EN_CmdLR.OneOld));
            Assert.Equal(CmdFrame(new byte[] { 0x4C, 0x52, 0x42 }, 0x01, 0x00), bytData);

            // Not requesting an ACK sets C1 bit 7, giving 0x80. No argument is passed, so ET's
            // data bytes come from ComSendData itself.
            Assert.True(comSend.GetSendCommand(ComCommand.EN_CmdSendType.Cmd_ET, false, false, out bytData));
            Assert.Equal(CmdFrame(new byte[] { 0x45, 0x54, 0x4E, 0x4D, 0x01, 0x06 }, 0x80, 0x80), bytData);
            Assert.True(comSend.GetSendCommand(ComCommand.EN_CmdSendType.Cmd_SP, false, true, out bytData));
            Assert.Equal(CmdFrame(new byte[] { 0x53, 0x50 }, 0x00, 0x00), bytData);

            // The command overload rejects Cmd_ENQ.
            Assert.False(comSend.GetSendCommand(ComCommand.EN_CmdSendType.Cmd_ENQ, false, true, out bytData));
        }

        /// <summary>COM1/COM2 で包んだフレーム 02 'COMn:' LH LL 中身 03 SUM</summary>
        private static byte[] Wrapped(string strCom, byte[] bytInner)
        {
            // Same framing as CmdFrame, but the 'COMn:' text stands where the fixed and control
            // bytes go, and the length counts the whole inner frame.
            List<byte> lst = new List<byte> { 0x02 };
            lst.AddRange(Encoding.ASCII.GetBytes(strCom + ":"));
            lst.Add((byte)(bytInner.Length >> 8));
            lst.Add((byte)bytInner.Length);
            lst.AddRange(bytInner);
            lst.Add(0x03);
            lst.Add(Sum(lst, lst.Count));
            return lst.ToArray();
        }

        [Fact]
        public void GetSendCommand_PrintModeWrapsInCom1AndPrintRecordsGoInCom2()
        {
            ComSendData comSend = new ComSendData();
            // With PrintFlag set, both control and command frames are expected inside a COM1
            // wrapper.
            comSend.PrintFlag = true;
            byte[] bytData;

            Assert.True(comSend.GetSendCommand(ComCommand.EN_FirstByte.ENQ, out bytData));
            Assert.Equal(Wrapped("COM1", new byte[] { 0x05, 0x30, 0x31, 0x03, 0x64 }), bytData);
            Assert.True(comSend.GetSendCommand(ComCommand.EN_CmdSendType.Cmd_LR, false, true, out bytData, (byte)ComCommand.EN_CmdLR.Latest));
            Assert.Equal(Wrapped("COM1", CmdFrame(new byte[] { 0x4C, 0x52, 0x4F }, 0x00, 0x80)), bytData);

            DesktopPrintOutData printOutData = new DesktopPrintOutData();
            // The record is built on its own here, so the COM2 wrapper is checked apart from the
            // record layout.
            printOutData.SetData(new[] { 3, 3 }, new[] { "01016", "01001" }, new DateTime(2026, 12, 10, 18, 42, 10), "1", 1320, "円");
            byte[] bytRecord;
            Assert.True(printOutData.GetSendByteData(out bytRecord));
            Assert.True(comSend.GetSendPrintOutCommand(printOutData, out bytData));
            Assert.Equal(Wrapped("COM2", bytRecord), bytData);

            List<byte[]> lstData;
            // The list overload wraps each record separately, so lstData[1] is the wrapped second
            // copy.
            Assert.True(comSend.GetSendPrintOutCommand(new[] { printOutData, printOutData }, out lstData));
            Assert.Equal(2, lstData.Count);
            Assert.Equal(Wrapped("COM2", bytRecord), lstData[1]);
            // 1件でも作れなければ全部なし
            Assert.False(comSend.GetSendPrintOutCommand(new[] { printOutData, new DesktopPrintOutData() }, out lstData));
            Assert.Null(lstData);
        }

        [Fact]
        public void DesktopPrintRecord_FieldLayout()
        {
            DesktopPrintOutData printOutData = new DesktopPrintOutData();
            byte[] bytData;
            // Before SetData there is nothing to encode, so GetSendByteData returns false.
            Assert.False(printOutData.GetSendByteData(out bytData));

            printOutData.SetData(new[] { 3, 4 }, new[] { "01016", "2020" }, new DateTime(2026, 12, 8, 21, 30, 2), "2", 2750, "円");
            Assert.True(printOutData.GetSendByteData(out bytData));
            // The record holds two 4-digit zero-padded numbers, each followed by a 5-character
            // zero-padded code ("2020" becomes "02020"). Then come a 14-digit yyyyMMddHHmmss stamp
            // at offset 18, a left-aligned 3-character class at 32 and a right-aligned 8-character
            // amount at 35, 43 bytes in all.
            Assert.Equal("0003" + "01016" + "0004" + "02020" + "20261208213002" + "2  " + "    2750", Encoding.ASCII.GetString(bytData));
        }

        [Fact]
        public void DesktopPrintRecord_UnsettledNegativeOddClassAndNoDate()
        {
            DesktopPrintOutData printOutData = new DesktopPrintOutData();
            byte[] bytData;

            printOutData.SetData(new[] { 1, 1 }, new[] { "03001", "03001" }, null, "255", 700, "未確定");
            Assert.True(printOutData.GetSendByteData(out bytData));
            // Without a date the stamp is 14 zeros. Class "255" is kept as given, and an 未確定
            // amount is written as eight dashes.
            Assert.Equal(new string('0', 14), Encoding.ASCII.GetString(bytData, 18, 14));
            Assert.Equal("255", Encoding.ASCII.GetString(bytData, 32, 3));
            Assert.Equal("--------", Encoding.ASCII.GetString(bytData, 35, 8));

            printOutData.SetData(new[] { 1, 1 }, new[] { "03001", "03001" }, new DateTime(2026, 12, 5), "7", -1234, "円");
            Assert.True(printOutData.GetSendByteData(out bytData));
            // Class "7" gives three spaces. A negative amount puts the sign in the first column,
            // with the digits right-aligned in the remaining seven.
            Assert.Equal("   ", Encoding.ASCII.GetString(bytData, 32, 3));
            Assert.Equal("-   1234", Encoding.ASCII.GetString(bytData, 35, 8));
        }

        #endregion
    }
}
