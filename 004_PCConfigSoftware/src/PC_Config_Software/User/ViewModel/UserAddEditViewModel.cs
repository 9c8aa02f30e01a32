/*
 * Holds the editable name, password, confirmation and access level for one UserModel, and
 * validates them against the shared UserCollection. The constructor copies the model's values in
 * through ResetProperties; nothing in this class writes them back to the model. Validate rebuilds
 * every error from scratch, then raises ErrorsChanged for each edited property. Bindings then read
 * the messages back through GetErrors.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using FrescoUI.Utility;
using GalaSoft.MvvmLight;
using PC_Config_Software.User.Model;
using PC_Config_Software.Utility;
using PC_Config_Software.Validation;
using PC_Config_Software.Validation.ViewModel;

namespace PC_Config_Software.User.ViewModel
{
    public class UserAddEditViewModel : ViewModelBase, INotifyDataErrorInfo, IReadOnlyUser
    {
        public bool AllowPlaintextPasswordEntry
        {
            // The value lives in the application-wide Settings.Default, so changing it here
            // affects every instance.
            get { return Properties.Settings.Default.AllowPlaintextPasswordEntry; }
            set
            {
                if (AllowPlaintextPasswordEntry == value)
                {
                    return;
                }
                Properties.Settings.Default.AllowPlaintextPasswordEntry = value;
                // The ValidateCommand getter builds a new DelegateCommand each time, so raising
                // this change makes bindings fetch a new command.
                RaisePropertyChanged("ValidateCommand");
                RaisePropertyChanged("AllowPlaintextPasswordEntry");
            }
        }

        public FrescoFileUtilities.FirmwareUserAccess Access
        {
            get { return _access; }
            set
            {
                if (_access == value)
                {
                    return;
                }
                _access = value;
                RaisePropertyChanged("Access");
            }
        }

        public string Name
        {
            get { return _name; }
            set
            {
                if (string.Equals(_name, value, StringComparison.Ordinal))
                {
                    return;
                }
                _name = value;
                RaisePropertyChanged("Name");
            }
        }

        public UserModel UserModel { get; }

        public string Password
        {
            get { return _password; }
            set
            {
                if (string.Equals(_password, value, StringComparison.Ordinal))
                {
                    return;
                }
                _password = value;
                RaisePropertyChanged("ValidateCommand");
                RaisePropertyChanged("Password");
            }
        }

        public string PasswordConfirmation
        {
            get { return _passwordConfirmation; }
            set
            {
                if (string.Equals(_passwordConfirmation, value, StringComparison.Ordinal))
                {
                    return;
                }
                _passwordConfirmation = value;
                RaisePropertyChanged("ValidateCommand");
                RaisePropertyChanged("PasswordConfirmation");
            }
        }

        public UserCollection Users { get; }

        /// <summary>
        /// Each read returns a new command instance, and executing it runs Validate on this view
        /// model.
        /// </summary>
        public ICommand ValidateCommand => new DelegateCommand(delegate
        {
            Validate();
        });

        private FrescoFileUtilities.FirmwareUserAccess _access = FrescoFileUtilities.FirmwareUserAccess.Operate;

        /// <summary>
        /// Files each error under the property its message belongs to. An error type missing from
        /// this map would throw KeyNotFoundException inside Validate.
        /// </summary>
        private static readonly Dictionary<ValidationErrorType, string> ErrorTypeToPropertyMap = new Dictionary
            <ValidationErrorType, string>
        {
            {
                ValidationErrorType.UserModelAccessLevel,
                nameof(Access)
            },
            {
                ValidationErrorType.UserModelName,
                nameof(Name)
            },
            {
                ValidationErrorType.UserModelPassword,
                nameof(Password)
            },
            {
                ValidationErrorType.UserModelPasswordConfirmation,
                nameof(PasswordConfirmation)
            }
        };

        private string _name;

        /// <summary>
        /// NameValueCollection keeps several messages under one property name, and GetValues
        /// returns all of them.
        /// </summary>
        private NameValueCollection _validationErrors = new NameValueCollection();

        private string _password;
        private string _passwordConfirmation;

        public UserAddEditViewModel(UserModel model, UserCollection users)
        {
            UserModel = model;
            Users = users;
            ResetProperties();
        }

        public void ResetProperties()
        {
            Name = UserModel.Name;
            // Both fields start with the stored password, so the confirmation check passes until
            // the user edits one of them.
            PasswordConfirmation = Password = UserModel.Password;
            Access = UserModel.Access;
        }

        public void Validate()
        {
            // A new collection replaces the old one, so errors from an earlier run do not linger.
            _validationErrors = new NameValueCollection();

            // Errors from all four checks are flattened and added in order. The last check skips
            // this view model's own UserModel by reference, so editing a user never clashes with
            // itself. Names are compared ignoring case, so "Admin" clashes with "admin". Each
            // other user with that name adds one error.
            new System.Func<UserAddEditViewModel, IEnumerable<ValidateErrorViewModel>>[]
            {
                ValidateUsers.ValidateAccessLevel,
                ValidateUsers.ValidateUserNameLength,
                ValidateUsers.ValidatePasswordLength,
                s => Users.Collection.Where(x => (!ReferenceEquals(x, s.UserModel)) &&
                                                 StringComparer.InvariantCultureIgnoreCase.Equals(x.Name, s.Name))
                    .Select(u => new ValidateErrorViewModel(ValidationErrorType.UserModelName,
                                                            ValidationErrorSeverity.Critical,
                                                            u.Name,
                                                            "A different user already exists with this name.",
                                                            null))
            }.SelectMany(fn => fn.Invoke(this)).Iter(errorModel => _validationErrors.Add(ErrorTypeToPropertyMap[errorModel.ErrorType], errorModel.ErrorMessage));

            // The confirmation is compared only when plaintext entry is off, and the comparison is
            // exact and case-sensitive.
            if (!AllowPlaintextPasswordEntry && Password != PasswordConfirmation)
            {
                _validationErrors.Add(nameof(PasswordConfirmation), "Password and confirmation do not match.");
            }

            // All four notices are raised even for properties with no errors, so bindings that had
            // errors before see them cleared.
            RaiseErrorsChanged(nameof(Access));
            RaiseErrorsChanged(nameof(Name));
            RaiseErrorsChanged(nameof(Password));
            RaiseErrorsChanged(nameof(PasswordConfirmation));
        }

        #region INotifyDataErrorInfo Implementation

        public event EventHandler<DataErrorsChangedEventArgs> ErrorsChanged;

        private void RaiseErrorsChanged(string propertyName)
        {
            ErrorsChanged?.Invoke(this, new DataErrorsChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Counts the properties that have at least one error, not the number of messages.
        /// </summary>
        public bool HasErrors => _validationErrors.Count > 0;

        public IEnumerable GetErrors(string propertyName)
        {
            // Returns null for a property that has no errors.
            return _validationErrors.GetValues(propertyName);
        }

        #endregion
    }
}
