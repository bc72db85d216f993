/*
 * Holds a group name typed by the user and one chosen from a list, with a selector naming the
 * current one. strGropName reads and writes only the current slot. The SetGropNameInfo and
 * GetGropNameInfo overloads handle the selector and one or both slots. Unlike the card-number
 * class, names are stored exactly as given, with no padding.
 */
using System.IO.Ports;

namespace ETCPRO6
{
    /// <summary>
    /// 事業者名入力情報
    /// </summary>
    public class ClsGropNameInpInfo
    {
        /// <summary> 事業者名入力種別 </summary>
        public enum EN_SelType
        {
            Input,          // 入力
            Selection,      // リスト選択
        };

        // 事業者名テキスト桁数（半角文字数）
        public const int _MaxMojiLength = 26;       // テキスト桁数（仕様書に合わせる）
        private string _strGropNameInput;           // 事業者名
        private string _strGropNameSelect;          // 選択事業者名
        // 入力情報種別
        public EN_SelType GetSelType { get => _enmSelType; }
        /// <summary>
        /// Changed only by the constructor, Copy and the overloads that take a selector; callers
        /// read it through GetSelType.
        /// </summary>
        private EN_SelType _enmSelType { get; set; }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public ClsGropNameInpInfo()
        {
            _strGropNameInput = "";
            _strGropNameSelect = "";
            _enmSelType = EN_SelType.Input;
        }
        /// <summary>
        /// クラスコピー
        /// </summary>
        /// <param name="src">コピーするクラス</param>
        public void Copy(ClsGropNameInpInfo src)
        {
            _enmSelType = src._enmSelType;
            _strGropNameInput = src._strGropNameInput;
            _strGropNameSelect = src._strGropNameSelect;
        }

        /// <summary>
        /// 事業者名（取得/設定）
        /// </summary>
        public string strGropName
        {
            get
            {
                string strRes = "";
                // Any enum value other than the two defined kinds yields an empty string.
                switch (_enmSelType)
                {
                    case EN_SelType.Input:              // 入力
                        strRes = _strGropNameInput;
                        break;
                    case EN_SelType.Selection:          // リスト選択
                        strRes = _strGropNameSelect;
                        break;
                    default:
                        strRes = "";
                        break;
                }
                return strRes;
            }
            set
            {
                // Writes only the slot named by the selector, so the other slot keeps its earlier
                // name.
                switch (_enmSelType)
                {
                    case EN_SelType.Input:              // 入力
                        _strGropNameInput = value;
                        break;
                    case EN_SelType.Selection:          // リスト選択
                        _strGropNameSelect = value;
                        break;
                    default:
                        break;
                }
                return;
            }
        }

        /// <summary>
        /// 事業者名入力情報設定
        /// </summary>
        /// <param name="strName">設定する事業者名</param>
        /// <param name="seltype">設定する入力種別</param>
        public void SetGropNameInfo(string strName, EN_SelType seltype)
        {
            // The selector is assigned before the name so the strGropName setter writes into the
            // slot for the new kind.
            _enmSelType = seltype;      // 入力種別
            strGropName = strName;      // 事業者名
        }

        /// <summary>
        /// 事業者名入力情報設定
        /// </summary>
        /// <param name="strNameInput">設定する事業者名（入力）</param>
        /// <param name="strNameSelect">設定する事業者名（リスト選択）</param>
        /// <param name="seltype">設定する入力種別</param>
        public void SetGropNameInfo(string strNameInput, string strNameSelect, EN_SelType seltype)
        {
            // Replaces the selector and both slots at once, storing the names unchanged.
            _enmSelType = seltype;          // 入力種別
            _strGropNameInput = strNameInput;    // 入力情報の事業者名
            _strGropNameSelect = strNameSelect;  // リスト選択情報の事業者名
        }

        /// <summary>
        /// 事業者名入力情報設定
        /// </summary>
        /// <param name="strNameInput">設定する事業者名（入力）</param>
        /// <param name="strNameSelect">設定する事業者名（リスト選択）</param>
        public void SetGropNameInfo(string strNameInput, string strNameSelect)
        {
            // Replaces both names but leaves the current selector untouched.
            _strGropNameInput = strNameInput;    // 入力情報の事業者名
            _strGropNameSelect = strNameSelect;  // リスト選択情報の事業者名
        }

        /// <summary>
        /// 事業者名入力情報取得
        /// </summary>
        /// <param name="strName">取得する事業者名</param>
        /// <param name="seltype">取得する入力種別</param>
        public void GetGropNameInfo(out string strName, out EN_SelType seltype)
        {
            seltype = _enmSelType;      // 入力種別取得
            // Obtained through strGropName, so only the current slot's name is returned;
            // ClsCardDataDB.MakeData reads the same property and replaces an empty name with its
            // all-groups label.
            strName = strGropName;      // 事業者名取得
        }

        /// <summary>
        /// 事業者名入力情報取得
        /// </summary>
        /// <param name="strNameInput">取得する事業者名（入力）</param>
        /// <param name="strNameSelect">取得する事業者名（リスト選択）</param>
        /// <param name="seltype">取得する入力種別</param>
        public void GetGropNameInfo(out string strNameInput, out string strNameSelect, out EN_SelType seltype)
        {
            seltype = _enmSelType;                  // 入力種別取得
            // Raw slot values, whichever kind is current.
            strNameInput = _strGropNameInput;       // 入力情報の事業者名取得
            strNameSelect = _strGropNameSelect;     // リスト選択情報の事業者名取得
        }
        /// <summary>
        /// 事業者名入力情報取得
        /// </summary>
        /// <param name="strNameInput">取得する事業者名（入力）</param>
        /// <param name="strNameSelect">取得する事業者名（リスト選択）</param>
        public void GetGropNameInfo(out string strNameInput, out string strNameSelect)
        {
            strNameInput = _strGropNameInput;       // 入力情報の事業者名取得
            strNameSelect = _strGropNameSelect;     // リスト選択情報の事業者名取得
        }


    }
}
