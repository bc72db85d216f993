using System;

namespace ETCPRO6
{
    /// <summary>
    /// Date-range condition for selecting records. The type chooses between all records and the
    /// From/To range.
    /// </summary>
    public class ClsCondSelectInpInfo
    {
        /// <summary> データ読込条件設定 </summary>
        public enum EN_SelType
        {
            All,        // 全ての日時データ
            DateTime,   // 日時範囲データ
        };
        
        private DateTime _dateTimeFrom; // データ読込日時From
        private DateTime _dateTimeTo;   // データ読込日時To
        // データ読込条件種別
        public EN_SelType GetSelType { get => _enmSelType; }
        private EN_SelType _enmSelType { get; set; }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public ClsCondSelectInpInfo()
        {
            string strDate = DateTime.Now.ToString("yyyy/MM/dd");
            _dateTimeFrom = new DateTime();
            // The default is today from 00:00:00 to 23:59:59. This round trip through text relies
            // on the current culture parsing the yyyy/MM/dd format that it just produced.
            _dateTimeFrom = DateTime.Parse(strDate + " 00:00:00");  // システム日付0時0分0秒
            _dateTimeTo = new DateTime();
            _dateTimeTo = DateTime.Parse(strDate + " 23:59:59");    // システム日付23時59分59秒
            _enmSelType = EN_SelType.All;
        }
        /// <summary>
        /// クラスコピー
        /// </summary>
        /// <param name="src">コピーするクラス</param>
        public void Copy(ClsCondSelectInpInfo src)
        {
            // Copies from src into this instance.
            _enmSelType = src._enmSelType;
            _dateTimeFrom = src._dateTimeFrom;
            _dateTimeTo = src._dateTimeTo;
        }

        /// <summary>
        /// 日時設定（現在の日時）
        /// </summary>
        /// <param name="flag">0:Date0＜Date1 1:Date1≧Date0</param>
        public void SetDateTimeNow(int flag)
        {
            switch (flag)
            {
                case 0:
                    _dateTimeFrom = DateTime.Now;
                    break;
                case 1:
                    _dateTimeTo = DateTime.Now;
                    break;
                default:
                    break;
            }
            return;
        }

        /// <summary>
        /// 日時取得
        /// </summary>
        /// <param name="dateTimeStart">出力 開始日時</param>
        /// <param name="dateTimeEnd">出力 修了日時</param>
        public void GetDateTime(ref DateTime dateTimeStart, ref DateTime dateTimeEnd)
        {
            dateTimeStart   = _dateTimeFrom;
            dateTimeEnd     = _dateTimeTo;
        }

        /// <summary>
        /// 日時取得
        /// </summary>
        /// <param name="strStart">出力 開始日時</param>
        /// <param name="strEnd">出力 修了日時</param>
        public void GetDateTime(ref string strStart, ref string strEnd)
        {
            strStart = _dateTimeFrom.ToString("yyyy/MM/dd HH:mm:ss");
            strEnd = _dateTimeTo.ToString("yyyy/MM/dd HH:mm:ss");
        }

        /// <summary>
        /// 日時設定
        /// </summary>
        /// <param name="dateTimeStart">開始日時</param>
        /// <param name="dateTimeEnd">修了日時</param>
        /// <param name="seltype">データ読込条件種別</param>
        /// <returns>true 成功 : false 失敗</returns>
        public bool SetDateTime(DateTime dateTimeStart, DateTime dateTimeEnd, EN_SelType seltype)
        {
            _enmSelType = seltype;
            _dateTimeFrom = dateTimeStart;
            _dateTimeTo = dateTimeEnd;
            return true;
        }

        /// <summary>
        /// 日時設定
        /// </summary>
        /// <param name="dateTimeStart">開始日時</param>
        /// <param name="dateTimeEnd">修了日時</param>
        /// <returns>true 成功 : false 失敗</returns>
        public bool SetDateTime(DateTime dateTimeStart, DateTime dateTimeEnd)
        {
            _dateTimeFrom = dateTimeStart;
            _dateTimeTo = dateTimeEnd;
            return true;
        }

        /// <summary>
        /// 日付設定
        /// </summary>
        /// <param name="strStart">開始日時</param>
        /// <param name="strEnd">修了日時</param>
        /// <param name="seltype">データ読込条件種別</param>
        /// <returns>true 成功 : false 失敗</returns>
        public bool SetDateTime(string strStart, string strEnd, EN_SelType seltype)
        {
            _enmSelType = seltype;
            DateTime dateTimeStart = new DateTime();
            DateTime dateTimeEnd = new DateTime();
            // The fields change only when both strings parse, so a failure never leaves half the
            // range updated. The type, however, is already changed before parsing.
            bool bolRes = DateTime.TryParse(strStart, out dateTimeStart);
            if (!bolRes)
            {
                return bolRes;
            }
            bolRes = DateTime.TryParse(strEnd, out dateTimeEnd);
            if (!bolRes)
            {
                return bolRes;
            }
            _dateTimeFrom = dateTimeStart;
            _dateTimeTo = dateTimeEnd;
            return true;
        }

        /// <summary>
        /// 日付設定
        /// </summary>
        /// <param name="strStart">開始日時</param>
        /// <param name="strEnd">修了日時</param>
        /// <returns>true 成功 : false 失敗</returns>
        public bool SetDateTime(string strStart, string strEnd)
        {
            DateTime dateTimeStart = new DateTime();
            DateTime dateTimeEnd = new DateTime();
            bool bolRes = DateTime.TryParse(strStart, out dateTimeStart);
            if (!bolRes)
            {
                return bolRes;
            }
            bolRes = DateTime.TryParse(strEnd, out dateTimeEnd);
            if (!bolRes)
            {
                return bolRes;
            }
            _dateTimeFrom = dateTimeStart;
            _dateTimeTo = dateTimeEnd;
            return true;
        }

        /// <summary>
        /// From年月日時刻取得
        /// </summary>
        /// <returns>string "yyyy/MM/dd HH:mm:ss"</returns>
        public string GetStartDateTimeString()
        {
            return _dateTimeFrom.ToString("yyyy/MM/dd HH:mm:ss");
        }

        /// <summary>
        /// From年月日時刻取得
        /// </summary>
        /// <returns>string "yyyy/MM/dd-HH:mm:ss"</returns>
        public string GetStartDateTimeString2()
        {
            return _dateTimeFrom.ToString("yyyy/MM/dd-HH:mm:ss");
        }

        /// <summary>
        /// From年月日時刻取得
        /// </summary>
        /// <returns>DateTime</returns>
        public DateTime GetStartDateTime()
        {
            return _dateTimeFrom;
        }

        /// <summary>
        /// From年月日取得
        /// </summary>
        /// <returns>string "yyyy/MM/dd"</returns>
        public string GetStartDate()
        {
            return _dateTimeFrom.ToString("yyyy/MM/dd");
        }

        /// <summary>
        /// From時刻取得
        /// </summary>
        /// <returns>string "HH:mm:ss"</returns>
        public string GetStartTime()
        {
            return _dateTimeFrom.ToString("HH:mm:ss");
        }


        /// <summary>
        /// From年月日時刻設定
        /// </summary>
        /// <param name="strDateTime">"yyyy/ MM/ dd HH/ mm/ ss"</param>
        /// <returns>true 成功 : false 失敗</returns>
        public bool SetStartDateTime(string strDateTime)
        {
            // Passing the field as the out target means a failed parse overwrites From with
            // DateTime.MinValue.
            return DateTime.TryParse(strDateTime , out _dateTimeFrom);
        }

        /// <summary>
        /// From年月日時刻設定
        /// </summary>
        /// <param name="dateTime">DateTime</param>
        /// <returns>true 成功 : false 失敗</returns>
        public bool SetStartDateTime(DateTime dateTime )
        {
            _dateTimeFrom = dateTime;
            return true;
        }

        /// <summary>
        /// From年月日設定
        /// </summary>
        /// <param name="strDate">"yyyy/ MM/ dd"</param>
        /// <returns>true 成功 : false 失敗</returns>
        public bool SetStartDate(string strDate)
        {
            // Keeps the current time of day and replaces only the date. For example, From 09:30:00
            // with "2024/01/05" gives 2024/01/05 09:30:00.
            string strTime = _dateTimeFrom.ToString("HH:mm:ss");
            // If the parse fails, From is reset to DateTime.MinValue and is not kept.
            return DateTime.TryParse( strDate + " " + strTime, out _dateTimeFrom);
        }

        /// <summary>
        /// From年月日設定
        /// </summary>
        /// <param name="dateTime">DateTime</param>
        /// <returns>true 成功 : false 失敗</returns>
        public bool SetStartDate(DateTime dateTime)
        {
            string strDate = dateTime.ToString("yyyy/MM/dd");
            string strTime = _dateTimeFrom.ToString("HH:mm:ss");
            // Parse throws FormatException if the current culture cannot read the yyyy/MM/dd text
            // it formatted.
            _dateTimeFrom = DateTime.Parse(strDate + " " + strTime);
            return true;
        }

        /// <summary>
        /// From時刻設定
        /// </summary>
        /// <param name="strTime">"HH/ mm/ ss"</param>
        /// <returns>true 成功 : false 失敗</returns>
        public bool SetStartTime(string strTime)
        {
            // Keeps the date and replaces the time. A failed parse sets From to DateTime.MinValue.
            return DateTime.TryParse(_dateTimeFrom.ToString("yyyy/MM/dd") + " " + strTime, out _dateTimeFrom);
        }


        /// <summary>
        /// From時刻設定
        /// </summary>
        /// <param name="dateTime">DateTime</param>
        /// <returns>true 成功 : false 失敗</returns>
        public bool SetStartTime(DateTime dateTime)
        {
            // Only the time of day is taken from the argument, so its date part is ignored.
            string strTime = dateTime.ToString("HH:mm:ss");
            string strDate = _dateTimeFrom.ToString("yyyy/MM/dd");
            _dateTimeFrom = DateTime.Parse(strDate + " " + strTime);
            return true;
        }

        /// <summary>
        /// To年月日時刻取得
        /// </summary>
        /// <returns>string "yyyy/MM/dd HH:mm:ss"</returns>
        public string GetEndDateTimeString()
        {
            return _dateTimeTo.ToString("yyyy/MM/dd HH:mm:ss");
        }

        /// <summary>
        /// To年月日時刻取得
        /// </summary>
        /// <returns>string "yyyy/MM/dd-HH:mm:ss"</returns>
        public string GetEndDateTimeString2()
        {
            return _dateTimeTo.ToString("yyyy/MM/dd-HH:mm:ss");
        }

        /// <summary>
        /// To年月日時刻取得
        /// </summary>
        /// <returns>DateTime</returns>
        public DateTime GetEndDateTime()
        {
            return _dateTimeTo;
        }

        /// <summary>
        /// To年月日取得
        /// </summary>
        /// <returns>string "yyyy/MM/dd"</returns>
        public string GetEndDate()
        {
            return _dateTimeTo.ToString("yyyy/MM/dd");
        }

        /// <summary>
        /// To時刻取得
        /// </summary>
        /// <returns>string "HH:mm:ss"</returns>
        public string GetEndTime()
        {
            return _dateTimeTo.ToString("HH:mm:ss");
        }


        /// <summary>
        /// To年月日時刻設定
        /// </summary>
        /// <param name="strDateTime">"yyyy/ MM/ dd HH/ mm/ ss"</param>
        /// <returns>true 成功 : false 失敗</returns>
        public bool SetEndDateTime(string strDateTime)
        {
            // A failed parse overwrites To with DateTime.MinValue.
            return DateTime.TryParse(strDateTime, out _dateTimeTo);
        }

        /// <summary>
        /// To年月日時刻設定
        /// </summary>
        /// <param name="dateTime">DateTime</param>
        /// <returns>true 成功 : false 失敗</returns>
        public bool SetEndDateTime(DateTime dateTime)
        {
            _dateTimeTo = dateTime;
            return true;
        }

        /// <summary>
        /// To年月日設定
        /// </summary>
        /// <param name="strDate">"yyyy/ MM/ dd"</param>
        /// <returns>true 成功 : false 失敗</returns>
        public bool SetEndDate(string strDate)
        {
            // Keeps the current time of To and replaces only the date. A failed parse sets To to
            // DateTime.MinValue.
            string strTime = _dateTimeTo.ToString("HH:mm:ss");
            return DateTime.TryParse(strDate + " " + strTime, out _dateTimeTo);
        }

        /// <summary>
        /// To年月日設定
        /// </summary>
        /// <param name="dateTime">DateTime</param>
        /// <returns>true 成功 : false 失敗</returns>
        public bool SetEndDate(DateTime dateTime)
        {
            string strDate = dateTime.ToString("yyyy/MM/dd");
            string strTime = _dateTimeTo.ToString("HH:mm:ss");
            _dateTimeTo = DateTime.Parse(strDate + " " + strTime);
            return true;
        }

        /// <summary>
        /// To時刻設定
        /// </summary>
        /// <param name="strTime">"HH/ mm/ ss"</param>
        /// <returns>true 成功 : false 失敗</returns>
        public bool SetEndTime(string strTime)
        {
            // Keeps the date and replaces the time. A failed parse sets To to DateTime.MinValue.
            return DateTime.TryParse(_dateTimeTo.ToString("yyyy/MM/dd") + " " + strTime, out _dateTimeTo);
        }


        /// <summary>
        /// To時刻設定
        /// </summary>
        /// <param name="dateTime">DateTime</param>
        /// <returns>true 成功 : false 失敗</returns>
        public bool SetEndTime(DateTime dateTime)
        {
            // Only the time of day is taken from the argument. Parse depends on the culture
            // reading yyyy/MM/dd.
            string strTime = dateTime.ToString("HH:mm:ss");
            string strDate = _dateTimeTo.ToString("yyyy/MM/dd");
            _dateTimeTo = DateTime.Parse(strDate + " " + strTime);
            return true;
        }

    }
}
