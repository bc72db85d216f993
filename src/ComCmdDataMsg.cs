/*
 * Static lookup tables that turn status codes from a device notification into display text or
 * card-status enum values. DataInit must run once before any getter is called, because each table
 * starts null and is only built there. Each DataInit_ method either creates its static dictionary
 * or clears the existing one, then refills it, so calling DataInit again rebuilds the same
 * contents. The getters only read these shared tables and return a fallback value for an unknown
 * key instead of throwing.
 */
using System.Collections.Generic;
using System.Windows.Forms;

namespace ETCPRO6
{
    /// <summary>
    /// All state is held in static dictionaries, so every instance and every static getter sees the
    /// same tables.
    /// </summary>
    public class ComCmdDataMsg
    {
        /// <summary>
        /// Nothing is set here; an instance exists only so DataInit can call the instance
        /// initialisers.
        /// </summary>
        public ComCmdDataMsg()
        {
        }

        #region "「無線通信結果と表示データの取得（CO15_TKMSJCJTRESDCREQ）」に対する「無線通信結果と表示データの通知（CE15_TKMSJCJTRESDCNOTIFY）」のメッセージ内容"

        #region "初期化関数、Mainから一度だけ呼ばれる
        /// <summary>
        /// The instance is thrown away after the calls; only the static tables it fills remain. The
        /// call order does not matter because no table depends on another.
        /// </summary>
        public static void DataInit()
        {
            ComCmdDataMsg clsCmdDataMsg = new ComCmdDataMsg();

            clsCmdDataMsg.DataInit_CardStatus();
            clsCmdDataMsg.DataInit_CardStatus2();
            clsCmdDataMsg.DataInit_CardType();
            clsCmdDataMsg.DataInit_ErrCode1();
            clsCmdDataMsg.DataInit_ErrCode2();
            clsCmdDataMsg.DataInit_NotificationInfo();
            clsCmdDataMsg.DataInit_ReadResult();

        }
        #endregion

        #region "変数　カード状態"
        /// <summary>
        /// Keys are character codes widened to int, so 'P' is stored as 80 and a caller must pass
        /// the raw character value.
        /// </summary>
        private static Dictionary<int, string> _dicCardStatus;

        private void DataInit_CardStatus()
        {
            if (_dicCardStatus == null)
            {
                _dicCardStatus = new Dictionary<int, string>();
            }
            else
            {
                // Clearing before refilling keeps a repeat DataInit from failing, since
                // Dictionary.Add throws on a key that is already present.
                _dicCardStatus.Clear();
            }

            int key = 'P';
            string val = "認証未完、正常で挿入状態";
            _dicCardStatus.Add(key, val);

            key = 'I';
            val = "認証完了、正常で挿入状態";
            _dicCardStatus.Add(key, val);

            key = 'E';
            val = "エラーで挿入状態";
            _dicCardStatus.Add(key, val);

            key = 'O';
            val = "カード無し";
            _dicCardStatus.Add(key, val);
        }

        #endregion

        #region "変数　カード状態2 「GetCardStatus」の返りと同値
        /// <summary>
        /// Uses the same four character keys as _dicCardStatus but maps them to enum values, so one
        /// received code gives both a text and a state.
        /// </summary>
        private static Dictionary<int, ClsMessage.EN_CardStatus> _dicCardStatus2;

        private void DataInit_CardStatus2()
        {
            if (_dicCardStatus2 == null)
            {
                _dicCardStatus2 = new Dictionary<int, ClsMessage.EN_CardStatus>();
            }
            else
            {
                _dicCardStatus2.Clear();
            }

            int key = 'P';
            ClsMessage.EN_CardStatus val = ClsMessage.EN_CardStatus.CheckingCard;
            _dicCardStatus2.Add(key, val);

            key = 'I';
            val = ClsMessage.EN_CardStatus.CardOK;
            _dicCardStatus2.Add(key, val);

            key = 'E';
            val = ClsMessage.EN_CardStatus.CardError;
            _dicCardStatus2.Add(key, val);

            key = 'O';
            val = ClsMessage.EN_CardStatus.CardSetRequest;
            _dicCardStatus2.Add(key, val);
        }
        #endregion

        #region "変数　カード種別"
        private static Dictionary<int, string> _dicCardType;

        private void DataInit_CardType()
        {
            if (_dicCardType == null)
            {
                _dicCardType = new Dictionary<int, string>();
            }
            else
            {
                _dicCardType.Clear();
            }

            int key = 'C';
            string val = "後納";
            _dicCardType.Add(key, val);

            key = 'S';
            val = "セットアップカード";
            _dicCardType.Add(key, val);

            // This key is the character '0', value 48, not the number 0, so GetCardType(0) returns
            // "" while GetCardType('0') finds this entry.
            key = '0';
            val = "その他(カード無し含む)";
            _dicCardType.Add(key, val);
        }

        #endregion

        #region "変数　エラーコード1"
        /// <summary>
        /// Each value is a two-element array of alternative texts for the same code, and
        /// GetErrCode1 picks one of them by index.
        /// </summary>
        private static Dictionary<int, string[]> _dicErrCode1;

        private void DataInit_ErrCode1()
        {
            if (_dicErrCode1 == null)
            {
                _dicErrCode1 = new Dictionary<int, string[]>();
            }
            else
            {
                _dicErrCode1.Clear();
            }

            // Unlike the character-keyed tables, this table uses plain integers 0 to 9 as keys.
            int key = 0;
            string[] val = {"正常", "正常"};
            _dicErrCode1.Add(key,val);



            key = 1;
            val = new string[] { "ＲＡＭ異常", "ＥＴＣカード挿入異常" };
            _dicErrCode1.Add(key, val);

            key = 2;
            val = new string[] { "ＲＯＭ異常", "データ処理異常" };
            _dicErrCode1.Add(key, val);

            key = 3;
            val = new string[] { "通信制御部異常", "ＥＴＣカード異常" };
            _dicErrCode1.Add(key, val);

            key = 4;
            val = new string[] { "通信制御部異常", "ＥＴＣ車載器故障" };
            _dicErrCode1.Add(key, val);

            key = 5;
            val = new string[] { "ＳＡＭ異常", "ＥＴＣカード情報の異常" };
            _dicErrCode1.Add(key, val);

            key = 6;
            val = new string[] { "ＲＦモジュール異常", "ＥＴＣ車載器情報の異常" };
            _dicErrCode1.Add(key, val);

            key = 7;
            val = new string[] { "ＷＣＮ未書き込み", "通信異常" };
            _dicErrCode1.Add(key, val);

            // The second text is empty for codes 8 and 9, so GetErrCode1(8) returns "" just as it
            // does for a code that is not in the table.
            key = 8;
            val = new string[] { "音声系回路異常", "" };
            _dicErrCode1.Add(key, val);

            key = 9;
            val = new string[] { "不揮発メモリ（ＳＡＭデータ）異常", "" };
            _dicErrCode1.Add(key, val);
        }

        #endregion

        #region "変数　エラーコード2"
        private static Dictionary<int, string> _dicErrCode2;

        private void DataInit_ErrCode2()
        {
            if (_dicErrCode2 == null)
            {
                _dicErrCode2 = new Dictionary<int, string>();
            }
            else
            {
                _dicErrCode2.Clear();
            }

            // Only codes 0 and 1 are defined; any other code falls through to the empty-string
            // result.
            int key = 0;
            string val = "正常";
            _dicErrCode2.Add(key, val);

            key = 1;
            val = "車載器未セットアップ";
            _dicErrCode2.Add(key, val);
        }

        #endregion

        #region "変数　通知情報"
        private static Dictionary<int, string> _dicNotificationInfo;

        private void DataInit_NotificationInfo()
        {
            if (_dicNotificationInfo == null)
            {
                _dicNotificationInfo = new Dictionary<int, string>();
            }
            else
            {
                _dicNotificationInfo.Clear();
            }

            // Integer flag table: 0 maps to the "no notification" text and 1 to the "notification
            // present" text.
            int key = 0;
            string val = "通知情報無し";
            _dicNotificationInfo.Add(key, val);

            key = 1;
            val = "通知情報有り";
            _dicNotificationInfo.Add(key, val);
        }

        #endregion

        #region "変数　読み取り結果"
        private static Dictionary<int, string> _dicReadResult;

        private void DataInit_ReadResult()
        {
            if (_dicReadResult == null)
            {
                _dicReadResult = new Dictionary<int, string>();
            }
            else
            {
                _dicReadResult.Clear();
            }

            // Character-keyed like the card tables; 'E' here is a different meaning from 'E' in
            // the card status tables because each table is separate.
            int key = 'Y';
            string val = "利用履歴情報有り";
            _dicReadResult.Add(key, val);

            key = 'N';
            val = "利用履歴情報無し";
            _dicReadResult.Add(key, val);

            key = 'S';
            val = "セキュリティ上カードにアクセスできない";
            _dicReadResult.Add(key, val);

            key = '0';
            val = "カード無し・カードエラー";
            _dicReadResult.Add(key, val);

            key = 'E';
            val = "履歴読み出し終了";
            _dicReadResult.Add(key, val);
        }

        #endregion 

        //カード状態 の値から略称を返す
        public static string GetCardStatus(int key)
        {
            // TryGetValue keeps a missing key from throwing and turns it into an empty string;
            // this only works once DataInit has created the table.
            if (!_dicCardStatus.TryGetValue(key, out string val))
            {
                return "";
            }
            return val;
        }

        //カード状態2 の値から略称を返す
        public static ClsMessage.EN_CardStatus GetCardStatus2(int key)
        {
            // An unknown code maps to NoConnect, a state no key in the table produces, so a caller
            // can tell an unrecognised code apart from the four listed states.
            if (!_dicCardStatus2.TryGetValue(key, out ClsMessage.EN_CardStatus val))
            {
                return ClsMessage.EN_CardStatus.NoConnect;
            }
            return val;
        }

        //カード種別 の値から略称を返す
        public static string GetCardType(int key)
        {
            if (!_dicCardType.TryGetValue(key, out string val))
            {
                return "";
            }
            return val;
        }

        //エラーコード1 の値から略称を返す
        public static string GetErrCode1(int key, int dtype = 1)
        {
            // dtype chooses which of the two texts to return and must be 0 or 1. With the default
            // 1, GetErrCode1(3) returns the second text of code 3, and GetErrCode1(3, 0) returns
            // the first.
            if (!_dicErrCode1.TryGetValue(key, out string[] val))
            {
                return "";
            }
            return val[dtype];
        }

        //エラーコード2 の値から略称を返す
        public static string GetErrCode2(int key)
        {
            if (!_dicErrCode2.TryGetValue(key, out string val))
            {
                return "";
            }
            return val;
        }

        //通知情報 の値から略称を返す
        public static string GetNotificationInfo(int key)
        {
            if (!_dicNotificationInfo.TryGetValue(key, out string val))
            {
                return "";
            }
            return val;
        }

        //読み取り結果 の値から略称を返す
        public static string GetReadResult(int key)
        {
            // Same lookup pattern as the other getters: the text for a known code, "" for any
            // other code.
            if (!_dicReadResult.TryGetValue(key, out string val))
            {
                return "";
            }
            return val;
        }

        #endregion
    }
}
