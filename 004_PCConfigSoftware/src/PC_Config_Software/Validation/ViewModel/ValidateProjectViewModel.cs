/*
 * Shows a project's validation errors with an optional message. It lets the user re-run
 * `ValidationModule.Validate` on the same `SystemDataModel`, which replaces the whole error list.
 * It also offers one command that triggers every error's own fix command in turn.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using GalaSoft.MvvmLight;
using LanguageExt;
using PC_Config_Software.App;
using FrescoUI.Utility;

namespace PC_Config_Software.Validation.ViewModel
{
    public class ValidateProjectViewModel : ViewModelBase
    {
        private Seq<ValidateErrorViewModel> _errors;

        private SystemDataModel SystemData { get; }
        public Seq<ValidateErrorViewModel> Errors
        {
            get => _errors;
            private set
            {
                // Raising `ApplyAllFixesCommand` makes bindings fetch a fresh command whose
                // can-execute checks the new list for any error with a fix.
                if (Equals(_errors, value)) return;
                _errors = value;
                RaisePropertyChanged(nameof(ApplyAllFixesCommand));
                RaisePropertyChanged(nameof(Errors));
            }
        }

        public string Message { get; }

        public ValidateProjectViewModel(SystemDataModel systemData, IEnumerable<ValidateErrorViewModel> errors, string messageText = null)
        {
            SystemData = systemData;
            Errors = errors.ToSeq();
            Message = messageText;
        }

        /// <summary>
        /// Recheck the system project for errors
        /// </summary>
        public ICommand RecheckCommand => new DelegateCommand(ProcessRecheck);

        private void ProcessRecheck(object obj)
        {
            // Rechecking builds new error view models, so fixes still pending on the previous list
            // are dropped with it.
            Errors = ValidationModule.Validate(SystemData).ToSeq();
        }

        /// <summary>
        /// Applies all fixes for all errors listed
        /// </summary>
        public ICommand ApplyAllFixesCommand => new DelegateCommand(_ =>
        {
            // Each error's command is executed without checking `HasFix`. For errors without a fix
            // the null-conditional invoke does nothing, and exceptions are caught per error, so
            // one failure does not stop the loop.
            foreach (var validateErrorViewModel in Errors)
            {
                validateErrorViewModel.ApplyFix.Execute(null);
            }
        }, _ => Errors.Any(x => x.HasFix));
    }
}
