namespace ETCPRO6
{
    // PLACEHOLDER (to be replaced by the main window helper)
    public partial class FrmMain
    {
        public FrmMain(EN_SoftType softType) { }
        public void DispMessage(ClsMessage.StMsgBoxItem boxItem) { }
        public System.Windows.Forms.DialogResult DispMessageResult(ClsMessage.StMsgBoxItem boxItem) { return System.Windows.Forms.DialogResult.Cancel; }
    }
}
