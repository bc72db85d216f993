// 代替部品: Jet/ACE OLE DB プロバイダ（System.Data.OleDb）の無いマシン用。OleDbTransaction を SQLite のトランザクションで代わりに動かす。
using System;
using Mono.Data.Sqlite;

namespace System.Data.OleDb
{
    public sealed class OleDbTransaction : IDisposable
    {
        internal SqliteTransaction _sqliteTransaction;

        internal OleDbTransaction(SqliteTransaction sqliteTransaction)
        {
            _sqliteTransaction = sqliteTransaction;
        }

        public void Commit()
        {
            _sqliteTransaction.Commit();
        }

        public void Dispose()
        {
            _sqliteTransaction.Dispose();
        }
    }
}
