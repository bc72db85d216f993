using System;
using System.Windows.Forms;
using System.Data;
using System.Dynamic;
using System.Reflection.Emit;
using System.Drawing;

namespace ETCPRO6
{
    /// <summary>
    /// The class does not implement IDisposable, so its Dispose runs only when the owner calls it
    /// directly.
    /// </summary>
    internal class ClsViewListData 
    {
        //-------------------------------------------------------------------------
        // 定数定義
        //-------------------------------------------------------------------------
        #region 定数定義
        public const  String TitolName = "利用履歴";
        #endregion

        //------------------------------------------------------------------------
        // メンバー変数
        //------------------------------------------------------------------------
        #region メンバー変数
        public System.Data.DataTable ViewDataTableCard;	        //テーブルデータ
        /// <summary>
        /// Rows shown in each mode. SetDataTable replaces these with copies, so later edits to the
        /// caller's table do not reach the grid, and a field becomes null when a null table is
        /// passed.
        /// </summary>
        public System.Data.DataTable ViewDataTableDB;	        //テーブルデータ

        /// <summary>
        /// Column templates, one array per mode. They are never added to a grid; SetDataView copies
        /// their name, header text, width, read-only and visibility settings onto bound columns by
        /// index.
        /// </summary>
        private DataGridViewColumn[] _ColmnCard;
        private DataGridViewColumn[] _ColmnDB;
        #endregion

        //========================================================================
        //メソッド
        //========================================================================
        #region メソッド
        //-------------------------------------------------------------
        //クラスのコンストラクタ
        //-------------------------------------------------------------
        public ClsViewListData()
        {
            // Tables start with no columns; the templates are built at once so SetDataView can
            // index them before any data arrives.
            ViewDataTableCard = new DataTable();
            ViewDataTableDB = new DataTable();
            SetDataGridColumnInit();
        }

        //-------------------------------------------------------------
        //リソース破棄処理
        //-------------------------------------------------------------
        public void Dispose()
        {
            // Each template column is disposed and its array set to null, so a second call skips
            // these loops. The tables are cleared, disposed and nulled, and SetDataView's
            // null-conditional checks then treat them as empty.
            if (_ColmnCard != null)
            {
                for (int i = 0; i < _ColmnCard.Length; i++)
                {
                    _ColmnCard[i].Dispose();
                }
                _ColmnCard = null;
            }
            if (_ColmnDB != null)
            {
                for (int i = 0; i < _ColmnDB.Length; i++)
                {
                    _ColmnDB[i].Dispose();
                }
                _ColmnDB = null;
            }

            ViewDataTableCard?.Clear();
            ViewDataTableCard?.Dispose();
            ViewDataTableCard = null;
            ViewDataTableDB?.Clear();
            ViewDataTableDB?.Dispose();
            ViewDataTableDB = null;
        }

        //-------------------------------------------------------------
        //初期化
        //-------------------------------------------------------------
        public void Initialize()
        {
            // Clear removes rows but keeps each table's columns; the templates are then rebuilt as
            // new objects with the same settings.
            ViewDataTableCard?.Clear();
            ViewDataTableDB?.Clear();
            SetDataGridColumnInit();
        }

        /// <summary>
        /// 初期化データを設定する
        /// </summary>
        private void SetDataGridColumnInit()
        {
            // カード読取りデータ初期化
            _ColmnCard = new DataGridViewColumn[10];
            // Card slots are filled in order 0 to 9, and each block's position is the grid column
            // index it styles, so the blocks must stay in the table's column order.
            int idx = 0;
            // Slot 0 is hidden but kept, so its value stays in the bound row without being shown.
            _ColmnCard[idx] = new DataGridViewColumn();
            _ColmnCard[idx].Name = "自動番号";
            _ColmnCard[idx].HeaderText = "自動番号";
            _ColmnCard[idx].Width = 80;
            _ColmnCard[idx].ReadOnly = true;
            _ColmnCard[idx].Visible = false;
            _ColmnCard[idx].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
            _ColmnCard[idx].HeaderCell.Style.Alignment = DataGridViewContentAlignment.MiddleCenter;
            idx++;

            // Slot 1 is the only editable card template, so its cell can be toggled; SetDataView
            // finds this column by the name set here and casts its value to bool to colour the
            // row.
            _ColmnCard[idx] = new DataGridViewColumn();
            _ColmnCard[idx].Name = "選択";
            _ColmnCard[idx].HeaderText = "選択";
            _ColmnCard[idx].Width = 38;
            _ColmnCard[idx].ReadOnly = false;
            _ColmnCard[idx].Visible = true;
            _ColmnCard[idx].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
            _ColmnCard[idx].HeaderCell.Style.Alignment = DataGridViewContentAlignment.MiddleCenter;
            idx++;

            // Slots 2 to 4 are narrow read-only columns; of these, only slot 4 is right-aligned in
            // its template.
            _ColmnCard[idx] = new DataGridViewColumn();
            _ColmnCard[idx].Name = "ご利用日";
            _ColmnCard[idx].HeaderText = "ご利用日";
            _ColmnCard[idx].Width = 80;
            _ColmnCard[idx].ReadOnly = true;
            _ColmnCard[idx].Visible = true;
            _ColmnCard[idx].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
            _ColmnCard[idx].HeaderCell.Style.Alignment = DataGridViewContentAlignment.MiddleCenter;
            idx++;

            _ColmnCard[idx] = new DataGridViewColumn();
            _ColmnCard[idx].Name = "通過時間";
            _ColmnCard[idx].HeaderText = "通過時間";
            _ColmnCard[idx].Width = 60;
            _ColmnCard[idx].ReadOnly = true;
            _ColmnCard[idx].Visible = true;
            _ColmnCard[idx].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
            _ColmnCard[idx].HeaderCell.Style.Alignment = DataGridViewContentAlignment.MiddleCenter;
            idx++;

            _ColmnCard[idx] = new DataGridViewColumn();
            _ColmnCard[idx].Name = "通行料金";
            _ColmnCard[idx].HeaderText = "通行料金";
            _ColmnCard[idx].Width = 60;
            _ColmnCard[idx].ReadOnly = true;
            _ColmnCard[idx].Visible = true;
            _ColmnCard[idx].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
            _ColmnCard[idx].HeaderCell.Style.Alignment = DataGridViewContentAlignment.MiddleCenter;
            idx++;



            // Slot 5 sits between the fee column and the two wide station columns.
            _ColmnCard[idx] = new DataGridViewColumn();
            _ColmnCard[idx].Name = "車種";
            _ColmnCard[idx].HeaderText = "車種";
            _ColmnCard[idx].Width = 65;
            _ColmnCard[idx].ReadOnly = true;
            _ColmnCard[idx].Visible = true;
            _ColmnCard[idx].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
            _ColmnCard[idx].HeaderCell.Style.Alignment = DataGridViewContentAlignment.MiddleCenter;
            idx++;

            // Slots 6 and 7 are the widest card columns. The visible card widths
            // 38+80+60+60+65+265+265 add up to 833 pixels of columns, and these two take 530 of
            // that.
            _ColmnCard[idx] = new DataGridViewColumn();
            _ColmnCard[idx].Name = "入口料金所";
            _ColmnCard[idx].HeaderText = "入口料金所";
            _ColmnCard[idx].Width = 265;
            _ColmnCard[idx].ReadOnly = true;
            _ColmnCard[idx].Visible = true;
            _ColmnCard[idx].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleLeft;
            _ColmnCard[idx].HeaderCell.Style.Alignment = DataGridViewContentAlignment.MiddleCenter;
            idx++;

            _ColmnCard[idx] = new DataGridViewColumn();
            _ColmnCard[idx].Name = "出口料金所";
            _ColmnCard[idx].HeaderText = "出口料金所";
            _ColmnCard[idx].Width = 265;
            _ColmnCard[idx].ReadOnly = true;
            _ColmnCard[idx].Visible = true;
            _ColmnCard[idx].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleLeft;
            _ColmnCard[idx].HeaderCell.Style.Alignment = DataGridViewContentAlignment.MiddleCenter;
            idx++;

            // Slots 8 and 9 are hidden, so their width of 140 affects layout only if Visible is
            // switched on.
            _ColmnCard[idx] = new DataGridViewColumn();
            _ColmnCard[idx].Name = "DATE_TIME";
            _ColmnCard[idx].HeaderText = "DATE_TIME";
            _ColmnCard[idx].Width = 140;
            _ColmnCard[idx].ReadOnly = true;
            _ColmnCard[idx].Visible = false;
            _ColmnCard[idx].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
            _ColmnCard[idx].HeaderCell.Style.Alignment = DataGridViewContentAlignment.MiddleCenter;
            idx++;

            _ColmnCard[idx] = new DataGridViewColumn();
            _ColmnCard[idx].Name = "主キー";
            _ColmnCard[idx].HeaderText = "主キー";
            _ColmnCard[idx].Width = 140;
            _ColmnCard[idx].ReadOnly = true;
            _ColmnCard[idx].Visible = false;
            _ColmnCard[idx].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
            _ColmnCard[idx].HeaderCell.Style.Alignment = DataGridViewContentAlignment.MiddleCenter;
            idx++;


            // データベース読込データ初期化
            _ColmnDB = new DataGridViewColumn[10];
            // Database templates restart at slot 0 and also fill all ten slots; none is editable,
            // and there is no 選択 column, so database rows get no check-based colouring.
            idx = 0;
            // Slots 0 and 1 take the positions that 自動番号 and 選択 hold in the card layout, so the
            // database table's first two columns must match these instead.
            _ColmnDB[idx] = new DataGridViewColumn();
            _ColmnDB[idx].Name = "グループ名";
            _ColmnDB[idx].HeaderText = "グループ名";
            _ColmnDB[idx].Width = 70;
            _ColmnDB[idx].ReadOnly = true;
            _ColmnDB[idx].Visible = true;
            _ColmnDB[idx].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
            _ColmnDB[idx].HeaderCell.Style.Alignment = DataGridViewContentAlignment.MiddleCenter;
            idx++;

            _ColmnDB[idx] = new DataGridViewColumn();
            _ColmnDB[idx].Name = "カードNO";
            _ColmnDB[idx].HeaderText = "カードNO";
            _ColmnDB[idx].Width = 130;
            _ColmnDB[idx].ReadOnly = true;
            _ColmnDB[idx].Visible = true;
            _ColmnDB[idx].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
            _ColmnDB[idx].HeaderCell.Style.Alignment = DataGridViewContentAlignment.MiddleCenter;
            idx++;

            _ColmnDB[idx] = new DataGridViewColumn();
            _ColmnDB[idx].Name = "ご利用日";
            _ColmnDB[idx].HeaderText = "ご利用日";
            _ColmnDB[idx].Width = 80;
            _ColmnDB[idx].ReadOnly = true;
            _ColmnDB[idx].Visible = true;
            _ColmnDB[idx].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
            _ColmnDB[idx].HeaderCell.Style.Alignment = DataGridViewContentAlignment.MiddleCenter;
            idx++;

            // Slot 3 is named 通行時間 here, while the card templates use 通過時間 at the same position.
            _ColmnDB[idx] = new DataGridViewColumn();
            _ColmnDB[idx].Name = "通行時間";
            _ColmnDB[idx].HeaderText = "通行時間";
            _ColmnDB[idx].Width = 60;
            _ColmnDB[idx].ReadOnly = true;
            _ColmnDB[idx].Visible = true;
            _ColmnDB[idx].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
            _ColmnDB[idx].HeaderCell.Style.Alignment = DataGridViewContentAlignment.MiddleCenter;
            idx++;

            _ColmnDB[idx] = new DataGridViewColumn();
            _ColmnDB[idx].Name = "通行料金";
            _ColmnDB[idx].HeaderText = "通行料金";
            _ColmnDB[idx].Width = 60;
            _ColmnDB[idx].ReadOnly = true;
            _ColmnDB[idx].Visible = true;
            _ColmnDB[idx].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
            _ColmnDB[idx].HeaderCell.Style.Alignment = DataGridViewContentAlignment.MiddleCenter;
            idx++;

            _ColmnDB[idx] = new DataGridViewColumn();
            _ColmnDB[idx].Name = "車種";
            _ColmnDB[idx].HeaderText = "車種";
            _ColmnDB[idx].Width = 65;
            _ColmnDB[idx].ReadOnly = true;
            _ColmnDB[idx].Visible = true;
            _ColmnDB[idx].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
            _ColmnDB[idx].HeaderCell.Style.Alignment = DataGridViewContentAlignment.MiddleCenter;
            idx++;

            // The visible database widths 70+130+80+60+60+65+265+265 add up to 995 pixels, wider
            // than the card layout because of the group and card-number columns.
            _ColmnDB[idx] = new DataGridViewColumn();
            _ColmnDB[idx].Name = "入口料金所";
            _ColmnDB[idx].HeaderText = "入口料金所";
            _ColmnDB[idx].Width = 265;
            _ColmnDB[idx].ReadOnly = true;
            _ColmnDB[idx].Visible = true;
            _ColmnDB[idx].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleLeft;
            _ColmnDB[idx].HeaderCell.Style.Alignment = DataGridViewContentAlignment.MiddleCenter;
            idx++;

            _ColmnDB[idx] = new DataGridViewColumn();
            _ColmnDB[idx].Name = "出口料金所";
            _ColmnDB[idx].HeaderText = "出口料金所";
            _ColmnDB[idx].Width = 265;
            _ColmnDB[idx].ReadOnly = true;
            _ColmnDB[idx].Visible = true;
            _ColmnDB[idx].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleLeft;
            _ColmnDB[idx].HeaderCell.Style.Alignment = DataGridViewContentAlignment.MiddleCenter;
            idx++;

            // Slots 8 and 9 are hidden, mirroring the last two card slots.
            _ColmnDB[idx] = new DataGridViewColumn();
            _ColmnDB[idx].Name = "DATE_TIME";
            _ColmnDB[idx].HeaderText = "DATE_TIME";
            _ColmnDB[idx].Width = 140;
            _ColmnDB[idx].ReadOnly = true;
            _ColmnDB[idx].Visible = false;
            _ColmnDB[idx].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
            _ColmnDB[idx].HeaderCell.Style.Alignment = DataGridViewContentAlignment.MiddleCenter;
            idx++;

            _ColmnDB[idx] = new DataGridViewColumn();
            _ColmnDB[idx].Name = "主キー";
            _ColmnDB[idx].HeaderText = "主キー";
            _ColmnDB[idx].Width = 140;
            _ColmnDB[idx].ReadOnly = true;
            _ColmnDB[idx].Visible = false;
            _ColmnDB[idx].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
            _ColmnDB[idx].HeaderCell.Style.Alignment = DataGridViewContentAlignment.MiddleCenter;
            idx++;

        }


        //-------------------------------------------------------------
        //データビューにデータを設定する。
        //readMode：0:Init、1:Card、2:Database
        //-------------------------------------------------------------
        public void SetDataView(DataGridView dataGridView, EN_ReadMode readMode)
        { 
            // DataSource is set to null before Rows.Clear because a bound DataGridView refuses to
            // clear its rows. Grid ReadOnly is reset to false so the per-column ReadOnly values
            // copied below decide which cells can be edited.
            dataGridView.ReadOnly = false;
            dataGridView.DataSource = null ;
            dataGridView.Rows.Clear();
            
            // Init mode leaves an empty grid with no columns and skips the header styling.
            if (readMode == EN_ReadMode.Init)        // カード読込初期化表示
            {
                dataGridView.Columns.Clear();
                dataGridView.ColumnCount = 0;
                return;
            }

            // Header visual styles must be off for the WhiteSmoke header back colours to show;
            // with them on, the system theme draws the headers.
            dataGridView.EnableHeadersVisualStyles = false;
            dataGridView.ColumnHeadersDefaultCellStyle.BackColor = Color.WhiteSmoke;
            dataGridView.RowHeadersDefaultCellStyle.BackColor = Color.WhiteSmoke;


            switch (readMode)
            {
                case EN_ReadMode.Card:        // カード表示
                    // Columns are cleared and the source unset, so the binding below starts from
                    // an empty grid.
                    dataGridView.Columns.Clear();
                    dataGridView.DataSource = null;
                    // Binds only when the table holds rows; a null or empty table leaves zero
                    // columns, so an empty result shows a blank grid instead of bare headers.
                    if (ViewDataTableCard?.Rows.Count > 0)
                    {
                        dataGridView.DataSource = ViewDataTableCard;

                        // Copies five settings from template i onto grid column i; alignment is
                        // not among them. A table with fewer than ten columns makes the Columns
                        // indexer throw.
                        for ( int i = 0; i < _ColmnCard.Length; i++ )
                        {
                            dataGridView.Columns[i].Name = _ColmnCard[i].Name ;
                            dataGridView.Columns[i].HeaderText = _ColmnCard[i].HeaderText;
                            dataGridView.Columns[i].Width = _ColmnCard[i].Width;
                            dataGridView.Columns[i].ReadOnly = _ColmnCard[i].ReadOnly;
                            dataGridView.Columns[i].Visible = _ColmnCard[i].Visible;
                        }
                        for (int i = 0; i < dataGridView.Rows?.Count; i++)
                        {
                            // True gives ClsDefColor.ColDgvCardReadCheck and false gives
                            // ColDgvCardReadNoCheck; the cast needs every 選択 cell to hold a bool,
                            // so a DBNull value there throws.
                            dataGridView.Rows[i].DefaultCellStyle.BackColor = ((bool)dataGridView.Rows[i].Cells["選択"].Value) ? ClsDefColor.ColDgvCardReadCheck : ClsDefColor.ColDgvCardReadNoCheck;
                        }
                    }
                    else
                    {
                        dataGridView.ColumnCount = 0;
                    }
                    break;
                case EN_ReadMode.Database:           // データベース読込表示
                    dataGridView.Columns.Clear();
                    dataGridView.DataSource = null;
                    // Database mode uses the same binding steps, without row colouring.
                    if (ViewDataTableDB?.Rows.Count > 0)
                    {
                        dataGridView.DataSource = ViewDataTableDB;

                        for (int i = 0; i < _ColmnDB.Length; i++)
                        {
                            dataGridView.Columns[i].Name = _ColmnDB[i].Name;
                            dataGridView.Columns[i].HeaderText = _ColmnDB[i].HeaderText;
                            dataGridView.Columns[i].Width = _ColmnDB[i].Width;
                            dataGridView.Columns[i].ReadOnly = _ColmnDB[i].ReadOnly;
                            dataGridView.Columns[i].Visible = _ColmnDB[i].Visible;
                        }
                    }
                    else
                    {
                        dataGridView.ColumnCount = 0;
                    }
                    break;
            }
        }

        //-------------------------------------------------------------
        //データテーブルにデータを設定する。
        //readMode：0:Init、1:Card、2:Database
        //-------------------------------------------------------------
        public void SetDataTable( DataTable dataTable, EN_ReadMode readMode)
        {
             // Init clears both tables' rows but keeps their columns. Card and Database modes
             // clear the old table, then swap in a copy with the caller's schema and rows, so the
             // field stops referring to the old table object.
             switch (readMode)
            {
                case EN_ReadMode.Init:        // カード読込初期化表示
                    ViewDataTableCard?.Clear();
                    ViewDataTableDB?.Clear();
                    break;
                case EN_ReadMode.Card:        // カード表示
                    ViewDataTableCard?.Clear();
                    // A null dataTable leaves the field null here, and SetDataView then shows an
                    // empty grid for that mode.
                    ViewDataTableCard = dataTable?.Copy();
                    break;
                case EN_ReadMode.Database:        // データベース読込表示
                    ViewDataTableDB?.Clear();
                    ViewDataTableDB = dataTable?.Copy();
                    break;
            }
        }
        
        #endregion
        //========================================================================
        //独自プロパティ
        //========================================================================
        #region  独自プロパティ
        /// <summary>
        /// データグリッドビューモード属性
        /// </summary>
        public enum EN_ReadMode
        {
            /// <summary>
            /// Both SetDataView and SetDataTable switch on these values. An undefined value matches
            /// no SetDataTable case; in SetDataView it unbinds, clears rows and styles headers, but
            /// leaves the columns as they were.
            /// </summary>
            Init,
            Card,
            Database
        }

        #endregion
    }
}
