/*
 * Places a leader on the annotation layer, running from an arrow tip to a text point. Its text is
 * either one of a fixed list of presets or free text typed by the user. The preset list is printed
 * to the command line first, so the user can match the numbers they type to entries.
 */
using Rhino;
using Rhino.Commands;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using Rhino.DocObjects;
using RhinoTool.Core.Helpers;

namespace RhinoTool.Commands
{
    public class CmdQLeader : Command
    {
        /// <summary>
        /// Shown to the user as 1-based entries; index i in the array is listed as [i + 1].
        /// </summary>
        static readonly string[] Presets = {
            "TYP.", "N.T.S.", "SEE DETAIL", "SEE SECTION",
            "WELD ALL ROUND", "GRIND SMOOTH", "FINISH AS SPEC.",
            "MATCH EXISTING", "SUS304 t=1.2", "SPCC t=2.3",
            "GALV. COATING", "POWDER COAT", "HAIRLINE FINISH"
        };

        public override string EnglishName => "QLeader";

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            // Chọn preset
            RhinoApp.WriteLine("=== LEADER TEXT PRESET ===");
            for (int i = 0; i < Presets.Length; i++)
                RhinoApp.WriteLine($"  [{i + 1}] {Presets[i]}");
            RhinoApp.WriteLine("  [0] Nhập tùy ý");

            var giChoice = new GetInteger();
            giChoice.SetCommandPrompt($"Chọn preset (0-{Presets.Length}) hoặc 0=tùy ý");
            giChoice.SetLowerLimit(0, false);
            // The limits allow 0 to Presets.Length, here 0 to 13. A value of 0 asks for free text,
            // and any other value n picks Presets[n - 1], so 1 gives TYP.
            giChoice.SetUpperLimit(Presets.Length, false);
            giChoice.SetDefaultInteger(0);
            giChoice.Get();
            if (giChoice.CommandResult() != Result.Success) return giChoice.CommandResult();

            string text;
            if (giChoice.Number() == 0)
            {
                var gs = new GetString();
                gs.SetCommandPrompt("Nhập nội dung leader");
                gs.Get();
                if (gs.CommandResult() != Result.Success) return gs.CommandResult();
                text = gs.StringResult();
            }
            else text = Presets[giChoice.Number() - 1];

            // Pick điểm mũi tên
            var gpArrow = new GetPoint();
            gpArrow.SetCommandPrompt("Điểm mũi tên (arrow tip)"); gpArrow.Get();
            if (gpArrow.CommandResult() != Result.Success) return gpArrow.CommandResult();

            var gpText = new GetPoint();
            // DrawLineFromPoint previews a line from the arrow tip while the text point is being
            // picked.
            gpText.SetCommandPrompt("Vị trí text"); gpText.DrawLineFromPoint(gpArrow.Point(), true); gpText.Get();
            if (gpText.CommandResult() != Result.Success) return gpText.CommandResult();

            var leader = DimHelper.MakeLeader(gpArrow.Point(), gpText.Point(), text, doc);
            var attrs  = new ObjectAttributes { LayerIndex = LayerHelper.Annotation(doc) };
            doc.Objects.AddLeader(leader, attrs);
            doc.Views.Redraw();
            return Result.Success;
        }
    }
}
