#pragma warning disable CS8618, CS0067, CS8601

namespace RhinoTool.Infrastructure
{
    /// <summary>
    /// Role of a user, either Member or Leader.
    /// </summary>
    public enum UserRole
    {
        Member,
        Leader
    }
}
