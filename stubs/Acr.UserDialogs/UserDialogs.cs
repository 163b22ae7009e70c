// Stand-in for Acr.UserDialogs (not served by the registry). A shown dialog is held as pending
// until the device's user answers it; the loading text is held while loading is shown.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Acr.UserDialogs
{
    public enum MaskType
    {
        None,
        Clear,
        Black,
        Gradient
    }

    public class ConfirmConfig
    {
        public string Title { get; set; }
        public string Message { get; set; }
        public string OkText { get; set; } = "Ok";
        public string CancelText { get; set; } = "Cancel";
        public Action<bool> OnAction { get; set; }

        public ConfirmConfig UseYesNo()
        {
            OkText = "Yes";
            CancelText = "No";
            return this;
        }

        public ConfirmConfig SetTitle(string title)
        {
            Title = title;
            return this;
        }
    }

    /// <summary>A dialog on screen, waiting for the user's answer.</summary>
    public class PendingDialog : IDisposable
    {
        internal Action<bool> OnAnswer;
        public string Title { get; internal set; }
        public string Message { get; internal set; }
        public string OkText { get; internal set; }
        public string CancelText { get; internal set; }

        /// <summary>The user's answer: closes the dialog and hands the answer on.</summary>
        public void Answer(bool ok)
        {
            Dispose();
            OnAnswer?.Invoke(ok);
        }

        public void Dispose()
        {
            lock (UserDialogs.pending) UserDialogs.pending.Remove(this);
        }
    }

    public class UserDialogs
    {
        internal static readonly List<PendingDialog> pending = new List<PendingDialog>();

        public static UserDialogs Instance { get; } = new UserDialogs();

        /// <summary>The dialogs on screen, oldest first.</summary>
        public static IReadOnlyList<PendingDialog> Pending
        {
            get { lock (pending) return pending.ToList(); }
        }

        /// <summary>The loading text while loading is shown, else null.</summary>
        public static string Loading { get; private set; }

        public static void Init(object activity)
        {
        }

        public IDisposable Alert(string message, string title = null, string okText = null)
        {
            return Show(new PendingDialog { Title = title, Message = message, OkText = okText ?? "Ok" });
        }

        public IDisposable Confirm(ConfirmConfig config)
        {
            return Show(new PendingDialog
            {
                Title = config.Title,
                Message = config.Message,
                OkText = config.OkText,
                CancelText = config.CancelText,
                OnAnswer = config.OnAction
            });
        }

        public void ShowLoading(string title = null, MaskType? maskType = null)
        {
            Loading = title ?? "";
        }

        public void HideLoading()
        {
            Loading = null;
        }

        static PendingDialog Show(PendingDialog dialog)
        {
            lock (pending) pending.Add(dialog);
            return dialog;
        }
    }
}
