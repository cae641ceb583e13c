/* Stands in for user32's AnimateWindow (the slide-in of the updater's window): there is no window animation
   here, so it only reports success. Mapped by name alone; every other user32 import stays as before. */
int AnimateWindow(void *hwnd, int time, int flags)
{
    (void)hwnd; (void)time; (void)flags;
    return 1;
}
