/*
 * Kinds of work task; declaration order fixes the values 0, 1 and 2.
 */
namespace TorriLix.Data;

public enum TaskType
{
    Normal,
    Advanced,
    Mecanique
}
