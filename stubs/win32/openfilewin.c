/* Stand-in for the app's native file dialog library (OpenFileWin.dll): the open and save dialogs of a
 * project archive and the media picker's image and video dialogs. No dialog is shown: the user's
 * answer is the path that the setting FILE_DIALOG_ANSWER names (UTF-8); unset or empty, the dialog is cancelled. The answer is a BSTR
 * (UTF-16 after its length in bytes), as Marshal.PtrToStringBSTR reads it. */
#include <stdint.h>
#include <stdlib.h>
#include <string.h>

static uint16_t *Answer(void)
{
    const unsigned char *s = (const unsigned char *)getenv("FILE_DIALOG_ANSWER");
    size_t length = s ? strlen((const char *)s) : 0, n = 0;
    uint32_t *block = malloc(sizeof(uint32_t) + 2 * (2 * length + 1));
    uint16_t *text = (uint16_t *)(block + 1);
    while (s && *s) {
        uint32_t c = *s++;
        int more = c >= 0xF0 ? 3 : c >= 0xE0 ? 2 : c >= 0xC0 ? 1 : 0;
        c &= more ? 0x3F >> more : 0x7F;
        for (; more > 0 && (*s & 0xC0) == 0x80; more--) c = c << 6 | (*s++ & 0x3F);
        if (c >= 0x10000) {
            text[n++] = 0xD800 | (c - 0x10000) >> 10;
            c = 0xDC00 | (c & 0x3FF);
        }
        text[n++] = c;
    }
    text[n] = 0;
    *block = n * 2;
    return text;
}

uint16_t *SelectProjectToImport(const uint16_t *projectDirectory) { return Answer(); }
uint16_t *SelectProjectToExport(const uint16_t *projectDirectory, const uint16_t *projectName) { return Answer(); }
uint16_t *GetImageURL(const char *projectDirectory) { return Answer(); }
uint16_t *GetVideoURLWinDesktop(const char *projectDirectory) { return Answer(); }
