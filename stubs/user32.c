/* Stand-in for Windows' user32.dll: only SwitchToThisWindow, which says what it was asked. */
#include <stdio.h>

void SwitchToThisWindow(void *hWnd, int fAltTab)
{
    fprintf(stderr, "SwitchToThisWindow(%p, %d)\n", hWnd, fAltTab);
}
