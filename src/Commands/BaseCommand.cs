/*
 * Base for commands that run inside one undo record named after the command: subclasses implement
 * ExecuteCommand, and RunCommand closes the record whether it returns or throws, turns an
 * exception into a printed message and Result.Failure, then redraws views.
 */
using System;
using Rhino;
using Rhino.Commands;

namespace RhinoTool.Commands;

public abstract class BaseCommand : Command
{
    protected abstract Result ExecuteCommand(RhinoDoc doc, RunMode mode);

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
        uint undoRecord = doc.BeginUndoRecord(EnglishName);
        Result result;
        try
        {
            result = ExecuteCommand(doc, mode);
            doc.EndUndoRecord(undoRecord);
        }
        catch (Exception ex)
        {
            RhinoApp.WriteLine($"Lỗi trong {EnglishName}: {ex.Message}");
            doc.EndUndoRecord(undoRecord);
            result = Result.Failure;
        }
        doc.Views.Redraw();
        return result;
    }
}
