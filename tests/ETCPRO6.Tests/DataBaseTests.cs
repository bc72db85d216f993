/*
 * Tests ClsOleDataBase and ClsCardDataDB.MakeData by building rows the way the program does:
 * ReadCard runs MakeData and fills TBL_ETC_TEMP, Register then copies its checked rows into
 * TBL_ETC_DATA and empties TBL_ETC_TEMP, and Cond sets the group, card and date filter that later
 * reads apply. Filter, sort order and inputs are all shared static state, so each test starts with
 * Init and sets Cond and _strViewSort before every read it checks. Shown, Col and Times turn
 * results and records into DATE_TIME strings, so expected rows are written as record lists in
 * display order.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using Xunit;
using static ETCPRO6.ClsOleDataBase;

namespace ETCPRO6.Tests
{
    /// <summary>
    /// ClsOleDataBase（スキーマから作ったデータベースファイル上）と ClsCardDataDB.MakeData
    /// </summary>
    public class DataBaseTests
    {
        private const string CardA = "1111111111111111111";
        private const string CardB = "2222222222222222222";
        /// <summary>
        /// With group "すべて", 19 zeros selects every card; MakeData also gives these two values when
        /// the group and card inputs are empty.
        /// </summary>
        private static readonly string CardAll = new string('0', 19);

        // stubs/EtcUnit/sample-history.txt の利用履歴（通過日時,入口ID,入口,出口ID,出口,車種,金額）
        private static readonly DataLD R1 = Ld("2026/12/10 18:42:10", 3, "01016", 3, "01001", 1, 1320);
        private static readonly DataLD R2 = Ld("2026/12/10 08:05:44", 3, "01001", 3, "01016", 1, 1320);
        /// <summary>
        /// Entry operator 4 and exit operator 3, so entry and exit get different operator names.
        /// </summary>
        private static readonly DataLD R3 = Ld("2026/12/08 21:30:02", 4, "02020", 3, "02005", 2, 2750);
        private static readonly DataLD R4 = Ld("2026/12/08 13:12:36", 3, "02005", 4, "02020", 2, 2750);
        private static readonly DataLD R5 = Ld("2026/12/05 07:58:20", 1, "03001", 1, "03001", 1, 700);
        /// <summary>
        /// Operator 150 with gates 09001 and 09002, which the master names no toll gate for, so
        /// names fall back to the route and interchange numbers.
        /// </summary>
        private static readonly DataLD R6 = Ld("2026/12/03 17:20:48", 150, "09001", 150, "09002", 1, 300);

        /// <summary>
        /// The five-digit gate string splits as route number and interchange number: "01016" gives
        /// route 1 ("01") and interchange 16 ("016").
        /// </summary>
        private static DataLD Ld(string strDateTime, int intJidIn, string strIn, int intJidOut, string strOut, int intCar, int intMoney)
        {
            DataLD ld = new DataLD();
            ld.intJigyousyaID[0] = intJidIn;
            ld.intRouteNumber[0] = int.Parse(strIn.Substring(0, 2));
            ld.intInterchangeNumber[0] = int.Parse(strIn.Substring(2));
            ld.intJigyousyaID[1] = intJidOut;
            ld.intRouteNumber[1] = int.Parse(strOut.Substring(0, 2));
            ld.intInterchangeNumber[1] = int.Parse(strOut.Substring(2));
            // The date is the first 10 characters and the time starts after the space at index 11:
            // "2026/12/10 18:42:10" gives "2026/12/10" and "18:42:10".
            ld.strKakinDate = strDateTime.Substring(0, 10);
            ld.strKakinTime = strDateTime.Substring(11);
            ld.intKakinSyasyu = intCar;
            ld.intRyoukin = intMoney;
            ld.intTani = 0x0392;
            ld.strTani = "円";
            return ld;
        }

        private static void Init()
        {
            TestEnv.Init();
            // NEW sorts newest first; it is reset here because some tests switch the shared value
            // to OLD and it would carry over.
            ClsIniFileData._strViewSort = "NEW";
        }

        /// <summary>カード読込み（EtcCardDataWrite と同じ: MakeData → TBL_ETC_TEMP）</summary>
        private static List<ClsCardDataDB> ReadCard(string strGroup, string strCard, params DataLD[] lds)
        {
            ClsGlobal.clsGropNameInpInfo.SetGropNameInfo(strGroup, ClsGropNameInpInfo.EN_SelType.Input);
            ClsGlobal.clsCardNumberInpInfo.SetCardNumberInfo(strCard, ClsCardNumberInpInfo.EN_SelType.Input);
            List<ClsCardDataDB> lst = new List<ClsCardDataDB>();
            Assert.True(ClsCardDataDB.MakeData(lds.ToList(), ref lst));
            // Like the program, MakeData only builds the list; this call is what puts the rows
            // into TBL_ETC_TEMP.
            Assert.True(ClsGlobal.clsMainDB.SetDataTableCardDataAdd(lst));
            return lst;
        }

        /// <summary>DB登録（DataBaseEntry と同じ: 選択行を TEMP から DATA へ、TEMP を空に）</summary>
        private static void Register(string strGroup, string strCard, params DataLD[] lds)
        {
            ReadCard(strGroup, strCard, lds);
            ClsGlobal.clsMainDB.GetDataTableDataRead2(EN_TableName.TBL_ETC_TEMP, out DataTable dt);
            // Only checked rows are copied; CopyToDataTable throws an InvalidOperationException
            // when none are left, so every call here must include a row MakeData checks.
            DataTable dtData = dt.AsEnumerable().Where(r => (bool)r["選択"]).CopyToDataTable();
            dtData.Columns.Remove("選択");
            dtData.Columns.Remove("自動番号");
            foreach (DataRow r in dtData.Rows)
            {
                // Both the code-named and the Japanese-named column get the given card and group,
                // overwriting what MakeData put there.
                r["CARD_ID"] = r["カードNO"] = strCard;
                r["GROUP_NAME"] = r["グループ名"] = strGroup;
            }
            Assert.True(ClsGlobal.clsMainDB.SetDataTableDataAdd(dtData));
            ClsGlobal.clsMainDB.DataTableDataDelete(EN_TableName.TBL_ETC_TEMP, "");
        }

        /// <summary>
        /// CardA in 営業部 holds R1 and R2, CardB in 営業部 holds R3 and R4, CardB in 総務 holds R5 and R6;
        /// the filter and delete tests depend on this split.
        /// </summary>
        private static void RegisterSix()
        {
            Register("営業部", CardA, R1, R2);
            Register("営業部", CardB, R3, R4);
            Register("総務", CardB, R5, R6);
        }

        /// <summary>データ表示の条件（DataBaseRead が ClsGlobal へ写すもの）</summary>
        private static void Cond(string strGroup, string strCard, string strFrom = null, string strTo = null)
        {
            ClsGlobal.clsGropNameInpInfo.SetGropNameInfo(strGroup, ClsGropNameInpInfo.EN_SelType.Selection);
            ClsGlobal.clsCardNumberInpInfo.SetCardNumberInfo(strCard, ClsCardNumberInpInfo.EN_SelType.Selection);
            if (strFrom == null)
            {
                // Type All ignores the dates, so DateTime.Now only fills the arguments.
                ClsGlobal.clsCondSelectInpInfo.SetDateTime(DateTime.Now, DateTime.Now, ClsCondSelectInpInfo.EN_SelType.All);
            }
            else
            {
                ClsGlobal.clsCondSelectInpInfo.SetDateTime(strFrom, strTo, ClsCondSelectInpInfo.EN_SelType.DateTime);
            }
        }

        private static string[] Col(DataTable dt, string strColumn)
        {
            return dt.Rows.Cast<DataRow>().Select(r => r[strColumn].ToString()).ToArray();
        }

        /// <summary>
        /// The display read gives one DATE_TIME per row in the current sort order, filtered by the
        /// last Cond.
        /// </summary>
        private static string[] Shown(EN_TableName table = EN_TableName.TBL_ETC_DATA)
        {
            Assert.True(ClsGlobal.clsMainDB.GetDataTableDataRead(table, out DataTable dt));
            return Col(dt, "DATE_TIME");
        }

        private static string[] Times(params DataLD[] lds)
        {
            return lds.Select(ld => ld.strKakinDate + " " + ld.strKakinTime).ToArray();
        }

        private static int Count(EN_TableName table)
        {
            // The return value is not checked; the count is taken as the call leaves it.
            ClsGlobal.clsMainDB.GetDataTableDataCount(table, out int intCount);
            return intCount;
        }

        [Fact]
        public void CardRead_TempRowsComeBackInCardLayoutSortedAndTyped()
        {
            Init();
            // Written out of order on purpose; with NEW the read must give R1, R3, R5 newest
            // first.
            ReadCard("営業部", CardA, R5, R1, R3);

            Assert.True(ClsGlobal.clsMainDB.GetDataTableDataRead(EN_TableName.TBL_ETC_TEMP, out DataTable dt));
            // The display layout of the temporary table: 自動番号 and 選択 in front, DATE_TIME and 主キー
            // at the end.
            Assert.Equal(new[] { "自動番号", "選択", "ご利用日", "通過時間", "通行料金", "車種", "入口料金所", "出口料金所", "DATE_TIME", "主キー" },
                         dt.Columns.Cast<DataColumn>().Select(c => c.ColumnName));
            Assert.Equal(Times(R1, R3, R5), Col(dt, "DATE_TIME"));
            DataRow r = dt.Rows[0];
            // The values are expected as int, bool and long, not as whatever type the database
            // returns.
            Assert.IsType<int>(r["自動番号"]);
            Assert.IsType<bool>(r["選択"]);
            Assert.IsType<long>(r["主キー"]);
            // Skip(1) drops 自動番号, which is not checked here; the next seven values are R1 as
            // displayed.
            Assert.Equal(new object[] { true, "2026/12/10", "18:42:10", "1320円", "普通車", "東名高速 厚木", "東名高速 東京" },
                         r.ItemArray.Skip(1).Take(7));
            Assert.Equal(3, Count(EN_TableName.TBL_ETC_TEMP));

            ClsIniFileData._strViewSort = "OLD";
            Assert.Equal(Times(R5, R3, R1), Shown(EN_TableName.TBL_ETC_TEMP));

            // An empty condition deletes every row of the temporary table.
            ClsGlobal.clsMainDB.DataTableDataDelete(EN_TableName.TBL_ETC_TEMP, "");
            Assert.Equal(0, Count(EN_TableName.TBL_ETC_TEMP));
        }

        [Fact]
        public void Register_PutsRowsInDataInDatabaseLayout()
        {
            Init();
            Register("営業部", CardA, R1, R2);

            Assert.Equal(2, Count(EN_TableName.TBL_ETC_DATA));
            Assert.Equal(0, Count(EN_TableName.TBL_ETC_TEMP));
            // Without Cond the read would use whatever filter the shared objects still hold.
            Cond("すべて", CardAll);
            Assert.True(ClsGlobal.clsMainDB.GetDataTableDataRead(EN_TableName.TBL_ETC_DATA, out DataTable dt));
            // The registered table's display layout puts group and card first and names the time
            // column 通行時間, where the temporary table uses 通過時間.
            Assert.Equal(new[] { "グループ名", "カードNO", "ご利用日", "通行時間", "通行料金", "車種", "入口料金所", "出口料金所", "DATE_TIME", "主キー" },
                         dt.Columns.Cast<DataColumn>().Select(c => c.ColumnName));
            Assert.Equal(new object[] { "営業部", CardA, "2026/12/10", "18:42:10", "1320円", "普通車", "東名高速 厚木", "東名高速 東京" },
                         dt.Rows[0].ItemArray.Take(8));

            ClsGlobal.clsMainDB.GetDataTableDataRead2(EN_TableName.TBL_ETC_DATA, out DataTable dtAll);
            DataRow r = dtAll.Rows[0];
            // R1's raw values: operator 3 named from the master, the gates as five-digit strings,
            // and car code 1.
            Assert.Equal(new object[] { 3, "中日本高速", 3, "中日本高速", "01016", "01001", 1320, "円", 1 },
                         new[] { r["JID_IN"], r["JID_IN_NAME"], r["JID_OUT"], r["JID_OUT_NAME"], r["ITC_IN"], r["ITC_OUT"], r["PASS_MONEY"], r["PASS_UNIT"], r["CAR_CODE"] });
        }

        [Fact]
        public void DataRead_ConditionsAndSortSelectAndOrderRows()
        {
            Init();
            RegisterSix();

            Cond("すべて", CardAll);
            // With every group and card, all six come back newest first; OLD gives the exact
            // reverse.
            Assert.Equal(Times(R1, R2, R3, R4, R5, R6), Shown());
            ClsIniFileData._strViewSort = "OLD";
            Assert.Equal(Times(R6, R5, R4, R3, R2, R1), Shown());
            ClsIniFileData._strViewSort = "NEW";

            Cond("営業部", CardAll);
            Assert.Equal(Times(R1, R2, R3, R4), Shown());
            Cond("すべて", CardB);
            Assert.Equal(Times(R3, R4, R5, R6), Shown());
            Cond("営業部", CardB);
            // Group and card together narrow to the rows matching both, here R3 and R4.
            Assert.Equal(Times(R3, R4), Shown());
            // 範囲の両端を含む
            Cond("すべて", CardAll, "2026/12/05 07:58:20", "2026/12/08 21:30:02");
            // R5 sits exactly on the start and R3 exactly on the end, and both are included.
            Assert.Equal(Times(R3, R4, R5), Shown());
        }

        [Fact]
        public void Deletes_RemoveExactlyTheirRows()
        {
            Init();
            RegisterSix();

            // 全件削除: 最後のデータ表示に出た行だけ
            Cond("営業部", CardB);
            // The result is unused; the read is made so that the 営業部 and CardB rows, R3 and R4,
            // are the last shown.
            Shown();
            ClsGlobal.clsMainDB.DataTableDataDelete(EN_TableName.TBL_ETC_DATA, ClsGlobal.clsMainDB._strAllDeleteMoji);
            Cond("すべて", CardAll);
            Assert.Equal(Times(R1, R2, R5, R6), Shown());

            // 選択行削除: その主キーの行だけ
            ClsGlobal.clsMainDB.GetDataTableDataRead(EN_TableName.TBL_ETC_DATA, out DataTable dt);
            // Newest first, the remaining rows are R1, R2, R5, R6, so rows 0 and 3 are R1 and R6.
            List<object> lstKeys = new List<object> { dt.Rows[0]["主キー"], dt.Rows[3]["主キー"] };
            Assert.True(ClsGlobal.clsMainDB.DataTableDataDelete(EN_TableName.TBL_ETC_DATA, lstKeys));
            Assert.Equal(Times(R2, R5), Shown());
        }

        [Fact]
        public void Duplicates_AreFoundAndRemovedForOneCardOnly()
        {
            Init();
            Register("営業部", CardA, R1, R2, R3);
            // R1 and R2 now exist under two cards, while R3 and R4 exist once each.
            Register("総務", CardB, R1, R2);
            Register("営業部", "3333333333333333333", R4);

            Assert.True(ClsGlobal.clsMainDB.GetDataTableDataReadDuplicateRecord(out DataTable dt, ""));
            Assert.Equal("グループ名,カードNO,ご利用日,通行時間,通行料金,車種,入口料金所,出口料金所,DATE_TIME,主キー",
                         string.Join(",", dt.Columns.Cast<DataColumn>().Select(c => c.ColumnName)));
            // Only the copies of R1 and R2 count as duplicates, two rows for each card; R3 and R4
            // are left out.
            Assert.Equal(2, Col(dt, "カードNO").Count(s => s == CardA));
            Assert.Equal(2, Col(dt, "カードNO").Count(s => s == CardB));

            ClsGlobal.clsMainDB.GetDataTableDataReadDuplicateRecord(out dt, CardB);
            Assert.Equal(new[] { CardB, CardB }, Col(dt, "カードNO"));

            // Only CardA's copies go: CardB keeps R1 and R2, and CardA keeps R3, which had no
            // duplicate.
            ClsGlobal.clsMainDB.DataTableDataDeleteDuplicateRecord(CardA);
            Cond("すべて", CardAll);
            Assert.True(ClsGlobal.clsMainDB.GetDataTableDataRead(EN_TableName.TBL_ETC_DATA, out dt));
            Assert.Equal(new[] { CardB + " " + Times(R1)[0], CardB + " " + Times(R2)[0], CardA + " " + Times(R3)[0], "3333333333333333333 " + Times(R4)[0] },
                         dt.Rows.Cast<DataRow>().Select(r => r["カードNO"] + " " + r["DATE_TIME"]));
            ClsGlobal.clsMainDB.GetDataTableDataReadDuplicateRecord(out dt, "");
            Assert.Equal(0, dt.Rows.Count);
        }

        [Fact]
        public void CsvFile_IsShiftJisAndOverwrittenOrAppended()
        {
            Init();
            Register("営業部", CardA, R1, R2);
            Cond("すべて", CardAll);
            // Code page 932 is Shift_JIS, the encoding the CSV file is expected in.
            Encoding sjis = Encoding.GetEncoding(932);
            string strPath = Path.Combine(TestEnv.DbFolder, "out.csv");
            // Old content that an overwrite must remove.
            File.WriteAllText(strPath, "old\r\n");
            string strHead = "グループ名,カードNO,ご利用日,通行時間,通行料金,車種,入口料金所,出口料金所\r\n";
            string strRows = "営業部," + CardA + ",2026/12/10,18:42:10,1320円,普通車,東名高速 厚木,東名高速 東京\r\n"
                           + "営業部," + CardA + ",2026/12/10,08:05:44,1320円,普通車,東名高速 東京,東名高速 厚木\r\n";

            // false: 上書き
            Assert.True(ClsGlobal.clsMainDB.DataTableDataCsvFileWrite(EN_TableName.TBL_ETC_DATA, strPath, false, "", ""));
            Assert.Equal(sjis.GetBytes(strHead + strRows), File.ReadAllBytes(strPath));
            // true: 追加（見出しは書かない）
            ClsGlobal.clsMainDB.DataTableDataCsvFileWrite(EN_TableName.TBL_ETC_DATA, strPath, true, "", "");
            Assert.Equal(sjis.GetBytes(strHead + strRows + strRows), File.ReadAllBytes(strPath));

            // カード読込み: 入力したグループ名・カード番号で出力する
            ReadCard("仮", "", R5);
            // The group and card passed in replace those stored in the row in the output; false
            // here means the short column set.
            ClsGlobal.clsMainDB.DataTableDataCsvFileWrite2(EN_TableName.TBL_ETC_TEMP, strPath, false, "総務", CardB, false);
            Assert.Equal(strHead + "総務," + CardB + ",2026/12/05,07:58:20,700円,普通車,首都高速 霞が関,首都高速 霞が関\r\n",
                         File.ReadAllText(strPath, sjis));

            // 詳細情報: 全列
            ClsGlobal.clsMainDB.DataTableDataCsvFileWrite2(EN_TableName.TBL_ETC_TEMP, strPath, false, "総務", CardB, true);
            string[] strLines = File.ReadAllLines(strPath, sjis);
            string[] strNames = strLines[0].Split(',');
            string[] strValues = strLines[1].Split(',');
            ClsGlobal.clsMainDB.GetDataTableDataRead2(EN_TableName.TBL_ETC_TEMP, out DataTable dtAll);
            Assert.Equal(dtAll.Columns.Cast<DataColumn>().Select(c => c.ColumnName), strNames);
            Assert.Equal(new[] { "総務", "総務", CardB, CardB, "1", "03001" },
                         new[] { "GROUP_NAME", "グループ名", "CARD_ID", "カードNO", "JID_IN", "ITC_IN" }.Select(s => strValues[Array.IndexOf(strNames, s)]));
        }

        [Fact]
        public void PrintKeys_AndOneRowQuery_GiveTheShownRows()
        {
            Init();
            RegisterSix();
            Cond("すべて", CardB);
            ClsGlobal.clsMainDB.GetDataTableDataRead(EN_TableName.TBL_ETC_DATA, out DataTable dtShown);

            // The list starts with an unrelated item to show that the call replaces its content
            // instead of appending.
            List<object> lstKeys = new List<object> { "stale" };
            Assert.True(ClsGlobal.clsMainDB.GetDataTableDataPrintOutKey(EN_TableName.TBL_ETC_DATA, ref lstKeys));
            Assert.Equal(dtShown.Rows.Cast<DataRow>().Select(r => r["主キー"]), lstKeys);
            // A null table gives false and still leaves the list empty.
            Assert.False(ClsGlobal.clsMainDB.GetDataTableDataPrintOutKey(null, ref lstKeys));
            Assert.Empty(lstKeys);

            ClsGlobal.clsMainDB.GetDataTableDataPrintOutKey(EN_TableName.TBL_ETC_DATA, ref lstKeys);
            string strSql = ClsGlobal.clsMainDB.MakeSqlStringPrintOutOneData(EN_TableName.TBL_ETC_DATA);
            // The one-row query needs an open connection, and DatabaseOpen gives 0 when it opens;
            // the connection is closed again right after the query.
            Assert.Equal(0, ClsGlobal.clsMainDB.DatabaseOpen());
            // CardB newest first is R3, R4, R5, R6, so key 3 is R6, whose operator 150 and
            // number-only gate names the values below check.
            Assert.True(ClsGlobal.clsMainDB.GetDataTableDataOneData(ClsGlobal.clsMainDB._oleDbConnection, strSql, lstKeys[3], out DataTable dt));
            ClsGlobal.clsMainDB.DatabaseClose();
            Assert.Equal(1, dt.Rows.Count);
            string[] strColumns = { "グループ名", "カードNO", "CAR_CODE", "JID_IN", "ITC_IN", "ITC_OUT", "ご利用日", "通過時間", "通行料金", "車種", "JID_IN_NAME", "入口料金所", "出口料金所" };
            Assert.Equal(new[] { "総務", CardB, "1", "150", "09001", "09002", "2026/12/03", "17:20:48", "300円", "普通車", "地方道路公社", "09001 09001", "09002 09002" },
                         strColumns.Select(s => dt.Rows[0][s].ToString()));
        }

        [Fact]
        public void MakeData_NamesFromMasterWithFallbacks_AndMarksRegistered()
        {
            Init();
            // Empty group and card inputs become "すべて" and the all-zero card number in every
            // result.
            List<ClsCardDataDB> lst = ReadCard("", "",
                R1,                                                       // 料金所・事業者とも登録あり
                Ld("2026/12/01 10:00:00", 3, "01001", 3, "01016", 255, 100),   // 事業者＋料金所の行
                Ld("2026/12/01 11:00:00", 3, "01016", 3, "01001", 255, 100),   // 事業者だけの行
                R6,                                                       // 料金所なし・事業者は範囲の行
                Ld("2026/12/01 12:00:00", 50, "01001", 50, "01016", 7, 100));  // 事業者なし・車種なし

            Assert.Equal(new[] { "東名高速 厚木", "東名高速 東京", "中日本高速", "中日本高速", "普通車" },
                         new[] { lst[0].strIC_IN, lst[0].strIC_OUT, lst[0].strJID_NAME, lst[0].strJID_NAME_OUT, lst[0].strCAR_NAME });
            // Rows 1 and 2 share car code 255 and differ only in which master rows match them, yet
            // get different car names.
            Assert.Equal("その他車種", lst[1].strCAR_NAME);
            Assert.Equal("その他", lst[2].strCAR_NAME);
            Assert.Equal(new[] { "09001 09001", "09002 09002", "地方道路公社", "地方道路公社" },
                         new[] { lst[3].strIC_IN, lst[3].strIC_OUT, lst[3].strJID_NAME, lst[3].strJID_NAME_OUT });
            // An operator missing from the master gives an empty name, and a car code with no name
            // is shown as the number itself.
            Assert.Equal(new[] { "", "7" }, new[] { lst[4].strJID_NAME, lst[4].strCAR_NAME });
            Assert.All(lst, c => Assert.Equal(new object[] { "すべて", CardAll, true }, new object[] { c.strGROUP_NAME, c.strCARD_NO, c.bolSelect }));

            // 同じカード番号で登録済みの利用履歴だけ選択しない
            ClsGlobal.clsMainDB.DataTableDataDelete(EN_TableName.TBL_ETC_TEMP, "");
            Register("営業部", CardA, R1);
            // R1 is already registered under CardA, so reading it again under CardA leaves it
            // unchecked while R2 stays checked.
            lst = ReadCard("営業部", CardA, R1, R2);
            Assert.Equal(new[] { false, true }, lst.Select(c => c.bolSelect));
            // Under another card the same records are not registered, so both are checked.
            lst = ReadCard("営業部", CardB, R1, R2);
            Assert.Equal(new[] { true, true }, lst.Select(c => c.bolSelect));

            // マスターが開けなければ false
            File.Delete(Path.Combine(TestEnv.DbFolder, "ETC_MST.mdb"));
            List<ClsCardDataDB> lstNone = new List<ClsCardDataDB>();
            // Without the master database file MakeData returns false.
            Assert.False(ClsCardDataDB.MakeData(new List<DataLD> { R1 }, ref lstNone));
        }
    }
}
