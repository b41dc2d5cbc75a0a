/*
 * Resolves a layer index by name and creates the layer with the given color when none is found.
 * The named wrappers fix the name and color for each drawing category used by the commands.
 */
using System.Drawing;
using Rhino;
using Rhino.DocObjects;

namespace RhinoTool.Core.Helpers;

public static class LayerHelper
{
    public static int GetOrCreate(RhinoDoc doc, string name, Color color)
    {
        var idx = doc.Layers.FindByFullPath(name, RhinoMath.UnsetIntIndex);
        // The not-found value passed in is negative, so any index of 0 or above is an existing
        // layer, and its color is left unchanged.
        if (idx >= 0) return idx;
        // New layers are added at the top level with only their name and color set.
        Layer l = new() { Name = name, Color = color };
        return doc.Layers.Add(l);
    }
    public static int Outline(RhinoDoc doc) => GetOrCreate(doc, "OUTLINE", Color.White);
    public static int Center(RhinoDoc doc)  => GetOrCreate(doc, "CENTERLINE", Color.Red);
    public static int Hidden(RhinoDoc doc)  => GetOrCreate(doc, "HIDDEN", Color.FromArgb(100,100,100));
    public static int Dim(RhinoDoc doc)     => GetOrCreate(doc, "DIMENSIONS", Color.FromArgb(255,200,0));
    public static int Annotation(RhinoDoc doc) => GetOrCreate(doc, "ANNOTATION", Color.Cyan);
    public static int Points(RhinoDoc doc)  => GetOrCreate(doc, "POINTS", Color.Yellow);
    public static int BendLine(RhinoDoc doc) => GetOrCreate(doc, "BEND_LINE", Color.FromArgb(0,180,255));
    public static int BOM(RhinoDoc doc)     => GetOrCreate(doc, "BOM", Color.Lime);
    public static int Hatch(RhinoDoc doc)   => GetOrCreate(doc, "HATCH", Color.FromArgb(80,80,80));
    public static int Mark(RhinoDoc doc)    => GetOrCreate(doc, "MARKS", Color.Magenta);
    public static int Section(RhinoDoc doc) => GetOrCreate(doc, "SECTION", Color.FromArgb(255,128,0));
    public static int Offset(RhinoDoc doc)  => GetOrCreate(doc, "OFFSET", Color.Cyan);
    public static int Construction(RhinoDoc doc) => GetOrCreate(doc, "CONSTRUCTION", Color.FromArgb(60,60,60));
}
