/*
 * Backs a reusable alert popup with positive, negative and neutral buttons. A caller sets the
 * texts, the visibility flags and an Action per button, and each button's command runs its action
 * and then ClosePopup. ResetVariables hides all three buttons and clears the actions but leaves
 * the texts, so one instance can be set up again for the next alert.
 */
using System;
using Xamarin.Forms;

namespace QuariTor.ViewModels
{
    public class AlertViewPopupViewModel : BaseViewModel
    {
        /// <summary>
        /// Set by the view to dismiss the popup; called after every button's action.
        /// </summary>
        public Action ClosePopup { get; set; }

        public Command PositiveButtonCommand { get; }
        public Command NegativeButtonCommand { get; }
        public Command NeutralButtonCommand { get; }

        public AlertViewPopupViewModel()
        {
            PositiveButtonCommand = new Command(PositiveClicked);
            NegativeButtonCommand = new Command(NegativeClicked);
            NeutralButtonCommand = new Command(NeutralClicked);
        }

        private void NeutralClicked()
        {
            CloseWithAction(NeutralAction);
        }

        /// <summary>
        /// Runs the chosen action before closing the popup. A null action or a null ClosePopup is
        /// skipped, so a button without an action only closes the popup.
        /// </summary>
        private void CloseWithAction(Action actionToRun)
        {
            actionToRun?.Invoke();
            ClosePopup?.Invoke();
        }

        private void NegativeClicked()
        {
            CloseWithAction(NegativeAction);
        }

        private void PositiveClicked()
        {
            CloseWithAction(PositiveAction);
        }

        string headingText;
        public string HeadingText
        {
            get => headingText;
            set { headingText = value; OnPropertyChanged(nameof(HeadingText)); }
        }
        string _contentText;
        public string ContentText
        {
            get => _contentText;
            set { _contentText = value; OnPropertyChanged(nameof(ContentText)); }
        }
        string _positiveButtonText;
        public string PositiveButtonText
        {
            get => _positiveButtonText;
            set { _positiveButtonText = value; OnPropertyChanged(nameof(PositiveButtonText)); }
        }
        string _negativeButtonText;
        public string NegativeButtonText
        {
            get => _negativeButtonText;
            set { _negativeButtonText = value; OnPropertyChanged(nameof(NegativeButtonText)); }
        }
        string _neutralButtonText;
        public string NeutralButtonText
        {
            get => _neutralButtonText;
            set { _neutralButtonText = value; OnPropertyChanged(nameof(NeutralButtonText)); }
        }
        bool _isNeutralButtonVisible;
        public bool IsNeutralButtonVisible
        {
            get => _isNeutralButtonVisible;
            set { _isNeutralButtonVisible = value; OnPropertyChanged(nameof(IsNeutralButtonVisible)); }
        }
        bool _isPositiveButtonVisible;
        public bool IsPositiveButtonVisible
        {
            get => _isPositiveButtonVisible;
            set { _isPositiveButtonVisible = value; OnPropertyChanged(nameof(IsPositiveButtonVisible)); }
        }
        bool _isNegativeButtonVisible;
        public bool IsNegativeButtonVisible
        {
            get => _isNegativeButtonVisible;
            set { _isNegativeButtonVisible = value; OnPropertyChanged(nameof(IsNegativeButtonVisible)); }
        }
        public Action NeutralAction { get; set; }
        public Action PositiveAction { get; set; }
        public Action NegativeAction { get; set; }

        /// <summary>
        /// Clearing the actions keeps a handler from the previous alert from running when a button
        /// of the next alert is pressed; heading, content and button texts keep their old values
        /// until set again.
        /// </summary>
        public void ResetVariables()
        {
            IsNegativeButtonVisible = false;
            IsPositiveButtonVisible = false;
            IsNeutralButtonVisible = false;
            NegativeAction = null;
            PositiveAction = null;
            NeutralAction = null;
        }
    }
}
