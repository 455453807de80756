namespace Maps.Plugins.Interfaces.Services.DialogFactoryService.Dialogs.MessageDialog
{
    /// <summary>
    ///     The buttons of a message box.
    /// </summary>
    public enum ButtonPreset
    {
        YesNo
    }

    /// <summary>
    ///     The icon of a message box.
    /// </summary>
    public enum DialogIcon
    {
        Warning
    }

    /// <summary>
    ///     The button the user chose.
    /// </summary>
    public enum Result
    {
        None,
        Yes,
        No
    }

    /// <summary>
    ///     A message box with an optional "do not ask again" check box.
    /// </summary>
    public interface IMessageBoxDialog
    {
        bool IsNotAgainVisible { get; set; }

        bool IsNotAgainChecked { get; }

        /// <summary>The user's answer, once the dialog has been shown.</summary>
        Result Result { get; }
    }
}
