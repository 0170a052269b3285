using System;

namespace DesktopWebUiV2
{
    /// <summary>
    /// An error that asks the user a question; the caller shows it and runs OnYes or OnNo.
    /// </summary>
    public class YesNoException : Exception
    {
        private readonly Action Yes;
        private readonly Action No;

        public YesNoException(string message, Action onYes, Action onNo) : base(message)
        {
            Yes = onYes;
            No = onNo;
        }

        public void OnYes()
        {
            Yes?.Invoke();
        }

        public void OnNo()
        {
            No?.Invoke();
        }
    }
}
