namespace ETCPRO6
{
    // PLACEHOLDER (to be replaced by the database helper)
    public class ClsOleDataBase
    {
        public enum EN_TableName { TBL_ETC_DATA, TBL_ETC_TEMP }
        public ClsOleDataBase(string mdbPath) { }
    }
}
