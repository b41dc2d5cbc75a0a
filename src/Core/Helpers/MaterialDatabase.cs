/*
 * Maps material name strings to a density in kg/mm³ and a default sheet-metal K-factor through
 * case-insensitive lookups. Names it does not recognize get the steel values.
 */
namespace RhinoTool.Core.Helpers
{
    public static class MaterialDatabase
    {
        // 소재명 → 밀도 (kg/mm³)
        public static double GetDensity(string material)
        {
            // ToUpper makes the match case-insensitive, and a null name throws. Example: 1000 mm³
            // of AL weighs 1000 × 2.70e-6 = 2.70e-3 kg.
            switch (material.ToUpper())
            {
                case "SUS304": case "SUS316": case "STAINLESS": return 7.93e-6;
                case "AL": case "ALUMINUM":                      return 2.70e-6;
                case "SPCC": case "SS400": case "STEEL":        return 7.85e-6;
                case "COPPER": case "CU":                        return 8.96e-6;
                default:                                          return 7.85e-6;
            }
        }

        // 소재명 → 기본 K-factor
        public static double GetKFactor(string material)
        {
            switch (material.ToUpper())
            {
                case "AL": case "ALUMINUM": return 0.50;
                case "SUS304": case "SUS316": case "STAINLESS": return 0.45;
                // Every material other than aluminum or stainless gets 0.44, copper included.
                default: return 0.44;
            }
        }

        // 사용 가능한 소재 목록
        public static string[] Materials => new[]
        {
            "SPCC", "SS400", "SUS304", "SUS316", "AL", "CU"
        };
    }
}
