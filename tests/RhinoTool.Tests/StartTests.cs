using Rhino;
using Rhino.Commands;
using Xunit;

namespace RhinoTool.Tests;

public class StartTests : HostTest
{
    [Fact]
    public void TestCommandRunsInOneUndoRecordAndRedraws()
    {
        Assert.Equal(Result.Success, Run("RT_TestCommand"));
        Assert.Contains("Plugin RhinoTool đang hoạt động tốt!", Output);
        Assert.Equal(new[] { "RT_TestCommand" }, Doc.UndoRecords);
        Assert.False(Doc.UndoRecordActive);
        Assert.Equal(1, Doc.Views.RedrawCount);
    }

    [Fact]
    public void ProHelpPrintsItsTable()
    {
        Assert.Equal(Result.Success, Run("ProHelp"));
        Assert.Contains("RHINO PRO TOOLS", Output);
        Assert.Contains("QConstLine", Output);
    }
}
