/*
 * Shows a modal prompt that a history file no longer exists, with delete and cancel buttons
 * labelled from the application's language resources, and returns the dialog result.
 */
using Teleprompter.Models.ViewModels;

using System;
using System.Collections.Generic;

namespace Teleprompter.View.Commons
{
    internal static class DialogFactory
    {
        public static bool? OpenRemoveHostoryItemByFileNotExistDialog(FileItem item, Action<FileItem> onDelete, Action onClose = null)
        {
            string hintMainText = TeleprompterView.App.LanguageResources["FileNotExist"]?.ToString();
            string delete = TeleprompterView.App.LanguageResources["Delete"]?.ToString();
            string cancel = TeleprompterView.App.LanguageResources["Cancel"]?.ToString();

            // Each button label is a key, and its action runs when chosen: delete hands the item
            // to the caller's callback, cancel runs the optional close callback.
            var actions = new Dictionary<string, Action<object>>()
            {
                { delete, o => { onDelete(item); } },
                { cancel, o => { onClose?.Invoke(); } }
            };

            CommonDialog dialog = new CommonDialog("", hintMainText, actions);
            return dialog.ShowDialog();
        }
    }
}
