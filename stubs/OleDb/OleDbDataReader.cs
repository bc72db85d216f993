// 代替部品: Jet/ACE OLE DB プロバイダ（System.Data.OleDb）の無いマシン用。OleDbDataReader を SQLite のリーダーで代わりに動かす。
using System;
using Mono.Data.Sqlite;

namespace System.Data.OleDb
{
    /// <summary>
    /// 値の型は列の宣言型で決まる（INT → Int32, INTEGER → Int64, BIT → Boolean）。
    /// </summary>
    public sealed class OleDbDataReader : IDisposable
    {
        private SqliteCommand _sqliteCommand;
        private SqliteDataReader _sqliteDataReader;

        internal OleDbDataReader(SqliteCommand sqliteCommand, SqliteDataReader sqliteDataReader)
        {
            _sqliteCommand = sqliteCommand;
            _sqliteDataReader = sqliteDataReader;
        }

        public object this[string name]
        {
            get { return _sqliteDataReader[name]; }
        }

        public bool Read()
        {
            return _sqliteDataReader.Read();
        }

        public object GetValue(int ordinal)
        {
            return _sqliteDataReader.GetValue(ordinal);
        }

        public void Dispose()
        {
            _sqliteDataReader.Dispose();
            // Unlike the library reader, disposing this one also disposes the command that
            // ExecuteReader created for it.
            _sqliteCommand.Dispose();
        }
    }
}
