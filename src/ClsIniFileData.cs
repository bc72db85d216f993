/*
 * Loads the application's settings from an INI file beside the executable and holds them in static
 * properties that the rest of the program reads. IniFile_Read first calls Initialize, which builds
 * the paths, sets the defaults and records the INI path in the current user's registry. It then
 * reads each key, keeping valid values and writing defaults back for keys that are missing or
 * unusable. IniFile_Write saves one item from the current static value, so it depends on
 * Initialize having set the file path first.
 */
using System;
using System.Text;
using System.Windows.Forms;
using System.IO;
using Microsoft.Win32;
using System.Runtime.InteropServices;
using System.Reflection;

namespace ETCPRO6
{
    /// <summary>
    /// All state is static; an instance exists only to call IniFile_Read, which fills that state
    /// for every caller.
    /// </summary>
    public class ClsIniFileData
    {

        private static string _strAppPath;
        private static string _strDeskTopPath;
        /// <summary>
        /// Per-machine folder under the common application data folder, created by Initialize and
        /// used as the CSV folder when no desktop path is available.
        /// </summary>
        private static string _strSysDataPath;
        private static string _strRegiPath;
        private static string _strIniFileName;


        /// <summary>
        /// Full path of the INI file in the startup folder; IniFile_Write targets it, so it stays
        /// null until Initialize has run.
        /// </summary>
        public static string _strIniAppFileName { private set; get; }

        public static string _strCsvFilePath { set; get; }

        public static string _strViewSort { set; get; }

        /// <summary>
        /// Serial port number; IniFile_Read keeps it within 1 to 16 and falls back to 1.
        /// </summary>
        public static int _intComPort { set; get; }


        /// <summary>
        /// Each value selects one section, key and source field in IniFile_Write; IniFile_Read
        /// walks all values to create a complete file when none exists.
        /// </summary>
        public enum EN_IniItem
        {
            AppPath,
            CSVPath,
            ViewSort,
            ComPort,
        };

        /// <summary>
        /// Win32 call that copies a key's value into lpReturnedString (at most nSize - 1 characters
        /// plus a null) and returns the count copied, or copies lpDefault when the section or key
        /// is absent; with an empty default, an absent key returns 0.
        /// </summary>
        [DllImport("kernel32.dll", EntryPoint = "GetPrivateProfileString")]
        private static extern uint GetPrivateProfileString(
                                        string lpApplicationName,
                                        string lpEntryName,
                                        string lpDefault,
                                        StringBuilder lpReturnedString,
                                        uint nSize,
                                        string lpFileName);


        /// <summary>
        /// Win32 call that stores the key, creating the section and the file if needed, and returns
        /// nonzero on success.
        /// </summary>
        [DllImport("kernel32.dll", EntryPoint = "WritePrivateProfileString")]
        private static extern uint WritePrivateProfileString(
                                        string lpApplicationName,
                                        string lpEntryName,
                                        string lpEntryString,
                                        string lpFileName);



        /// <summary>
        /// Resets every path and setting to its default, so any value from an earlier read is
        /// discarded each time IniFile_Read runs.
        /// </summary>
        private void Initialize()
        {
            AssemblyTitleAttribute AssemblyTitle = (AssemblyTitleAttribute)Attribute.GetCustomAttribute(
                                                                                        Assembly.GetExecutingAssembly(),
                                                                                        typeof(AssemblyTitleAttribute));

            // Registry key path below HKEY_CURRENT_USER, named after the assembly title. It fails
            // with a null reference if the assembly has no AssemblyTitle attribute.
            _strRegiPath = @"Software\VB and VBA Program Settings\" + AssemblyTitle.Title;
            _strAppPath = Application.StartupPath;
            string strAppDataPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
            _strDeskTopPath = Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory);
            _strIniFileName = AssemblyTitle.Title + ".ini";
            _strSysDataPath = strAppDataPath + @"\" + AssemblyTitle.Title;

            //キャッシュ用データフォルダがなければ作る
            if (!Directory.Exists(_strSysDataPath))
            {
                Directory.CreateDirectory(_strSysDataPath);
            }

            _strIniAppFileName = _strAppPath + @"\" + _strIniFileName;


            // CreateSubKey opens the key if it already exists, so repeated runs overwrite the
            // stored INI path instead of failing.
            RegistryKey RegKey = Registry.CurrentUser.CreateSubKey(_strRegiPath + @"\vUP");
            RegKey.SetValue("string", _strIniAppFileName);
            RegKey.Close();
            RegKey.Dispose();


            // GetFolderPath returns an empty string when the folder cannot be resolved, in which
            // case CSV output defaults to the per-machine data folder.
            if (_strDeskTopPath == "")
            {
                _strCsvFilePath = _strSysDataPath;
            }
            else
            {
                _strCsvFilePath = _strDeskTopPath;
            }

            _strViewSort = "NEW";

            _intComPort = 1;

        }

        /// <summary>
        /// Settings are read in a fixed order: AppPath, CSVPath, ViewSort, ComPort. A value that is
        /// out of range but present is corrected only in memory, while a missing or unparsable
        /// value is also written back to the file.
        /// </summary>
        public void IniFile_Read()
        {
            Initialize();
            uint r;
            string strValue;

            // With no file, every item is written from the defaults just set by Initialize, which
            // creates the file, and nothing is read.
            if (File.Exists(_strIniAppFileName) == false)
            {
                foreach (EN_IniItem funcEn in Enum.GetValues(typeof(EN_IniItem)))
                {
                    ClsIniFileData.IniFile_Write(funcEn);
                }
                return;
            }


            // Holds up to 255 characters; a longer value is cut to that length.
            StringBuilder lpReturnedString = new StringBuilder(256);
            lpReturnedString.Clear();
            strValue = "";
            r = GetPrivateProfileString("ETCPRO", "AppPath", "",
                                        lpReturnedString, (uint)lpReturnedString.Capacity,
                                        ClsIniFileData._strIniAppFileName);
            strValue = lpReturnedString.ToString().Trim();
            // AppPath is never loaded, only compared: if the stored path differs from the current
            // startup folder, or is absent, the current folder is written over it.
            if (strValue != _strAppPath)
            {
                ClsIniFileData.IniFile_Write(EN_IniItem.AppPath);
            }


            lpReturnedString.Clear();
            strValue = "";
            r = GetPrivateProfileString("ETCPRO", "CSVPath", "",
                                        lpReturnedString, (uint)lpReturnedString.Capacity,
                                        ClsIniFileData._strIniAppFileName);
            strValue = lpReturnedString.ToString().Trim();
            // A present but empty entry also returns 0, so it is replaced by the default CSV
            // folder.
            if (r > 0)
            {
                _strCsvFilePath = strValue;
            }
            else
            {
                ClsIniFileData.IniFile_Write(EN_IniItem.CSVPath);
            }


            lpReturnedString.Clear();
            strValue = "";
            r = GetPrivateProfileString("ETCPRO", "ViewSort", "",
                                        lpReturnedString, (uint)lpReturnedString.Capacity,
                                        ClsIniFileData._strIniAppFileName);
            strValue = lpReturnedString.ToString().Trim();
            if (r > 0)
            {
                _strViewSort = strValue;
                // Only "NEW" and "OLD" are accepted; anything else, for example "new" in lower
                // case, becomes "NEW" without rewriting the file.
                switch (_strViewSort)
                {
                    case "NEW":
                    case "OLD":
                        break;
                    default:
                        _strViewSort = "NEW";
                        break;
                }
            }
            else
            {
                ClsIniFileData.IniFile_Write(EN_IniItem.ViewSort);
            }


            lpReturnedString.Clear();
            strValue = "";
            r = GetPrivateProfileString("RS232C", "ComPort", "",
                                        lpReturnedString, (uint)lpReturnedString.Capacity,
                                        ClsIniFileData._strIniAppFileName);
            strValue = lpReturnedString.ToString().Trim();
            if (r > 0)
            {
                int intValue;
                if (int.TryParse(strValue, out intValue))
                {
                    _intComPort = intValue;
                    // For example "20" parses to 20, which is reset to 1; "abc" fails the parse
                    // and the default 1 is written to the file.
                    if (_intComPort < 1 || _intComPort > 16)
                    {
                        _intComPort = 1;
                    }
                }
                else
                {
                    ClsIniFileData.IniFile_Write(EN_IniItem.ComPort);
                }
            }
            else
            {
                ClsIniFileData.IniFile_Write(EN_IniItem.ComPort);
            }


        }

        /// <summary>
        /// Returns true only when the Windows write reports success.
        /// </summary>
        public static bool IniFile_Write(EN_IniItem write_item)
        {
            bool retBool = false;
            string strSection = "";
            string strEntryKey = "";
            string strEntryStr = "";

            switch (write_item)
            {
                case EN_IniItem.AppPath:
                    strSection = "ETCPRO";
                    strEntryKey = "AppPath";
                    strEntryStr = _strAppPath;
                    break;

                case EN_IniItem.CSVPath:
                    strSection = "ETCPRO";
                    strEntryKey = "CSVPath";
                    strEntryStr = _strCsvFilePath;
                    break;

                case EN_IniItem.ViewSort:
                    strSection = "ETCPRO";
                    strEntryKey = "ViewSort";
                    strEntryStr = _strViewSort;
                    break;

                case EN_IniItem.ComPort:
                    strSection = "RS232C";
                    strEntryKey = "ComPort";
                    strEntryStr = _intComPort.ToString("0");
                    break;

            }   //switch( write_item ) {


            // Reached only for a value outside the four named members, such as an integer cast to
            // EN_IniItem.
            if (strSection == "")
            {
                return false;
            }

            uint r = WritePrivateProfileString(strSection, strEntryKey, strEntryStr, _strIniAppFileName);
            if (r > 0)
            {
                retBool = true;
            }

            return retBool;

        }




    }
}
