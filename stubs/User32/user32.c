/* Stand-in for the two user32.dll entry points that Form1.HourGlass calls, for Mono on Linux
   (Mono has no user32). Not the Windows API: there is no Windows desktop, so no foreground window
   is reported and no window message is sent; Mono's WinForms sets the wait cursor itself. */
void *GetForegroundWindow(void)
{
    return 0;
}

void *SendMessage(void *hWnd, int msg, void *wParam, void *lParam)
{
    return 0;
}
