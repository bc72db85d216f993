#!/usr/bin/env bash
# RS-232C ポートと ETC カードユニットの代わりを用意してプログラムを起動する（README の起動コマンド）
#   bash stubs/start.sh [利用履歴ファイル] [EtcUnit のオプション…]
# 利用履歴ファイルの既定は stubs/EtcUnit/sample-history.txt。プログラムの引数（ソフト種別）は
# 環境変数 ETCPRO6_ARGS で渡す。画面は $DISPLAY。プログラムが終わると socat と EtcUnit も止める。
set -euo pipefail

ROOT="$(cd "$(dirname "$0")/.." && pwd)"
HISTORY="$(realpath "${1:-$ROOT/stubs/EtcUnit/sample-history.txt}")"
[ $# -gt 0 ] && shift
BIN="$ROOT/src/bin/Debug/net48"
UNIT_EXE="$ROOT/stubs/EtcUnit/bin/Debug/net48/EtcUnit.exe"

[ -f "$BIN/ETCPRO6.exe" ] || dotnet build "$ROOT/src/ETCPRO6.csproj"
[ -f "$UNIT_EXE" ] || dotnet build "$ROOT/stubs/EtcUnit/EtcUnit.csproj"

# プログラムは INI の [RS232C] ComPort（無ければ 1）のポートを作業フォルダ（exe のフォルダ）の COMn として開く
PORT=$(sed -n 's/^[[:space:]]*[Cc][Oo][Mm][Pp][Oo][Rr][Tt][[:space:]]*=[[:space:]]*\([0-9][0-9]*\).*/\1/p' "$BIN/ETCPRO6.ini" 2>/dev/null | head -n 1 || true)
COM="$BIN/COM${PORT:-1}"
WORK="$(mktemp -d)"
SOCAT_PID=""
UNIT_PID=""

cleanup()
{
	set +e
	[ -n "$UNIT_PID" ] && kill "$UNIT_PID" 2>/dev/null
	[ -n "$SOCAT_PID" ] && kill "$SOCAT_PID" 2>/dev/null
	wait 2>/dev/null
	rm -f "$COM"
	rm -rf "$WORK"
}
trap cleanup EXIT

# 疑似端末の組: プログラム側を COMn、ユニット側を $WORK/unit.pty にリンクする
rm -f "$COM"
socat pty,raw,echo=0,link="$COM" pty,raw,echo=0,link="$WORK/unit.pty" &
SOCAT_PID=$!
for _ in $(seq 100); do
	[ -e "$COM" ] && [ -e "$WORK/unit.pty" ] && break
	sleep 0.1
done

# カードユニットの代わり（受け取った印刷レコードは標準出力に出る）。ポートを開くと ready を書く
mono "$UNIT_EXE" "$WORK/unit.pty" "$HISTORY" "$@" 2> >(tee "$WORK/unit.err" >&2) &
UNIT_PID=$!
for _ in $(seq 100); do
	grep -q ready "$WORK/unit.err" 2>/dev/null && break
	sleep 0.1
done

cd "$BIN"
# shellcheck disable=SC2086
MONO_IOMAP=all LD_PRELOAD="$BIN/libserialpty.so" mono ETCPRO6.exe ${ETCPRO6_ARGS:-}
