/*
 * Each Set*Button call shows its button and records its action in a dictionary keyed by that
 * button; Show colours the title and makes the view visible. A click takes the clicked button's
 * action, clears all recorded actions and hides the alert before running it, so the action can set
 * up and show a new alert without having it undone. Hiding also resets IsCancelable, so it must be
 * set again for each showing.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuariTor.Views
{
    /// <summary>
    /// An alert drawn over its page, with up to three buttons. A button hides the alert, then runs
    /// its action; a cancelable alert also hides when its background is tapped.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AlertView : ContentView
    {
        public enum Type
        {
            Error,
            Info,
            Success
        }

        private readonly Dictionary<Button, Action> _actions = new Dictionary<Button, Action>();

        public string Title { get { return _title.Text; } set { _title.Text = value; } }
        public string Description { get { return _description.Text; } set { _description.Text = value; } }
        public bool IsCancelable { get; set; }
        public bool IsShown => IsVisible;

        public AlertView()
        {
            InitializeComponent();
        }

        public void SetPositiveButton(string text, Action action) => SetButton(_positiveButton, text, action);
        public void SetNegativeButton(string text, Action action) => SetButton(_negativeButton, text, action);
        public void SetNeutralButton(string text, Action action) => SetButton(_neutralButton, text, action);

        public void Show(Type type)
        {
            // Error titles use WarningColor, while Info and Success use darkTextColor; both keys
            // must exist in the application resources or the lookup throws.
            _title.TextColor = type == Type.Error ? (Color)Application.Current.Resources["WarningColor"] : (Color)Application.Current.Resources["darkTextColor"];
            IsVisible = true;
        }

        private void SetButton(Button button, string text, Action action)
        {
            button.Text = text;
            button.IsVisible = true;
            // Setting a button again replaces its earlier action.
            _actions[button] = action;
        }

        private void Hide()
        {
            IsVisible = false;
            IsCancelable = false;
            _positiveButton.IsVisible = _negativeButton.IsVisible = _neutralButton.IsVisible = false;
        }

        private void OnButtonClicked(object sender, EventArgs e)
        {
            var action = _actions[(Button)sender];
            _actions.Clear();
            Hide();
            // A null action just closes the alert.
            action?.Invoke();
        }

        private void OnBackgroundTapped(object sender, EventArgs e)
        {
            if (IsCancelable)
                Hide();
        }
    }
}
