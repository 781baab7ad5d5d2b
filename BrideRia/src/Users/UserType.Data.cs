/*
 * Four user roles with default values 0 to 3, from Administrator down to Guest.
 */
namespace BrideRia.Data.Users;

[Serializable]
public enum UserType
{
    Administrator, SuperUser, User, Guest
}
