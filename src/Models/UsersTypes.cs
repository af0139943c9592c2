/*
 * Two user kinds: Admin is 0 and User is 1.
 */
namespace Analitico.Models
{
    internal enum UsersTypes
    {
        Admin = 0,
        User = 1,
    }
}
