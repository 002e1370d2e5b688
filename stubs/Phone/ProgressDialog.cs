// Stands in for the Android head's IProgressDialog (a spinner over the whole screen): it prints
// when the loader comes up and goes away.
using System;

namespace Rendator.Phone
{
    /// <summary>
    /// The loader; prints "LOADER on" and "LOADER off" when it changes.
    /// </summary>
    public class ProgressDialog : IProgressDialog
    {
        readonly Action<string> print;
        bool isShowing;

        public ProgressDialog(Action<string> print)
        {
            this.print = print;
        }

        public void Show()
        {
            Show(null);
        }

        public void Show(string message)
        {
            if (!isShowing)
            {
                print(string.IsNullOrEmpty(message) ? "LOADER on" : "LOADER on: " + message);
            }
            isShowing = true;
        }

        public void Dismiss()
        {
            if (isShowing)
            {
                print("LOADER off");
            }
            isShowing = false;
        }
    }
}
