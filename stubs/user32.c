/*
 * Stand-in for the parts of Windows' user32 that ListViewEx calls (Win32.cs). Not Windows: it
 * keeps, for each list window, a header window with its style, its items' fmt and its window
 * procedure, so that the list control's header check box works under mono. Built into
 * libUser32.so, which mono loads for "User32.dll" through LD_LIBRARY_PATH.
 */
#include <stdint.h>
#include <stdlib.h>

#define LVM_GETHEADER 0x101F
#define HDM_GETITEMW 0x120B
#define HDM_SETITEMW 0x120C
#define HDI_FORMAT 0x0004
#define HDF_CHECKBOX 0x0040
#define HDF_CHECKED 0x0080
#define GWL_WNDPROC (-4)
#define GWL_STYLE (-16)
#define WM_LBUTTONDOWN 0x0201
#define MAX_ITEMS 16

typedef int64_t (*WNDPROC)(intptr_t hwnd, unsigned msg, int wParam, intptr_t lParam);

typedef struct {
    int mask, cxy;
    char *pszText;
    void *hbm;
    int cchTextMax, fmt, lParam, iImage, iOrder;
    unsigned type;
    void *pvFilter;
} HDITEM;

typedef struct HEADER {
    struct HEADER *next;
    intptr_t list;
    int style;
    int fmt[MAX_ITEMS];
    WNDPROC proc;
} HEADER;

static HEADER *headers;

/* The header's own procedure: a click flips the check box of item 0, as the real header does. */
static int64_t header_proc(intptr_t hwnd, unsigned msg, int wParam, intptr_t lParam)
{
    HEADER *header = (HEADER *)hwnd;
    if (msg == WM_LBUTTONDOWN && (header->fmt[0] & HDF_CHECKBOX))
        header->fmt[0] ^= HDF_CHECKED;
    return 0;
}

static HEADER *find_header(intptr_t hwnd)
{
    for (HEADER *header = headers; header != NULL; header = header->next)
        if ((intptr_t)header == hwnd)
            return header;
    return NULL;
}

static HEADER *header_of_list(intptr_t list)
{
    HEADER *header;
    for (header = headers; header != NULL; header = header->next)
        if (header->list == list)
            return header;
    header = calloc(1, sizeof *header);
    header->next = headers;
    header->list = list;
    header->proc = header_proc;
    headers = header;
    return header;
}

intptr_t SendMessage(intptr_t hwnd, int msg, intptr_t wParam, intptr_t lParam)
{
    if (msg == LVM_GETHEADER)
        return (intptr_t)header_of_list(hwnd);
    HEADER *header = find_header(hwnd);
    if (header == NULL)
        return 0;
    HDITEM *item = (HDITEM *)lParam;
    if ((msg == HDM_GETITEMW || msg == HDM_SETITEMW) && (wParam < 0 || wParam >= MAX_ITEMS))
        return 0;
    if (msg == HDM_GETITEMW) {
        if (item->mask & HDI_FORMAT)
            item->fmt = header->fmt[wParam];
        return 1;
    }
    if (msg == HDM_SETITEMW) {
        if (item->mask & HDI_FORMAT)
            header->fmt[wParam] = item->fmt;
        return 1;
    }
    return header->proc(hwnd, (unsigned)msg, (int)wParam, lParam);
}

int GetWindowLong(intptr_t hwnd, int index)
{
    HEADER *header = find_header(hwnd);
    if (header == NULL)
        return 0;
    if (index == GWL_STYLE)
        return header->style;
    if (index == GWL_WNDPROC)
        return (int)(intptr_t)header->proc;
    return 0;
}

int64_t SetWindowLong(intptr_t hwnd, int index, intptr_t value)
{
    HEADER *header = find_header(hwnd);
    int64_t previous = 0;
    if (header == NULL)
        return 0;
    if (index == GWL_STYLE) {
        previous = header->style;
        header->style = (int)value;
    } else if (index == GWL_WNDPROC) {
        previous = (intptr_t)header->proc;
        header->proc = (WNDPROC)value;
    }
    return previous;
}

int64_t DefWindowProc(intptr_t hwnd, unsigned msg, int wParam, intptr_t lParam)
{
    return 0;
}
