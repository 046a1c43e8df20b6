// Stand-in for VoxelBusters.NativePlugins, the device's share sheet, alert dialogue and store review:
// each call logs what the device would show.
using System;
using UnityEngine;

namespace VoxelBusters.NativePlugins
{
    public enum eShareResult { CLOSED, CANCELLED }

    public class ShareSheet
    {
        public string Text;
        public string URL;
    }

    public static class NPBinding
    {
        public static readonly UI UI = new UI();
        public static readonly Sharing Sharing = new Sharing();
        public static readonly Utility Utility = new Utility();
    }

    public class UI
    {
        public void SetPopoverPointAtLastTouchPosition() { }
        public void ShowAlertDialogWithSingleButton(string title, string message, string button, Action<string> onCompletion) =>
            Debug.Log("Alert: " + title + " - " + message + " [" + button + "]");
    }

    public class Sharing
    {
        // The sheet is closed after sharing.
        public void ShowView(ShareSheet sheet, Action<eShareResult> onCompletion)
        {
            Debug.Log("Share sheet: " + sheet.Text + " " + sheet.URL);
            onCompletion(eShareResult.CLOSED);
        }
    }

    public class Utility { public readonly RateMyApp RateMyApp = new RateMyApp(); }
    public class RateMyApp { public void AskForReviewNow() => Debug.Log("Store review requested"); }
}
