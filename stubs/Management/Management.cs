// WMI の Win32_PnPEntity（System.Management）の代替: WMI の無いマシン用。
// カレントフォルダにある COMn（シリアル回線の代替が作るリンク）ごとに、名前が「通信ポート (COMn)」の
// エントリを 1 件ずつ返す。Windows 以外のビルドだけプログラムに組み込まれる。
// ClsUart.GetSeiralPortName が呼ぶメンバーだけを持つ。
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace System.Management
{
    /// <summary>
    /// Any name other than Name gives null in this stub, unlike System.Management, which throws a
    /// ManagementException for a property the object does not have.
    /// </summary>
    internal class ManagementClass
    {
        /// <summary>
        /// 呼び出し側が問い合わせるのは Win32_PnPEntity だけなので、クラス名は見ない
        /// </summary>
        public ManagementClass(string path)
        {
        }

        /// <summary>
        /// カレントフォルダの COMn をポート番号順に並べてエントリにする
        /// </summary>
        public ManagementObjectCollection GetInstances()
        {
            Regex r = new Regex("^COM([1-9][0-9]*)$");
            List<ManagementObject> lstObj = Directory.GetFileSystemEntries(Directory.GetCurrentDirectory())
                .Select(s => r.Match(Path.GetFileName(s)))
                .Where(m => m.Success)
                .OrderBy(m => int.Parse(m.Groups[1].Value))
                .Select(m => new ManagementObject("通信ポート (" + m.Value + ")"))
                .ToList();
            return new ManagementObjectCollection(lstObj);
        }
    }

    internal class ManagementObjectCollection : IEnumerable
    {
        private readonly List<ManagementObject> _lstObj;

        internal ManagementObjectCollection(List<ManagementObject> lstObj)
        {
            _lstObj = lstObj;
        }

        public IEnumerator GetEnumerator()
        {
            return _lstObj.GetEnumerator();
        }
    }

    internal class ManagementObject
    {
        private readonly string _strName;

        internal ManagementObject(string strName)
        {
            _strName = strName;
        }

        /// <summary>
        /// Name 以外のプロパティは持たない（null）
        /// </summary>
        public object GetPropertyValue(string propertyName)
        {
            return (propertyName == "Name") ? _strName : null;
        }
    }
}
