/*
 * Plain holder for an access ID, username and password, with no serialization.
 */
namespace MelviLix.Data
{
    public class ProfileUrlData
    {
        public string AccessID { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }
    }
}
