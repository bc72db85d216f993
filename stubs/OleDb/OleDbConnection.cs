// 代替部品: Jet/ACE OLE DB プロバイダ（System.Data.OleDb）の無いマシン用。OleDbConnection を Mono.Data.Sqlite の SQLite 接続で代わりに動かす。
using System;
using System.Data;
using Mono.Data.Sqlite;

namespace System.Data.OleDb
{
    /// <summary>
    /// 接続文字列 "Provider=…;Data Source=&lt;path&gt;" の path を SQLite ファイルとして開く（'\' は '/' として読む）。
    /// 実物と同じく、ファイルが無ければ Open は失敗する。
    /// </summary>
    public sealed class OleDbConnection : IDisposable
    {
        internal SqliteConnection _sqliteConnection;

        public OleDbConnection(string connectionString)
        {
            string strPath = "";
            foreach (string strItem in connectionString.Split(';'))
            {
                int intPos = strItem.IndexOf('=');
                if (intPos > 0 && strItem.Substring(0, intPos).Trim().Equals("Data Source", StringComparison.OrdinalIgnoreCase))
                {
                    strPath = strItem.Substring(intPos + 1).Trim().Replace('\\', '/');
                }
            }
            // Only Data Source is read; Provider and all other keys are ignored, while OLE DB
            // fails on an unknown provider.
            _sqliteConnection = new SqliteConnection("Data Source=" + strPath + ";FailIfMissing=True");
        }

        public ConnectionState State
        {
            get { return _sqliteConnection.State; }
        }

        public void Open()
        {
            _sqliteConnection.Open();
        }

        public void Close()
        {
            _sqliteConnection.Close();
        }

        public OleDbTransaction BeginTransaction()
        {
            return new OleDbTransaction(_sqliteConnection.BeginTransaction());
        }

        public void Dispose()
        {
            _sqliteConnection.Dispose();
        }
    }
}
