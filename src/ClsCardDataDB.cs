/*
 * Builds display rows for passage records. MakeData opens the master and main databases, then
 * turns each DataLD into a ClsCardDataDB: it looks up route, interchange, operator and car names
 * through ClsSqlICName and ClsSqlCompanyName, and stamps each row with the current card-number and
 * group filters held in ClsGlobal. Each row also goes through a same-data check against the main
 * database. Both databases stay open for the whole loop and are closed in a finally block. The
 * read-only properties join the stored pieces into display strings for the grid.
 */
using System;
using System.Collections.Generic;
using static ETCPRO6.ClsOleDataBase;

namespace ETCPRO6
{
    /// <summary>
    /// One passage record ready for the card grid: exit-side fields, entry-side fields, shared
    /// fields, and grid state (intIndex, bolSelect).
    /// </summary>
    public class ClsCardDataDB
    {
        // 出口
        public string strITC_OUT;           // 路線名（コード）
        public string strITC_ROAD_OUT;      // 路線名（マスターの名前）
        public string strITC_GATE_OUT;      // IC名
        public int    intJID_OUT;           // 事業者CODE
        public string strJID_NAME_OUT;      // 事業者名（マスターの略名）

        // 入口
        public string strITC_IN;            // 路線名（コード）
        public string strITC_ROAD_IN;       // 路線名（マスターの名前）
        public string strITC_GATE_IN;       // IC名
        public int    intJID_IN;            // 事業者CODE
        public string strJID_NAME;          // 事業者名（マスターの略名）

        // 一般データ
        public static string strREG_DATE;     // 通行カード集計日
        public static string strREG_TIME;     // 通行カード集計時刻
        public string strCARD_NO;     // カード番号
        public string strGROUP_NAME;  // グループ名
        public string strPASS_DATE;   // 通過年月日
        public string strPASS_TIME;   // 通過時刻
        public int    intCAR_CODE;    // 車種
        public string strCAR_NAME;    // 車種（事業者名からのマスター名）
        public int    intPASS_MONEY;  // 料金
        public string strPASS_UNIT;   // 料金単位

        // 表示用
        public int  intIndex;       // Index
        public bool bolSelect;      // 選択

        public string strIC_OUT
        {
            get 
            {
                // Road and gate names joined by one space. When the master lookup missed, both
                // parts are the five-digit code, e.g. "05007 05007".
                return strITC_ROAD_OUT + " " + strITC_GATE_OUT;
            }
        }

        public string strIC_IN
        {
            get
            {
                return strITC_ROAD_IN + " " + strITC_GATE_IN;
            }
        }

        public string strPASS_DATETIME
        {
            get
            {
                // The parts are joined with "-" as the DataLD supplied them, with no reformatting.
                return strPASS_DATE + "-" + strPASS_TIME;
            }
        }

        public string strMONEY
        {
            get
            {
                // When the unit is the unsettled marker, the amount is left out. Otherwise, e.g.
                // 1500 with unit 円 gives "1500円", with no thousands separator.
                if (strPASS_UNIT == "未確定")
                {
                    return strPASS_UNIT;
                }
                else
                {
                    return intPASS_MONEY.ToString("0") + strPASS_UNIT;
                }                
            }
        }
            
        // 新規取得時にクリアされる
        public static bool MakeData(List<DataLD> lstdataLDs,ref List<ClsCardDataDB> lstCardDataDBs)
        {
            bool bolRes = false;
            // Built once before the loop and reused for every record's same-data check.
            string strSqlDataEntryCheck = ClsGlobal.clsMainDB.MakeSqlStringDataEntryCheck(ClsOleDataBase.EN_TableName.TBL_ETC_DATA);

            if (ClsGlobal.clsMasterDB.DatabaseOpen() == -1)
            {
                return false;
            }

            // If the main database fails to open, the master database that is already open is
            // closed before returning false.
            if (ClsGlobal.clsMainDB.DatabaseOpen() == -1)
            {
                ClsGlobal.clsMasterDB.DatabaseClose();
                return false;
            }

            try
            {
                string strITC_CODE;
                ClsSqlICName clsSqlIC = new ClsSqlICName("ITC_MASTER");
                ClsSqlCompanyName clsSqlCompany = new ClsSqlCompanyName("JID_MASTER");

                // The list is cleared only after both databases opened, so a false return from an
                // open failure leaves it untouched. An empty input gives an empty list and true.
                lstCardDataDBs.Clear();
                string strITC_ROAD;
                string strITC_GATE;
                string strJIDNAME;
                string strCARNAME;

                DateTime dtNow = DateTime.Now;
                strREG_DATE = dtNow.ToString("yyyy/MM/dd");
                strREG_TIME = dtNow.ToString("HH:mm:ss");
                string strCARD_NO = ClsGlobal.clsCardNumberInpInfo.strCardNumber;
                // An empty card filter becomes a string of zeros _MaxMojiLength long (19 by
                // default), the same value CheckZero compares against.
                if(strCARD_NO == "")
                {
                    strCARD_NO = new string('0', ClsGlobal.clsCardNumberInpInfo._MaxMojiLength);
                }
                string strGROUP_NAME = ClsGlobal.clsGropNameInpInfo.strGropName;
                if (strGROUP_NAME == "")
                {
                    strGROUP_NAME = "すべて";
                }

                int intDataNumber = 0;
                foreach (DataLD ld in lstdataLDs)
                {
                    ClsCardDataDB cardDataDB = new ClsCardDataDB();
                    // Index 1 is the exit side and index 0 the entry side. The success flags are
                    // ignored, so a missed IC lookup leaves the code itself as road and gate name.
                    clsSqlIC.GetITC(ClsGlobal.clsMasterDB._oleDbConnection, ld, 1, out strITC_ROAD, out strITC_GATE);
                    clsSqlCompany.GetJID(ClsGlobal.clsMasterDB._oleDbConnection, ld, 1, out strJIDNAME, out strCARNAME);
                    // The code is the route as two digits plus the interchange as three, e.g.
                    // route 5 and interchange 7 give "05007".
                    strITC_CODE = ld.intRouteNumber[1].ToString("00").Substring(0, 2);
                    strITC_CODE += ld.intInterchangeNumber[1].ToString("000").Substring(0, 3);
                    cardDataDB.strITC_OUT = strITC_CODE;
                    cardDataDB.strITC_ROAD_OUT = strITC_ROAD;
                    cardDataDB.strITC_GATE_OUT = strITC_GATE;
                    cardDataDB.intJID_OUT = ld.intJigyousyaID[1];
                    cardDataDB.strJID_NAME_OUT = strJIDNAME;

                    clsSqlIC.GetITC(ClsGlobal.clsMasterDB._oleDbConnection, ld, 0, out strITC_ROAD, out strITC_GATE);
                    clsSqlCompany.GetJID(ClsGlobal.clsMasterDB._oleDbConnection, ld, 0, out strJIDNAME, out strCARNAME);
                    strITC_CODE = ld.intRouteNumber[0].ToString("00").Substring(0, 2);
                    strITC_CODE += ld.intInterchangeNumber[0].ToString("000");
                    cardDataDB.strITC_IN = strITC_CODE;
                    cardDataDB.strITC_ROAD_IN = strITC_ROAD;
                    cardDataDB.strITC_GATE_IN = strITC_GATE;
                    cardDataDB.intJID_IN = ld.intJigyousyaID[0];
                    cardDataDB.strJID_NAME = strJIDNAME;

                    cardDataDB.strCARD_NO = strCARD_NO;
                    cardDataDB.strGROUP_NAME = strGROUP_NAME;
                    cardDataDB.strPASS_DATE = ld.strKakinDate;
                    cardDataDB.strPASS_TIME = ld.strKakinTime;
                    cardDataDB.intCAR_CODE = ld.intKakinSyasyu;
                    // strCARNAME holds the value from the entry-side GetJID call above, since that
                    // call overwrote the exit-side result.
                    cardDataDB.strCAR_NAME = strCARNAME;
                    cardDataDB.intPASS_MONEY = ld.GetRyoukin();
                    cardDataDB.strPASS_UNIT = ld.strTani;
                    // Zero-based position in the input list, used as the row index for display.
                    cardDataDB.intIndex = intDataNumber;

                    // DataEntryCheck情報取得
                    ClsGlobal.clsMainDB.GetDataTableSameDataCheck(ClsGlobal.clsMainDB._oleDbConnection,strSqlDataEntryCheck, ref cardDataDB);

                    lstCardDataDBs.Add(cardDataDB);
                    intDataNumber++;
                }
                // Reached only when every record was processed. On an exception the finally block
                // still closes both databases and the exception propagates.
                bolRes = true;
            }
            finally
            {
                ClsGlobal.clsMainDB.DatabaseClose();
                ClsGlobal.clsMasterDB.DatabaseClose();
            }
            return bolRes;
        }
    }

}
