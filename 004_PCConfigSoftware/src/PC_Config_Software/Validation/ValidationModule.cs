using System.Collections.Generic;
using System.Linq;
using PC_Config_Software.App;
using PC_Config_Software.Validation.View;
using PC_Config_Software.Validation.ViewModel;

namespace PC_Config_Software.Validation
{
    /// <summary>Runs every project check, and lets the user see and fix what they found.</summary>
    public static class ValidationModule
    {
        public static IEnumerable<ValidateErrorViewModel> Validate(SystemDataModel systemData)
        {
            return ValidateAdr.Check(systemData)
                .Concat(ValidateDalriRioDeviceID.Check(systemData))
                .Concat(ValidateUsers.Check(systemData))
                .ToList();
        }

        /// <summary>
        /// True when there is nothing to show; otherwise the error list's answer: true to go on,
        /// false (or null) to stop.
        /// </summary>
        public static bool? Display(SystemDataModel systemData, IEnumerable<ValidateErrorViewModel> errors, string message)
        {
            var list = errors.ToList();
            return list.Count == 0 ? true : ShowErrorView(new ValidateProjectViewModel(systemData, list, message));
        }

        private static bool? ShowErrorView(ValidateProjectViewModel viewModel)
        {
            return new ValidationErrorView { DataContext = viewModel }.ShowDialog();
        }
    }
}
