/*
 * Lists three license tiers: Trial, Professional and Enterprise.
 */
#pragma warning disable CS8618, CS0067, CS8601

namespace RhinoTool.Core.Licensing
{
    public enum LicenseType
    {
        Trial,
        Professional,
        Enterprise
    }
}
