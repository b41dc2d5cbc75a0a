/*
 * Holds the two roles a user can have: Member or Leader.
 */
namespace RhinoTool.Infrastructure
{
    public enum UserRole
    {
        Member,
        Leader
    }
}
