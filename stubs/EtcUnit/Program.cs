// ETC カードユニット（カードリーダ、デスクトッププリンタ付きもある）の代替: pty の一方の端でユニットの通信手順に答える
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace EtcUnit
{
	/// <summary>
	/// 使い方: EtcUnit.exe &lt;pty&gt; &lt;利用履歴ファイル&gt; [--status=P|I|E|O] [--printer] [--no-paper] [--printer-silent] [--read-error=S|0]
	/// 応答は shared/UNIT-PROTOCOL.md のとおり。受け取った印刷レコードは標準出力に1件1行で書く。
	/// </summary>
	internal static class Program
	{
		private const byte STX = 0x02, ETX = 0x03, ENQ = 0x05, ACK = 0x06, NAK = 0x15;

		private static Stream _stream;
		private static List<string[]> _lstHistory;
		private static char _chrStatus = 'I';
		private static bool _bolPrinter, _bolNoPaper, _bolPrinterSilent;
		private static char? _chrReadError;
		private static bool _bolContacted;	// 起動後の最初の ENQ に AC を返したか
		private static int _intDuplicate;	// 重複制御ビット（新しいフレームごとに反転）
		private static int _intCursor = -1;	// LR で最後に返した履歴の位置（0 = 最新）

		private static int Main(string[] args)
		{
			if (args.Length < 2)
			{
				Console.Error.WriteLine("usage: EtcUnit.exe <pty> <history-file> [--status=P|I|E|O] [--printer] [--no-paper] [--printer-silent] [--read-error=S|0]");
				return 2;
			}
			foreach (string strOpt in args.Skip(2))
			{
				if (strOpt.StartsWith("--status=")) _chrStatus = strOpt[9];
				else if (strOpt == "--printer") _bolPrinter = true;
				else if (strOpt == "--no-paper") _bolPrinter = _bolNoPaper = true;
				else if (strOpt == "--printer-silent") _bolPrinter = _bolPrinterSilent = true;
				else if (strOpt.StartsWith("--read-error=")) _chrReadError = strOpt[13];
				else
				{
					Console.Error.WriteLine("EtcUnit: unknown option " + strOpt);
					return 2;
				}
			}
			// 1行1件（新しい順）: 通過日時,入口事業者ID,入口料金所コード,出口事業者ID,出口料金所コード,車種,金額,単位(16進)
			_lstHistory = File.ReadAllLines(args[1])
				.Select(s => s.Trim())
				.Where(s => s.Length > 0 && !s.StartsWith("#"))
				.Select(s => s.Split(',').Select(f => f.Trim()).ToArray())
				.ToList();

			Console.OutputEncoding = new UTF8Encoding(false);
			_stream = new FileStream(args[0], FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite, 1);
			Console.Error.WriteLine("EtcUnit: ready on " + args[0]);

			byte[] frame;
			while ((frame = ReadFrame()) != null)
			{
				Answer(frame, false);
			}
			return 0;
		}

		#region 受信
		private static int ReadByte()
		{
			int b = _stream.ReadByte();
			if (b < 0) throw new EndOfStreamException();
			return b;
		}

		/// <summary>
		/// 1フレーム受信（先頭バイトで長さを決める。知らない先頭バイトは読み捨てる）。回線が切れたら null
		/// </summary>
		private static byte[] ReadFrame()
		{
			try
			{
				while (true)
				{
					int b = ReadByte();
					List<byte> lst = new List<byte> { (byte)b };
					int intLen;
					switch (b)
					{
						case ENQ:
						case ACK:
							intLen = 5;
							break;
						case NAK:
							intLen = 6;
							break;
						case STX:
							// COM1:/COM2: の包み: STX "COMn:" LH LL 中身 ETX SUM、普通のフレーム: STX 30 31 C1 C2 LH LL データ ETX SUM
							while (lst.Count < 8) lst.Add((byte)ReadByte());
							bool bolWrapped = lst[1] == 'C' && lst[2] == 'O' && lst[3] == 'M' && lst[5] == ':';
							intLen = bolWrapped ? 10 + (lst[6] << 8 | lst[7]) : 9 + (lst[5] << 8 | lst[6]);
							break;
						default:
							continue;
					}
					while (lst.Count < intLen) lst.Add((byte)ReadByte());
					return lst.ToArray();
				}
			}
			catch (IOException)
			{
				return null;
			}
		}
		#endregion

		#region 応答
		/// <summary>
		/// 受信フレームへの応答（bolWrapped: COM1: の包みから取り出したフレーム）
		/// </summary>
		private static void Answer(byte[] frame, bool bolWrapped)
		{
			if (CheckSum(frame, frame.Length - 1) != frame[frame.Length - 1])
			{
				Send(Nak(0x05));
				return;
			}
			switch (frame[0])
			{
				case ENQ:
					if (_bolPrinter && !bolWrapped)
					{
						// デスクトッププリンタあり: PRINT（制御コード 00 05、長さ欄の位置から "PRINT"）
						Send(Finish(new byte[] { STX, 0x30, 0x31, 0x00, 0x05, (byte)'P', (byte)'R', (byte)'I', (byte)'N', (byte)'T', ETX, 0 }));
					}
					else if (!_bolContacted)
					{
						_bolContacted = true;
						Send(Command("AC"));
					}
					else
					{
						Send(StatusResponse());
					}
					break;
				case STX:
					if (frame[1] == 'C')
					{
						byte[] inner = frame.Skip(8).Take(frame.Length - 10).ToArray();
						if (frame[4] == '1')
						{
							Answer(inner, true);
						}
						else
						{
							PrintRecord(inner);
						}
						break;
					}
					string strCmd = Encoding.ASCII.GetString(frame, 7, 2);
					if (strCmd == "ET")
					{
						_bolContacted = true;
						Send(StatusResponse());
					}
					else if (strCmd == "SP")
					{
						Send(Ack());
					}
					else if (strCmd == "LR")
					{
						Send(Ack());
						Send(LastData((char)frame[9]));
					}
					break;
				// ホストの ACK / NAK には何も返さない
			}
		}

		/// <summary>
		/// CS: カード状態、カード種別、エラーコード1/2、通知情報
		/// </summary>
		private static byte[] StatusResponse()
		{
			byte bytType = (byte)(_chrStatus == 'O' ? '0' : 'C');
			return Command("CS", (byte)_chrStatus, bytType, (byte)'0', 0x00, 0x00);
		}

		/// <summary>
		/// LR への LD: 'O' 最新、'B' 1件古い、'F' 1件新しい。範囲外は 'E'、履歴が無ければ 'N'
		/// </summary>
		private static byte[] LastData(char chrSel)
		{
			byte[] rec = new byte[22];
			char chrResult;
			if (_chrReadError != null)
			{
				chrResult = _chrReadError.Value;
			}
			else if (_lstHistory.Count == 0)
			{
				chrResult = 'N';
			}
			else
			{
				int intNext = chrSel == 'O' ? 0 : chrSel == 'B' ? _intCursor + 1 : _intCursor - 1;
				_intCursor = Math.Max(-1, Math.Min(_lstHistory.Count, intNext));
				chrResult = (_intCursor >= 0 && _intCursor < _lstHistory.Count) ? 'Y' : 'E';
				if (chrResult == 'Y')
				{
					rec = Record(_lstHistory[_intCursor]);
				}
			}
			return Command("LD", new[] { (byte)chrResult }.Concat(rec).ToArray());
		}

		/// <summary>
		/// 履歴1件を LD の22バイト（入口・出口の経路ブロック各6、日付2、時刻2、車種1、金額3、単位2）にする
		/// </summary>
		private static byte[] Record(string[] f)
		{
			DateTime dt = DateTime.ParseExact(f[0], "yyyy/MM/dd HH:mm:ss", CultureInfo.InvariantCulture);
			int intAmount = int.Parse(f[6]) + 0x800000;
			int intUnit = int.Parse(f[7], NumberStyles.HexNumber);
			List<byte> lst = new List<byte>();
			lst.AddRange(RouteBlock(int.Parse(f[1]), f[2]));
			lst.AddRange(RouteBlock(int.Parse(f[3]), f[4]));
			lst.Add((byte)((dt.Year - 1997) << 1 | dt.Month >> 3));
			lst.Add((byte)((dt.Month & 0x07) << 5 | dt.Day));
			lst.Add((byte)(dt.Hour << 3 | dt.Minute >> 3));
			lst.Add((byte)((dt.Minute & 0x07) << 5 | dt.Second / 2));
			lst.Add(byte.Parse(f[5]));
			lst.Add((byte)(intAmount >> 16));
			lst.Add((byte)(intAmount >> 8));
			lst.Add((byte)intAmount);
			lst.Add((byte)(intUnit >> 8));
			lst.Add((byte)intUnit);
			return lst.ToArray();
		}

		/// <summary>
		/// 経路ブロック: 国コード（10ビット、0）、事業者ID（14ビット）、料金所コード5桁（路線2桁 + IC3桁、BCD）
		/// </summary>
		private static byte[] RouteBlock(int intOperator, string strGate)
		{
			int intRoute = int.Parse(strGate.Substring(0, 2));
			int intIC = int.Parse(strGate.Substring(2, 3));
			return new byte[]
			{
				0x00,
				(byte)((intOperator >> 8) & 0x3F),
				(byte)intOperator,
				(byte)(intRoute / 10),
				(byte)((intRoute % 10) << 4 | intIC / 100),
				(byte)((intIC / 10 % 10) << 4 | intIC % 10),
			};
		}

		/// <summary>
		/// COM2: の印刷レコード（43バイト）: 標準出力に1行書いてから ACK、紙切れなら NAK 11、無応答プリンタは何もしない
		/// </summary>
		private static void PrintRecord(byte[] rec)
		{
			if (!_bolPrinter || _bolPrinterSilent)
			{
				return;
			}
			if (_bolNoPaper)
			{
				Send(Nak(0x11));
				return;
			}
			string s = Encoding.ASCII.GetString(rec);
			string strTime = s.Substring(18, 14);
			DateTime dt;
			if (DateTime.TryParseExact(strTime, "yyyyMMddHHmmss", CultureInfo.InvariantCulture, DateTimeStyles.None, out dt))
			{
				strTime = dt.ToString("yyyy/MM/dd HH:mm:ss");
			}
			// 例: 入口 0003 01016 出口 0003 01001 通過 2026/12/10 18:42:10 車種 1 金額 1320
			Console.Out.WriteLine("入口 " + s.Substring(0, 4) + " " + s.Substring(4, 5) + " 出口 " + s.Substring(9, 4) + " " + s.Substring(13, 5)
				+ " 通過 " + strTime + " 車種 " + s.Substring(32, 3).Trim() + " 金額 " + s.Substring(35, 8).Trim());
			Console.Out.Flush();
			Send(Ack());
		}
		#endregion

		#region フレーム
		private static byte CheckSum(byte[] frame, int intEnd)
		{
			int sum = 0;
			for (int i = 1; i < intEnd; i++) sum += frame[i];
			return (byte)sum;
		}

		private static byte[] Ack()
		{
			return Finish(new byte[] { ACK, 0x30, 0x31, ETX, 0 });
		}

		private static byte[] Nak(byte bytCode)
		{
			return Finish(new byte[] { NAK, 0x30, 0x31, bytCode, ETX, 0 });
		}

		/// <summary>
		/// コマンドフレーム: C1 = 00（ACK を求める、再送0回）、C2 = 重複制御ビット
		/// </summary>
		private static byte[] Command(string strCmd, params byte[] data)
		{
			_intDuplicate ^= 1;
			byte[] bytData = Encoding.ASCII.GetBytes(strCmd).Concat(data).ToArray();
			List<byte> lst = new List<byte> { STX, 0x30, 0x31, 0x00, (byte)(_intDuplicate << 7), (byte)(bytData.Length >> 8), (byte)bytData.Length };
			lst.AddRange(bytData);
			lst.Add(ETX);
			lst.Add(0);
			return Finish(lst.ToArray());
		}

		private static byte[] Finish(byte[] frame)
		{
			frame[frame.Length - 1] = CheckSum(frame, frame.Length - 1);
			return frame;
		}

		private static void Send(byte[] frame)
		{
			_stream.Write(frame, 0, frame.Length);
			_stream.Flush();
		}
		#endregion
	}
}
