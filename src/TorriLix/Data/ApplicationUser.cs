/*
 * Identity user type that adds nothing to IdentityUser.
 */
using Microsoft.AspNetCore.Identity;

namespace TorriLix.Data;

public class ApplicationUser : IdentityUser
{
}
