/*
 * Declares the delegate signatures for events that carry download progress, status and error text,
 * and UI commands between the update logic and its forms.
 */
using System;

namespace SilentUpdate
{
    /// <summary>
    /// Values are long; MyProgressBar casts them to int.
    /// </summary>
    public delegate void ProgressEventHandler (long value);

    public delegate void LabelDownloadMsgEventHandler (String msg);

    public delegate void ProgressMaxEventHandler (long Max);

    public delegate void LabelErrMsgEventHandler(String message);

    public delegate void LabelPackageMsgEventHandler(String message);

    public delegate void ShowControlsPanelEventHandler(int i);

    public delegate void ShowGiveUpbtEventHandler(Boolean isshow);

    public delegate void ExitEventHandler(String msg);

    public delegate void ShowFailEventHandler();
}
