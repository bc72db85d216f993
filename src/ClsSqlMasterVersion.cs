/*
 * Reads a version value from a database table over OLE DB. The constructor builds a query for the
 * MST_VER column of the given table, and GetMasterVersion runs it on an already open connection.
 * It hands back the first row's value as text.
 */
using System;
using System.Data;
using System.Data.OleDb;

namespace ETCPRO6
{
	internal class ClsSqlMasterVersion
	{
		private string _TableName;
		private string _strSql;

		public ClsSqlMasterVersion(string table_name)
		{
			this._TableName = table_name;

			_strSql = "SELECT MST_VER FROM " + _TableName + ";";
        }

		public bool GetMasterVersion(OleDbConnection dbConnection, out string strVersion)
		{
			bool bolResult = true;
			strVersion = "";

			// A connection that is not open returns false with strVersion left empty, and the
			// error handler is not called.
			if (dbConnection.State != System.Data.ConnectionState.Open)
			{
				return false;
			}

			try
			{

				using (OleDbCommand dbCommand = new OleDbCommand(_strSql, dbConnection))
				{
					using (OleDbDataReader dbReader = dbCommand.ExecuteReader())
					{
						if (dbReader.Read())
						{
							strVersion = dbReader.GetValue(0).ToString();

						}
					}
				}

			}
			catch (Exception ex)
			{
				bolResult = false;

				ClsMessage.ErrMsgAndAppEnd(null, "ClsDataBaseSelectCmd_GetMasterVersion", ex.Message, ex.HResult);

			}

			return bolResult;
		}



	}
}
