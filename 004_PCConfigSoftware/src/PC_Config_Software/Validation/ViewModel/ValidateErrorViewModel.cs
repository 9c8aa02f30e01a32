/*
 * Represents one validation error for display, with an optional fix action and a command that runs
 * that fix. The fix is stored once through the `FixToApply` setter, which tells bindings to
 * re-read `HasFix` and `ApplyFix`. Running the command invokes the fix. If the fix throws, the
 * error is logged and a notification is broadcast on the default messenger. The fix is then
 * cleared in either case, so the command disables itself after one run.
 */
using System;
using System.Windows.Input;
using Core;
using FrescoUI.Utility;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Messaging;
using NLog;

namespace PC_Config_Software.Validation.ViewModel
{
    public class ValidateErrorViewModel : ViewModelBase
    {
        #region Fields and Properties
        public const string EventValidateErrorDalriRioDuplicateSerialNumber = "Event_ValidateError_DalriRioDuplicateSerialNumber";
        
        public ValidationErrorType ErrorType { get; }
        public ValidationErrorSeverity ErrorSeverity { get; }
        public string ObjectName { get; }
        public string ErrorMessage { get; }
        
        private Action _fixToApply;
        private Action FixToApply
        {
            get => _fixToApply;
            set
            {
                // The equality check skips notifications when nothing changed. Raising `ApplyFix`
                // makes bindings fetch a fresh command whose can-execute re-reads `HasFix`.
                if (Equals(_fixToApply, value)) return;
                _fixToApply = value;
                RaisePropertyChanged(nameof(HasFix));
                RaisePropertyChanged(nameof(ApplyFix));
                RaisePropertyChanged(nameof(FixToApply));
            }
        }
        #endregion
        
        #region Construvtors
        
        /// <param name="errorType">Which type of item does the fix apply to, (e.g. Error, Bench, NLite)</param>
        /// <param name="objectName">The name of the Error, Bench, NLite</param>
        /// <param name="errorMessage">The error message that has a problem.</param>
        public ValidateErrorViewModel(ValidationErrorType errorType, ValidationErrorSeverity errorSeverity, string objectName,
            string errorMessage,
            Action fix = null)
        {
            ErrorType = errorType;
            ErrorSeverity = errorSeverity;
            ObjectName = objectName;
            ErrorMessage = errorMessage;

            // Assigning through the setter means a null fix leaves `HasFix` false and the command
            // disabled from the start.
            FixToApply = fix;
        }
        #endregion
        
        public string ErrorTypeString => EnumUtils.GetDescription(ErrorType);
     
        public bool HasFix => FixToApply != null;

        /// <summary>
        /// A new `DelegateCommand` is built on every read. Its can-execute predicate is `HasFix`,
        /// so it is enabled only while a fix is still stored.
        /// </summary>
        public ICommand ApplyFix => new DelegateCommand(_ =>
        {
            try
            {
                FixToApply?.Invoke();
            }
            catch (Exception ex)
            {
                Log.Warn(ex, $"Unable to apply fix {FixToApply}");
                // The failure is not rethrown. It is sent as a `NotificationMessage` that includes
                // the error text, so callers such as a loop over many errors carry on.
                Messenger.Default.Send(new NotificationMessage($"An unexpected error occurred while applying the fix for {ErrorMessage}: {ex.Message}"));
            }
            finally
            {
                // The fix is cleared whether it succeeded or threw. The property notifications
                // then disable the command, so a second execute invokes nothing.
                FixToApply = null;
            }
        }, _ => HasFix);

        private static Logger Log { get; } = LogManager.GetCurrentClassLogger();
    }
}
