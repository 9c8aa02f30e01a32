/*
 * Validates the user accounts held by each ZENROTROController in the hardware tree. Each
 * controller's user collection goes through three checks in a fixed order. First, if any non-admin
 * user exists, an admin must also exist. Then no password may be blank. Last, names must be
 * unique, ignoring case. Every error is critical, and only the duplicate-name errors carry a fix,
 * which deletes the duplicate user. The access-level and name-length checks take a single user and
 * are public.
 */
using System.Collections.Generic;
using System.Linq;
using PC_Config_Software.App;
using PC_Config_Software.Frescos;
using PC_Config_Software.HardwareTree;
using PC_Config_Software.User.Model;
using PC_Config_Software.Utility;
using static PC_Config_Software.Utility.Constants;
using static PC_Config_Software.Utility.FrescoFileUtilities;
using PC_Config_Software.Validation.ViewModel;

namespace PC_Config_Software.Validation
{
    public static class ValidateUsers
    {
        public static IEnumerable<ValidateErrorViewModel> Check(SystemDataModel systemData)
        {
            // The controller's DataObject is cast to FrescoModel; a controller node holding any
            // other type makes the cast throw.
            return systemData.HardwareNodes.Collection
                .Descendants()
                .Filter(node => node.DataObject.HardwareType == HardwareNodeType.ZENROTROController)
                .Select(node => ((FrescoModel)node.DataObject).UserAccounts)
                .SelectMany(userCollection=> Check(userCollection));
        }

        public static IEnumerable<ValidateErrorViewModel> Check(UserCollection userCollection)
        {
            // Results come out grouped by check in array order, so the admin error, if any, comes
            // before the password and name errors.
            return
                new System.Func<UserCollection, IEnumerable<ValidateErrorViewModel>>[]{
                    ValidateAdminExistsIfUsersExist,
                    ValidatePasswords,
                    ValidateUserNamesAreUnique
                }
                .SelectMany(fn => fn(userCollection))
                .ToSeq();
        }

        private static IEnumerable<ValidateErrorViewModel> ValidatePasswords(UserCollection userCollection)
        {
            return userCollection.Collection
                        .SelectMany(ValidatePasswordLength);
        }

        private static IEnumerable<ValidateErrorViewModel> ValidateAdminExistsIfUsersExist(UserCollection userCollection)
        {
            // Despite its name, anyUsersExist is true only when a non-admin user exists. An empty
            // collection, or one holding only admins, gives no error; one Operate user and no
            // admin gives one error.
            var anyUsersExist = userCollection.Collection
                .Any(user => user.Access != FrescoFileUtilities.FirmwareUserAccess.Admin);
            var adminExists = userCollection
                .Collection.Any(user => user.Access == FrescoFileUtilities.FirmwareUserAccess.Admin);

            if (anyUsersExist && !adminExists)
            {
                yield return new ValidateErrorViewModel(
                    ValidationErrorType.UserModelAccessLevel,
                    ValidationErrorSeverity.Critical,
                    string.Empty,
                    "An Admin user must be created.");
            }
        }

        public static IEnumerable<ValidateErrorViewModel> ValidateAccessLevel(IReadOnlyUser userModel)
        {
            // Any access value other than Operate, Configure or Admin yields one critical error.
            if (userModel.Access.NotIn(new[]
            {
                FrescoFileUtilities.FirmwareUserAccess.Operate,
                FrescoFileUtilities.FirmwareUserAccess.Configure,
                FrescoFileUtilities.FirmwareUserAccess.Admin
            }))
                yield return new ValidateErrorViewModel(
                    ValidationErrorType.UserModelAccessLevel,
                    ValidationErrorSeverity.Critical,
                    userModel.Name,
                    "Access Level must be set.");
        }

        public static IEnumerable<ValidateErrorViewModel> ValidatePasswordLength(IReadOnlyUser readOnlyUser)
        {
            // Null and empty passwords fail; a password made only of spaces passes.
            if (string.IsNullOrEmpty(readOnlyUser.Password))
                yield return new ValidateErrorViewModel(
                    ValidationErrorType.UserModelPassword,
                    ValidationErrorSeverity.Critical,
                    readOnlyUser.Name,
                    "Password cannot be blank.");
        }

        public static IEnumerable<ValidateErrorViewModel> ValidateUserNameLength(IReadOnlyUser readOnlyUser)
        {
            // The same rule applies to names; the reported source is the blank name itself, so the
            // error shows no name.
            if (string.IsNullOrEmpty(readOnlyUser.Name))
                yield return new ValidateErrorViewModel(
                    ValidationErrorType.UserModelName,
                    ValidationErrorSeverity.Critical,
                    readOnlyUser.Name,
                    "User name cannot be blank.");
        }

        /// <summary>
        /// Ordering by a bool in descending order puts admins first, and OrderByDescending is
        /// stable, so list order holds among equals; if a group holds two admins, the second admin
        /// is the one reported.
        /// </summary>
        public static IEnumerable<ValidateErrorViewModel> ValidateUserNamesAreUnique(UserCollection userCollection)
        {
            var userList = userCollection.Collection;
            // Names are compared ignoring case with invariant culture, so "Admin" and "admin"
            // collide; every user of a colliding group but one (an admin if the group has one,
            // else the first) is reported, and each fix deletes only that one user.
            return userList
                .GroupBy(user => user.Name, System.StringComparer.InvariantCultureIgnoreCase)
                .Where(group => group.Count() > 1)
                .SelectMany(userGroup => userGroup.OrderByDescending(u => u.Access == FrescoFileUtilities.FirmwareUserAccess.Admin).Skip(1)
                    .Select(u =>
                        new ValidateErrorViewModel(ValidationErrorType.UserModelName,
                            ValidationErrorSeverity.Critical, u.Name,
                            "A different user already exists with this name. User names must be unique.",
                            () => userCollection.Delete(u))));
        }
    }
}
