namespace ETCPRO6
{
    /// <summary>
    /// Process-wide shared state. DataInitialyze must run before any member is used, because every
    /// field is null until then.
    /// </summary>
    public class ClsGlobal
    {
        // COM通信オブジェクト
        public static ClsCmdComPort clsCmdComPort;
        // 事業者名・カード番号検索情報
        public static ClsGropNameInpInfo clsGropNameInpInfo;
        public static ClsCardNumberInpInfo clsCardNumberInpInfo;
        // 読み込みデータ条件情報
        public static ClsCondSelectInpInfo clsCondSelectInpInfo;

        // マスターデータベースオブジェクト
        public static ClsOleDataBase clsMasterDB;
        // メインデータベースオブジェクト
        public static ClsOleDataBase clsMainDB;    // メインOleDB

        // 通行データ読込み確認
        public static volatile bool EnqPollingFlag;
        // 通行データ読込みポーリング状態
        public static volatile bool EnqPoringStatus;



        /// <summary>
        /// 初期化
        /// 起動時1回コール
        /// </summary>
        public static void DataInitialyze()
        {
            // COM通信オブジェクト生成
            clsCmdComPort = new ClsCmdComPort();

            // 事業者名入力情報生成
            clsGropNameInpInfo = new ClsGropNameInpInfo();

            // カード番号入力情報生成 
            clsCardNumberInpInfo = new ClsCardNumberInpInfo();

            // データ読込条件情報生成 
            clsCondSelectInpInfo = new ClsCondSelectInpInfo();

            // マスターデータベースオブジェクト生成
            // Both database files are expected beside the executable. Moving them requires
            // changing these paths.
            clsMasterDB = new ClsOleDataBase(System.Windows.Forms.Application.StartupPath + @"\ETC_MST.mdb");

            // メインデータベースオブジェクト生成
            clsMainDB = new ClsOleDataBase(System.Windows.Forms.Application.StartupPath + @"\ETC_DAT.mdb");
        }
    }
}
