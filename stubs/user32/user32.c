/* Stand-in for Windows' user32.dll under Mono, whose own mapping of user32 lacks these two
 * functions. The splash calls them to drag its borderless window; here they do nothing. */
int ReleaseCapture(void)
{
    return 1;
}

int SendMessage(void *hWnd, int msg, int wParam, int lParam)
{
    return 0;
}
