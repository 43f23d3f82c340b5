// Stand-in for the Android alert plugin: an alert is printed as the device would show it, and the
// host's answer raises alertButtonClickedEvent with the label of the button pressed.
using System;

public static class EtceteraAndroid
{
    public static event Action<string> alertButtonClickedEvent;

    /// <summary>The labels of the open alert's buttons; null when none is open.</summary>
    public static string[] openAlertButtons;

    public static void showAlert(string title, string message, string positiveButton) =>
        Show(title, message, positiveButton);

    public static void showAlert(string title, string message, string positiveButton, string negativeButton) =>
        Show(title, message, positiveButton, negativeButton);

    static void Show(string title, string message, params string[] buttons)
    {
        openAlertButtons = buttons;
        Console.WriteLine("alert: " + title + " | " + message + " | [" + string.Join("] [", buttons) + "]");
    }

    /// <summary>The host: the player presses a button of the open alert.</summary>
    public static bool Answer(string button)
    {
        if (openAlertButtons == null || Array.IndexOf(openAlertButtons, button) < 0) return false;
        openAlertButtons = null;
        alertButtonClickedEvent?.Invoke(button);
        return true;
    }
}
