/*
 * Implements a modal dialog in which the user picks a card number from a combo box and confirms
 * it. The constructor fills the owner-drawn combo box and chooses one of two draw handlers. On OK,
 * a yes/no message box is shown, and only a confirmed choice is stored in _strSelectNumber with
 * DialogResult OK. Every other way of closing leaves DialogResult at Cancel.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;

namespace ETCPRO6
{
    public class FrmDelRecord : Form, IPopUpMsgBox
    {
        /// <summary>
        /// Set only after the confirmation in btnOK_Click passes, so it holds a value only when the
        /// dialog closes with OK.
        /// </summary>
        public string _strSelectNumber;
        FrmMain.EN_SoftType _SoftType = FrmMain.EN_SoftType.ETC;
        /// <summary>
        /// Fixed at construction; it decides which DrawItem handler is attached to cboCardNo.
        /// </summary>
        bool _ComboBoxCardNoZerGrayFlag = false;

        private System.ComponentModel.IContainer components;
        private Panel panel1;
        private Button btnCancel;
        private Button btnOK;
        private ComboBox cboCardNo;
        private Label label1;
        private TableLayoutPanel tableLayoutPanel1;
        private Label lblAttention3;
        private Label lblAttention2;
        private Label lblAttention1;
        private Label lblText3;
        private Label lblText2;
        private Label lblText1;

        public FrmDelRecord(FrmMain.EN_SoftType softType, bool bolZeroGrayFlag, List<object> lstCardNum)
        {
            InitializeComponent();

            AutoScaleMode = AutoScaleMode.None;
            this.StartPosition = FormStartPosition.CenterScreen;
            _SoftType = softType;
            _ComboBoxCardNoZerGrayFlag = bolZeroGrayFlag;
            cboCardNo.MeasureItem += ComboBox_MeasureItem;
            // ETC mode allows 19 typed characters and any other mode allows 6.
            cboCardNo.MaxLength = (_SoftType == FrmMain.EN_SoftType.ETC) ? 19 : 6;
            if (_ComboBoxCardNoZerGrayFlag)
            {
                cboCardNo.DrawItem += CboCardSelectZeroGray_DrawItem;
            }
            else
            {
                cboCardNo.DrawItem += ComboBox_DrawItem;
            }
            // With owner drawing, the handler attached above paints every list row and the edit
            // area.
            cboCardNo.DrawMode = DrawMode.OwnerDrawFixed;
            // Removes the item that InitializeComponent adds, so only the caller's numbers remain.
            cboCardNo.Items.Clear();
            foreach (object obj in lstCardNum)
            {
                try
                {
                    // If an entry throws here, for example a null entry, the empty catch skips it
                    // and the loop continues.
                    string strItem = obj.ToString();
                    cboCardNo.Items.Add(strItem);
                }
                catch { }
            }
            // Set after the items are added, so the list shows in sorted string order and
            // SelectedIndex 0 in Form_Load is the lowest number.
            cboCardNo.Sorted = true;
            this.btnCancel.DialogResult = DialogResult.Cancel;
            // Cancel is the default result, so closing by the title bar or btnCancel both report
            // Cancel.
            this.DialogResult = DialogResult.Cancel;

            btnOK.Click += btnOK_Click;
            btnCancel.Click += btnCancel_Click;
            this.Load += new System.EventHandler(this.Form_Load);
            this.Shown += new System.EventHandler(this.Form_Shown);
        }

        private void Form_Shown(object sender, EventArgs e)
        {
            Activate();
            // Turning TopMost on and then off brings the window to the front without leaving it
            // always on top.
            TopMost = true;
            TopMost = false;
        }

        private void Form_Load(object sender, EventArgs e)
        {
            if (cboCardNo.Items.Count > 0)
            {
                cboCardNo.SelectedIndex = 0;
            }
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            // Text is read rather than SelectedItem, so a number typed into the box is accepted as
            // well.
            string strRemoveCardNoStr = cboCardNo.Text;
            ClsMessage.StMsgBoxItem stMsgItem = ClsMessage.GetMsgItem(ClsMessage.EN_MessageType.DuplicateRecordRemoval1, strRemoveCardNoStr);
            // Only an explicit No keeps the dialog open; any other result goes on to accept the
            // number.
            if (DispMessageResult(stMsgItem) == DialogResult.No)
            {
                return;
            }
            _strSelectNumber = strRemoveCardNoStr;
            this.DialogResult = DialogResult.OK;
            this.Close();
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        private void ComboBox_MeasureItem(object sender, MeasureItemEventArgs e)
        {
            var cb = (ComboBox)sender;
            // An index of -1 measures an empty string.
            var str = e.Index > -1 ? cb.Items[e.Index].ToString() : "";
            e.ItemHeight = (int)e.Graphics.MeasureString(str, cb.Font).Height;
        }

        private void ComboBox_DrawItem(object sender, DrawItemEventArgs e)
        {
            e.DrawBackground();
            var cb = (ComboBox)sender;
            var str = e.Index > -1 ? cb.Items[e.Index].ToString() : "";
            Color backColor;
            // The edit area keeps its normal background, and only highlighted rows in the open
            // list use SystemColors.Highlight.
            if ((e.State & DrawItemState.ComboBoxEdit) == DrawItemState.ComboBoxEdit)
            {
                backColor = e.BackColor;
            }
            else if ((e.State & DrawItemState.Selected) == DrawItemState.Selected)
            {
                backColor = SystemColors.Highlight;
            }
            else
            {
                backColor = e.BackColor;
            }
            using (Brush fillBrush = new SolidBrush(backColor))
            {
                e.Graphics.FillRectangle(fillBrush, e.Bounds);
            }
            if (str != "")
            {
                // Centres the text vertically: a 23-pixel row with 15-pixel text gives dy = 4.
                float dy = (e.Bounds.Height - e.Graphics.MeasureString(str, cb.Font).Height) / 2;
                using (Brush foreBrush = new SolidBrush(e.ForeColor))
                {
                    e.Graphics.DrawString(str, cb.Font, foreBrush, e.Bounds.X, (e.Bounds.Y + dy));
                }
            }
            e.DrawFocusRectangle();
        }

        private void CboCardSelectZeroGray_DrawItem(object sender, DrawItemEventArgs e)
        {
            var cb = (ComboBox)sender;
            e.DrawBackground();
            Color backColor;
            if ((e.State & DrawItemState.ComboBoxEdit) == DrawItemState.ComboBoxEdit)
            {
                backColor = e.BackColor;
            }
            else if ((e.State & DrawItemState.Selected) == DrawItemState.Selected)
            {
                backColor = SystemColors.Highlight;
            }
            else
            {
                backColor = e.BackColor;
            }
            using (Brush fillBrush = new SolidBrush(backColor))
            {
                e.Graphics.FillRectangle(fillBrush, e.Bounds);
            }
            var str = e.Index > -1 ? cb.Items[e.Index].ToString() : "";
            if (str != "")
            {
                var dy = (e.Bounds.Height - e.Graphics.MeasureString(str, cb.Font).Height) / 2;
                // When an item starts with four zeros, the whole string is drawn first and those
                // four characters are then drawn again in light gray at the same origin.
                var strZeroCard = "0000";
                using (Brush foreBrush = new SolidBrush(e.ForeColor))
                {
                    using (Brush grayBrush = new SolidBrush(Color.LightGray))
                    {
                        e.Graphics.DrawString(str, cb.Font, foreBrush, e.Bounds.X, (e.Bounds.Y + dy));
                        if (str.Substring(0, 4) == strZeroCard)
                        {
                            e.Graphics.DrawString(strZeroCard, cb.Font, grayBrush, e.Bounds.X, e.Bounds.Y + dy);
                        }
                    }
                }
            }
            e.DrawFocusRectangle();
        }
        private string GetCardNo()
        {
            string strRet = "";

            // Returns "" when nothing is selected.
            if (cboCardNo.SelectedIndex > -1)
            {
                strRet = cboCardNo.SelectedText;
            }

            return strRet;
        }
        /// <summary>
        /// Replaces all items. Because Sorted is set, index 0 is the lowest string after sorting.
        /// </summary>
        public void SetCardNo(string[] strCardNo)
        {
            cboCardNo.Items.Clear();

            foreach (string str in strCardNo)
            {
                cboCardNo.Items.Add(str);
            }

            if (cboCardNo.Items.Count > 0)
            {
                cboCardNo.SelectedIndex = 0;
            }
        }
        public void DispMessage(ClsMessage.StMsgBoxItem boxItem)
        {
            // Calls from other threads are marshalled onto the UI thread, so the message box is
            // owned by this form.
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

            // When called from another thread, the box is shown through DispMessage and the user's
            // answer is not captured, so Cancel is returned.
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
            // Releases designer components first, then the base form resources.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds a fixed 320×236 dialog: six notice labels in a seven-row table whose 10-pixel
        /// fourth row separates the two label groups, then the card-number label, the combo box and
        /// the OK and Cancel buttons.
        /// </summary>
        private void InitializeComponent()
        {
            panel1 = new Panel();
            btnCancel = new Button();
            btnOK = new Button();
            cboCardNo = new ComboBox();
            label1 = new Label();
            tableLayoutPanel1 = new TableLayoutPanel();
            lblAttention3 = new Label();
            lblAttention2 = new Label();
            lblAttention1 = new Label();
            lblText3 = new Label();
            lblText2 = new Label();
            lblText1 = new Label();
            panel1.SuspendLayout();
            tableLayoutPanel1.SuspendLayout();
            SuspendLayout();
            // 
            // panel1
            // 
            panel1.Controls.Add(btnCancel);
            panel1.Controls.Add(btnOK);
            panel1.Controls.Add(cboCardNo);
            panel1.Controls.Add(label1);
            panel1.Controls.Add(tableLayoutPanel1);
            panel1.Dock = DockStyle.Fill;
            panel1.Location = new Point(0, 0);
            panel1.Name = "panel1";
            panel1.Size = new Size(320, 236);
            panel1.TabIndex = 1;
            // 
            // btnCancel
            // 
            btnCancel.Font = new Font("ＭＳ Ｐゴシック", 11.25F, FontStyle.Regular, GraphicsUnit.Point, 128);
            btnCancel.Location = new Point(168, 188);
            btnCancel.Name = "btnCancel";
            btnCancel.Size = new Size(96, 36);
            btnCancel.TabIndex = 6;
            btnCancel.Text = "取消";
            btnCancel.UseVisualStyleBackColor = true;
            // 
            // btnOK
            // 
            btnOK.Font = new Font("ＭＳ Ｐゴシック", 11.25F, FontStyle.Regular, GraphicsUnit.Point, 128);
            btnOK.Location = new Point(56, 188);
            btnOK.Name = "btnOK";
            btnOK.Size = new Size(96, 36);
            btnOK.TabIndex = 5;
            btnOK.Text = "決定";
            btnOK.UseVisualStyleBackColor = true;
            // 
            // cboCardNo
            // 
            cboCardNo.Font = new Font("ＭＳ ゴシック", 11.25F, FontStyle.Regular, GraphicsUnit.Point, 128);
            cboCardNo.FormattingEnabled = true;
            cboCardNo.Items.AddRange(new object[] { "0123456789012345678" });
            cboCardNo.Location = new Point(100, 144);
            cboCardNo.Name = "cboCardNo";
            cboCardNo.Size = new Size(208, 23);
            cboCardNo.TabIndex = 4;
            // 
            // label1
            // 
            label1.BorderStyle = BorderStyle.Fixed3D;
            label1.Font = new Font("ＭＳ Ｐゴシック", 11.25F, FontStyle.Regular, GraphicsUnit.Point, 128);
            label1.Location = new Point(12, 144);
            label1.Name = "label1";
            label1.Size = new Size(84, 24);
            label1.TabIndex = 3;
            label1.Text = "カードNO：";
            label1.TextAlign = ContentAlignment.MiddleCenter;
            // 
            // tableLayoutPanel1
            // 
            tableLayoutPanel1.ColumnCount = 1;
            tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            tableLayoutPanel1.Controls.Add(lblAttention3, 0, 6);
            tableLayoutPanel1.Controls.Add(lblAttention2, 0, 5);
            tableLayoutPanel1.Controls.Add(lblAttention1, 0, 4);
            tableLayoutPanel1.Controls.Add(lblText3, 0, 2);
            tableLayoutPanel1.Controls.Add(lblText2, 0, 1);
            tableLayoutPanel1.Controls.Add(lblText1, 0, 0);
            tableLayoutPanel1.Location = new Point(16, 8);
            tableLayoutPanel1.Name = "tableLayoutPanel1";
            tableLayoutPanel1.RowCount = 7;
            tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Absolute, 18F));
            tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Absolute, 18F));
            tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Absolute, 18F));
            tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Absolute, 10F));
            tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Absolute, 18F));
            tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Absolute, 18F));
            tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Absolute, 18F));
            tableLayoutPanel1.Size = new Size(292, 118);
            tableLayoutPanel1.TabIndex = 2;
            // 
            // lblAttention3
            // 
            lblAttention3.AutoSize = true;
            lblAttention3.Dock = DockStyle.Fill;
            lblAttention3.Font = new Font("ＭＳ Ｐゴシック", 9.75F, FontStyle.Regular, GraphicsUnit.Point, 128);
            lblAttention3.ForeColor = System.Drawing.Color.FromArgb(192, 0, 0);
            lblAttention3.Location = new Point(3, 101);
            lblAttention3.Margin = new Padding(3, 1, 3, 1);
            lblAttention3.Name = "lblAttention3";
            lblAttention3.Size = new Size(286, 16);
            lblAttention3.TabIndex = 5;
            lblAttention3.Tag = "2";
            lblAttention3.Text = "　必ず確認してから削除を行うようにしてください。";
            lblAttention3.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // lblAttention2
            // 
            lblAttention2.AutoSize = true;
            lblAttention2.Dock = DockStyle.Fill;
            lblAttention2.Font = new Font("ＭＳ Ｐゴシック", 9.75F, FontStyle.Regular, GraphicsUnit.Point, 128);
            lblAttention2.ForeColor = System.Drawing.Color.FromArgb(192, 0, 0);
            lblAttention2.Location = new Point(0, 83);
            lblAttention2.Margin = new Padding(0, 1, 3, 1);
            lblAttention2.Name = "lblAttention2";
            lblAttention2.Size = new Size(289, 16);
            lblAttention2.TabIndex = 4;
            lblAttention2.Tag = "1";
            lblAttention2.Text = "※削除したレコードを復元することはできません。";
            lblAttention2.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // lblAttention1
            // 
            lblAttention1.AutoSize = true;
            lblAttention1.Dock = DockStyle.Fill;
            lblAttention1.Font = new Font("ＭＳ Ｐゴシック", 9.75F, FontStyle.Regular, GraphicsUnit.Point, 128);
            lblAttention1.ForeColor = System.Drawing.Color.FromArgb(192, 0, 0);
            lblAttention1.Location = new Point(0, 65);
            lblAttention1.Margin = new Padding(0, 1, 3, 1);
            lblAttention1.Name = "lblAttention1";
            lblAttention1.Size = new Size(289, 16);
            lblAttention1.TabIndex = 3;
            lblAttention1.Tag = "0";
            lblAttention1.Text = "※選択後は、必ず「決定」ボタンを押してください。";
            lblAttention1.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // lblText3
            // 
            lblText3.AutoSize = true;
            lblText3.Dock = DockStyle.Fill;
            lblText3.Font = new Font("ＭＳ Ｐゴシック", 9.75F, FontStyle.Regular, GraphicsUnit.Point, 128);
            lblText3.Location = new Point(0, 37);
            lblText3.Margin = new Padding(0, 1, 3, 1);
            lblText3.Name = "lblText3";
            lblText3.Size = new Size(289, 16);
            lblText3.TabIndex = 2;
            lblText3.Tag = "2";
            lblText3.Text = "カードNOに該当するレコードを全て削除します。";
            lblText3.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // lblText2
            // 
            lblText2.AutoSize = true;
            lblText2.Dock = DockStyle.Fill;
            lblText2.Font = new Font("ＭＳ Ｐゴシック", 9.75F, FontStyle.Regular, GraphicsUnit.Point, 128);
            lblText2.Location = new Point(0, 19);
            lblText2.Margin = new Padding(0, 1, 3, 1);
            lblText2.Name = "lblText2";
            lblText2.Size = new Size(289, 16);
            lblText2.TabIndex = 1;
            lblText2.Tag = "1";
            lblText2.Text = "「決定」ボタンをクリックすると";
            lblText2.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // lblText1
            // 
            lblText1.AutoSize = true;
            lblText1.Dock = DockStyle.Fill;
            lblText1.Font = new Font("ＭＳ Ｐゴシック", 9.75F, FontStyle.Regular, GraphicsUnit.Point, 128);
            lblText1.Location = new Point(0, 1);
            lblText1.Margin = new Padding(0, 1, 3, 1);
            lblText1.Name = "lblText1";
            lblText1.Size = new Size(289, 16);
            lblText1.TabIndex = 0;
            lblText1.Tag = "0";
            lblText1.Text = "削除するレコードのカードNOを選択してください。";
            lblText1.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // FrmDelRecord
            // 
            AutoScaleMode = AutoScaleMode.None;
            ClientSize = new Size(320, 236);
            Controls.Add(panel1);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "FrmDelRecord";
            StartPosition = FormStartPosition.CenterScreen;
            this.Text = "重複レコード削除";
            panel1.ResumeLayout(false);
            tableLayoutPanel1.ResumeLayout(false);
            tableLayoutPanel1.PerformLayout();
            ResumeLayout(false);
        }
    }
}
