using static ETCPRO6.ClsMessage;

namespace ETCPRO6
{
    /// <summary>
    /// <para>読み込んだステータス情報を提供</para>
    /// <para>カードステータス、エラー状態、動作状態等</para>
    /// </summary>
    public class ClsStatusInfo
    {
        /// <summary>
        /// カードのステータス情報
        /// </summary>
        public static ClsMessage.EN_CardStatus cardStatus;

        /// <summary>
        /// 通行カードリーダーライターとの接続状態（true:接続 false:非接続）
        /// </summary>
        public static bool PrnConnectFlag = false;

        /// <summary>
        /// 動作状態
        /// </summary>
        public static int OperatingCondition;

    }
}
