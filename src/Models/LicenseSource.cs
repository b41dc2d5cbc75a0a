namespace RhinoTool.Models
{
    /// <summary>
    /// Where the active license came from.
    /// </summary>
    public enum LicenseSource
    {
        /// <summary>
        /// Each value names one origin the active license can come from.
        /// </summary>
        LocalRhino,
        CloudZoo,
        LanZoo
    }
}
