/*
 * Builds outgoing frames for the device and parses frames received from it. A data frame is a
 * marker byte, two fixed bytes, a two-byte control code, a big-endian data length, the command
 * data, an ETX byte and a one-byte sum of every byte after the marker. ComSendData turns a command
 * kind into such a frame, stamping the control bytes through its own ControlCode, and wraps frames
 * in a COM1: or COM2: envelope. ComReadData takes a received frame through GetFrameType and then
 * GetInfoData or SetNAKError, decoding CS and LD data into DataCS and DataLD, which callers copy
 * out through GetData. ControlCode state persists between calls, so a retry frame reuses the ACK
 * and duplicate bits that the previous new frame set.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace ETCPRO6
{
	// ************************************************************************
	/// <summary>
	/// コマンドクラス
	/// </summary>
	// ************************************************************************
	public class ComCommand
	{
		/// <summary>
		/// ETCPRO6から送信するコマンドの種類
		/// </summary>
		public enum EN_CmdSendType
		{
			/// <summary>
			/// The command overload of GetSendCommand has no case for Cmd_Nothing or Cmd_ENQ, so
			/// passing either makes it return false.
			/// </summary>
			Cmd_Nothing = 0x00,
			Cmd_ENQ     = 0x05,	// ENQ
			/// <summary>
			/// Each value holds two bytes that the matching CmdCode_* method writes high byte first
			/// as the first two data bytes.
			/// </summary>
			Cmd_ET      = 0x4554,	// ETCPRO6特定コマンド
			Cmd_SP	    = 0x5350,	// ETCPRO6特定コマンド
			Cmd_LR		= 0x4C52,	// ETCPRO6特定コマンド
		}
		/// <summary>
		/// ETCPRO6から受信するコマンドの種類
		/// </summary>
		public enum EN_CmdReadType
		{
			Cmd_Nothing = 0x00,
			/// <summary>
			/// Cmd_Print is not read from the data part; GetInfoData assigns it when the frame is
			/// the PRINT notice. It shares the value 5 with ENQ.
			/// </summary>
			Cmd_Print   = 0x05,
			/// <summary>
			/// AC, CS and LD are matched against the first two data bytes, read big-endian by
			/// GetInfoData; any other pair ends up as Cmd_Nothing.
			/// </summary>
			Cmd_AC		= 0x4143,
			Cmd_CS		= 0x4353,
			Cmd_LD		= 0x4C44
		}
		/// <summary>
		/// 送受信フレームの第一バイトの種類
		/// </summary>
		public enum EN_FirstByte
		{
			STX = 0x02,
			ENQ = 0x05,
			ACK = 0x06,
			NAK = 0x15,
			NUL = 0x00
		}
        /// <summary>
        /// 接続の種類
        /// </summary>
		public enum EN_ConnectType
		{
			NONE,
			ETC,
			PRINTER
		}
		/// <summary>
		/// NAKエラーの種類
		/// </summary>
		public enum EN_ErrorNAK
		{
			/// <summary>
			/// SetNAKError maps byte 3 of a received NAK frame onto these values; Undefined lies
			/// outside the byte range, so it only comes from that method's catch path.
			/// </summary>
			AddrErr   = 0x00,
			DataLenNG = 0x03,
			SumErr    = 0x05,
			NoPaper   = 0x11,
			Undefined = 0xFFFF
		}
        /// <summary>
        /// 切替LR用の区別
        /// </summary>
		public enum EN_CmdLR
        {
			// Latest = 新しい
			OneNew = 0x46, // 1つ
			/// <summary>
			/// The chosen value goes out as the third data byte of an LR command, written by
			/// CmdCode_LR from bytSetData[0].
			/// </summary>
			Latest = 0x4F, // 全て
			OneOld = 0x42,
			ReadEnd = 0x42 // 読込終了
		}

		/// <summary>
		/// Each length counts the two command-code bytes: SP is the code alone, LR adds one
		/// selector byte, ET adds four bytes, and CS and LD add 5 and 23 bytes of fields.
		/// </summary>
		public const int CMD_ET_LEN = 6;	// ETコマンドのデータ長
		public const int CMD_SP_LEN = 2;	// SPコマンドのデータ長
		public const int CMD_LR_LEN = 3;    // LRコマンドのデータ長
		public const int CMD_AC_LEN = 2;	// ACコマンドのデータ長
		public const int CMD_CS_LEN = 7;	// CSコマンドのデータ長
		public const int CMD_LD_LEN = 25;	// LDコマンドのデータ長

		/// <summary>
		/// 受信フレーム第一バイトの定数（EN_FirstByte と同値、case ラベル用）
		/// </summary>
		public static class ConstDef
		{
			public const byte STX = (byte)EN_FirstByte.STX;
			public const byte ENQ = (byte)EN_FirstByte.ENQ;
			public const byte ACK = (byte)EN_FirstByte.ACK;
			public const byte NAK = (byte)EN_FirstByte.NAK;
		}
	}
	
	// ************************************************************************
	/// <summary>
	/// 受信データ管理クラス（ETCPRO6 --> 他システム）
	/// </summary>
	// ************************************************************************
	public class ComReadData
	{
		#region プロパティ
		/// <summary>
		/// Set by GetInfoData and cleared only by ResetCmdType or by a later GetInfoData call, so
		/// it keeps the last decoded type in between.
		/// </summary>
		public ComCommand.EN_CmdReadType CmdType { get { return _cmdReadType; } }
		public ComCommand.EN_FirstByte FirstByteType { get; private set; }
		public ComCommand.EN_ErrorNAK NAKErrType { get; private set; }
		#endregion

		#region フィールド
		private ComCommand.EN_CmdReadType _cmdReadType;
		/// <summary>
		/// Control state of the last received frame, refreshed by every GetInfoData call through
		/// ControlCode.SetData.
		/// </summary>
		private ControlCode _controlCode;
		/// <summary>
		/// _dataCS and _dataLD hold the last successfully decoded CS and LD payloads; a frame with
		/// the wrong length returns before writing, so the earlier values stay.
		/// </summary>
		private DataCS _dataCS;
		private DataLD _dataLD;
		#endregion

		#region コンストラクタ
		public ComReadData()
		{
			_controlCode = new ControlCode();
			_dataCS = new DataCS();
			_dataLD = new DataLD();
		}
		#endregion

		#region メソッド
		/// <summary>
		/// Copies the stored fields into the caller's existing instance; for LD the caller's arrays
		/// must hold at least two elements each.
		/// </summary>
		public void GetData(ref DataCS data)
		{
			if(_dataCS != null)_dataCS.GetData( ref data );
		}
		public void GetData(ref DataLD data)
		{
			if(_dataLD != null)_dataLD.GetData(ref data);
		}
		/// <summary>
		/// True when the ACK bit of the last received control byte is 0, which ControlCode treats
		/// as ACK requested.
		/// </summary>
		public bool AckReply{ get{return _controlCode.SendACK;}}
		public int RetryCount{ get{return _controlCode.RetryCount;}}
		public bool PrintFlag{ 
			get{return _controlCode.PrintFlag;}
			set { _controlCode.PrintFlag = value; }
		}
		/// <summary>
		/// 重複制御の取得・設定
		/// </summary>
		public int DuplicateControl
		{
			get { return _controlCode.DuplicateControl; }
			set { _controlCode.DuplicateControl = value; }
		}


		/// <summary>
		/// Both overloads copy field by field between existing instances, letting a caller move
		/// control state between read and send objects without sharing one ControlCode.
		/// </summary>
		public void CopyControlCode(ref ControlCode dst){ _controlCode.Copy(ref dst); }
		public void CopyControlCode(ControlCode src){ src.Copy(ref _controlCode); }
		public void ResetCmdType(){ _cmdReadType = ComCommand.EN_CmdReadType.Cmd_Nothing;}

		/// <summary>
		/// 送受信フレームからデータ部判定を詳細判定するための情報をセット
		/// </summary>
		/// <param name="bytData">フレームデータ</param>
		/// <param name="chksum">受信したチェックサムが正しいかどうか</param>
		/// <returns></returns>
		public int GetFrameType(byte[] bytData, out bool chksum)
		{
			int ret = 0;


			// bytData must hold at least one byte. The first byte only classifies the frame, and
			// any unknown value is recorded as NUL.
			switch (bytData[0])
			{
				case (byte)ComCommand.EN_FirstByte.STX:
					FirstByteType = ComCommand.EN_FirstByte.STX;
					break;
				case (byte)ComCommand.EN_FirstByte.ENQ:
					FirstByteType = ComCommand.EN_FirstByte.ENQ;
					break;
				case (byte)ComCommand.EN_FirstByte.ACK:
					FirstByteType = ComCommand.EN_FirstByte.ACK;
					break;
				case (byte)ComCommand.EN_FirstByte.NAK:
					FirstByteType = ComCommand.EN_FirstByte.NAK;
					break;
				default:
					FirstByteType = ComCommand.EN_FirstByte.NUL;
					break;
			}

			// The last byte is compared with the sum of bytes 1 through Length-2. An ACK frame 06
			// 30 31 03 sums to 0x30+0x31+0x03 = 0x64, so its last byte must be 0x64.
			chksum = (CalCheckSum(bytData) == bytData[bytData.Length-1]) ? true : false;



			return ret;
		}
		/// <summary>
		/// ETCPRO6から受信したコマンドデータの詳細判定処理
		/// </summary>
		/// <param name="bytData"></param>
		/// <param name="bolCheckFlag"></param>
		/// <returns></returns>
		public bool GetInfoData(byte[] bytData, bool bolCheckFlag=false)
		{
			// Bytes 3 and 4 hold the control code, so SetData reads from this index.
			int index = 3;

			// This always refreshes the ACK, retry and duplicate values. PrintFlag changes only
			// when bolCheckFlag is true; otherwise the earlier value is kept and is tested below.
			_controlCode.SetData(bytData, bolCheckFlag, index);

			// The PRINT notice is recognised by its control code 5, not by a length field. Its
			// data starts right after the control bytes.
			if (bolCheckFlag && _controlCode.PrintFlag)
			{
				int len = 5;    // PRINT.
				// A 12-byte frame holds five header bytes, the five text bytes at 5 to 9, then ETX
				// and the sum.
				if (bytData.Length != 12) return false;
				byte[] data = new byte[len];
				Array.Copy(bytData, 5, data, 0, len);
				bool bol = (Encoding.ASCII.GetString(data) == "PRINT") ? true : false;
				if (bol) 
				{ _cmdReadType = ComCommand.EN_CmdReadType.Cmd_Print; }
				else
				{ _cmdReadType = ComCommand.EN_CmdReadType.Cmd_Nothing; }
				return bol;
			}

			// The length is big-endian: bytes 0x00 and 0x07 give 7, which is the CS length.
			int datalen = bytData[5] * 256 + bytData[6];
			// Fewer than two bytes cannot hold a command code, so the frame is rejected before any
			// copy.
			if (datalen < 2)
			{
				_cmdReadType = ComCommand.EN_CmdReadType.Cmd_Nothing;
				return false;
			}
			byte[] bytCmdData = new byte[datalen];
			// A length larger than the bytes that remain after index 7 makes Array.Copy throw
			// instead of returning false.
			Array.Copy(bytData, 7, bytCmdData, 0, datalen);
			// The first two data bytes form the code, high byte first: 0x43 and 0x53 give 0x4353,
			// which is Cmd_CS.
			int cmdCode = ((bytCmdData[0] << 8) | bytCmdData[1]);
			// Enum.ToObject accepts numbers that have no named member, so unknown codes reach the
			// default branch instead of throwing.
			ComCommand.EN_CmdReadType cmdType = (ComCommand.EN_CmdReadType)Enum.ToObject(typeof(ComCommand.EN_CmdReadType), cmdCode);
			_cmdReadType = cmdType;
			bool bolResult = false;
			switch (cmdType)
			{
				case ComCommand.EN_CmdReadType.Cmd_AC:
					bolResult = CmdCode_AC(datalen, bytCmdData);
					break;
				case ComCommand.EN_CmdReadType.Cmd_CS:
					bolResult = CmdCode_CS(datalen, bytCmdData);
					break;
				case ComCommand.EN_CmdReadType.Cmd_LD:
					bolResult = CmdCode_LD(datalen, bytCmdData);
					break;
				default:
					bolResult = false;
					_cmdReadType = ComCommand.EN_CmdReadType.Cmd_Nothing;
					break;
			}
			return bolResult;
		}
		/// <summary>
		/// NAKの発生原因判定
		/// </summary>
		/// <param name="bytData"></param>
		public void SetNAKError(byte[] bytData)
        {
            try
            {
				// A NAK frame carries its error code at byte 3; a shorter array throws and is
				// caught below.
				int intVal = bytData[3];
				// A byte with no named member is still stored as its bare number; only an
				// exception selects Undefined.
				NAKErrType = (ComCommand.EN_ErrorNAK)Enum.ToObject(typeof(ComCommand.EN_ErrorNAK), intVal);
			}
			catch
            {
				NAKErrType = ComCommand.EN_ErrorNAK.Undefined;
            }
		}
		/// <summary>
		/// データ部からチェックサムを計算して返す
		/// </summary>
		/// <param name="bytData">フレームデータ全体</param>
		/// <returns></returns>
		private byte CalCheckSum(byte[] bytData)
		{
			// Sums bytes 1 through Length-2, skipping the leading marker and the trailing checksum
			// slot but including ETX, and keeps the low 8 bits: a total of 0x130 gives 0x30.
			int sum = 0;
			int i = 0;
			int datalen = bytData.Length - 1;
			for (sum = 0, i = 1; i < datalen; i++)
				sum += bytData[i];
			return (byte)(sum & 0xFF);
		}

		// AC コマンドの解析
		private bool CmdCode_AC(int dlen, byte[] bytData)
		{
			// AC carries no fields beyond its code, so only the length is checked.
			if (dlen != ComCommand.CMD_AC_LEN) return false;

			return true;
		}
		// CS コマンドの解析
		private bool CmdCode_CS(int dlen, byte[] bytData)
		{
			if (dlen != ComCommand.CMD_CS_LEN) return false;

			// Bytes 0 and 1 are the command code, so the five CS fields sit at offsets 2 to 6.
			_dataCS.intCardStatus = bytData[2];
			_dataCS.intCardType = bytData[3];
			// Only the low four bits of this byte are kept.
			_dataCS.intErrCode1 = bytData[4] & 0x0F;
			_dataCS.intErrCode2 = bytData[5];
			_dataCS.intTuutiJyouhou = bytData[6];

			return true;
		}
		// LD コマンドの解析
		private bool CmdCode_LD(int dlen, byte[] bytData)
		{
			int i, intYear, intMonth, intDay, intHour, intMinute, intSecond, intTani;

			// LD data layout: code at 0 and 1, read result at 2, two 6-byte route blocks at 3 to
			// 14, date at 15 and 16, time at 17 and 18, car type at 19, amount at 20 to 22, unit
			// at 23 and 24.
			if (dlen != ComCommand.CMD_LD_LEN) return false;

			_dataLD.intReadResult = bytData[2];		// 読込結果

			// 国コード
			// 事業者ID
			// 路線番号
			// 乗継経路情報
			for(i=0; i < 2; i++)
			{
				// Each route block is 6 bytes (i*6): country code is 8 bits of the first byte plus
				// the top 2 bits of the next, giving a 10-bit value; operator ID is the low 6 bits
				// of that byte plus the following byte, 14 bits.
				_dataLD.intCountryCode[i] = (bytData[3 + i*6]<<2)|((bytData[4 + i*6]>>6)&0x03);
				_dataLD.intJigyousyaID[i] = ((bytData[4+i*6]&0x3F)<<8)|bytData[5+i*6];
				// Route number is the low nibble of block byte 3 times ten plus the high nibble of
				// byte 4: bytes 0x03 and 0x45 give 3*10+4 = 34.
				_dataLD.intRouteNumber[i] = ((bytData[6+i*6]&0x0F)*10)+((bytData[7+i*6]>>4)&0x0F);
				// Interchange number is three nibbles read as decimal digits: a low nibble of 5 in
				// byte 4 followed by byte 0x67 gives 5*100+6*10+7 = 567.
				_dataLD.intInterchangeNumber[i] = ((bytData[7+i*6]&0x0F)*100)+(((bytData[8+i*6]>>4)&0x0F)*10)+(bytData[8+i*6]&0x0F);
			}
			// 通行年
			// 通行月
			// 通行日
			intYear = 1997 + ((bytData[15]>>1)&0x7F);
			// Month takes the low bit of byte 15 as its top bit plus the top three bits of byte
			// 16, and day is the low five bits of byte 16: bytes 0x37 and 0x2F give month (1<<3)|1
			// = 9 and day 15.
			intMonth = ((bytData[15]&0x01)<<3)|((bytData[16]>>5)&0x07);
			intDay = bytData[16]&0x1F;
			string strDate = intYear.ToString("0000") + "/" + intMonth.ToString("00") + "/" + intDay.ToString("00");
			// Hour is the top five bits of byte 17, and minute joins its low three bits with the
			// top three bits of byte 18: bytes 0x4A and 0x65 give 9, (2<<3)|3 = 19, and seconds
			// 5*2 = 10, so 09:19:10.
			intHour = (bytData[17] >> 3) & 0x1F;
			intMinute = ((bytData[17] & 0x07) << 3) | ((bytData[18] >> 5) & 0x07);
			// Seconds are stored in two-second steps, so only even values come out.
			intSecond = (bytData[18] & 0x1F) * 2;
			string strTime = intHour.ToString("00") + ":" + intMinute.ToString("00") + ":" + intSecond.ToString("00");

			DateTime dtResult;
			// Parsed with the current culture. Values such as month 0 or 13 leave dtKakinDateTime
			// null, while the two strings still keep the raw text.
			_dataLD.dtKakinDateTime = DateTime.TryParse(strDate + " " + strTime, out dtResult) ? dtResult : (DateTime?)null;
			_dataLD.strKakinDate = strDate;
			_dataLD.strKakinTime = strTime;
			_dataLD.intKakinSyasyu = bytData[19];			// 課金車種

			// The amount is 24-bit offset binary: bytes 0x80 0x01 0x2C give 0x80012C - 0x800000 =
			// 300, and anything below 0x800000 comes out negative.
			_dataLD.intRyoukin = bytData[20] * 0x10000 + bytData[21] * 0x100 + bytData[22] - 0x800000;	// 料金額
			intTani = bytData[23] * 0x100 + bytData[24];			//料金単位
			_dataLD.intTani = intTani;

			// The top nibble of the unit word picks the label; DataLD.GetTani reads the same
			// nibble as a multiplier.
			switch ((intTani >> 12) & 0x0F)
			{
				case 9:
					_dataLD.strTani = "度数";
					break;
				case 10:
					_dataLD.strTani = "単位";
					break;
				default:
					// 0xBBBB has top nibble 0xB, so it falls into default and is tested first.
					// 0x0392 has top nibble 0 and all mask bits set, so it is labelled 円; 0x0100
					// is labelled 単位.
					if (intTani == 0xBBBB)
					{
						_dataLD.strTani = "未確定";
					}
					else
						if ((intTani & 0x0392) == 0x0392)
					{
						_dataLD.strTani = "円";
					}
					else
					{
						_dataLD.strTani = "単位";

					}
					break;
			}

			return true;
		}
		#endregion

	}
	
	// ************************************************************************
	/// <summary>
	/// 送信データ管理クラス（他システム --> ETCPRO6）
	/// </summary>
	// ************************************************************************
	public class ComSendData
	{
		#region フィールド
		/// <summary>
		/// Send-side control state; GetSendNext and GetSendRetry change it on every frame, so one
		/// instance must build both a frame and its retries.
		/// </summary>
		private ControlCode _controlCode;
		/// <summary>
		/// COM1: prefixes envelope command and handshake frames when PrintFlag is set; COM2:
		/// prefixes every print-data frame.
		/// </summary>
		private static readonly byte[] bytCOM1 = new byte[]{0x43, 0x4F, 0x4D, 0x31, 0x3A};		// COM1:の16進数
		private static readonly byte[] bytCOM2 = new byte[]{0x43, 0x4F, 0x4D, 0x32, 0x3A};		// COM2:の16進数
		#endregion

		#region コンストラクタ
		public ComSendData()
		{
			_controlCode = new ControlCode();
		}
		#endregion

		#region プロパティ
		public void CopyControlCode(ref ControlCode dst){ _controlCode.Copy(ref dst); }
		public void CopyControlCode(ControlCode src){ src.Copy(ref _controlCode); }
		/// <summary>
		/// 重複制御の取得・設定
		/// </summary>
		public int DuplicateControl
		{
			get { return _controlCode.DuplicateControl; }
			set { _controlCode.DuplicateControl = value; }
		}
		public bool PrintFlag
		{
			set { _controlCode.PrintFlag = value; }
			get { return _controlCode.PrintFlag; }
		}
		#endregion

		#region メソッド
		/// <summary>
		/// Wraps the single byte in an array so LR can receive its selector through the array
		/// overload.
		/// </summary>
		public bool GetSendCommand(ComCommand.EN_CmdSendType sendType, bool retry, bool ackflag, out byte[] bytData, byte bytSetData)
        {
			return GetSendCommand(sendType, retry, ackflag, out bytData, new byte[1] { bytSetData });
        }
		/// <summary>
		/// ETCPRO6に送信するコマンドフレームを生成する
		/// </summary>
		/// <param name="sendType">送信するコマンドの種類</param>
		/// <param name="retry">再送起動フラグ</param>
		/// <param name="ackflag">ACK送出中フラグ</param>
		/// <param name="bytData">送信フレームデータ</param>
		/// <param name="bytSetData">フレームデータ部分にセットするデータ</param>
		/// <returns>成否（コマンド種類がEN_CmdSendTypeにない場合はfalse）</returns>
		public bool GetSendCommand(ComCommand.EN_CmdSendType sendType, bool retry, bool ackflag, 
									out byte[] bytData, byte[] bytSetData = null)
		{
			// bytData stays null whenever false is returned.
			bytData = null;
			bool bol = true;
			byte[] bytCmdData;

			switch (sendType)
			{
				case ComCommand.EN_CmdSendType.Cmd_ET:
					bol = CmdCode_ET(out bytCmdData);
					break;
				case ComCommand.EN_CmdSendType.Cmd_SP:
					bol = CmdCode_SP(out bytCmdData);
					break;
				case ComCommand.EN_CmdSendType.Cmd_LR:
					bol = CmdCode_LR(out bytCmdData, bytSetData);
					break;
				default:
					bytCmdData = null;
					bol = false;
					break;
			}

			if (bol == false) return false;

			int datalen = bytCmdData.Length;

			// Seven header bytes plus data, ETX and checksum: an SP command with 2 data bytes
			// makes an 11-byte frame with ETX at 9 and the sum at 10.
			bytData = new byte[datalen + 9];
			bytData[0] = (byte)ComCommand.EN_FirstByte.STX;
			// These two fixed bytes are also written into every ENQ, ACK and NAK frame.
			bytData[1] = 0x30;
			bytData[2] = 0x31;
			// A new frame flips the duplicate bit and resets the retry count; a retry keeps the
			// duplicate bit and counts up, so a retry must follow the new frame on this same
			// instance.
			if (!retry)
			{
				_controlCode.GetSendNext(ackflag, ref bytData);
			}
			else
			{
				_controlCode.GetSendRetry(ref bytData);
			}
			// The length is big-endian, matching how GetInfoData reads it.
			bytData[5] = (byte)(datalen>>8 & 0xFF);
			bytData[6] = (byte)(datalen & 0xFF);
			Array.Copy(bytCmdData, 0, bytData, 7, datalen);
			bytData[7 + datalen] = 0x03;	// ETX
			// The checksum is written last because ETX is part of the summed range.
			bytData[7 + datalen + 1] = CalCheckSum(bytData);

			// The complete frame, including its own STX and checksum, becomes the payload of an
			// outer COM1: frame: an 11-byte frame turns into 21 bytes, with its length at 6 and 7
			// and data from 8.
			if (_controlCode.PrintFlag)
			{
				int len = bytData.Length;
				byte[] data = new byte[len];
				Array.Copy(bytData, data, len);
				bytData = new byte[10 + len];
				bytData[0] = (byte)ComCommand.EN_FirstByte.STX;
				Array.Copy(bytCOM1, 0, bytData, 1, bytCOM1.Length);
				bytData[6] = (byte)(len >> 8 & 0xFF);
				bytData[7] = (byte)(len & 0xFF);
				Array.Copy(data, 0, bytData, 8, len);
				bytData[bytData.Length - 2] = 0x03;	// ETX
				bytData[bytData.Length - 1] = CalCheckSum(bytData);
			}

			

			return bol;

		}
		/// <summary>
		/// ETCPRO6にENQ,ACK,NAKを送信する際のフレームを生成する
		/// </summary>
		/// <param name="firstByte">送信する第1バイト</param>
		/// <param name="bytData">送信フレームデータ</param>
		/// <param name="bytSetData">
		///		NAKを定義した場合のみ使用
		///		ここで定義するエラーコードを上位システムに通知する。
		/// </param>
		/// <returns>成功時：true 失敗時：false</returns>
		public bool GetSendCommand(ComCommand.EN_FirstByte firstByte, out byte[] bytData, byte bytSetData = 0x00)
		{
			// ENQ and ACK frames are marker, two fixed bytes, ETX and sum, 5 bytes in all; a NAK
			// adds the error code at byte 3, the offset SetNAKError reads.
			bool bol = false;

			switch (firstByte)
			{
				case ComCommand.EN_FirstByte.ENQ:
				case ComCommand.EN_FirstByte.ACK:
					bytData = new byte[5];
					bytData[0] = (byte)firstByte;
					bol = true;
					break;
				case ComCommand.EN_FirstByte.NAK:
					bytData = new byte[6];
					bytData[0] = (byte)firstByte;
					bytData[3] = bytSetData;
					bol = true;
					break;
				default:
					bytData = null;
					break;
			}
			if (bol == false) return bol;
			bytData[1] = 0x30;
			bytData[2] = 0x31;
			bytData[bytData.Length - 2] = 0x03;	// ETX
			// For a NAK with code 0x05 the sum is 0x30+0x31+0x05+0x03 = 0x69.
			bytData[bytData.Length - 1] = CalCheckSum(bytData);

			// Uses the send object's PrintFlag, which is separate from the read object's unless
			// copied across with CopyControlCode.
			if ( _controlCode.PrintFlag) 
			{
				int len = bytData.Length;
				byte[] data = new byte[len];
				Array.Copy(bytData, data, len);
				bytData = new byte[10 + len];
				bytData[0] = (byte)ComCommand.EN_FirstByte.STX;
				Array.Copy(bytCOM1, 0, bytData, 1, bytCOM1.Length);
				bytData[6] = (byte)(len >> 8 & 0xFF);
				bytData[7] = (byte)(len & 0xFF);
				Array.Copy(data, 0, bytData, 8, len);
				bytData[bytData.Length - 2] = 0x03;	// ETX
				bytData[bytData.Length - 1] = CalCheckSum(bytData);
			}
			return true;
		}
		/// <summary>
		/// 課金情報表示装置に送信する印刷データフレーム（1件）を生成する
		/// </summary>
		/// <param name="printOutData">印刷用データ</param>
		/// <param name="bytData">生成したデータフレーム</param>
		/// <returns></returns>
		public bool GetSendPrintOutCommand(DesktopPrintOutData printOutData, out byte[] bytData)
		{
			byte[] data;
			// An instance whose SetData was never called yields no frame.
			if (!printOutData.GetSendByteData(out data))
			{
				bytData = null;
				return false;
			}

			int dataLen = data.Length;
			// The 43-byte payload becomes a 53-byte frame: STX, five prefix bytes, two length
			// bytes, payload, ETX and sum.
			bytData = new byte[10 + dataLen];

			bytData[0] = (byte)(ComCommand.EN_FirstByte.STX);
			Array.Copy(bytCOM2, 0, bytData, 1, bytCOM2.Length);
			bytData[6] = (byte)((dataLen >> 8) & 0xFF);
			bytData[7] = (byte)(dataLen & 0xFF);
			Array.Copy(data, 0, bytData, 8, dataLen);
			bytData[bytData.Length - 2] = 0x03;	// ETX
			bytData[bytData.Length - 1] = CalCheckSum(bytData);

			return true;
		}
		/// <summary>
		/// 課金情報表示装置に送信する印刷データフレーム（複数件）を生成する
		/// </summary>
		/// <param name="printOutData">印刷用データ</param>
		/// <param name="lstData">生成したデータフレーム</param>
		/// <returns></returns>
		public bool GetSendPrintOutCommand(DesktopPrintOutData[] printOutData, out System.Collections.Generic.List<byte[]> lstData)
		{
			// isSuccess starts false, so an empty array returns false together with an empty,
			// non-null list.
			bool isSuccess = false;
			lstData = new List<byte[]>();
			foreach (var info in printOutData)
			{
				byte[] data;
				isSuccess = info.GetSendByteData(out data);
				if (!isSuccess)
				{
					// One failing entry discards every frame built so far and returns a null list.
					lstData.Clear();
					lstData = null;
					break;
				}

				int dataLen = data.Length;
				var bytData = new byte[10 + dataLen];

				bytData[0] = (byte)(ComCommand.EN_FirstByte.STX);
				Array.Copy(bytCOM2, 0, bytData, 1, bytCOM2.Length);
				bytData[6] = (byte)((dataLen >> 8) & 0xFF);
				bytData[7] = (byte)(dataLen & 0xFF);
				Array.Copy(data, 0, bytData, 8, dataLen);
				bytData[bytData.Length - 2] = 0x03;	// ETX
				bytData[bytData.Length - 1] = CalCheckSum(bytData);

				lstData.Add(bytData);
			}
			return isSuccess;
		}
		/// <summary>
		/// データ部からチェックサムを計算して返す
		/// </summary>
		/// <param name="bytData">フレームデータ全体</param>
		/// <returns></returns>
		private byte CalCheckSum(byte[] bytData)
		{
			int sum = 0;
			int i = 0;
			int datalen = bytData.Length - 1;
			for (sum = 0, i = 1; i < datalen; i++)
				sum += bytData[i];
			return (byte)(sum & 0xFF);
		}


		// ET（時刻指定）コマンド生成
		private bool CmdCode_ET(out byte[] bytCmdData)
		{
			byte bytNM_8 = 1;	// テスト用固定
			byte bytNM_9 = 6;	// テスト用固定

			//送信データ作成
			bytCmdData = new byte[ComCommand.CMD_ET_LEN];
			int intCmd = (int)ComCommand.EN_CmdSendType.Cmd_ET;
			bytCmdData[0] = (byte)((intCmd >> 8) & 0xFF);	// コマンド
			bytCmdData[1] = (byte)(intCmd & 0xFF);
			// The four bytes after the command code are these two constants followed by two values
			// that are set here, not passed in.
			bytCmdData[2] = 0x4E;						// NMデータ
			bytCmdData[3] = 0x4D;
			bytCmdData[4] = bytNM_8;
			bytCmdData[5] = bytNM_9;

			return true;
		}
		// SP（静止状態指定）コマンド生成
		private bool CmdCode_SP(out byte[] bytCmdData)
		{
			bytCmdData = new byte[ComCommand.CMD_SP_LEN];

			int intCmd = (int)ComCommand.EN_CmdSendType.Cmd_SP;
			bytCmdData[0] = (byte)((intCmd >> 8) & 0xFF);	// コマンド
			bytCmdData[1] = (byte)(intCmd & 0xFF);

			return true;
		}
		// LR（切替LR指定）コマンド生成
		private bool CmdCode_LR(out byte[] bytCmdData, byte[] bytSetData)
		{
			bytCmdData = new byte[ComCommand.CMD_LR_LEN];

			int intCmd = (int)ComCommand.EN_CmdSendType.Cmd_LR;
			bytCmdData[0] = (byte)((intCmd >> 8) & 0xFF);	// コマンド
			bytCmdData[1] = (byte)(intCmd & 0xFF);
			// bytSetData must hold at least one byte; the default null would throw here.
			bytCmdData[2] = bytSetData[0];              // 区別

			return true;
		}

		#endregion

	}

	// ************************************************************************
	/// <summary>
	/// 制御コードクラス
	/// </summary>
	// ************************************************************************
	public class ControlCode
	{
		/// <summary>
		/// Bit 7 of control byte 3; SendACK reports true only when it is 0.
		/// </summary>
		public int ACKcontrol { get; set; }	// ACK送出有無　0:有　1:無
		/// <summary>
		/// Low seven bits of control byte 3, so it wraps from 127 to 0.
		/// </summary>
		public int RetryCount { get; set; }	// 再送制御回数 0～127
		/// <summary>
		/// Bit 7 of control byte 4, flipped for each new frame and kept for its retries.
		/// </summary>
		public int DuplicateControl { get; set; } // 重複制御
		public bool SendACK
		{
			get { return ((ACKcontrol == 0) ? true : false); }
		}
		public bool PrintFlag { get; set; }	// 印刷情報表示指定　1:表示 0:非表示
		/// <summary>
		/// Both control bytes as one value, used only to spot the PRINT notice (value 5).
		/// </summary>
		public int intCode { get; set; }		// 制御コード　１６ビット

		/// <summary>
		/// Overwrites dst's properties in place; dst must already exist.
		/// </summary>
		public void Copy(ref ControlCode dst)
		{
			dst.ACKcontrol = ACKcontrol;
			dst.RetryCount = RetryCount;
			dst.DuplicateControl = DuplicateControl;
			dst.PrintFlag = PrintFlag;
			dst.intCode = intCode;
		}

		/// <summary>
		/// Byte 0x85 at index 3 gives ACKcontrol 1 and RetryCount 5; bytes 0x00 and 0x05 give
		/// intCode 5, which sets PrintFlag only when bolCheckFlag is true.
		/// </summary>
		public void SetData(byte[] bytData, bool bolCheckFlag, int index=3)
		{
			ACKcontrol = (bytData[index] >> 7) & 0x01;
			RetryCount = bytData[index] & 0x7F;
			DuplicateControl = (bytData[index + 1] >> 7) & 0x01;
			intCode = (bytData[index] << 8) | bytData[index + 1];
			if (bolCheckFlag) PrintFlag = (intCode == 5) ? true : false;
		}


		/// <summary>
		/// Writes the ACK bit and duplicate bit only; the retry bits stay zero because RetryCount
		/// is reset.
		/// </summary>
		public void GetSendNext( bool ackflag, ref byte[] bytData, int index = 3)
		{
			ACKcontrol = ackflag ? 0 : 1;
			bytData[index] = (byte)((ACKcontrol << 7) & 0x80);
			RetryCount = 0;

			// Each call flips 0 to 1 or 1 to 0, so consecutive new frames always carry different
			// duplicate bits.
			DuplicateControl = DuplicateControl ^ 1;
			bytData[index+1] = (byte)((DuplicateControl << 7) & 0x80);
		}
		/// <summary>
		/// Reuses the ACKcontrol from the last GetSendNext. RetryCount 127 becomes 128 &amp; 0x7F =
		/// 0.
		/// </summary>
		public void GetSendRetry( ref byte[] bytData, int index = 3)
		{
			bytData[index] = (byte)((ACKcontrol << 7) & 0x80);
			RetryCount++;
			RetryCount = RetryCount & 0x7F;
			bytData[index] |= (byte)(RetryCount);
			// 重複制御回数はそのまま
			bytData[index+1] = (byte)((DuplicateControl << 7) & 0x80);
		}
		/// <summary>
		/// Writes the current values without changing any state.
		/// </summary>
		public void GetSendNowSetting( ref byte[] bytData, int index = 3)
		{
			bytData[index] = (byte)((ACKcontrol << 7) & 0x80);
			bytData[index] |= (byte)((RetryCount & 0x7F));

			bytData[index+1] = (byte)((DuplicateControl << 7) & 0x80);
		}


	}
	// ************************************************************************
	/// <summary>
	/// 課金情報表示装置用印刷データの保持クラス
	/// </summary>
	// ************************************************************************
	public class DesktopPrintOutData
	{
		#region フィールド
		/// <summary>
		/// Set only by SetData; while false, GetSendByteData refuses to build data and GetData
		/// returns false.
		/// </summary>
		private bool bolSetFlag;
		private int[] intJigyousyaID;
		private string[] strInterchangeCode;
		private DateTime? dtPassingDateTime;
		private string strKakinSyasyu;
		private int intRyoukin;
		private string strTani;
		#endregion

		#region コンストラクタ
		public DesktopPrintOutData()
		{
			bolSetFlag = false;
			intJigyousyaID = new int[2];
			strInterchangeCode = new string[2];
		}
		#endregion

		#region メソッド
		/// <summary>
		/// Both arrays must have at least two elements; the arrays are copied, while the strings
		/// and the DateTime are stored as given.
		/// </summary>
		public void SetData(int[] JigyousyaID, string[] InterchangeCode, DateTime? dtPassing, string Syasyu, int Ryoukin, string Tani)
		{
			Array.Copy(JigyousyaID, intJigyousyaID, 2);
			Array.Copy(InterchangeCode, strInterchangeCode, 2);
			dtPassingDateTime = dtPassing;
			strKakinSyasyu = Syasyu;
			intRyoukin = Ryoukin;
			strTani = Tani;
			bolSetFlag = true;
		}
		/// <summary>
		/// Returns fresh copies of the arrays and reports through its result whether SetData has
		/// run.
		/// </summary>
		public bool GetData(out int[] JigyousyaID, out string[] InterchangeCode, out DateTime? dtPassing, out string Syasyu, out int Ryoukin,out string Tani)
		{
			JigyousyaID = new int[2];
			Array.Copy(intJigyousyaID, JigyousyaID, 2);
			InterchangeCode = new string[2];
			Array.Copy( strInterchangeCode, InterchangeCode, 2);
			dtPassing = dtPassingDateTime;
			Syasyu = strKakinSyasyu;
			Ryoukin = intRyoukin;
			Tani = strTani;
			return bolSetFlag;
		}
		/// <summary>
		/// Fixed-width ASCII layout: ID 4, interchange 5, ID 4, interchange 5, date and time 14,
		/// car type 3, amount 8, adding up to 43 bytes.
		/// </summary>
		public bool GetSendByteData(out byte[] bytData)
		{
			if (bolSetFlag == false)
			{
				bytData = null;
				return false;
			}

			bytData = new byte[43];
			string strBuff;
			int intVal;
			int i = 0;

            #region 自事業者IDコード
            // IDs above 9999 format to more digits and only the first four are copied.
            strBuff = intJigyousyaID[0].ToString("0000");
			Array.Copy(Encoding.ASCII.GetBytes(strBuff), 0, bytData, i, 4);
			i += 4;
            #endregion
            #region 自事業者受渡し情報
            // PadLeft never shortens, so a code longer than five characters keeps only its first
            // five; a null code throws.
            strBuff = strInterchangeCode[0].PadLeft(5, '0');
			Array.Copy(Encoding.ASCII.GetBytes(strBuff), 0, bytData, i, 5);
			i += 5;
            #endregion
            #region 他事業者IDコード
            strBuff = intJigyousyaID[1].ToString("0000");
			Array.Copy(Encoding.ASCII.GetBytes(strBuff), 0, bytData, i, 4);
			i += 4;
            #endregion
            #region 他事業者受渡し情報
            strBuff = strInterchangeCode[1].PadLeft(5,'0');
			Array.Copy(Encoding.ASCII.GetBytes(strBuff), 0, bytData, i, 5);
			i += 5;
            #endregion
            #region 最新読込通行日時

            if (dtPassingDateTime != null)
			{
				// No date gives fourteen zeros below instead.
				strBuff = dtPassingDateTime.Value.ToString("yyyyMMddHHmmss");
			}
            else
            {
				strBuff = new string('0', 14);
            }
			Array.Copy(Encoding.ASCII.GetBytes(strBuff), 0, bytData, i, 14);
			i += 14;
            #endregion
            #region 課金車種
            // Only 1 to 6 or 255 are printed, left-aligned in three characters, so "3" becomes "3
            // "; other or non-numeric text gives three spaces.
            bool bol = int.TryParse(strKakinSyasyu, out intVal);
			intVal = bol ? intVal : -1;	// 未定義
			if ( (intVal >= 1 && intVal <= 6) || intVal == 255)
			{
				strBuff = intVal.ToString("0").PadRight(3, ' ');
			}
			else
			{
				strBuff = new string(' ', 3);
			}
			Array.Copy(Encoding.ASCII.GetBytes(strBuff), 0, bytData, i, 3);
			i += 3;
            #endregion
            #region 課金額
            // An unconfirmed unit prints eight dashes. Otherwise the value is clamped and
            // right-aligned in eight characters: 100 gives "     100", and -1234 gives "    1234"
            // with its first character swapped, "-   1234".
            if (strTani!="未確定")
            {
				intVal = intRyoukin;
				if (intVal > 99999999) intVal = 99999999;
				else if (intVal < -9999999) intVal = -9999999;
				strBuff = Math.Abs(intVal).ToString("0").PadLeft(8);
				if (intRyoukin < 0)
				{
					strBuff = "-" + strBuff.Substring(1, 7);
				}
			}
			else
			{
				strBuff = new string('-',8);
			}
			Array.Copy(Encoding.ASCII.GetBytes(strBuff), 0, bytData, i, 8);
			i += 8;
            #endregion

			return true;
		}
        #endregion

    }

	// ************************************************************************
	/// <summary>
	/// 受信コマンドデータの取得・設定インターフェース
	/// </summary>
	// ************************************************************************
	public interface ICmdReadData<T>
	{
		void GetData(ref T data);
		void SetData(T data);
	}

	// ************************************************************************
	/// <summary>
	/// StatuesResponse情報の保持クラス
	/// </summary>
	// ************************************************************************
	public class DataCS : ICmdReadData<DataCS>
	{
		/// <summary>
		/// The five fields are taken one byte each from CS data offsets 2 to 6.
		/// </summary>
		public int intCardStatus;		// カード状態
		public int intCardType;			// カード種別
		public int intErrCode1;			// アクセス異常
		public int intErrCode2;			// カード異常
		public int intTuutiJyouhou;		// 携帯端末に対する通知情報

		public DataCS()
		{
			// Defaults stand until the first valid CS frame is decoded.
			intCardStatus = (byte)'O';
			intCardType = 0x30;
			intErrCode1 = 0x00;
			intErrCode2 = 0x00;
			intTuutiJyouhou = 0x00;
		}

		public void GetData(ref DataCS data)
        {
			data.intCardStatus = intCardStatus;
			data.intCardType = intCardType;
			data.intErrCode1 = intErrCode1;
			data.intErrCode2 = intErrCode2;
			data.intTuutiJyouhou = intTuutiJyouhou;
		}

		public void SetData(DataCS data)
        {
			intCardStatus = data.intCardStatus;
			intCardType = data.intCardType;
			intErrCode1 = data.intErrCode1;
			intErrCode2 = data.intErrCode2;
			intTuutiJyouhou = data.intTuutiJyouhou;
		}

		/// <summary>
		/// Static form of GetData; dest must already exist.
		/// </summary>
		public static void Copy(DataCS src,ref DataCS dest)
        {
			dest.intCardStatus = src.intCardStatus;
			dest.intCardType = src.intCardType;
			dest.intErrCode1 = src.intErrCode1;
			dest.intErrCode2 = src.intErrCode2;
			dest.intTuutiJyouhou = src.intTuutiJyouhou;
		}
	}	// DataCS : ICmdReadData<DataCS>

	// ************************************************************************
	/// <summary>
	/// LastData情報の保持クラス
	/// </summary>
	// ************************************************************************
	public class DataLD : ICmdReadData<DataLD>
	{
		public bool bolReadResult		// 読込結果
		{
			get { return (intReadResult == 0x59) ? true : false; }		// Y(読込成功)：1件読込処理正常終了，読込結果フィールドに01回分のみ格納
		}
		public bool bolReadResultEnd		// 読込結果
		{
			get { return (intReadResult == 0x45) ? true : false; }		// E(最後まで読込済)：該当データなし
		}
		public bool bolReadResultNoData		// 読込結果
		{
			get { return (intReadResult == 0x4E) ? true : false; }		// N(車両データなし)：該当データなし
		}
		public bool bolReadResultCardAccessErr		// 読込結果
		{
			get { return (intReadResult == 0x53) ? true : false; }		// S(アクセス異常)：該当データなし
		}
		public bool bolReadResultCardErr		// 読込結果
		{
			get { return (intReadResult == 0x30) ? true : false; }		// 0(エラー発生)：エラーコード設定
		}
		/// <summary>
		/// Raw byte 2 of the LD data; the bolReadResult properties compare it with single
		/// characters.
		/// </summary>
		public int intReadResult;		// 読込結果
		public int[] intCountryCode;	// 国コード
		public int[] intJigyousyaID;	// 事業者ID
		public int[] intRouteNumber;	// 路線番号
		public int[] intInterchangeNumber;		// 乗継経路情報	0～4
		/// <summary>
		/// Null when the decoded date and time did not parse.
		/// </summary>
		public DateTime? dtKakinDateTime;
		public string strKakinDate;		// 課金年月日
		public string strKakinTime;		// 課金時刻
		public int intKakinSyasyu;		// 課金車種
		public int intRyoukin;			// 料金額
		public int intTani;             // 料金単位
		public string strTani;			// 読み込んだ料金の単位



		/// <summary>
		/// Starts with the current time and the 0xBBBB unit paired with 未確定, the same pair that
		/// CmdCode_LD and GetSendByteData treat as not yet confirmed.
		/// </summary>
		public DataLD()
		{
			intReadResult = 0;
			intCountryCode = new int[2];
			intJigyousyaID = new int[2];
			intRouteNumber = new int[2];
			intInterchangeNumber = new int[2];

			dtKakinDateTime = DateTime.Now;
			strKakinDate = dtKakinDateTime?.ToString("yyyy/MM/dd");
			strKakinTime = dtKakinDateTime?.ToString("HH:mm:ss");
			intKakinSyasyu = 1;
			intRyoukin = 0;
			intTani = 0xBBBB;
			strTani = "未確定";
		}

		/// <summary>
		/// Copies each array by the source length, so the destination arrays must be at least as
		/// long.
		/// </summary>
		public void GetData(ref DataLD data)
		{
			data.intReadResult = intReadResult;
			Array.Copy(intCountryCode, data.intCountryCode, intCountryCode.Length);
			Array.Copy(intJigyousyaID, data.intJigyousyaID, intJigyousyaID.Length);
			Array.Copy(intRouteNumber, data.intRouteNumber, intRouteNumber.Length);
			Array.Copy(intInterchangeNumber, data.intInterchangeNumber, intInterchangeNumber.Length);
			data.dtKakinDateTime = dtKakinDateTime;
			data.strKakinDate = strKakinDate;
			data.strKakinTime = strKakinTime;
			data.intKakinSyasyu = intKakinSyasyu;
			data.intRyoukin = intRyoukin;
			data.intTani = intTani;
			data.strTani = strTani;
		}

		public void SetData(DataLD data)
		{
			intReadResult = data.intReadResult;
			Array.Copy(data.intCountryCode, intCountryCode, intCountryCode.Length);
			Array.Copy(data.intJigyousyaID, intJigyousyaID, intJigyousyaID.Length);
			Array.Copy(data.intRouteNumber, intRouteNumber, intRouteNumber.Length);
			Array.Copy(data.intInterchangeNumber, intInterchangeNumber, intInterchangeNumber.Length);
			dtKakinDateTime = data.dtKakinDateTime;
			strKakinDate = data.strKakinDate;
			strKakinTime = data.strKakinTime;
			intKakinSyasyu = data.intKakinSyasyu;
			intRyoukin = data.intRyoukin;
			intTani = data.intTani;
			strTani = data.strTani;
		}

		/// <summary>
		/// Compares every decoded field except intReadResult, so two reads of one record with
		/// different result codes still match.
		/// </summary>
		public bool CheckData(DataLD data)
		{
			if (dtKakinDateTime != data.dtKakinDateTime) return false;
			if (strKakinDate != data.strKakinDate) return false;
			if (strKakinTime != data.strKakinTime) return false;
			if (intKakinSyasyu != data.intKakinSyasyu) return false;
			if (intRyoukin != data.intRyoukin) return false;
			if (intTani != data.intTani) return false;
			if (strTani != data.strTani) return false;
			for (int i = 0; i < 2; i++)
			{
				if (intCountryCode[i] != data.intCountryCode[i]) return false;
				if (intJigyousyaID[i] != data.intJigyousyaID[i]) return false;
				if (intRouteNumber[i] != data.intRouteNumber[i]) return false;
				if (intInterchangeNumber[i] != data.intInterchangeNumber[i]) return false;
			}
			return true;
		}

		/// <summary>
		/// A unit nibble of 4 scales by 0.1: 1234 gives 123.4, rounded to 123. Math.Round rounds
		/// halves to even, so 12.5 gives 12.
		/// </summary>
		public int GetRyoukin()
		{
			double dblAns = 0;
			double dblBai = 0;
			GetTani(intRyoukin, intTani, ref dblAns, ref dblBai);
			return (int)Math.Round(dblAns);
		}

		/// <summary>
		/// The top nibble of the unit picks the multiplier, and AnsBairitu returns it as well.
		/// Nibbles 9 and A scale by 1, B by 0, and C to F fall to the default of 1.
		/// </summary>
		public static void GetTani(int ryoukin, int tani, ref double AnsRyoukin, ref double AnsBairitu)
		{
            byte headChar = (byte)((tani >> 12) & 0x0F);
			double bairitsu;
			switch (headChar)
			{ 
				case 0x00:
					bairitsu = 1;
					break;
				case 0x01:
					bairitsu = 10;
					break;
				case 0x02:
					bairitsu = 100;
					break;
				case 0x03:
					bairitsu = 1000;
					break;
				case 0x04:
					bairitsu = 0.1;
					break;
				case 0x05:
					bairitsu = 0.01;
					break;
				case 0x06:
					bairitsu = 0.001;
					break;
				case 0x07:
					bairitsu = 0.0001;
					break;
				case 0x08:
					bairitsu = 0.00001;
					break;
				case 0x09:
					bairitsu = 1.0;     // 度数指定
					break;
				case 0x0A:
					bairitsu = 1.0;     // 1単位指定
					break;
				case 0x0B:
					bairitsu = 0;       // 料金非徴収
					break;
                default:
					bairitsu = 1;
					break;
            };
			double retryou;
			// A zero multiplier returns the raw amount instead of zero.
			if (bairitsu > 0)
            {
				retryou = ryoukin * bairitsu;
			}
			else
            {
				retryou = ryoukin;
			}

			AnsRyoukin = retryou;
			AnsBairitu = bairitsu;
		}


		/// <summary>
		/// Same copy as GetData, with arrays sized by src; dest's arrays must be at least as long.
		/// </summary>
		public static void Copy(DataLD src, ref DataLD dest)
		{
			dest.intReadResult = src.intReadResult;
			Array.Copy(src.intCountryCode, dest.intCountryCode, src.intCountryCode.Length);
			Array.Copy(src.intJigyousyaID, dest.intJigyousyaID, src.intJigyousyaID.Length);
			Array.Copy(src.intRouteNumber, dest.intRouteNumber, src.intRouteNumber.Length);
			Array.Copy(src.intInterchangeNumber, dest.intInterchangeNumber, src.intInterchangeNumber.Length);
			dest.dtKakinDateTime = src.dtKakinDateTime;
			dest.strKakinDate = src.strKakinDate;
			dest.strKakinTime = src.strKakinTime;
			dest.intKakinSyasyu = src.intKakinSyasyu;
			dest.intRyoukin = src.intRyoukin;
			dest.intTani = src.intTani;
			dest.strTani = src.strTani;
		}


	}	// DataLD : ICmdReadData<DataLD>


}
