/* Stand-in for Windows' user32.dll (PostMessage only), so that PclEntry.PostMessage binds here.
   It queues nothing: it answers whether the window handle is non-zero. */
#include <stdint.h>

int PostMessage(void *hWnd, unsigned int msg, intptr_t wParam, intptr_t lParam)
{
    (void)msg; (void)wParam; (void)lParam;
    return hWnd != 0;
}
