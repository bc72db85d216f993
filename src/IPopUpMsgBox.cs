using System.Windows.Forms;

namespace ETCPRO6
{
    /// <summary>
    /// メッセージボックス表示インターフェース
    /// <para>ClsMessage.DispMessage / DispMessageResult / ErrMsgAndAppEnd から呼ばれる</para>
    /// </summary>
    public interface IPopUpMsgBox
    {
        /// <summary>
        /// メッセージ表示
        /// </summary>
        void DispMessage(ClsMessage.StMsgBoxItem boxItem);

        /// <summary>
        /// メッセージ表示（押されたボタンを返す）
        /// </summary>
        DialogResult DispMessageResult(ClsMessage.StMsgBoxItem boxItem);
    }
}
