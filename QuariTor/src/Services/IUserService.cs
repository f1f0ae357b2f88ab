/*
 * Declares asynchronous get, set and remove operations for a single ContactModel user.
 */
using Newtonsoft.Json;
using BelsaDex.Contact;
using System.Threading.Tasks;

namespace QuariTor.Services
{    
    public interface IUserService
    {
        Task<ContactModel> GetUser();

        Task SetUser(ContactModel user);

        /// <summary>
        /// Returns Rx's valueless Unit rather than a plain Task.
        /// </summary>
        Task<System.Reactive.Unit> RemoveUser();       
    }
}
