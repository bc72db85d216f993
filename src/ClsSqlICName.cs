/*
 * Looks up a road name and an IC name for a five-character entry or exit code in a master table,
 * on an OleDb connection the caller has already opened. The query text is built once from the
 * table name. Both GetITC overloads preset the outputs to the code itself and then call
 * ReadITCName, which overwrites them only when a matching row is found.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.Windows.Forms;

namespace ETCPRO6
{
    class ClsSqlICName
    {
        /// <summary>
        /// A single parameterized query that matches IC_CODE exactly.
        /// </summary>
        private string _strSql;

        public ClsSqlICName(string table_name)
        {
            SqlStringMoji(table_name);
        }

        /// <summary>
        /// SQL文字列生成
        /// </summary>
        /// <param name="table_name">テーブル名</param>
        private void SqlStringMoji(string table_name)
        {
            _strSql =
                  "SELECT * FROM " + table_name + " "
                + "WHERE IC_CODE = @Param "
                + "ORDER BY IC_CODE; ";
        }

        /// <summary>
        /// 入口出口データ取得
        /// </summary>
        /// <param name="dbConnection">接続済みDbConnection</param>
        /// <param name="dataLD">通行データ</param>
        /// <param name="index">0:入口データ 1:出口データ</param>
        /// <param name="strRoadName">出力：路線名</param>
        /// <param name="strICName">出力：IC名</param>
        /// <returns></returns>
        public bool GetITC(OleDbConnection dbConnection, DataLD dataLD, int index, out string strRoadName, out string strICName)
        {
            // Example: route 3 and interchange 45 give "03045"; a route above 99 is cut to its
            // first two digits.
            string strITC_CODE = dataLD.intRouteNumber[index].ToString("00")
                                                .Substring(0 , 2)
                                + dataLD.intInterchangeNumber[index].ToString("000")
                                                .Substring(0 , 3);
            // Both outputs start as the code, so a missed lookup, closed connection or error still
            // leaves something to display.
            strRoadName = strITC_CODE;
            strICName =strITC_CODE;
            
            // データ探し付き読み込み
            return ReadITCName(dbConnection
                , strITC_CODE
                ,ref strRoadName
                ,ref strICName );
        }

        /// <summary>
        /// 入口出口データ取得
        /// </summary>
        /// <param name="dbConnection">接続済みDbConnection</param>
        /// <param name="strITC_CODE">入口コードor出口コード</param>
        /// <param name="strRoadName">出力：路線名</param>
        /// <param name="strICName">出力：IC名</param>
        /// <returns></returns>
        public bool GetITC(OleDbConnection dbConnection, string strITC_CODE, out string strRoadName, out string strICName)
        {
            strRoadName = strITC_CODE;
            strICName = strITC_CODE;

            // データ探し付き読み込み
            return ReadITCName(dbConnection
                , strITC_CODE
                , ref strRoadName
                , ref strICName);
        }

        /// <summary>
        /// マスターファイルから路線名IC名を探し付き取得
        /// </summary>
        /// <param name="dbConnection">接続済みDbConnection</param>
        /// <param name="strITC_CODE">入口コードor出口コード</param>
        /// <param name="strRoadName">出力：路線名</param>
        /// <param name="strICName">出力：IC名</param>
        /// <returns></returns>
        private bool ReadITCName(  OleDbConnection dbConnection
                                  , string strITC_CODE
                                  , ref string strRoadName
                                  , ref string strICName)
        {
            bool bolRes = false;
            // A connection that is not open gives false and leaves the preset outputs as they are.
            if(dbConnection.State != ConnectionState.Open)
            {
                return false;
            }

            try
            {
                using (OleDbCommand dbCommand =  new OleDbCommand())
                {
                    using (OleDbTransaction dbTransaction = dbConnection.BeginTransaction())
                    {
                        dbCommand.Connection = dbConnection;
                        dbCommand.Transaction = dbTransaction;
                        dbCommand.CommandText = _strSql;
                        // The code is bound as a string, so it must equal the stored IC_CODE text,
                        // leading zeros included.
                        dbCommand.Parameters.Add(new OleDbParameter("@Param", strITC_CODE));

                        // コマンドを実行する
                        bolRes = false;
                        using (OleDbDataReader dataReader = dbCommand.ExecuteReader())
                        {
                            // Only the first row is read; the result is true only when a row was
                            // found.
                            if (dataReader.Read())
                            {
                                strRoadName = dataReader["ROAD_NAME"].ToString();
                                strICName = dataReader["IC_NAME"].ToString();
                                bolRes = true;
                            }
                            
                        }
                        // Committed after the read; an exception before this goes to the catch
                        // block, and the using block disposes the transaction.
                        dbTransaction.Commit();
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are reported through ClsMessage.ErrMsgAndAppEnd with this method's label;
                // if that call returns, the current flag is returned.
                ClsMessage.ErrMsgAndAppEnd(
                    null,
                    "ClsDataBaseSelectCmd_ReadITCName",
                    ex.Message,
                    ex.HResult);
            }

            return bolRes;
        }
    }
}
