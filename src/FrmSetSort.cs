/*
 * Dialog that sets the order of the usage history list. The choice is kept in
 * ClsIniFileData._strViewSort as "OLD" for oldest first or "NEW" for newest first, and it is
 * written to the ini file only when OK is pressed.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace ETCPRO6
{
    /// <summary>
    /// 並び替え（表示順の設定）画面
    /// </summary>
    public class FrmSetSort : Form
    {
        private System.ComponentModel.IContainer components;
        private Panel panel1;
        private Button btnCancel;
        private Button btnOK;
        private GroupBox gbxSort;
        private RadioButton _optSort_1;
        private RadioButton _optSort_0;

        public FrmSetSort()
        {
            InitializeComponent();

            AutoScaleMode = AutoScaleMode.None;
            this.StartPosition = FormStartPosition.CenterScreen;

            //現在の表示順を選択しておく
            if (ClsIniFileData._strViewSort == "OLD")
            {
                _optSort_1.Checked = true;
            }
            else
            {
                // Any value other than exactly "OLD", in the same case, shows newest first, so
                // pressing OK then stores "NEW".
                _optSort_0.Checked = true;
            }

            this.btnCancel.DialogResult = DialogResult.Cancel;
            // OK is set only in btnOK_Click. Every other way of closing leaves Cancel and the
            // setting unchanged.
            this.DialogResult = DialogResult.Cancel;

            btnOK.Click += btnOK_Click;
            btnCancel.Click += btnCancel_Click;
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            //表示順を保持してINIファイルに書き込む
            ClsIniFileData._strViewSort = _optSort_1.Checked ? "OLD" : "NEW";
            // The field is set before IniFile_Write is called, because that call is given only the
            // item to write.
            ClsIniFileData.IniFile_Write(ClsIniFileData.EN_IniItem.ViewSort);
            this.DialogResult = DialogResult.OK;
            this.Close();
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            this.Close();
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
            gbxSort = new GroupBox();
            _optSort_1 = new RadioButton();
            _optSort_0 = new RadioButton();
            panel1.SuspendLayout();
            gbxSort.SuspendLayout();
            SuspendLayout();
            // 
            // panel1
            // 
            panel1.Controls.Add(btnCancel);
            panel1.Controls.Add(btnOK);
            panel1.Controls.Add(gbxSort);
            panel1.Dock = DockStyle.Fill;
            panel1.Location = new Point(0, 0);
            panel1.Name = "panel1";
            panel1.Size = new Size(264, 156);
            panel1.TabIndex = 0;
            // 
            // btnCancel
            // 
            btnCancel.Font = new Font("ＭＳ Ｐゴシック", 11.25F, FontStyle.Regular, GraphicsUnit.Point, 128);
            btnCancel.Location = new Point(140, 108);
            btnCancel.Name = "btnCancel";
            btnCancel.Size = new Size(96, 36);
            btnCancel.TabIndex = 2;
            btnCancel.Text = "取消";
            btnCancel.UseVisualStyleBackColor = true;
            // 
            // btnOK
            // 
            btnOK.Font = new Font("ＭＳ Ｐゴシック", 11.25F, FontStyle.Regular, GraphicsUnit.Point, 128);
            btnOK.Location = new Point(28, 108);
            btnOK.Name = "btnOK";
            btnOK.Size = new Size(96, 36);
            btnOK.TabIndex = 1;
            btnOK.Text = "決定";
            btnOK.UseVisualStyleBackColor = true;
            // 
            // gbxSort
            // 
            gbxSort.Controls.Add(_optSort_1);
            gbxSort.Controls.Add(_optSort_0);
            gbxSort.Font = new Font("ＭＳ Ｐゴシック", 11.25F, FontStyle.Regular, GraphicsUnit.Point, 128);
            gbxSort.Location = new Point(12, 8);
            gbxSort.Name = "gbxSort";
            gbxSort.Size = new Size(240, 88);
            gbxSort.TabIndex = 0;
            gbxSort.TabStop = false;
            gbxSort.Text = "利用履歴の表示順";
            // 
            // _optSort_1
            // 
            _optSort_1.Font = new Font("ＭＳ Ｐゴシック", 11.25F, FontStyle.Regular, GraphicsUnit.Point, 128);
            _optSort_1.Location = new Point(16, 54);
            _optSort_1.Name = "_optSort_1";
            _optSort_1.Size = new Size(208, 24);
            _optSort_1.TabIndex = 1;
            _optSort_1.Text = "古い順（ご利用日の昇順）";
            _optSort_1.UseVisualStyleBackColor = true;
            // 
            // _optSort_0
            // 
            _optSort_0.Font = new Font("ＭＳ Ｐゴシック", 11.25F, FontStyle.Regular, GraphicsUnit.Point, 128);
            _optSort_0.Location = new Point(16, 24);
            _optSort_0.Name = "_optSort_0";
            _optSort_0.Size = new Size(208, 24);
            _optSort_0.TabIndex = 0;
            _optSort_0.Text = "新しい順（ご利用日の降順）";
            _optSort_0.UseVisualStyleBackColor = true;
            // 
            // FrmSetSort
            // 
            AutoScaleMode = AutoScaleMode.None;
            ClientSize = new Size(264, 156);
            Controls.Add(panel1);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "FrmSetSort";
            StartPosition = FormStartPosition.CenterScreen;
            this.Text = "並び替え";
            panel1.ResumeLayout(false);
            gbxSort.ResumeLayout(false);
            ResumeLayout(false);
        }
    }
}
