// 代替部品: Jet/ACE OLE DB プロバイダ（System.Data.OleDb）の無いマシン用。OleDbParameter とその集まりを SQLite の位置パラメータへ渡す。
using System.Collections.Generic;

namespace System.Data.OleDb
{
    /// <summary>
    /// OLE DB と同じく名前は使わず、追加した順に SQL 文のマーカーへ結び付く。
    /// </summary>
    public sealed class OleDbParameter
    {
        internal object _objValue;

        public OleDbParameter(string name, object value)
        {
            _objValue = value;
        }
    }

    public sealed class OleDbParameterCollection
    {
        internal List<OleDbParameter> _lstParameter = new List<OleDbParameter>();

        public OleDbParameter Add(OleDbParameter value)
        {
            _lstParameter.Add(value);
            return value;
        }

        public void Clear()
        {
            _lstParameter.Clear();
        }
    }
}
