using System;
using Maps.Plugins.Interfaces.Services.DialogFactoryService.Dialogs.MessageDialog;

namespace Maps.Plugins.Interfaces.Services.DialogService
{
    /// <summary>
    ///     Shows dialogs to the user.
    /// </summary>
    public interface IDialogService
    {
        /// <summary>Shows a waiting dialog until the returned object is disposed.</summary>
        IDisposable ShowWaitingDialog(string title, string message);

        void ShowCustomDialog(IMessageBoxDialog dialog);
    }
}
