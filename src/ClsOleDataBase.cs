/*
 * Reads and writes the ETC usage tables of an Access database through the ACE OLE DB provider.
 * Each public read or write builds SQL text with ? placeholders and hands it to ReadDataTable or
 * ExecuteSql. Those open their own connection from _strConnectionString, bind values in list order
 * and close again. Only GetDataTableDataOneData and GetDataTableSameDataCheck run on a connection
 * the caller passes, such as _oleDbConnection after DatabaseOpen. For TBL_ETC_DATA, the display,
 * delete, print and CSV queries share the filter from MakeSqlStringWhere (read from ClsGlobal
 * input state) and the ordering from MakeSqlStringOrder, so they see the same rows in the same
 * order. Errors go to ClsMessage.ErrMsgAndAppEnd and come back as false.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.IO;
using System.Linq;
using System.Text;

namespace ETCPRO6
{
    /// <summary>
    /// OLE DB データベース（.mdb）オブジェクト
    /// </summary>
    public class ClsOleDataBase
    {
        //-------------------------------------------------------------------------
        // 定数定義
        //-------------------------------------------------------------------------
        #region 定数定義
        /// <summary>
        /// テーブル名（TBL_ETC_DATA:登録データ TBL_ETC_TEMP:カード読込みデータ）
        /// </summary>
        public enum EN_TableName
        {
            /// <summary>
            /// The member names are concatenated into SQL as table names (enum ToString yields the
            /// name), so each must match a table in the database exactly.
            /// </summary>
            TBL_ETC_DATA,
            TBL_ETC_TEMP
        }

        // カード読込み表示の列（ClsViewListData のカード読取りデータと同じ順）
        private const string _strCardColumns =
              "自動番号, 選択, ご利用日, 通過時間, 通行料金, 車種, 入口料金所, 出口料金所, DATE_TIME, 主キー";

        // データベース読込み表示の列（ClsViewListData のデータベース読込データと同じ順）
        private const string _strDBColumns =
              "グループ名, カードNO, ご利用日, 通過時間 AS 通行時間, 通行料金, 車種, 入口料金所, 出口料金所, DATE_TIME, 主キー";

        // CSV出力の列（データベース読込み表示で見えている列）
        private const string _strCsvColumns =
              "グループ名, カードNO, ご利用日, 通過時間 AS 通行時間, 通行料金, 車種, 入口料金所, 出口料金所";

        // 重複レコードの比較列（カード番号・グループ名・主キー・登録日時以外の通行データ）
        private static readonly string[] _strSameColumns =
        {
            "ご利用日", "通過時間", "通行料金", "車種", "入口料金所", "出口料金所", "DATE_TIME",
            "CAR_CODE", "JID_IN", "JID_IN_NAME", "JID_OUT", "JID_OUT_NAME", "ITC_IN", "ITC_OUT",
            "PASS_MONEY", "PASS_UNIT"
        };
        #endregion

        //------------------------------------------------------------------------
        // メンバー変数
        //------------------------------------------------------------------------
        #region メンバー変数
        /// <summary>
        /// DatabaseOpen ～ DatabaseClose の間に開いている接続（マスター検索・印刷で使う）
        /// </summary>
        public OleDbConnection _oleDbConnection;

        /// <summary>
        /// DataTableDataDelete に渡すと、最後のデータ表示の条件に合う行を削除する
        /// </summary>
        public readonly string _strAllDeleteMoji = "全件削除";

        /// <summary>
        /// Kept so ReadDataTable and ExecuteSql can open a separate short-lived connection per
        /// call, independent of whether _oleDbConnection is open.
        /// </summary>
        private string _strConnectionString;
        #endregion

        //========================================================================
        //メソッド
        //========================================================================
        #region メソッド
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="mdbPath">データベースファイルのパス</param>
        public ClsOleDataBase(string mdbPath)
        {
            // The same string backs _oleDbConnection and every per-call connection, so both point
            // at one database file.
            _strConnectionString = "Provider=Microsoft.ACE.OLEDB.12.0;Data Source=" + mdbPath;
            _oleDbConnection = new OleDbConnection(_strConnectionString);
        }

        /// <summary>
        /// データベースオープン
        /// </summary>
        /// <returns>0:成功 -1:失敗</returns>
        public int DatabaseOpen()
        {
            try
            {
                // Calling this while already open does nothing and still returns 0; any exception
                // from Open is swallowed and turned into -1 without a message.
                if (_oleDbConnection.State != ConnectionState.Open)
                {
                    _oleDbConnection.Open();
                }
            }
            catch (Exception)
            {
                return -1;
            }
            return 0;
        }

        /// <summary>
        /// データベースクローズ
        /// </summary>
        public void DatabaseClose()
        {
            // Any state other than Closed leads to Close, so a repeated call does nothing further.
            if (_oleDbConnection.State != ConnectionState.Closed)
            {
                _oleDbConnection.Close();
            }
        }

        /// <summary>
        /// テーブルの件数取得
        /// </summary>
        /// <param name="table">テーブル名</param>
        /// <param name="intCount">出力：件数</param>
        /// <returns>true 成功 : false 失敗</returns>
        public bool GetDataTableDataCount(EN_TableName table, out int intCount)
        {
            intCount = 0;
            bool bolRes = ReadDataTable("SELECT COUNT(*) AS CNT FROM " + table + ";"
                                        , new List<object>()
                                        , out DataTable dt
                                        , nameof(GetDataTableDataCount));
            if (bolRes)
            {
                // COUNT(*) yields exactly one row, so row 0, column 0 holds the count; on failure
                // intCount stays 0.
                intCount = Convert.ToInt32(dt.Rows[0][0]);
            }
            return bolRes;
        }

        /// <summary>
        /// 画面表示データ取得
        /// TEMP:カード読込み表示の列、DATA:データベース読込み表示の列で最後のデータ表示の条件に合う行
        /// </summary>
        /// <param name="table">テーブル名</param>
        /// <param name="dt">出力：表示データ</param>
        /// <returns>true 成功 : false 失敗</returns>
        public bool GetDataTableDataRead(EN_TableName table, out DataTable dt)
        {
            // TBL_ETC_TEMP gets the card-read column list and all rows, because MakeSqlStringWhere
            // returns an empty string for it; TBL_ETC_DATA gets the database-view list filtered by
            // the current search inputs.
            string strColumns = (table == EN_TableName.TBL_ETC_TEMP) ? _strCardColumns : _strDBColumns;
            List<object> lstParam = new List<object>();
            // lstParam is filled as a side effect of MakeSqlStringWhere while the string is built,
            // in the same order as the ? marks it adds.
            string strSql = "SELECT " + strColumns + " FROM " + table
                          + MakeSqlStringWhere(table, lstParam)
                          + MakeSqlStringOrder() + ";";
            return ReadDataTable(strSql, lstParam, out dt, nameof(GetDataTableDataRead));
        }

        /// <summary>
        /// 全列全行取得
        /// </summary>
        /// <param name="table">テーブル名</param>
        /// <param name="dt">出力：全データ</param>
        /// <returns>true 成功 : false 失敗</returns>
        public bool GetDataTableDataRead2(EN_TableName table, out DataTable dt)
        {
            // Unfiltered and ordered by 主キー only, ignoring the display sort setting.
            return ReadDataTable("SELECT * FROM " + table + " ORDER BY 主キー;"
                                 , new List<object>()
                                 , out dt
                                 , nameof(GetDataTableDataRead2));
        }

        /// <summary>
        /// 登録データ追加（主キーは TBL_ETC_DATA が付ける）
        /// </summary>
        /// <param name="dt">TBL_ETC_TEMP の列（選択・自動番号を除く）の行</param>
        /// <returns>true 成功 : false 失敗</returns>
        public bool SetDataTableDataAdd(DataTable dt)
        {
            // Column names come from the incoming table, so the INSERT follows whatever columns dt
            // carries; 主キー is dropped so the database assigns it. Example: columns ご利用日, 主キー, 車種
            // give INSERT INTO TBL_ETC_DATA (ご利用日, 車種) VALUES (?, ?).
            List<string> lstColumn = dt.Columns.Cast<DataColumn>()
                                        .Select(c => c.ColumnName)
                                        .Where(s => s != "主キー")
                                        .ToList();
            string strSql = "INSERT INTO " + EN_TableName.TBL_ETC_DATA
                          + " (" + string.Join(", ", lstColumn) + ")"
                          + " VALUES (" + string.Join(", ", lstColumn.Select(s => "?")) + ");";
            // One value list per row, in the same column order as lstColumn, which positional ?
            // binding requires.
            List<List<object>> lstRows = dt.Rows.Cast<DataRow>()
                                        .Select(r => lstColumn.Select(s => r[s]).ToList())
                                        .ToList();
            // All rows go in one transaction, so if any insert throws none of them are committed.
            return ExecuteSql(strSql, lstRows, nameof(SetDataTableDataAdd));
        }

        /// <summary>
        /// カード読込みデータ追加（TBL_ETC_TEMP）
        /// </summary>
        /// <param name="lstCardDataDBs">ClsCardDataDB.MakeData で作ったデータ</param>
        /// <returns>true 成功 : false 失敗</returns>
        public bool SetDataTableCardDataAdd(List<ClsCardDataDB> lstCardDataDBs)
        {
            // 24 columns and 24 ? marks; the value list below must keep the identical order
            // because OLE DB binds by position.
            string strSql = "INSERT INTO " + EN_TableName.TBL_ETC_TEMP
                          + " (選択, 自動番号, ご利用日, 通過時間, 通行料金, 車種, 入口料金所, 出口料金所, DATE_TIME"
                          + ", CARD_ID, カードNO, GROUP_NAME, グループ名, CAR_CODE, JID_IN, JID_IN_NAME, JID_OUT, JID_OUT_NAME"
                          + ", ITC_IN, ITC_OUT, PASS_MONEY, PASS_UNIT, REG_DATE, REG_TIME)"
                          + " VALUES (?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?);";
            // CARD_ID and カードNO both get strCARD_NO, and GROUP_NAME and グループ名 both get
            // strGROUP_NAME; REG_DATE and REG_TIME come from static members of ClsCardDataDB, so
            // every row in one call carries the same registration stamp.
            List<List<object>> lstRows = lstCardDataDBs.Select(c => new List<object>
            {
                c.bolSelect, c.intIndex, c.strPASS_DATE, c.strPASS_TIME, c.strMONEY, c.strCAR_NAME, c.strIC_IN, c.strIC_OUT, MakeDateTime(c),
                c.strCARD_NO, c.strCARD_NO, c.strGROUP_NAME, c.strGROUP_NAME, c.intCAR_CODE, c.intJID_IN, c.strJID_NAME, c.intJID_OUT, c.strJID_NAME_OUT,
                c.strITC_IN, c.strITC_OUT, c.intPASS_MONEY, c.strPASS_UNIT, ClsCardDataDB.strREG_DATE, ClsCardDataDB.strREG_TIME
            }).ToList();
            return ExecuteSql(strSql, lstRows, nameof(SetDataTableCardDataAdd));
        }

        /// <summary>
        /// データ削除
        /// </summary>
        /// <param name="table">テーブル名</param>
        /// <param name="strMoji">"":全行削除 _strAllDeleteMoji:最後のデータ表示の条件に合う行を削除</param>
        /// <returns>true 成功 : false 失敗</returns>
        public bool DataTableDataDelete(EN_TableName table, string strMoji)
        {
            List<object> lstParam = new List<object>();
            string strSql = "DELETE FROM " + table;
            // Only the exact _strAllDeleteMoji text adds the display filter; any other string,
            // including an empty one, deletes every row. For TBL_ETC_TEMP the filter is empty
            // anyway, so both cases clear the table.
            if (strMoji == _strAllDeleteMoji)
            {
                strSql += MakeSqlStringWhere(table, lstParam);
            }
            // Wrapped as a single value set so ExecuteSql runs the statement exactly once, with
            // zero parameters when no filter applies.
            return ExecuteSql(strSql + ";", new List<List<object>> { lstParam }, nameof(DataTableDataDelete));
        }

        /// <summary>
        /// 主キー指定データ削除
        /// </summary>
        /// <param name="table">テーブル名</param>
        /// <param name="lstKeys">削除する行の主キー</param>
        /// <returns>true 成功 : false 失敗</returns>
        public bool DataTableDataDelete(EN_TableName table, List<object> lstKeys)
        {
            string strSql = "DELETE FROM " + table + " WHERE 主キー = ?;";
            // One DELETE per key inside one transaction; an empty key list commits without
            // deleting anything.
            return ExecuteSql(strSql, lstKeys.Select(k => new List<object> { k }).ToList(), nameof(DataTableDataDelete));
        }

        /// <summary>
        /// 重複レコード取得（カード番号以外が同じ行が別のカード番号にある登録データ）
        /// </summary>
        /// <param name="dt">出力：データベース読込み表示の列の重複レコード</param>
        /// <param name="strCardNo">カード番号（"":全カード）</param>
        /// <returns>true 成功 : false 失敗</returns>
        public bool GetDataTableDataReadDuplicateRecord(out DataTable dt, string strCardNo)
        {
            List<object> lstParam = new List<object>();
            string strSql = "SELECT " + _strDBColumns + " FROM " + EN_TableName.TBL_ETC_DATA + " AS A WHERE ";
            // An empty card number skips the CARD_ID condition, so rows of every card are checked.
            if (strCardNo != "")
            {
                strSql += "A.CARD_ID = ? AND ";
                lstParam.Add(strCardNo);
            }
            // A row qualifies when another row with a different CARD_ID matches it on all 16
            // _strSameColumns. Since SQL = is never true against NULL, a row with NULL in any of
            // those columns never counts as a duplicate.
            strSql += "EXISTS (SELECT B.主キー FROM " + EN_TableName.TBL_ETC_DATA + " AS B WHERE B.CARD_ID <> A.CARD_ID"
                    + string.Concat(_strSameColumns.Select(s => " AND B." + s + " = A." + s)) + ")"
                    + MakeSqlStringOrder() + ";";
            return ReadDataTable(strSql, lstParam, out dt, nameof(GetDataTableDataReadDuplicateRecord));
        }

        /// <summary>
        /// 重複レコード削除（指定カード番号の重複レコードだけ削除する）
        /// </summary>
        /// <param name="strCardNo">カード番号</param>
        /// <returns>true 成功 : false 失敗</returns>
        public bool DataTableDataDeleteDuplicateRecord(string strCardNo)
        {
            if (!GetDataTableDataReadDuplicateRecord(out DataTable dt, strCardNo))
            {
                return false;
            }
            // For card X only X's copies are returned, so their twins on other cards remain; with
            // an empty card number both sides of each pair are returned and deleted.
            List<object> lstKeys = dt.Rows.Cast<DataRow>().Select(r => r["主キー"]).ToList();
            // The read and the delete run on separate connections, so the key list reflects the
            // table at the moment of the read.
            return DataTableDataDelete(EN_TableName.TBL_ETC_DATA, lstKeys);
        }

        /// <summary>
        /// 印刷データの主キー取得（画面に表示している行を表示順に）
        /// </summary>
        /// <param name="table">テーブル名</param>
        /// <param name="lstKeys">出力：主キー</param>
        /// <returns>true 成功 : false 失敗</returns>
        public bool GetDataTableDataPrintOutKey(EN_TableName? table, ref List<object> lstKeys)
        {
            // Cleared first so the caller gets an empty list on any failure, including a null
            // table.
            lstKeys.Clear();
            if (table == null)
            {
                return false;
            }
            List<object> lstParam = new List<object>();
            // Same filter and order as GetDataTableDataRead, so keys come back in the order the
            // rows appear on screen.
            string strSql = "SELECT 主キー FROM " + table
                          + MakeSqlStringWhere(table.Value, lstParam)
                          + MakeSqlStringOrder() + ";";
            if (!ReadDataTable(strSql, lstParam, out DataTable dt, nameof(GetDataTableDataPrintOutKey)))
            {
                return false;
            }
            lstKeys.AddRange(dt.Rows.Cast<DataRow>().Select(r => r["主キー"]));
            return true;
        }

        /// <summary>
        /// 印刷用1行取得SQL生成（主キー1つを受け取る）
        /// </summary>
        /// <param name="table">テーブル名</param>
        /// <returns>SQL文字列</returns>
        public string MakeSqlStringPrintOutOneData(EN_TableName? table)
        {
            if (table == null)
            {
                return "";
            }
            // The single value is supplied by GetDataTableDataOneData; OLE DB binds by position,
            // so the @Key name in the text only marks the slot.
            return "SELECT * FROM " + table + " WHERE 主キー = @Key;";
        }

        /// <summary>
        /// 1行取得
        /// </summary>
        /// <param name="dbConnection">接続済みDbConnection</param>
        /// <param name="strSql">MakeSqlStringPrintOutOneData のSQL</param>
        /// <param name="objKey">主キー</param>
        /// <param name="dt">出力：1行のデータ</param>
        /// <returns>true 成功 : false 失敗</returns>
        public bool GetDataTableDataOneData(OleDbConnection dbConnection, string strSql, object objKey, out DataTable dt)
        {
            dt = new DataTable();
            try
            {
                using (OleDbCommand dbCommand = new OleDbCommand(strSql, dbConnection))
                {
                    // One parameter for the single placeholder produced by
                    // MakeSqlStringPrintOutOneData.
                    dbCommand.Parameters.Add(new OleDbParameter("@Key", objKey));
                    using (OleDbDataAdapter dataAdapter = new OleDbDataAdapter(dbCommand))
                    {
                        // DataAdapter.Fill opens a closed connection and restores its previous
                        // state afterwards.
                        dataAdapter.Fill(dt);
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                ClsMessage.ErrMsgAndAppEnd(null, "ClsOleDataBase_GetDataTableDataOneData", ex.Message, ex.HResult);
            }
            return false;
        }

        /// <summary>
        /// CSV出力（画面に表示している行、Shift_JIS）
        /// </summary>
        /// <param name="table">テーブル名</param>
        /// <param name="strFilePath">CSVファイルパス</param>
        /// <param name="bolAppend">true:既存ファイルに追加 false:上書き</param>
        /// <param name="strGropName">グループ名（TBL_ETC_TEMP のとき）</param>
        /// <param name="strCardNumber">カード番号（TBL_ETC_TEMP のとき）</param>
        /// <returns>true 成功 : false 失敗</returns>
        public bool DataTableDataCsvFileWrite(EN_TableName? table, string strFilePath, bool bolAppend, string strGropName, string strCardNumber)
        {
            return CsvFileWrite(table, strFilePath, bolAppend, strGropName, strCardNumber, false, nameof(DataTableDataCsvFileWrite));
        }

        /// <summary>
        /// CSV出力（防衛向け：詳細情報ファイル付き）
        /// </summary>
        /// <param name="table">テーブル名</param>
        /// <param name="strFilePath">CSVファイルパス</param>
        /// <param name="bolAppend">true:既存ファイルに追加 false:上書き</param>
        /// <param name="strGropName">グループ名（TBL_ETC_TEMP のとき）</param>
        /// <param name="strCardNumber">カード番号（TBL_ETC_TEMP のとき）</param>
        /// <param name="bolDetails">true:詳細情報ファイル（全列） false:本体ファイル</param>
        /// <returns>true 成功 : false 失敗</returns>
        public bool DataTableDataCsvFileWrite2(EN_TableName? table, string strFilePath, bool bolAppend, string strGropName, string strCardNumber, bool bolDetails)
        {
            return CsvFileWrite(table, strFilePath, bolAppend, strGropName, strCardNumber, bolDetails, nameof(DataTableDataCsvFileWrite2));
        }

        /// <summary>
        /// 登録済み確認SQL生成（同じカード番号で同じ通行データの件数）
        /// パラメータの順は GetDataTableSameDataCheck と合わせる
        /// </summary>
        /// <param name="table">テーブル名</param>
        /// <returns>SQL文字列</returns>
        public string MakeSqlStringDataEntryCheck(EN_TableName table)
        {
            // Four placeholders, filled in order by GetDataTableSameDataCheck: card number,
            // combined date-time, entry ITC, exit ITC.
            return "SELECT COUNT(*) AS CNT FROM " + table + " "
                 + "WHERE CARD_ID = @Param1 AND DATE_TIME = @Param2 AND ITC_IN = @Param3 AND ITC_OUT = @Param4;";
        }

        /// <summary>
        /// 登録済み確認（未登録のときだけ bolSelect を true にする）
        /// </summary>
        /// <param name="dbConnection">接続済みDbConnection</param>
        /// <param name="strSql">MakeSqlStringDataEntryCheck のSQL</param>
        /// <param name="cardDataDB">確認する通行データ</param>
        /// <returns>true 成功 : false 失敗</returns>
        public bool GetDataTableSameDataCheck(OleDbConnection dbConnection, string strSql, ref ClsCardDataDB cardDataDB)
        {
            try
            {
                using (OleDbCommand dbCommand = new OleDbCommand(strSql, dbConnection))
                {
                    dbCommand.Parameters.Add(new OleDbParameter("@Param1", cardDataDB.strCARD_NO));
                    // DATE_TIME is compared against the same date-space-time text that
                    // SetDataTableCardDataAdd stores, so a match relies on both using
                    // MakeDateTime.
                    dbCommand.Parameters.Add(new OleDbParameter("@Param2", MakeDateTime(cardDataDB)));
                    dbCommand.Parameters.Add(new OleDbParameter("@Param3", cardDataDB.strITC_IN));
                    dbCommand.Parameters.Add(new OleDbParameter("@Param4", cardDataDB.strITC_OUT));
                    // bolSelect becomes true only when the count is 0, meaning no stored row
                    // matches; ExecuteScalar needs the connection already open, for example after
                    // DatabaseOpen.
                    cardDataDB.bolSelect = Convert.ToInt32(dbCommand.ExecuteScalar()) == 0;
                }
                return true;
            }
            catch (Exception ex)
            {
                ClsMessage.ErrMsgAndAppEnd(null, "ClsOleDataBase_GetDataTableSameDataCheck", ex.Message, ex.HResult);
            }
            return false;
        }

        /// <summary>
        /// 抽出条件生成（TBL_ETC_DATA のとき：最後のデータ表示のグループ名・カード番号・日時範囲）
        /// </summary>
        /// <param name="table">テーブル名</param>
        /// <param name="lstParam">出力：条件の値を追加する</param>
        /// <returns>" WHERE …" または ""</returns>
        private string MakeSqlStringWhere(EN_TableName table, List<object> lstParam)
        {
            // Only registered data is filtered; card-read data is always taken whole.
            if (table != EN_TableName.TBL_ETC_DATA)
            {
                return "";
            }
            List<string> lstCond = new List<string>();
            // グループ名（すべて:全グループ）
            string strGropName = ClsGlobal.clsGropNameInpInfo.strGropName;
            // The literal すべて from the group input means no group condition.
            if (strGropName != "すべて")
            {
                lstCond.Add("GROUP_NAME = ?");
                lstParam.Add(strGropName);
            }
            // カード番号（全桁0:全カード）
            if (!ClsGlobal.clsCardNumberInpInfo.CheckZero)
            {
                // Added unless CheckZero reports the card number as all zeros, which stands for
                // every card.
                lstCond.Add("CARD_ID = ?");
                lstParam.Add(ClsGlobal.clsCardNumberInpInfo.strCardNumber);
            }
            // 日時範囲
            if (ClsGlobal.clsCondSelectInpInfo.GetSelType == ClsCondSelectInpInfo.EN_SelType.DateTime)
            {
                string strStart = "";
                string strEnd = "";
                // Both ends of the range are inclusive; start is added before end to keep the ?
                // order.
                ClsGlobal.clsCondSelectInpInfo.GetDateTime(ref strStart, ref strEnd);
                lstCond.Add("DATE_TIME >= ? AND DATE_TIME <= ?");
                lstParam.Add(strStart);
                lstParam.Add(strEnd);
            }
            // Example: a group, a card number and a date range give " WHERE GROUP_NAME = ? AND
            // CARD_ID = ? AND DATE_TIME >= ? AND DATE_TIME <= ?" with four values in that order;
            // with no conditions the result is empty and lstParam is left untouched.
            return (lstCond.Count > 0) ? " WHERE " + string.Join(" AND ", lstCond) : "";
        }

        /// <summary>
        /// 並び順生成（NEW:新しい順 OLD:古い順）
        /// </summary>
        /// <returns>" ORDER BY …"</returns>
        private string MakeSqlStringOrder()
        {
            // Only the exact value OLD gives ascending order; anything else, including an unset
            // value, gives descending.
            string strOrder = (ClsIniFileData._strViewSort == "OLD") ? "ASC" : "DESC";
            // 主キー breaks ties between rows with the same DATE_TIME, so the screen, print and CSV
            // queries agree on order.
            return " ORDER BY DATE_TIME " + strOrder + ", 主キー " + strOrder;
        }

        /// <summary>
        /// DATE_TIME の値（yyyy/MM/dd HH:mm:ss）
        /// </summary>
        private static string MakeDateTime(ClsCardDataDB cardDataDB)
        {
            // Joined with one space; the date and time parts are used exactly as stored, without
            // reformatting.
            return cardDataDB.strPASS_DATE + " " + cardDataDB.strPASS_TIME;
        }

        /// <summary>
        /// CSV出力
        /// </summary>
        private bool CsvFileWrite(EN_TableName? table, string strFilePath, bool bolAppend, string strGropName, string strCardNumber, bool bolDetails, string strMethod)
        {
            if (table == null)
            {
                return false;
            }
            List<object> lstParam = new List<object>();
            // bolDetails selects every column for the details file; otherwise only the visible
            // columns, with 通過時間 renamed 通行時間 in the header.
            string strSql = "SELECT " + (bolDetails ? "*" : _strCsvColumns) + " FROM " + table
                          + MakeSqlStringWhere(table.Value, lstParam)
                          + MakeSqlStringOrder() + ";";
            if (!ReadDataTable(strSql, lstParam, out DataTable dt, strMethod))
            {
                return false;
            }

            // カード読込みデータは入力したグループ名・カード番号で出力する
            if (table == EN_TableName.TBL_ETC_TEMP)
            {
                // Card-read rows get the group and card number passed in, instead of the stored
                // values. Only columns present in the result are touched, so the plain file
                // changes グループ名 and カードNO and the details file all four.
                foreach (DataRow dr in dt.Rows)
                {
                    foreach (string strColumn in new string[] { "GROUP_NAME", "グループ名" }.Where(s => dt.Columns.Contains(s)))
                    {
                        dr[strColumn] = strGropName;
                    }
                    foreach (string strColumn in new string[] { "CARD_ID", "カードNO" }.Where(s => dt.Columns.Contains(s)))
                    {
                        dr[strColumn] = strCardNumber;
                    }
                }
            }

            try
            {
                // Code page 932 is Shift_JIS; bolAppend true adds to the existing file, false
                // replaces it.
                using (StreamWriter sw = new StreamWriter(strFilePath, bolAppend, Encoding.GetEncoding(932)))
                {
                    // 上書きのときだけ見出し行を書く
                    if (!bolAppend)
                    {
                        // The header uses the result column names, so aliases appear as written in
                        // the SELECT.
                        sw.Write(string.Join(",", dt.Columns.Cast<DataColumn>().Select(c => CsvField(c.ColumnName))) + "\r\n");
                    }
                    foreach (DataRow dr in dt.Rows)
                    {
                        // Each value goes through ToString, so DBNull becomes an empty field;
                        // every line, including the last, ends in CRLF.
                        sw.Write(string.Join(",", dr.ItemArray.Select(o => CsvField(o.ToString()))) + "\r\n");
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                ClsMessage.ErrMsgAndAppEnd(null, "ClsOleDataBase_" + strMethod, ex.Message, ex.HResult);
            }
            return false;
        }

        /// <summary>
        /// CSVの1項目（, " 改行を含むときは "" で囲む）
        /// </summary>
        private static string CsvField(string strValue)
        {
            // Fields without a comma, quote or line break are written bare.
            if (strValue.IndexOfAny(new char[] { ',', '"', '\r', '\n' }) < 0)
            {
                return strValue;
            }
            // Quotes are doubled inside the enclosing quotes: a"b becomes "a""b" and x,y becomes
            // "x,y".
            return "\"" + strValue.Replace("\"", "\"\"") + "\"";
        }

        /// <summary>
        /// SQL実行（読込み）：自前の接続で開いて閉じる
        /// </summary>
        private bool ReadDataTable(string strSql, List<object> lstParam, out DataTable dt, string strMethod)
        {
            dt = new DataTable();
            try
            {
                using (OleDbConnection dbConnection = new OleDbConnection(_strConnectionString))
                {
                    dbConnection.Open();
                    using (OleDbCommand dbCommand = new OleDbCommand(strSql, dbConnection))
                    {
                        for (int i = 0; i < lstParam.Count; i++)
                        {
                            // The parameter names are only labels; values bind by position, so
                            // lstParam must follow the ? order in strSql.
                            dbCommand.Parameters.Add(new OleDbParameter("@Param" + i, lstParam[i]));
                        }
                        using (OleDbDataAdapter dataAdapter = new OleDbDataAdapter(dbCommand))
                        {
                            dataAdapter.Fill(dt);
                        }
                    }
                    dbConnection.Close();
                }
                return true;
            }
            catch (Exception ex)
            {
                ClsMessage.ErrMsgAndAppEnd(null, "ClsOleDataBase_" + strMethod, ex.Message, ex.HResult);
            }
            return false;
        }

        /// <summary>
        /// SQL実行（書込み）：1つのトランザクションで値の組ごとに実行する
        /// </summary>
        private bool ExecuteSql(string strSql, List<List<object>> lstRows, string strMethod)
        {
            try
            {
                using (OleDbConnection dbConnection = new OleDbConnection(_strConnectionString))
                {
                    dbConnection.Open();
                    // All value sets share one transaction; an exception before Commit leaves the
                    // work uncommitted, and it is discarded when the transaction and connection
                    // are disposed.
                    using (OleDbTransaction dbTransaction = dbConnection.BeginTransaction())
                    {
                        foreach (List<object> lstParam in lstRows)
                        {
                            // A fresh command per value set keeps each parameter list separate.
                            using (OleDbCommand dbCommand = new OleDbCommand(strSql, dbConnection))
                            {
                                dbCommand.Transaction = dbTransaction;
                                for (int i = 0; i < lstParam.Count; i++)
                                {
                                    dbCommand.Parameters.Add(new OleDbParameter("@Param" + i, lstParam[i]));
                                }
                                dbCommand.ExecuteNonQuery();
                            }
                        }
                        // Reached only after every statement succeeded; an empty lstRows commits
                        // an empty transaction.
                        dbTransaction.Commit();
                    }
                    dbConnection.Close();
                }
                return true;
            }
            catch (Exception ex)
            {
                // The caller's method name is passed along so the message shows which operation
                // failed.
                ClsMessage.ErrMsgAndAppEnd(null, "ClsOleDataBase_" + strMethod, ex.Message, ex.HResult);
            }
            return false;
        }
        #endregion
    }
}
