namespace RhinoTool.Core.Constants
{
    /// <summary>
    /// Mã nhãn vật tư (item codes) mà AutoBOM đọc và BOMTable liệt kê: PNL-001, WP-A01, CP-002...
    /// </summary>
    public static class BomConstants
    {
        public static readonly string[] ItemPrefixes =
        {
            "PNL-", "WP-", "CP-", "FL-", "ST-", "HR-", "RD-", "BD-", "CL-", "GS-",
        };
    }
}
