// Stand-in for the third-party WPF dialog library WPFCustomMessageBox, which no registry serves.
// It shows WPF's own MessageBox with the matching buttons; the custom button captions are not
// shown, the result tells which button was pressed as MessageBox's result does.
using System.Windows;

namespace WPFCustomMessageBox
{
    public static class CustomMessageBox
    {
        public static MessageBoxResult ShowOK(string messageBoxText, string caption, string okButtonText, MessageBoxImage icon)
        {
            return MessageBox.Show(messageBoxText, caption, MessageBoxButton.OK, icon);
        }

        public static MessageBoxResult ShowOKCancel(string messageBoxText, string caption, string okButtonText, string cancelButtonText, MessageBoxImage icon)
        {
            return MessageBox.Show(messageBoxText, caption, MessageBoxButton.OKCancel, icon);
        }

        public static MessageBoxResult ShowYesNoCancel(string messageBoxText, string caption, string yesButtonText, string noButtonText, string cancelButtonText, MessageBoxImage icon)
        {
            return MessageBox.Show(messageBoxText, caption, MessageBoxButton.YesNoCancel, icon);
        }
    }
}
