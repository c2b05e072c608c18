/*
 * Stand-in for the two functions of Windows' Kernel32 that Webapp.exe (FileDetector) calls
 * through DllImport. Built into libKernel32.so (and libkernel32.so) beside Webapp.exe.
 *
 * SetConsoleCtrlHandler: the registered handlers are called, on a thread of their own, when the
 * console is interrupted or closed: SIGINT as CTRL_C_EVENT, SIGHUP as CTRL_CLOSE_EVENT and
 * SIGTERM as CTRL_SHUTDOWN_EVENT. When no handler returns TRUE the process ends.
 *
 * WritePrivateProfileStringW: writes key=value into [section] of an INI file, creating the file,
 * the section and the key as needed. A backslash in the file name is a folder separator.
 */
#include <pthread.h>
#include <signal.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <unistd.h>

typedef int BOOL;
typedef uint16_t WCHAR;
typedef BOOL (*PHANDLER_ROUTINE)(uint32_t ctrlType);

#define CTRL_C_EVENT 0
#define CTRL_CLOSE_EVENT 2
#define CTRL_SHUTDOWN_EVENT 6
#define MAX_HANDLERS 16

static PHANDLER_ROUTINE handlers[MAX_HANDLERS];
static int handlerCount = 0;
static pthread_mutex_t handlerLock = PTHREAD_MUTEX_INITIALIZER;
static int signalPipe[2] = { -1, -1 };

static void onSignal(int sig)
{
    unsigned char s = (unsigned char)sig;
    ssize_t ignored = write(signalPipe[1], &s, 1);
    (void)ignored;
}

static void *dispatchSignals(void *unused)
{
    unsigned char sig;
    (void)unused;
    while (read(signalPipe[0], &sig, 1) == 1) {
        uint32_t event = sig == SIGINT ? CTRL_C_EVENT : sig == SIGHUP ? CTRL_CLOSE_EVENT : CTRL_SHUTDOWN_EVENT;
        BOOL handled = 0;
        pthread_mutex_lock(&handlerLock);
        int count = handlerCount;
        PHANDLER_ROUTINE current[MAX_HANDLERS];
        memcpy(current, handlers, sizeof(current));
        pthread_mutex_unlock(&handlerLock);
        /* The last handler registered is called first, as on Windows. */
        for (int i = count - 1; i >= 0 && !handled; i--)
            handled = current[i](event);
        if (!handled) {
            signal(sig, SIG_DFL);
            raise(sig);
        }
    }
    return NULL;
}

BOOL SetConsoleCtrlHandler(PHANDLER_ROUTINE handler, BOOL add)
{
    pthread_mutex_lock(&handlerLock);
    if (signalPipe[0] < 0) {
        pthread_t thread;
        struct sigaction action;
        if (pipe(signalPipe) != 0) {
            pthread_mutex_unlock(&handlerLock);
            return 0;
        }
        pthread_create(&thread, NULL, dispatchSignals, NULL);
        pthread_detach(thread);
        memset(&action, 0, sizeof(action));
        action.sa_handler = onSignal;
        action.sa_flags = SA_RESTART;
        sigemptyset(&action.sa_mask);
        sigaction(SIGINT, &action, NULL);
        sigaction(SIGHUP, &action, NULL);
        sigaction(SIGTERM, &action, NULL);
    }
    BOOL done = 0;
    if (add && handler && handlerCount < MAX_HANDLERS) {
        handlers[handlerCount++] = handler;
        done = 1;
    } else if (!add) {
        for (int i = 0; i < handlerCount && !done; i++) {
            if (handlers[i] == handler) {
                memmove(&handlers[i], &handlers[i + 1], (size_t)(handlerCount - i - 1) * sizeof(handlers[0]));
                handlerCount--;
                done = 1;
            }
        }
    }
    pthread_mutex_unlock(&handlerLock);
    return done;
}

/* UTF-16 (as Mono passes LPWStr) to a new UTF-8 string. */
static char *toUtf8(const WCHAR *text)
{
    size_t length = 0;
    while (text[length])
        length++;
    char *out = malloc(length * 3 + 1), *p = out;
    for (size_t i = 0; i < length; i++) {
        uint32_t c = text[i];
        if (c >= 0xD800 && c < 0xDC00 && i + 1 < length && text[i + 1] >= 0xDC00 && text[i + 1] < 0xE000)
            c = 0x10000 + ((c - 0xD800) << 10) + (text[++i] - 0xDC00);
        if (c < 0x80) {
            *p++ = (char)c;
        } else if (c < 0x800) {
            *p++ = (char)(0xC0 | (c >> 6));
            *p++ = (char)(0x80 | (c & 0x3F));
        } else if (c < 0x10000) {
            *p++ = (char)(0xE0 | (c >> 12));
            *p++ = (char)(0x80 | ((c >> 6) & 0x3F));
            *p++ = (char)(0x80 | (c & 0x3F));
        } else {
            *p++ = (char)(0xF0 | (c >> 18));
            *p++ = (char)(0x80 | ((c >> 12) & 0x3F));
            *p++ = (char)(0x80 | ((c >> 6) & 0x3F));
            *p++ = (char)(0x80 | (c & 0x3F));
        }
    }
    *p = 0;
    return out;
}

/* Length of a line's text without its CR and LF. */
static size_t textLength(const char *line, size_t length)
{
    while (length > 0 && (line[length - 1] == '\n' || line[length - 1] == '\r'))
        length--;
    return length;
}

BOOL WritePrivateProfileStringW(const WCHAR *section, const WCHAR *key, const WCHAR *value, const WCHAR *fileName)
{
    if (!section || !key || !value || !fileName || !fileName[0])
        return 0;
    char *sec = toUtf8(section), *k = toUtf8(key), *val = toUtf8(value), *path = toUtf8(fileName);
    for (char *c = path; *c; c++)
        if (*c == '\\')
            *c = '/';

    char *old = NULL;
    size_t oldLength = 0;
    FILE *in = fopen(path, "rb");
    if (in) {
        fseek(in, 0, SEEK_END);
        oldLength = (size_t)ftell(in);
        fseek(in, 0, SEEK_SET);
        old = malloc(oldLength + 1);
        oldLength = fread(old, 1, oldLength, in);
        fclose(in);
    }

    /* Find where the key's line starts and ends, or where the section ends. */
    size_t secLength = strlen(sec), keyLength = strlen(k);
    size_t replaceFrom = 0, replaceTo = 0, insertAt = oldLength;
    int inSection = 0, sectionFound = 0, keyFound = 0;
    for (size_t pos = 0; pos < oldLength && !keyFound;) {
        char *end = memchr(old + pos, '\n', oldLength - pos);
        size_t next = end ? (size_t)(end - old) + 1 : oldLength;
        char *line = old + pos;
        size_t length = textLength(line, next - pos);
        if (length > 0 && line[0] == '[') {
            if (inSection)
                break;
            inSection = length == secLength + 2 && line[length - 1] == ']' && strncasecmp(line + 1, sec, secLength) == 0;
            if (inSection) {
                sectionFound = 1;
                insertAt = next;
            }
        } else if (inSection) {
            if (length > keyLength && line[keyLength] == '=' && strncasecmp(line, k, keyLength) == 0) {
                keyFound = 1;
                replaceFrom = pos;
                replaceTo = next;
            } else if (length > 0) {
                insertAt = next;
            }
        }
        pos = next;
    }

    size_t entryLength = secLength + keyLength + strlen(val) + 16;
    char *entry = malloc(entryLength);
    if (sectionFound)
        snprintf(entry, entryLength, "%s=%s\r\n", k, val);
    else
        snprintf(entry, entryLength, "%s[%s]\r\n%s=%s\r\n",
                 oldLength > 0 && old[oldLength - 1] != '\n' ? "\r\n" : "", sec, k, val);
    if (!keyFound)
        replaceFrom = replaceTo = sectionFound ? insertAt : oldLength;
    /* A last line of the section without a line break gets one before the new key. */
    int needsBreak = !keyFound && sectionFound && replaceFrom > 0 && old[replaceFrom - 1] != '\n';

    BOOL written = 0;
    FILE *out = fopen(path, "wb");
    if (out) {
        written = fwrite(old, 1, replaceFrom, out) == replaceFrom
                  && (!needsBreak || fputs("\r\n", out) >= 0)
                  && fputs(entry, out) >= 0
                  && fwrite(old + replaceTo, 1, oldLength - replaceTo, out) == oldLength - replaceTo;
        written = fclose(out) == 0 && written;
    }
    free(entry);
    free(old);
    free(sec);
    free(k);
    free(val);
    free(path);
    return written;
}
