/*
 * Declares login by personal code or by email and password, registration by fields or by
 * RegisterUserModel, password reset and logout. Login, register and reset return a string, while
 * LogOut returns a bool. LoginStatusChanged uses PropertyChangedEventHandler.
 */
using System.ComponentModel;
using System.Threading.Tasks;
using VELLATIA.Models.ApiModels;

namespace VELLATIA.BL.Interfaces
{
    public interface IUserAuthorizationProvider
    {
        event PropertyChangedEventHandler LoginStatusChanged;

        bool LoggedIn { get; }

        Task <string> LogIn(string personalCode);

        Task<string> LogIn(string email, string password);

        Task<string> Register(string email, string password, string retypedPassword);

        Task<string> Register(RegisterUserModel model);

        Task<string> RequestPasswordReset(string email);
        
        Task<bool> LogOut();
    }
}
