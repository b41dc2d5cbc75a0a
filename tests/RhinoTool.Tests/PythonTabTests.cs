using RhinoTool.Infrastructure;
using Xunit;

namespace RhinoTool.Tests;

/// <summary>
/// The Python tab's jobs as far as they run without WPF: the asset server calls behind confirm upload,
/// delete, toggle status and the role lookup of reload. No server answers here, so their failure paths run.
/// </summary>
public class PythonTabTests
{
    [Fact]
    public async Task UploadWithoutServerFails()
    {
        string py = Path.Combine(Path.GetTempPath(), "rt_upload.py");
        File.WriteAllText(py, "print(1)");
        Assert.False(await AssetService.UploadAssetAsync(py, "", "", "rt_upload", "Python", "Other", "x"));
    }

    [Fact]
    public async Task DeleteAndToggleWithoutServerFail()
    {
        Assert.False(await AssetService.DeleteAssetAsync("rt_upload", "Python"));
        Assert.False(await AssetService.ToggleStatusAsync("rt_upload", "Block"));
    }

    [Fact]
    public void RolesWithoutServerLeaveUsersInAll()
    {
        RoleService.Refresh();
        Assert.Equal("ALL", RoleService.GetUserGroup("USR02"));
    }
}
