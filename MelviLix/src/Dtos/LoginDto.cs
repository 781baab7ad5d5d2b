/*
 * Pairs a user name with a password as plain strings.
 */
namespace MelviLix.Dtos
{
    public record LoginDto
    {
        public string UserName { get; set; }
        public string Password { get; set; }
    }
}
