/*
 * Modal dialog that asks whether to delete all displayed usage records or only the selected rows,
 * and asks for confirmation before accepting. Selected rows is preselected. The choice reaches the
 * caller through _intDeleteType together with DialogResult.OK, which is set only after the user
 * confirms; closing any other way leaves Cancel.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace ETCPRO6
{
    /// <summary>
    /// DB削除の削除条件選択画面
    /// </summary>
    public class FrmDeleteSelect : Form, IPopUpMsgBox
    {
        /// <summary>
        /// 削除種別　0:表示されている全件を削除　1:選択行だけ削除。
        /// It is assigned only when the dialog ends with OK.
        /// </summary>
        public int _intDeleteType;

        private System.ComponentModel.IContainer components;
        private Panel panel1;
        private Button btnCancel;
        private Button btnOK;
        private GroupBox gbxDeleteType;
        private RadioButton _optDeleteType_1;
        private RadioButton _optDeleteType_0;
        private Label lblAttention1;

        public FrmDeleteSelect()
        {
            InitializeComponent();

            AutoScaleMode = AutoScaleMode.None;
            this.StartPosition = FormStartPosition.CenterScreen;
            // Defaults to the narrower choice, deleting only the selected rows.
            _optDeleteType_1.Checked = true;
            // The button's DialogResult also closes the modal form with Cancel.
            this.btnCancel.DialogResult = DialogResult.Cancel;
            // OK is set only after confirmation in btnOK_Click. Every other way of closing leaves
            // Cancel.
            this.DialogResult = DialogResult.Cancel;

            btnOK.Click += btnOK_Click;
            btnCancel.Click += btnCancel_Click;
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            // Option 0 means every displayed row, otherwise 1 for selected rows; the same choice
            // picks 全件 or 選択行 for the confirmation text.
            int intDeleteType = _optDeleteType_0.Checked ? 0 : 1;
            //現在表示されている全件/選択行の利用履歴をデータベースから削除します。よろしいですか?
            ClsMessage.StMsgBoxItem stMsgItem = ClsMessage.GetMsgItem(ClsMessage.EN_MessageType.DataDelete1, (intDeleteType == 0) ? "全件" : "選択行");
            // Only a No answer keeps the dialog open with nothing stored.
            if (DispMessageResult(stMsgItem) == DialogResult.No)
            {
                return;
            }
            // Stored before setting OK, so a caller that sees OK reads the confirmed choice.
            _intDeleteType = intDeleteType;
            this.DialogResult = DialogResult.OK;
            this.Close();
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        public void DispMessage(ClsMessage.StMsgBoxItem boxItem)
        {
            // Re-enters on the UI thread when called from another thread, because the message box
            // is owned by this form.
            if (this.InvokeRequired)
            {
                this.Invoke(new Action<ClsMessage.StMsgBoxItem>(this.DispMessage), boxItem);
                return;
            }
            MessageBox.Show(this, boxItem.strMessage, boxItem.strTitol, boxItem.buttons, boxItem.icon, MessageBoxDefaultButton.Button1);
        }

        public DialogResult DispMessageResult(ClsMessage.StMsgBoxItem boxItem)
        {
            DialogResult dlgResult = DialogResult.Cancel;

            if (this.InvokeRequired)
            {
                this.Invoke(new Action<ClsMessage.StMsgBoxItem>(this.DispMessage), boxItem);
            }
            else
            {
                dlgResult = MessageBox.Show(this, boxItem.strMessage, boxItem.strTitol, boxItem.buttons, boxItem.icon, MessageBoxDefaultButton.Button1);
            }
            return dlgResult;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            panel1 = new Panel();
            btnCancel = new Button();
            btnOK = new Button();
            gbxDeleteType = new GroupBox();
            _optDeleteType_1 = new RadioButton();
            _optDeleteType_0 = new RadioButton();
            lblAttention1 = new Label();
            panel1.SuspendLayout();
            gbxDeleteType.SuspendLayout();
            SuspendLayout();
            // 
            // panel1
            // 
            panel1.Controls.Add(btnCancel);
            panel1.Controls.Add(btnOK);
            panel1.Controls.Add(lblAttention1);
            panel1.Controls.Add(gbxDeleteType);
            panel1.Dock = DockStyle.Fill;
            panel1.Location = new Point(0, 0);
            panel1.Name = "panel1";
            panel1.Size = new Size(320, 184);
            panel1.TabIndex = 0;
            // 
            // btnCancel
            // 
            btnCancel.Font = new Font("ＭＳ Ｐゴシック", 11.25F, FontStyle.Regular, GraphicsUnit.Point, 128);
            btnCancel.Location = new Point(168, 136);
            btnCancel.Name = "btnCancel";
            btnCancel.Size = new Size(96, 36);
            btnCancel.TabIndex = 3;
            btnCancel.Text = "取消";
            btnCancel.UseVisualStyleBackColor = true;
            // 
            // btnOK
            // 
            btnOK.Font = new Font("ＭＳ Ｐゴシック", 11.25F, FontStyle.Regular, GraphicsUnit.Point, 128);
            btnOK.Location = new Point(56, 136);
            btnOK.Name = "btnOK";
            btnOK.Size = new Size(96, 36);
            btnOK.TabIndex = 2;
            btnOK.Text = "決定";
            btnOK.UseVisualStyleBackColor = true;
            // 
            // lblAttention1
            // 
            lblAttention1.Font = new Font("ＭＳ Ｐゴシック", 9.75F, FontStyle.Regular, GraphicsUnit.Point, 128);
            lblAttention1.ForeColor = System.Drawing.Color.FromArgb(192, 0, 0);
            lblAttention1.Location = new Point(16, 108);
            lblAttention1.Name = "lblAttention1";
            lblAttention1.Size = new Size(292, 18);
            lblAttention1.TabIndex = 1;
            lblAttention1.Text = "※削除したレコードを復元することはできません。";
            lblAttention1.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // gbxDeleteType
            // 
            gbxDeleteType.Controls.Add(_optDeleteType_1);
            gbxDeleteType.Controls.Add(_optDeleteType_0);
            gbxDeleteType.Font = new Font("ＭＳ Ｐゴシック", 11.25F, FontStyle.Regular, GraphicsUnit.Point, 128);
            gbxDeleteType.Location = new Point(12, 8);
            gbxDeleteType.Name = "gbxDeleteType";
            gbxDeleteType.Size = new Size(296, 92);
            gbxDeleteType.TabIndex = 0;
            gbxDeleteType.TabStop = false;
            gbxDeleteType.Text = "削除する利用履歴";
            // 
            // _optDeleteType_1
            // 
            _optDeleteType_1.Font = new Font("ＭＳ Ｐゴシック", 11.25F, FontStyle.Regular, GraphicsUnit.Point, 128);
            _optDeleteType_1.Location = new Point(16, 56);
            _optDeleteType_1.Name = "_optDeleteType_1";
            _optDeleteType_1.Size = new Size(268, 24);
            _optDeleteType_1.TabIndex = 1;
            _optDeleteType_1.Text = "選択行（選択されている利用履歴）";
            _optDeleteType_1.UseVisualStyleBackColor = true;
            // 
            // _optDeleteType_0
            // 
            _optDeleteType_0.Font = new Font("ＭＳ Ｐゴシック", 11.25F, FontStyle.Regular, GraphicsUnit.Point, 128);
            _optDeleteType_0.Location = new Point(16, 26);
            _optDeleteType_0.Name = "_optDeleteType_0";
            _optDeleteType_0.Size = new Size(268, 24);
            _optDeleteType_0.TabIndex = 0;
            _optDeleteType_0.Text = "全件（表示されている全ての利用履歴）";
            _optDeleteType_0.UseVisualStyleBackColor = true;
            // 
            // FrmDeleteSelect
            // 
            AutoScaleMode = AutoScaleMode.None;
            ClientSize = new Size(320, 184);
            Controls.Add(panel1);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "FrmDeleteSelect";
            StartPosition = FormStartPosition.CenterScreen;
            this.Text = "DB削除";
            panel1.ResumeLayout(false);
            gbxDeleteType.ResumeLayout(false);
            ResumeLayout(false);
        }
    }
}
