using System;

/// <summary>
/// The pop-up dialog: holds the open one's answers and runs the answer that its buttons give.
/// </summary>
public static class DialogManager
{
    public enum DialogType
    {
        YesNoDialog
    }

    static bool isOpen;
    static Action onYes;
    static Action onNo;

    public static void PopUpDialog(string dialogTitle, string dialogText, DialogType dialogType, Action yes, Action no)
    {
        onYes = yes;
        onNo = no;
        isOpen = true;
    }

    /// <summary>
    /// The buttons' call: closes the dialog and runs the chosen answer, once.
    /// </summary>
    public static void Answer(bool yes)
    {
        if (!isOpen)
        {
            return;
        }
        isOpen = false;
        Action answer = yes ? onYes : onNo;
        onYes = null;
        onNo = null;
        answer?.Invoke();
    }
}
