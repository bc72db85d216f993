// 名前付き Mutex の代替: Mono では名前付き Mutex がプロセス内だけで効き、複数起動抑止に使えないため、
// 同じ名前のロックファイルへの flock（他プロセスと共有される排他ロック）で置き換える。
// Windows 以外のビルドだけプログラムに組み込まれる。Program.Main が呼ぶメンバーだけを持つ。
using System.IO;
using System.Runtime.InteropServices;

namespace System.Threading
{
    internal sealed class Mutex : IDisposable
    {
        private const int O_RDWR = 0x2;
        private const int O_CREAT = 0x40;
        private const int LOCK_EX = 2;
        private const int LOCK_NB = 4;
        private const int LOCK_UN = 8;

        [DllImport("libc", SetLastError = true)]
        private static extern int open(string pathname, int flags, int mode);

        [DllImport("libc")]
        private static extern int flock(int fd, int operation);

        [DllImport("libc")]
        private static extern int close(int fd);

        private int _intFd;

        /// <summary>
        /// ロックが取れたとき createdNew = true（同じ名前で動いているものが無い）
        /// </summary>
        public Mutex(bool initiallyOwned, string name, out bool createdNew)
        {
            _intFd = open(Path.Combine(Path.GetTempPath(), name + ".lock"), O_RDWR | O_CREAT, Convert.ToInt32("666", 8));
            // initiallyOwned is ignored: the lock is always tried, and createdNew reports whether
            // it was taken, where the real Mutex reports whether the name already existed.
            createdNew = _intFd >= 0 && flock(_intFd, LOCK_EX | LOCK_NB) == 0;
        }

        public void ReleaseMutex()
        {
            flock(_intFd, LOCK_UN);
        }

        public void Dispose()
        {
            if (_intFd >= 0)
            {
                close(_intFd);
                _intFd = -1;
            }
        }
    }
}
