/*
 * Holds two card numbers, one typed and one picked from a list, plus a selector naming which is
 * current. The strCardNumber property reads and writes only the current one and left-pads
 * non-empty values with '0' to _MaxMojiLength. The SetCardNumberInfo and GetCardNumberInfo
 * overloads set or read the selector together with either the current number or both stored
 * numbers. Copy moves this state between instances.
 */
namespace ETCPRO6
{
    /// <summary>
    /// カード番号入力情報
    /// </summary>
    public class ClsCardNumberInpInfo
    {
        /// <summary> カード番号入力種別 </summary>
        public enum EN_SelType
        {
            Input,          // 入力
            Selection,      // リスト選択
        };

        // カード番号テキスト桁数（半角文字数）
        public int _MaxMojiLength { get; set; }     // テキスト桁数（仕様書に合わせる）
        private string _strCardNumberInput;         // カード番号（入力）
        private string _strCardNumberSelect;        // カード番号（リスト）
        // 入力種別
        private EN_SelType _enmSelType { get; set; }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public ClsCardNumberInpInfo()
        {
            _MaxMojiLength = 19;        // テキスト桁数
            _strCardNumberInput = "";   // カード番号（入力）
            _strCardNumberSelect = "";  // カード番号（リスト）
            _enmSelType = EN_SelType.Input; // 入力種別
        }
        /// <summary>
        /// クラスコピー
        /// </summary>
        /// <param name="src">コピーするクラス</param>
        public void Copy(ClsCardNumberInpInfo src)
        {
            // Copies from src into this instance. _MaxMojiLength is not copied.
            _enmSelType = src._enmSelType;
            _strCardNumberInput = src._strCardNumberInput;
            _strCardNumberSelect = src._strCardNumberSelect;
        }

        /// <summary>
        /// カード番号（取得/設定）
        /// </summary>
        public string strCardNumber
        {
            get
            {
                string strRes = "";
                // Returns the typed or the listed number by selector; any other enum value yields
                // an empty string.
                switch (_enmSelType)
                {
                    case EN_SelType.Input:              // 入力
                        strRes = _strCardNumberInput;
                        break;
                    case EN_SelType.Selection:          // リスト選択
                        strRes = _strCardNumberSelect;
                        break;
                    default:
                        strRes = "";
                        break;
                }
                return strRes;
            }
            set
            {
                string strRes = value;
                // Empty stays empty, so "no number" remains distinct from all zeros. Otherwise
                // "1234" becomes fifteen zeros then "1234". PadLeft never truncates, so a longer
                // value is stored as given.
                if(strRes != "")
                {
                    strRes = strRes.PadLeft(_MaxMojiLength, '0');
                }
                switch (_enmSelType)
                {
                    case EN_SelType.Input:              // 入力
                        _strCardNumberInput = strRes;
                        break;
                    case EN_SelType.Selection:          // リスト選択
                        _strCardNumberSelect = strRes;
                        break;
                    default:
                        break;
                }
                return;
            }
        }

        /// <summary> カード番号が0と一致するか </summary>
        public bool CheckZero
        {
            get
            {
                // True only when the current number is exactly _MaxMojiLength zeros; an empty
                // number gives false.
                string strZero = new string('0', _MaxMojiLength);
                if(strCardNumber != strZero)
                {
                    return false;
                }
                return true;
            }
        }

        /// <summary>
        /// カード番号入力情報設定
        /// </summary>
        /// <param name="strNumber">設定するカード番号</param>
        /// <param name="seltype">取得する入力種別</param>
        public void SetCardNumberInfo( string strNumber, EN_SelType seltype)
        {
            // The selector is set first so the strCardNumber setter pads and stores the number in
            // the slot for the new kind; the other slot keeps its value.
            _enmSelType = seltype;          // 入力種別
            strCardNumber = strNumber;      // カード番号
        }

        /// <summary>
        /// カード番号入力情報設定
        /// </summary>
        /// <param name="strNumberInput">設定するカード番号（入力）</param>
        /// <param name="strNumberSelect">設定するカード番号（リスト選択）</param>
        /// <param name="seltype">設定する入力種別</param>
        public void SetCardNumberInfo(string strNumberInput , string strNumberSelect , EN_SelType seltype)
        {
            // Each non-empty value is padded as in the strCardNumber setter before both slots are
            // replaced.
            if (strNumberInput != "")
            {
                strNumberInput = strNumberInput.PadLeft(_MaxMojiLength, '0');
            }
            if (strNumberSelect != "")
            {
                strNumberSelect = strNumberSelect.PadLeft(_MaxMojiLength, '0');
            }
            _enmSelType = seltype;              // 入力種別
            _strCardNumberInput = strNumberInput;    // 入力情報のカード番号
            _strCardNumberSelect = strNumberSelect;  // リスト選択情報のカード番号
        }
        
        /// <summary>
        /// カード番号入力情報設定
        /// </summary>
        /// <param name="strNumberInput">設定するカード番号（入力）</param>
        /// <param name="strNumberSelect">設定するカード番号（リスト選択）</param>
        public void SetCardNumberInfo(string strNumberInput, string strNumberSelect)
        {
            // Same padding as the three-argument overload, but the selector is left as it was.
            if (strNumberInput != "")
            {
                strNumberInput = strNumberInput.PadLeft(_MaxMojiLength, '0');
            }
            if (strNumberSelect != "")
            {
                strNumberSelect = strNumberSelect.PadLeft(_MaxMojiLength, '0');
            }
            _strCardNumberInput = strNumberInput;    // 入力情報のカード番号
            _strCardNumberSelect = strNumberSelect;  // リスト選択情報のカード番号
        }

        /// <summary>
        /// カード番号入力情報取得
        /// </summary>
        /// <param name="strNumber">取得するカード番号</param>
        /// <param name="seltype">取得する入力種別</param>
        public void GetCardNumberInfo(out string strNumber, out EN_SelType seltype)
        {
            seltype = _enmSelType;          // 入力種別取得
            // Read through strCardNumber, so only the number of the current kind is returned.
            strNumber = strCardNumber;      // カード番号取得
        }

        /// <summary>
        /// カード番号入力情報取得
        /// </summary>
        /// <param name="strNumberInput">取得するカード番号（入力）</param>
        /// <param name="strNumberSelect">取得するカード番号（リスト選択）</param>
        /// <param name="seltype">取得する入力種別</param>
        public void GetCardNumberInfo(out string strNumberInput, out string strNumberSelect, out EN_SelType seltype)
        {
            seltype = _enmSelType;                              // 入力種別
            // Raw slot values, already padded by whichever setter stored them.
            strNumberInput = _strCardNumberInput;       // 入力情報のカード番号取得
            strNumberSelect = _strCardNumberSelect;     // リスト選択情報のカード番号取得
        }
        /// <summary>
        /// カード番号入力情報取得
        /// </summary>
        /// <param name="strNumberInput">取得するカード番号（入力）</param>
        /// <param name="strNumberSelect">取得するカード番号（リスト選択）</param>
        public void GetCardNumberInfo(out string strNumberInput, out string strNumberSelect)
        {
            strNumberInput = _strCardNumberInput;       // 入力情報のカード番号取得
            strNumberSelect = _strCardNumberSelect;     // リスト選択情報のカード番号取得
        }
    }
}
