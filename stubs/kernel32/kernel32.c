/*
 * kernel32.dll の代替（INI ファイル関数）: GetPrivateProfileString / WritePrivateProfileString が
 * 無いマシン用。ETCPRO6.exe.config の <dllmap> で kernel32.dll をこのライブラリに向ける。
 * Windows と同じ扱い: セクション名・キー名は大文字小文字を区別しない、戻り値はコピーした文字数、
 * 書込みはファイル・セクション・キーが無ければ作る、パスの '\' は '/' として読む。
 * 文字列は Mono の ANSI マーシャリング（UTF-8）のバイト列のまま扱う。
 */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <ctype.h>

#define MAX_LINES 4096

static char *fix_path(const char *path)
{
    char *p = strdup(path);
    for (char *c = p; *c; c++)
    {
        if (*c == '\\') *c = '/';
    }
    return p;
}

/* ファイル全体を行に分けて読む（改行・CR は取り除く） */
static int read_lines(const char *path, char **lines)
{
    FILE *fp = fopen(path, "rb");
    if (fp == NULL) return 0;
    int n = 0;
    char buf[4096];
    while (n < MAX_LINES && fgets(buf, sizeof(buf), fp) != NULL)
    {
        size_t len = strlen(buf);
        while (len > 0 && (buf[len - 1] == '\n' || buf[len - 1] == '\r')) buf[--len] = '\0';
        lines[n++] = strdup(buf);
    }
    fclose(fp);
    return n;
}

/* 前後の空白を除いた [s, e) を返す */
static void trim(const char *s, const char *e, const char **ts, const char **te)
{
    while (s < e && isspace((unsigned char)*s)) s++;
    while (e > s && isspace((unsigned char)e[-1])) e--;
    *ts = s;
    *te = e;
}

static int equals_ci(const char *s, const char *e, const char *name)
{
    const char *ts, *te;
    trim(s, e, &ts, &te);
    size_t len = (size_t)(te - ts);
    return len == strlen(name) && strncasecmp(ts, name, len) == 0;
}

/* 行がセクション見出しなら 1（name が一致すれば *match = 1） */
static int is_section(const char *line, const char *name, int *match)
{
    const char *s, *e;
    trim(line, line + strlen(line), &s, &e);
    if (s == e || *s != '[') return 0;
    const char *close = memchr(s, ']', (size_t)(e - s));
    if (close == NULL) return 0;
    *match = equals_ci(s + 1, close, name);
    return 1;
}

/* 行が key=値 で key が一致すれば値の位置を返す */
static const char *key_value(const char *line, const char *key)
{
    const char *eq = strchr(line, '=');
    if (eq == NULL || !equals_ci(line, eq, key)) return NULL;
    return eq + 1;
}

static void free_lines(char **lines, int n)
{
    for (int i = 0; i < n; i++) free(lines[i]);
}

unsigned int GetPrivateProfileString(const char *lpAppName, const char *lpKeyName, const char *lpDefault,
                                     char *lpReturnedString, unsigned int nSize, const char *lpFileName)
{
    if (lpReturnedString == NULL || nSize == 0) return 0;
    const char *value = lpDefault != NULL ? lpDefault : "";
    const char *vs = value, *ve = value + strlen(value);

    char *path = fix_path(lpFileName);
    char **lines = malloc(sizeof(char *) * MAX_LINES);
    int n = read_lines(path, lines);
    int in_section = 0;
    for (int i = 0; i < n; i++)
    {
        int match = 0;
        if (is_section(lines[i], lpAppName, &match))
        {
            in_section = match;
            continue;
        }
        const char *v;
        if (in_section && (v = key_value(lines[i], lpKeyName)) != NULL)
        {
            trim(v, v + strlen(v), &vs, &ve);
            break;
        }
    }

    size_t len = (size_t)(ve - vs);
    if (len > nSize - 1) len = nSize - 1;
    memcpy(lpReturnedString, vs, len);
    lpReturnedString[len] = '\0';

    free_lines(lines, n);
    free(lines);
    free(path);
    return (unsigned int)len;
}

unsigned int WritePrivateProfileString(const char *lpAppName, const char *lpKeyName, const char *lpString,
                                       const char *lpFileName)
{
    char *path = fix_path(lpFileName);
    char **lines = malloc(sizeof(char *) * MAX_LINES);
    int n = read_lines(path, lines);

    size_t newlen = strlen(lpKeyName) + strlen(lpString) + 2;
    char *newline = malloc(newlen);
    snprintf(newline, newlen, "%s=%s", lpKeyName, lpString);

    int section_at = -1;   /* 見出しの行 */
    int last_in = -1;      /* セクション内の最後の空でない行 */
    int key_at = -1;
    int in_section = 0;
    for (int i = 0; i < n; i++)
    {
        int match = 0;
        if (is_section(lines[i], lpAppName, &match))
        {
            in_section = match;
            if (match && section_at < 0)
            {
                section_at = i;
                last_in = i;
            }
            continue;
        }
        if (in_section)
        {
            if (lines[i][0] != '\0') last_in = i;
            if (key_at < 0 && key_value(lines[i], lpKeyName) != NULL) key_at = i;
        }
    }

    FILE *fp = fopen(path, "wb");
    if (fp == NULL)
    {
        free_lines(lines, n);
        free(lines);
        free(newline);
        free(path);
        return 0;
    }
    for (int i = 0; i < n; i++)
    {
        fprintf(fp, "%s\r\n", i == key_at ? newline : lines[i]);
        if (key_at < 0 && i == last_in) fprintf(fp, "%s\r\n", newline);
    }
    if (section_at < 0)
    {
        fprintf(fp, "[%s]\r\n%s\r\n", lpAppName, newline);
    }
    fclose(fp);

    free_lines(lines, n);
    free(lines);
    free(newline);
    free(path);
    return 1;
}
