using System;
using Rhino;
using Rhino.Commands;
using Rhino.Geometry;
using Rhino.DocObjects;
using Rhino.Input;
using Rhino.Input.Custom;
using RhinoTool.Core.Helpers;

namespace RhinoTool.Commands
{
    /// <summary>
    /// TitleBlock — vẽ khung tên trên layer TITLE_BLOCK, chữ trên layer annotation.
    /// Hỏi user cỡ khung + thông tin project, đặt tại góc phải dưới được chọn.
    /// Fields: Company, Project, Drawing Title, Drawing No., Scale, Drawn By, Checked By, Approved By.
    /// </summary>
    public class CmdTitleBlock : Command
    {
        public override string EnglishName => "TitleBlock";

        /// <summary>
        /// The block grows to the left and upward from the picked lower-right corner. Every line
        /// and text position is a fraction of kW and kH.
        /// </summary>
        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            // Chọn cỡ khung
            var gSize = new GetOption();
            gSize.SetCommandPrompt("Cỡ khung tên:");
            int idxA4P = gSize.AddOption("A4_Portrait");
            gSize.AddOption("A3_Landscape");
            int idxA1L = gSize.AddOption("A1_Landscape");
            gSize.Get();
            if (gSize.CommandResult() != Result.Success) return gSize.CommandResult();

            double kW, kH;
            // A3_Landscape has no saved index, so any option that is neither A4 nor A1 falls
            // through to the 180 by 50 size.
            if (gSize.Option().Index == idxA4P) { kW = 130.0; kH = 40.0; }
            else if (gSize.Option().Index == idxA1L) { kW = 270.0; kH = 55.0; }
            else { kW = 180.0; kH = 50.0; } // A3_Landscape

            // Điểm góc phải dưới của khung tên
            var gPt = new GetPoint();
            gPt.SetCommandPrompt("Góc phải dưới của khung tên");
            gPt.Get();
            if (gPt.CommandResult() != Result.Success) return gPt.CommandResult();
            Point3d br = gPt.Point();

            // Hỏi thông tin project
            string[] fieldLabels = {
                "会社名 Company Name",
                "プロジェクト Project Name",
                "図面名称 Drawing Title",
                "図面番号 Drawing No.",
                "縮尺 Scale",
                "担当者 Drawn By",
                "確認者 Checked By",
                "承認者 Approved By",
            };
            string[] defaults = {
                "YOUR COMPANY NAME",
                "PROJECT NAME",
                "DRAWING TITLE",
                $"DWG-{DateTime.Now:yyMMdd}-001",
                "1:50", "", "", "",
            };

            string[] inputs = new string[fieldLabels.Length];
            for (int i = 0; i < fieldLabels.Length; i++)
            {
                var gs = new GetString();
                gs.SetCommandPrompt(fieldLabels[i]);
                gs.SetDefaultString(defaults[i]);
                gs.AcceptNothing(true);
                gs.Get();
                // If a prompt is cancelled or fails, that field takes its default. The remaining
                // prompts are still asked.
                inputs[i] = gs.CommandResult() == Result.Success ? gs.StringResult() : defaults[i];
            }

            string today = DateTime.Now.ToString("yyyy年MM月dd日");
            var oa = new ObjectAttributes { LayerIndex = LayerHelper.GetOrCreate(doc, "TITLE_BLOCK", System.Drawing.Color.White) };
            var oaTxt = new ObjectAttributes { LayerIndex = LayerHelper.Annotation(doc) };

            double left = br.X - kW, bot = br.Y - kH;

            // Viền ngoài
            var bgRect = new Rectangle3d(Plane.WorldXY, new Point3d(left, bot, 0), br);
            doc.Objects.AddCurve(bgRect.ToPolyline().ToPolylineCurve(), oa);

            // Cột bên phải (内容)
            double colSplit = left + kW * 0.55;
            // Vertical divider
            doc.Objects.AddLine(new Line(new Point3d(colSplit, bot, 0), new Point3d(colSplit, br.Y, 0)), oa);

            // Horizontal dividers bên trái (logo area)
            double[] hRows = { bot + kH * 0.7, bot + kH * 0.4 };
            foreach (var yRow in hRows)
                doc.Objects.AddLine(new Line(new Point3d(left, yRow, 0), new Point3d(colSplit, yRow, 0)), oa);

            // Cột phải khung tên — 6 hàng chia đều
            for (int i = 1; i <= 5; i++)
            {
                // The right column is split into sixths. For A3 this puts the lines about every
                // 8.33 above the bottom.
                double y = bot + kH * (i / 6.0);
                doc.Objects.AddLine(new Line(new Point3d(colSplit, y, 0), new Point3d(br.X, y, 0)), oa);
            }

            // Vertical divider phụ trong cột phải (chia 2 cột: left data + right meta)
            double metaColX = colSplit + kW * 0.45 * 0.5;
            doc.Objects.AddLine(new Line(new Point3d(metaColX, bot, 0), new Point3d(metaColX, bot + kH * 4 / 6.0, 0)), oa);

            // Labels + values
            double colPad = 2.0;

            // The label goes just above the value, raised by the value's height valH. Its text
            // height is 0.65 × h, so the value keeps the larger size.
            void AddField(string label, string val, double cx, double cy, double h = 3.0, double valH = 4.5)
            {
                doc.Objects.AddText(DimHelper.MakeText(label, new Point3d(cx, cy + valH, 0), h * 0.65,
                    TextJustification.Left | TextJustification.Bottom), oaTxt);
                doc.Objects.AddText(DimHelper.MakeText(val, new Point3d(cx, cy, 0), valH,
                    TextJustification.Left | TextJustification.Bottom), oaTxt);
            }

            // Cột bên trái (logo/company)
            AddField("会社名 Company", inputs[0], left + colPad, hRows[0], h: 2.5, valH: 3.5);
            AddField("プロジェクト Project", inputs[1], left + colPad, hRows[1], h: 2.5, valH: 3.5);
            AddField("図面名称 Title", inputs[2], left + colPad, bot, h: 2.5, valH: 5.5);

            // Cột phải
            double xR1 = colSplit + colPad;
            AddField("図面番号 No.", inputs[3], xR1, bot + kH * 5 / 6.0, h: 2.5, valH: 4.0);
            AddField("縮尺 Scale", inputs[4], xR1, bot + kH * 4 / 6.0, h: 2.5, valH: 4.0);
            AddField("作成日 Date", today, xR1, bot + kH * 3 / 6.0, h: 2.5, valH: 3.5);
            AddField("担当者 Drawn", inputs[5], xR1, bot + kH * 2 / 6.0, h: 2.5, valH: 3.5);
            AddField("確認者 Checked", inputs[6], xR1, bot + kH * 1 / 6.0, h: 2.5, valH: 3.5);
            AddField("承認者 Approved", inputs[7], xR1, bot, h: 2.5, valH: 3.5);

            double xMeta = metaColX + colPad;
            // These three fields have empty label and value. They only fill the sub-column to the
            // right of metaColX.
            AddField("", "", xMeta, bot + kH * 2 / 6.0, h: 2.5, valH: 3.5);
            AddField("", "", xMeta, bot + kH * 1 / 6.0, h: 2.5, valH: 3.5);
            AddField("", "", xMeta, bot, h: 2.5, valH: 3.5);

            doc.Views.Redraw();
            RhinoApp.WriteLine($"TitleBlock: [{inputs[3]}] hoàn thành.");
            return Result.Success;
        }
    }
}
