// 代替部品: Jet/ACE OLE DB プロバイダ（System.Data.OleDb）の無いマシン用。OleDbCommand を SQLite のコマンドで代わりに動かす。
using System;
using System.Text;
using Mono.Data.Sqlite;

namespace System.Data.OleDb
{
    public sealed class OleDbCommand : IDisposable
    {
        public OleDbConnection Connection { get; set; }
        public OleDbTransaction Transaction { get; set; }
        public string CommandText { get; set; }
        public OleDbParameterCollection Parameters { get; } = new OleDbParameterCollection();

        public OleDbCommand()
        {
        }

        public OleDbCommand(string cmdText, OleDbConnection connection)
        {
            CommandText = cmdText;
            Connection = connection;
        }

        public OleDbDataReader ExecuteReader()
        {
            SqliteCommand sqliteCommand = MakeSqliteCommand();
            return new OleDbDataReader(sqliteCommand, sqliteCommand.ExecuteReader());
        }

        public int ExecuteNonQuery()
        {
            using (SqliteCommand sqliteCommand = MakeSqliteCommand())
            {
                return sqliteCommand.ExecuteNonQuery();
            }
        }

        public object ExecuteScalar()
        {
            using (SqliteCommand sqliteCommand = MakeSqliteCommand())
            {
                return sqliteCommand.ExecuteScalar();
            }
        }

        /// <summary>
        /// Dispose releases nothing in this stub, unlike the library class; each execute call
        /// builds its own SqliteCommand and either disposes it itself or hands it to the returned
        /// reader.
        /// </summary>
        public void Dispose()
        {
        }

        /// <summary>
        /// SQL 文の '?' と '@名前' のマーカー（文字列リテラルの外）をすべて '?' にし、
        /// パラメータを名前無しで追加した順に結び付ける（OLE DB と同じ位置での結び付け）。
        /// </summary>
        internal SqliteCommand MakeSqliteCommand()
        {
            StringBuilder sbSql = new StringBuilder();
            string strSql = CommandText ?? "";
            bool bolLiteral = false;
            for (int i = 0; i < strSql.Length; i++)
            {
                char c = strSql[i];
                if (c == '\'')
                {
                    bolLiteral = !bolLiteral;
                }
                else if (!bolLiteral && c == '@')
                {
                    while (i + 1 < strSql.Length && (char.IsLetterOrDigit(strSql[i + 1]) || strSql[i + 1] == '_'))
                    {
                        i++;
                    }
                    c = '?';
                }
                sbSql.Append(c);
            }

            SqliteCommand sqliteCommand = new SqliteCommand(sbSql.ToString(), Connection._sqliteConnection);
            if (Transaction != null)
            {
                sqliteCommand.Transaction = Transaction._sqliteTransaction;
            }
            foreach (OleDbParameter parameter in Parameters._lstParameter)
            {
                SqliteParameter sqliteParameter = new SqliteParameter();
                sqliteParameter.Value = parameter._objValue ?? DBNull.Value;
                sqliteCommand.Parameters.Add(sqliteParameter);
            }
            return sqliteCommand;
        }
    }
}
