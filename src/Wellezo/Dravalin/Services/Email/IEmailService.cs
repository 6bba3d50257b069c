using System.Threading.Tasks;
using Wellezo.Core.Util;
using Wellezo.Dravalin.Services.Common;

namespace Wellezo.Dravalin.Services.Email
{
    public interface IEmailService
    {
        // Records the address as a contact of the session's user.
        Task<Result> AddContact(ServiceSession session, string email);
    }
}
