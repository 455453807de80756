using Maps.Plugins.Interfaces.Services.DialogFactoryService.Dialogs.MessageDialog;

namespace Maps.Plugins.Interfaces.Services.DialogFactoryService
{
    /// <summary>
    ///     Creates dialogs, to be shown with the dialog service.
    /// </summary>
    public interface IDialogFactoryService
    {
        IMessageBoxDialog CreateSimpleMessageBoxDialog(string title, string message, ButtonPreset buttons, DialogIcon icon);
    }
}
