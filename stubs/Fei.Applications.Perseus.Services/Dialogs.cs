// Stand-in for Perseus (host application): the dialogs. They show nothing. Not the real Perseus.
using System;
using System.Collections.Generic;
using Maps.Plugins.Interfaces.Services.DialogFactoryService;
using Maps.Plugins.Interfaces.Services.DialogFactoryService.Dialogs.MessageDialog;
using Maps.Plugins.Interfaces.Services.DialogService;

namespace Fei.Applications.Perseus.Services
{
    /// <summary>
    /// A message box; the dialog service fills in what the user answered.
    /// </summary>
    public class MessageBoxDialog : IMessageBoxDialog
    {
        public MessageBoxDialog(string title, string message)
        {
            Title = title;
            Message = message;
        }

        public string Title { get; }
        public string Message { get; }
        public bool IsNotAgainVisible { get; set; }
        public bool IsNotAgainChecked { get; set; }
        public Result Result { get; set; }
    }

    public class MessageBoxDialogFactory : IDialogFactoryService
    {
        public IMessageBoxDialog CreateSimpleMessageBoxDialog(string title, string message, ButtonPreset buttons, DialogIcon icon)
        {
            return new MessageBoxDialog(title, message);
        }
    }

    /// <summary>
    /// Shows nothing: records each dialog and answers what it was told the user answers.
    /// </summary>
    public class ScriptedDialogService : IDialogService
    {
        public Result Answer { get; set; }

        public bool AnswerDoNotAskAgain { get; set; }

        public List<IMessageBoxDialog> ShownDialogs { get; } = new List<IMessageBoxDialog>();

        public List<WaitingDialog> WaitingDialogs { get; } = new List<WaitingDialog>();

        public void ShowCustomDialog(IMessageBoxDialog dialog)
        {
            ShownDialogs.Add(dialog);
            var messageBox = (MessageBoxDialog)dialog;
            messageBox.Result = Answer;
            if (messageBox.IsNotAgainVisible)
            {
                messageBox.IsNotAgainChecked = AnswerDoNotAskAgain;
            }
        }

        public IDisposable ShowWaitingDialog(string title, string message)
        {
            var waitingDialog = new WaitingDialog(title);
            lock (WaitingDialogs)
            {
                WaitingDialogs.Add(waitingDialog);
            }
            return waitingDialog;
        }
    }

    /// <summary>
    /// A waiting dialog that was shown; disposing it closes it.
    /// </summary>
    public class WaitingDialog : IDisposable
    {
        public WaitingDialog(string title)
        {
            Title = title;
        }

        public string Title { get; }

        public bool IsClosed { get; private set; }

        public void Dispose()
        {
            IsClosed = true;
        }
    }
}
