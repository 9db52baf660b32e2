/*
 * Declares an asynchronous email-and-password login that yields a string.
 */
using System;
using System.Threading.Tasks;
namespace calvitix
{
    public interface IFirebaseAuthenticator
    {
        Task<string> LoginWithEmailPassword(String email, String password);
    }
}
