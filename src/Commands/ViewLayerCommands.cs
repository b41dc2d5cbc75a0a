/*
 * Layer and named-view shortcuts for the active document. LQ, LSort and VRestore print numbered
 * lists to the command line; LQ and VRestore then take a 1-based number that maps back to a layer
 * or a named view. LIso and LRestore share the static isolation flag on CmdLIso. LIso toggles
 * between hiding everything outside one layer's parent chain and restoring the visibility it
 * saved, while LRestore shows every layer and clears the flag. LColor recolours the layers named
 * in a fixed table, VSave stores the active viewport as a named view, and ZFit zooms to the
 * selected objects or to the extents.
 */
using System;
using System.Drawing;
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using Rhino.Display;
using RhinoTool.Core.Helpers;

namespace RhinoTool.Commands
{
    // ============================================================
    // LQ — Quick Layer: hiện danh sách layer để chuyển nhanh
    // ============================================================
    public class CmdLQ : Command
    {
        public override string EnglishName => "LQ";

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            // Hiện danh sách layer và cho chọn
            var layers=new System.Collections.Generic.List<(int idx,string path)>();
            // Deleted layers are skipped so the printed numbering has no gaps; each entry keeps
            // its real layer index.
            for(int i=0;i<doc.Layers.Count;i++)
                if(!doc.Layers[i].IsDeleted) layers.Add((i,doc.Layers[i].FullPath));

            // In danh sách vào console
            RhinoApp.WriteLine("=== QUICK LAYER ===");
            for(int i=0;i<layers.Count;i++)
            {
                string mark=layers[i].idx==doc.Layers.CurrentLayerIndex?" ◀":"";
                RhinoApp.WriteLine($"  [{i+1:D2}] {layers[i].path}{mark}");
            }

            var gn=new GetInteger();
            gn.SetCommandPrompt($"Chọn layer (1-{layers.Count})");
            // Both limits are inclusive (strict is false), so 1..Count is accepted, and Number()-1
            // is the position in the list, not a layer index.
            gn.SetLowerLimit(1,false);gn.SetUpperLimit(layers.Count,false);gn.Get();
            if(gn.CommandResult()!=Result.Success) return gn.CommandResult();
            // The second argument is the quiet flag.
            doc.Layers.SetCurrentLayerIndex(layers[gn.Number()-1].idx,true);
            RhinoApp.WriteLine($"Layer hiện tại: [{layers[gn.Number()-1].path}]");
            return Result.Success;
        }
    }

    // ============================================================
    // LIso - Isolate Layer: ẩn tất cả layer khác
    // ============================================================
    public class CmdLIso : Command
    {
        public override string EnglishName => "LIso";
        /// <summary>
        /// Static state for the whole session, kept with the document it was saved in: in another
        /// document the command isolates again. LRestore clears the flag.
        /// </summary>
        internal static bool _isIsolated=false;
        /// <summary>
        /// A snapshot of IsVisible, indexed by layer index and taken when isolating; it is null
        /// until the first isolation.
        /// </summary>
        private static bool[]? _savedVisible=null;
        /// <summary>
        /// The RuntimeSerialNumber of the document the snapshot belongs to, compared below so that
        /// a flag set in another document never replays this snapshot here.
        /// </summary>
        private static uint _savedDoc;

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            if(_isIsolated&&_savedDoc==doc.RuntimeSerialNumber)
            {
                // Restore
                if(_savedVisible!=null)
                    for(int i=0;i<doc.Layers.Count&&i<_savedVisible.Length;i++)
                        doc.Layers[i].IsVisible=_savedVisible[i];
                // The restore loop stops at the shorter of the layer count and the snapshot
                // length, so layers added since isolating keep their present visibility. The
                // current layer set while isolating is not changed back.
                _isIsolated=false;
                RhinoApp.WriteLine("LIso: Đã restore tất cả layer.");
            }
            else
            {
                // Chọn object để isolate layer của nó
                var go=new GetObject();go.SetCommandPrompt("Chọn object (sẽ isolate layer của nó)");
                go.Get();
                if(go.CommandResult()!=Result.Success) return go.CommandResult();
                // The layer to keep is taken from the first picked object.
                var selLayer=go.Object(0).Object().Attributes.LayerIndex;
                // The snapshot is taken before the current layer or any visibility changes.
                // Isolating in a different document overwrites the earlier snapshot.
                _savedVisible=new bool[doc.Layers.Count];
                _savedDoc=doc.RuntimeSerialNumber;
                for(int i=0;i<doc.Layers.Count;i++) _savedVisible[i]=doc.Layers[i].IsVisible;
                // Every other layer is hidden but the chosen layer's parents, which would hide it
                // too; the chosen layer becomes current, since the current layer cannot be hidden.
                doc.Layers.SetCurrentLayerIndex(selLayer,true);
                // For a selected layer A::B, A and A::B stay visible, while siblings of B, other
                // layers and B's own child layers are hidden, since only the layer itself and its
                // ancestors pass this test.
                for(int i=0;i<doc.Layers.Count;i++) doc.Layers[i].IsVisible=(i==selLayer||doc.Layers[selLayer].IsChildOf(i));
                _isIsolated=true;
                RhinoApp.WriteLine($"LIso: Chỉ hiện layer [{doc.Layers[selLayer].Name}]. Chạy lại LIso để restore.");
            }
            doc.Views.Redraw();
            return Result.Success;
        }
    }

    // ============================================================
    // LRestore - hiện lại tất cả layer
    // ============================================================
    public class CmdLRestore : Command
    {
        public override string EnglishName => "LRestore";

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            // Unlike LIso, this ignores any saved state; it clears the LIso flag, so the next LIso
            // run isolates again.
            for(int i=0;i<doc.Layers.Count;i++)
                if(!doc.Layers[i].IsDeleted) doc.Layers[i].IsVisible=true;
            CmdLIso._isIsolated=false;
            doc.Views.Redraw();
            RhinoApp.WriteLine("LRestore: Tất cả layer đã được hiện.");
            return Result.Success;
        }
    }

    // ============================================================
    // LColor — Set màu chuẩn JP cho các layer
    // ============================================================
    public class CmdLColor : Command
    {
        public override string EnglishName => "LColor";

        /// <summary>
        /// Names are matched as full paths, so only top-level layers with exactly these names are
        /// recoloured; names with no matching layer are skipped.
        /// </summary>
        private static readonly (string name, Color col)[] JpTheme = {
            ("OUTLINE",      Color.White),
            ("CENTERLINE",   Color.Red),
            ("HIDDEN",       Color.FromArgb(120,120,120)),
            ("DIMENSIONS",   Color.FromArgb(255,200,0)),
            ("ANNOTATION",   Color.Cyan),
            ("BEND_LINE",    Color.FromArgb(0,180,255)),
            ("HATCH",        Color.FromArgb(80,80,80)),
            ("BOM",          Color.Lime),
            ("REVISION",     Color.Red),
            ("MARKS",        Color.Magenta),
            ("CONSTRUCTION", Color.FromArgb(50,50,50)),
        };

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            var go=new GetOption();go.SetCommandPrompt("Áp dụng color theme:");
            go.AddOption("JapaneseStd"); int ti=go.AddOption("DarkTheme");
            go.AddOption("PrintReady");
            go.Get();
            // Cancelling the theme choice leaves every layer colour unchanged.
            if(go.CommandResult()!=Result.Success) return go.CommandResult();
            bool dark=go.Option()?.Index==ti;
            int cnt=0;
            foreach(var (name,ncol) in JpTheme)
            {
                // FindByFullPath returns the not-found value passed in, UnsetIntIndex, which is
                // negative, so the check on the next line filters out missing layers.
                var li=doc.Layers.FindByFullPath(name,RhinoMath.UnsetIntIndex);
                // cnt counts only the layers that were found and recoloured.
                if(li>=0) { doc.Layers[li].Color=ncol; cnt++; }
            }
            doc.Views.Redraw();
            RhinoApp.WriteLine($"LColor: Đã cập nhật màu {cnt} layers.");
            return Result.Success;
        }
    }

    // ============================================================
    // LSort — Sắp xếp layer theo thứ tự alphabetic
    // ============================================================
    public class CmdLSort : Command
    {
        public override string EnglishName => "LSort";

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            RhinoApp.WriteLine("=== LAYER LIST (sorted A-Z) ===");
            var sorted=new System.Collections.Generic.List<(int idx,string name,Color col)>();
            // Non-deleted layers are collected together with their index and colour.
            for(int i=0;i<doc.Layers.Count;i++)
                if(!doc.Layers[i].IsDeleted) sorted.Add((i,doc.Layers[i].Name,doc.Layers[i].Color));
            // Sorting uses the short Name with a case-insensitive ordinal comparison, so equal
            // names under different parents end up adjacent and only the printed index tells them
            // apart. The output goes to the console only; the document's layer order is unchanged.
            sorted.Sort((a,b)=>string.Compare(a.name,b.name,StringComparison.OrdinalIgnoreCase));
            foreach(var (idx,name,col) in sorted)
                RhinoApp.WriteLine($"  [{idx:D2}] {name}");
            RhinoApp.WriteLine($"Tổng: {sorted.Count} layers.");
            return Result.Success;
        }
    }

    // ============================================================
    // VSave — Save named view
    // ============================================================
    public class CmdVSave : Command
    {
        public override string EnglishName => "VSave";

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            var gs=new GetString();
            gs.SetCommandPrompt("Tên view cần lưu");
            // The default name comes from the current time, so 14:30:05 gives View_143005.
            gs.SetDefaultString($"View_{DateTime.Now:HHmmss}");
            gs.Get();
            if(gs.CommandResult()!=Result.Success) return gs.CommandResult();
            string name=gs.StringResult();
            var vp=doc.Views.ActiveView;
            // With no active view, nothing is stored and the command fails.
            if(vp==null) return Result.Failure;
            doc.NamedViews.Add(name, vp.ActiveViewportID);
            RhinoApp.WriteLine($"VSave: Đã lưu view [{name}]");
            return Result.Success;
        }
    }

    // ============================================================
    // VRestore — Restore named view
    // ============================================================
    public class CmdVRestore : Command
    {
        public override string EnglishName => "VRestore";

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            // The empty check also keeps the upper limit below from being 0, which is under the
            // lower limit of 1.
            if(doc.NamedViews.Count==0){RhinoApp.WriteLine("VRestore: Không có named view nào.");return Result.Failure;}
            RhinoApp.WriteLine("=== NAMED VIEWS ===");
            for(int i=0;i<doc.NamedViews.Count;i++)
                RhinoApp.WriteLine($"  [{i+1}] {doc.NamedViews[i].Name}");
            var gn=new GetInteger();
            gn.SetCommandPrompt($"Chọn view (1-{doc.NamedViews.Count})");
            gn.SetLowerLimit(1,false);gn.SetUpperLimit(doc.NamedViews.Count,false);gn.Get();
            if(gn.CommandResult()!=Result.Success) return gn.CommandResult();
            var vp=doc.Views.ActiveView;
            // Without an active view, no view is restored, yet the command still returns Success.
            if(vp!=null)
            {
                int idx=gn.Number()-1;
                // The name is read before Restore so the message can report it.
                string viewName=doc.NamedViews[idx].Name;
                doc.NamedViews.Restore(idx, vp.ActiveViewport);
                doc.Views.Redraw();
                RhinoApp.WriteLine($"VRestore: [{viewName}]");
            }
            return Result.Success;
        }
    }

    // ============================================================
    // ZFit — Zoom fit objects được chọn hoặc tất cả
    // ============================================================
    public class CmdZFit : Command
    {
        public override string EnglishName => "ZFit";

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            var go=new GetObject();
            go.SetCommandPrompt("Chọn objects để zoom fit (Enter = zoom all)");
            // Objects already selected before the command starts are accepted.
            go.EnablePreSelect(true, true);
            go.AcceptNothing(true);
            // GetMultiple(0,0) allows any number of objects, and with AcceptNothing pressing Enter
            // returns zero objects, which leads to ZoomExtents.
            go.GetMultiple(0, 0);
            // Only Cancel aborts; any other non-success result falls through to the zoom.
            if(go.CommandResult()==Result.Cancel) return Result.Cancel;

            var vp=doc.Views.ActiveView;
            if(vp==null) return Result.Failure;
            if(go.ObjectCount>0)
            {
                var bb=GeometryHelper.GetBBox(go.Objects());
                // If the bounding box is invalid, the view is not zoomed, but the command still
                // redraws and returns Success.
                if(bb.IsValid)
                {
                    // Inflate pads every side by 5% of the diagonal, so a diagonal of 200 adds 10
                    // on each side.
                    bb.Inflate(bb.Diagonal.Length*0.05);
                    vp.ActiveViewport.ZoomBoundingBox(bb);
                }
            }
            else
                vp.ActiveViewport.ZoomExtents();
            doc.Views.Redraw();
            return Result.Success;
        }
    }
}
