/*
 * Declares asynchronous get, save and removal of one current contact model. Removal takes no
 * argument and completes with the Rx Unit value.
 */
using BelsaDex.Contact;
using System.Reactive;
using System.Reactive.Threading.Tasks;
using System.Threading.Tasks;

namespace QuariTor.Repositories
{
    public interface IUserRepository
    {
        #region Public Methods

        Task<ContactModel> GetUser();
        Task SaveUser(ContactModel user);
        Task<Unit> RemoveCurrentUser();

        #endregion
    }
}
