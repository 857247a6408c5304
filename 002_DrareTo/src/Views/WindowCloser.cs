using System;
using System.ComponentModel;
using System.Windows;

namespace DrareTo.Views
{
    /// <summary>
    /// Closes a wizard window when its view model (an IUserWindow) sets CloseTrigger. The close
    /// runs at once, also when the view model is set from a worker thread, so the window is gone
    /// before SignupController queues the next one.
    /// </summary>
    public static class WindowCloser
    {
        public static void Attach(Window window)
        {
            window.DataContextChanged += (sender, e) =>
            {
                var viewModel = e.NewValue as INotifyPropertyChanged;
                if (!(viewModel is IUserWindow))
                    return;
                PropertyChangedEventHandler handler = (s, args) =>
                {
                    if (args.PropertyName == "CloseTrigger" && ((IUserWindow)s).CloseTrigger)
                        window.Dispatcher.Invoke(new Action(window.Close));
                };
                viewModel.PropertyChanged += handler;
                window.Closed += (s, args) => viewModel.PropertyChanged -= handler;
            };
        }
    }
}
