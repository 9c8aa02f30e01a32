/*
 * Keeps a list of per-user view models in step with a UserCollection and marks the MainDocument
 * dirty when a user is added, changed or removed. The constructor wraps each existing model in a
 * UserAddEditViewModel. AddNewUser and RemoveUser change both the observable list and the
 * collection, while UpdateUser copies an edited Name, Password and Access onto the wrapped model.
 */
using System.Collections.ObjectModel;
using System.Linq;
using GalaSoft.MvvmLight;
using PC_Config_Software.Utility;
using PC_Config_Software.App;
using PC_Config_Software.User.Model;
using PC_Config_Software.User.ViewModel;

namespace PC_Config_Software.User.ViewModel
{
    public class UsersViewModel : ViewModelBase
    {
        public UsersViewModel(UserCollection userCollection,
            MainDocumentClass mainDocument)
        {
            UserCollection = userCollection;
            MainDocument = mainDocument;

            // The ObservableCollection copies the sequence once, so models added to userCollection
            // elsewhere do not appear here.
            UserViewModels = new ObservableCollection<UserAddEditViewModel>(userCollection.Collection.Select(
                userModel => new UserAddEditViewModel(userModel, userCollection)));
        }

        public UserCollection UserCollection { get; }
        public MainDocumentClass MainDocument { get; }

        public ObservableCollection<UserAddEditViewModel> UserViewModels { get; }

        private void MarkDirty()
        {
            MainDocument.Dirty = true;
        }

        public UserAddEditViewModel AddNewUser(UserAddEditViewModel userViewModel)
        {
            UserViewModels.Add(userViewModel);
            UserCollection.Add(userViewModel.UserModel, true);
            MarkDirty();
            return userViewModel;
        }

        public void UpdateUser(UserAddEditViewModel userViewModel)
        {
            var model = userViewModel.UserModel;
            // Only fields that differ are copied, and Dirty is set only if at least one did, so
            // saving an unchanged user leaves the document state as it was.
            var dirty = false;
            
            if (userViewModel.Name != model.Name)
            {
                model.Name = userViewModel.Name;
                dirty = true;
            }

            if (userViewModel.Password != model.Password) {
                model.Password = userViewModel.Password;
                dirty = true;
            }

            if (userViewModel.Access != model.Access) {
                model.Access = userViewModel.Access;
                dirty = true;
            }

            if (dirty) MarkDirty();
        }

        public void RemoveUser(UserAddEditViewModel userViewModel)
        {
            UserViewModels.Remove(userViewModel);
            UserCollection.Delete(userViewModel.UserModel);
            MarkDirty();
        }
    }
}
