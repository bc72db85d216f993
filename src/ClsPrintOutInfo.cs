/*
 * Holds printing state. ClsPrintOutData pairs a text with its print area and StringFormat.
 * ClsPrintOutInfo keeps per-row arrays of those cells plus running page number, data position,
 * group totals and query settings across print calls.
 */
using System;
using System.Drawing;
using System.Collections.Generic;

namespace ETCPRO6
{
    /// <summary>
    /// 印刷する文字と、文字を印刷する範囲を保持するクラス
    /// </summary>
    public class ClsPrintOutData
    {
        public RectangleF recWaku;          // データの印刷範囲
        public StringFormat sfmMoji;        // 印刷するデータフォーマット
        public string strMoji;              // 印刷するデータ
    }

    public class ClsPrintOutInfo
    {
        /// <summary>
        /// 通行カードデータの各項目のフォーマット情報を保持
        /// </summary>
        public List<object> _lstPrnOutKey;
        /// <summary>
        /// Keyed by row number; each value is the array of cells for that row, and each cell's
        /// StringFormat is disposed by ClearDicMojiData.
        /// </summary>
        public Dictionary<Int32, ClsPrintOutData[]> _dicMojiData;
        // データ1行当たりの高さ
        public float _fltMojiHeight;

        // 印刷日時
        public string _strPrnOutDate;
        // 現在の印刷番号
        public Int32 _intPrnOutPageNum;
        // 現在印刷中のデータ位置
        public Int32 _intPrnOutDataIndex;
        // グループ料金合計
        public Int32 _intPrnOutGroupCount;
        public Int32 _intPrnOutGroupMoney;
        public string _strPrnOutGroupName;
        public string _strPrnOutKeyGroupName;
        public string _strPrnOutCardNumber;

        public string _strPrintOutSql;
        public Int32 _intPrnOutDataType;

        public ClsPrintOutInfo()
        {
            _lstPrnOutKey = new List<object>();
            _dicMojiData = new Dictionary<Int32, ClsPrintOutData[]>();
        }

        public void ClearDicMojiData()
        {
            if (_dicMojiData.Count > 0)
            {
                // Entries are looked up by keys 0 through Count-1, so the dictionary must hold
                // consecutive keys from 0 and every cell needs a non-null sfmMoji, or an exception
                // is thrown.
                for (Int32 i = 0; i < _dicMojiData.Count; i++)
                {
                    for (Int32 j = 0; j < _dicMojiData[i].Length; j++)
                    {
                        _dicMojiData[i][j].sfmMoji.Dispose();
                        _dicMojiData[i][j] = null;
                    }
                }
                _dicMojiData.Clear();
            }
        }
    }
}
