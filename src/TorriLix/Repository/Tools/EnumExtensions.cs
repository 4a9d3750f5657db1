using System.ComponentModel.DataAnnotations;
using System.Reflection;

namespace TorriLix.Repository.Tools;

public static class EnumExtensions
{
    /// <summary>
    /// The Display name of an enum member, or the member's own name when it has none.
    /// </summary>
    public static string GetDisplayName(this Enum value)
    {
        var member = value.GetType().GetMember(value.ToString()).FirstOrDefault();
        return member?.GetCustomAttribute<DisplayAttribute>()?.GetName() ?? value.ToString();
    }
}
