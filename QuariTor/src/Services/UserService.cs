/*
 * Passes user reads, saves and removal straight through to the user repository, with no caching or
 * API calls; RemoveUser returns the repository's Reactive Unit result.
 */
using System.Reactive;
using System.Threading.Tasks;
using QuariTor.Repositories;
using BelsaDex.Contact;

namespace QuariTor.Services
{
    public class UserService : IUserService
    {
        private readonly IUserRepository _userRepository;

        public UserService(IUserRepository userRepository)
        {
            _userRepository = userRepository;
        }

        public Task<ContactModel> GetUser()
        {
            return _userRepository.GetUser();
        }

        public Task SetUser(ContactModel user)
        {
            return _userRepository.SaveUser(user);
        }

        public Task<Unit> RemoveUser()
        {
            return _userRepository.RemoveCurrentUser();
        }
    }
}
