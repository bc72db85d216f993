// 代替部品: Jet/ACE OLE DB プロバイダ（System.Data.OleDb）の無いマシン用。OleDbDataAdapter を SQLite のデータアダプタで代わりに動かす。
using System;
using Mono.Data.Sqlite;

namespace System.Data.OleDb
{
    public sealed class OleDbDataAdapter : IDisposable
    {
        private OleDbCommand _selectCommand;

        public OleDbDataAdapter(OleDbCommand selectCommand)
        {
            _selectCommand = selectCommand;
        }

        public int Fill(DataTable dataTable)
        {
            using (SqliteCommand sqliteCommand = _selectCommand.MakeSqliteCommand())
            {
                using (SqliteDataAdapter sqliteDataAdapter = new SqliteDataAdapter(sqliteCommand))
                {
                    return sqliteDataAdapter.Fill(dataTable);
                }
            }
        }

        public void Dispose()
        {
        }
    }
}
