/*
 * Looks up an operator name and a car-type name in a master table on an OleDb connection that is
 * already open. The three SQL texts are built once in the constructor. ReadJIDName tries them in
 * order: an exact match on operator and five-character IC code, then operator alone, then a scan
 * of every row for an operator range holding the ID. The GetJID overloads supply the code,
 * operator ID and car code, either from one side of a DataLD or directly. Both fall back to the
 * car code's absolute value when no car name was found.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.Windows.Forms;

namespace ETCPRO6
{
    class ClsSqlCompanyName
    {
        /// <summary>
        /// Index 0 matches operator and IC code, index 1 matches operator only, and index 2 returns
        /// the whole table for the range scan.
        /// </summary>
        private string[] _strSql;

        public ClsSqlCompanyName(string table_name)
        {
            SqlStringMoji(table_name);
        }

        /// <summary>
        /// SQL文字列生成
        /// </summary>
        /// <param name="table_name">テーブル名</param>
        private void SqlStringMoji(string table_name)
        {
            _strSql = new string[3];
            _strSql[0] =
                  "SELECT * FROM " + table_name + " "
                + "WHERE JID_CODE_FROM = @Param1 AND JID_CODE_TO = @Param2 AND IC_CODE = @Param3 "
                + "ORDER BY JID_CODE_FROM,JID_CODE_TO,IC_CODE;";
            _strSql[1] =
                  "SELECT * FROM " + table_name + " "
                + "WHERE JID_CODE_FROM = @Param1 AND JID_CODE_TO = @Param2 "
                + "ORDER BY JID_CODE_FROM,JID_CODE_TO,IC_CODE;";
            _strSql[2] =
                  "SELECT * FROM " + table_name + " "
                + "ORDER BY JID_CODE_FROM,JID_CODE_TO,IC_CODE;";
        }

        /// <summary>
        /// 事業者名取得
        /// </summary>
        /// <param name="dbConnection">接続済みDbConnection</param>
        /// <param name="dataLD">通行データ</param>
        /// <param name="index">0:入口データ 1:出口データ</param>
        /// <param name="strJIDName">出力：事業者名</param>
        /// <param name="strCarName">出力：車名</param>
        /// <returns></returns>
        public bool GetJID(OleDbConnection dbConnection, DataLD dataLD, int index, out string strJIDName, out string strCarName)
        {
            // Route as two digits plus interchange as three, e.g. route 12 and interchange 34 give
            // "12034"; longer numbers are cut, so route 123 gives "12".
            string strITC_CODE = dataLD.intRouteNumber[index].ToString("00").Substring(0, 2)
                                        + dataLD.intInterchangeNumber[index].ToString("000").Substring(0, 3);

            // 車種決定
            // 決済車両番号がマイナスの場合そのままの数値を表示する
            int intJID_CODE = dataLD.intJigyousyaID[index];
            // Taken from the record as a whole, not from the indexed side, so both sides use the
            // same car code.
            int intCAR_CODE = dataLD.intKakinSyasyu;
            
            strJIDName = "";
            strCarName = "";
            // データ探し付き読み込み
            bool bolRes = ReadJIDName(dbConnection
                                , strITC_CODE
                                , intJID_CODE
                                , intCAR_CODE
                                , ref strJIDName
                                , ref strCarName);
            if(strCarName == "")
            {
                // No car name was found, because the code is outside 1–6 and 255 or the column was
                // empty; the absolute value is shown instead, e.g. 7 and -7 both give "7".
                strCarName = Math.Abs(intCAR_CODE).ToString("0");
            }
            return bolRes;
        }

        /// <summary>
        /// 事業者名取得
        /// </summary>
        /// <param name="dbConnection">接続済みDbConnection</param>
        /// <param name="strITC_CODE">入口出口コード</param>
        /// <param name="intJID_CODE">事業者ID</param>
        /// <param name="intCAR_CODE">車種(1～5:軽自動車/Ａ/Ｂ/Ｃ/普車/255:その他車種)</param>
        /// <param name="strJIDName">出力：事業者名</param>
        /// <param name="strCarName">出力：車名</param>
        /// <returns></returns>
        public bool GetJID(OleDbConnection dbConnection, string strITC_CODE, int intJID_CODE , int intCAR_CODE, out string strJIDName, out string strCarName)
        {
            // Same lookup and fallback as the DataLD overload, for callers that already hold the
            // code and IDs.
            strJIDName = "";
            strCarName = "";
            // データ探し付き読み込み
            bool bolRes = ReadJIDName(dbConnection
                                , strITC_CODE
                                , intJID_CODE
                                , intCAR_CODE
                                , ref strJIDName
                                , ref strCarName);
            if (strCarName == "")
            {
                strCarName = Math.Abs(intCAR_CODE).ToString("0");
            }
            return bolRes;
        }

        /// <summary>
        /// マスターファイルから事業者名IC名を探し付き取得
        /// </summary>
        /// <param name="dbConnection">接続済みDbConnection</param>
        /// <param name="strITC_CODE">入口出口コード</param>
        /// <param name="intJID_CODE">事業者ID</param>
        /// <param name="intCAR_CODE">車種(1～5:軽自動車/Ａ/Ｂ/Ｃ/普車/255:その他車種)</param>
        /// <param name="strJIDName">出力：事業者名</param>
        /// <param name="strCarName">出力：車名</param>
        /// <returns></returns>
        private bool ReadJIDName( OleDbConnection dbConnection
                                  , string strITC_CODE
                                  , int intJID_CODE
                                  , int intCAR_CODE
                                  , ref string strJIDName
                                  , ref string strCarName)
        {
            bool bolRes = false;
            string strCarNameColumn;

            // 車
            if ((intCAR_CODE >= 1 && intCAR_CODE <= 6) || (intCAR_CODE == 255)) 
            {
                // Only car codes 1 to 6 and 255 map to a column, e.g. 3 gives CAR_NAME3 and 255
                // gives CAR_NAME255; other codes leave the car name empty.
                strCarNameColumn = "CAR_NAME" + intCAR_CODE.ToString("0");
            }
            else
            {
                strCarNameColumn = "";
                strCarName = "";
            }

            // Returns false and leaves the outputs unchanged when the connection is not open; this
            // method never opens it.
            if (dbConnection.State != ConnectionState.Open)
            {
                return false;
            }

            try
            {
                using (OleDbCommand dbCommand = new OleDbCommand())
                {
                    // Each lookup runs in its own transaction on the shared connection and is
                    // committed after the reads.
                    using (OleDbTransaction dbTransaction = dbConnection.BeginTransaction())
                    {
                        dbCommand.Connection = dbConnection;
                        dbCommand.Transaction = dbTransaction;
                        dbCommand.CommandText = _strSql[0];
                        // OleDb binds parameters by position, so the adding order must follow the
                        // placeholders; the same operator ID fills both the FROM and the TO
                        // condition.
                        dbCommand.Parameters.Add(new OleDbParameter("@Param1", intJID_CODE));
                        dbCommand.Parameters.Add(new OleDbParameter("@Param2", intJID_CODE));
                        dbCommand.Parameters.Add(new OleDbParameter("@Param3", strITC_CODE));

                        // コマンドを実行する
                        bolRes = false;
                        using (OleDbDataReader dataReader = dbCommand.ExecuteReader())
                        {
                            // Only the first matching row is used.
                            if (dataReader.Read())
                            {
                                strJIDName = dataReader["JID_NAME"].ToString();
                                if (strCarNameColumn != "")
                                {
                                    // A DBNull column converts to an empty string, which GetJID
                                    // then replaces with the numeric car code.
                                    strCarName = dataReader[strCarNameColumn]?.ToString() ?? "";
                                }
                                bolRes = true;
                            }
                        }
                        // FROM TO が同値で見付からない場合
                        if (!bolRes)
                        {
                            dbCommand.CommandText = _strSql[1];
                            // Parameters are cleared and re-added because this query has two
                            // placeholders instead of three.
                            dbCommand.Parameters.Clear();
                            dbCommand.Parameters.Add(new OleDbParameter("@Param1", intJID_CODE));
                            dbCommand.Parameters.Add(new OleDbParameter("@Param2", intJID_CODE));
                            bolRes = false;
                            using (OleDbDataReader dataReader = dbCommand.ExecuteReader())
                            {
                                if (dataReader.Read())
                                {
                                    strJIDName = dataReader["JID_NAME"].ToString();
                                    if (strCarNameColumn != "")
                                    {
                                        strCarName = dataReader[strCarNameColumn]?.ToString() ?? "";
                                    }
                                    bolRes = true;
                                }
                            }
                        }

                        // それでも見付からない場合
                        if (!bolRes)
                        {
                            dbCommand.CommandText = _strSql[2];
                            dbCommand.Parameters.Clear();
                            bolRes = false;
                            using (OleDbDataReader dataReader = dbCommand.ExecuteReader())
                            {
                                // Every row whose range holds the ID overwrites the names, so the
                                // last match in ORDER BY order wins: ranges 1–10 and 5–8 both hold
                                // ID 6, and the 5–8 row, read later, is kept.
                                while (dataReader.Read())
                                {
                                    // The casts require Int32 values in the range columns; a
                                    // DBNull or other type throws and goes to the catch block.
                                    Int32 intJidCodeFrom = (Int32)dataReader["JID_CODE_FROM"];
                                    Int32 intJidCodeTo = (Int32)dataReader["JID_CODE_TO"];
                                    if ((intJidCodeFrom <= intJID_CODE)
                                         && (intJID_CODE <= intJidCodeTo))
                                    {
                                        strJIDName = dataReader["JID_NAME"].ToString();
                                        if (strCarNameColumn != "")
                                        {
                                            strCarName = dataReader[strCarNameColumn]?.ToString() ?? "";
                                        }
                                    }
                                }
                                // Set after the scan even when no range matched, so true can come
                                // with an empty operator name.
                                bolRes = true;
                            }
                        }
                        
                        dbTransaction.Commit();
                    }
                }
            }
            catch (Exception ex)
            {
                // Database errors are reported through ClsMessage.ErrMsgAndAppEnd with this
                // method's label; if that call returns, the flag is returned as it stood when the
                // exception was thrown.
                ClsMessage.ErrMsgAndAppEnd(
                    null,
                    "ClsDataBaseSelectCmd_ReadJIDName",
                    ex.Message,
                    ex.HResult);
            }

            return bolRes;
        }
    }
}
