using RhinoTool.UI.Licensing;
using RhinoTool.UI.ViewModels;
using Xunit;

namespace RhinoTool.Tests;

/// <summary>
/// The licence status tab's queries and log. CloudZooService sends its requests to the maker's
/// server, so only the cases it answers without a request are run here.
/// </summary>
public class LicenseStatusTests : IDisposable
{
    readonly LicenseStatusViewModel _vm = new LicenseStatusViewModel();

    // The queries write to the real licence log; it is removed after each test.
    public void Dispose() => LicenseStatusLogger.Clear();

    [Fact]
    public async Task EachQueryWithAnEmptyTokenShowsTheTokenError()
    {
        _vm.Entities.Add(new CloudZooService.EntityGroup { EntityId = "e1", ProductId = "p1", Label = "Lab" });
        foreach (var query in new Func<Task>[] { _vm.LoadOwnedAsync, _vm.LoadLiveAsync, _vm.LoadHistoricalAsync })
        {
            _vm.StatusText = "";
            await query();
            Assert.Equal("Auth token is empty.", _vm.StatusText);
        }
    }

    [Fact]
    public async Task EachQueryWithATokenAndNoRowsShowsTheServiceError()
    {
        _vm.AuthToken = "token";
        await _vm.LoadOwnedAsync();
        Assert.Equal("No entity configured.", _vm.StatusText);
        await _vm.LoadLiveAsync();
        Assert.Equal("No entity+product configured.", _vm.StatusText);
        _vm.StatusText = "";
        await _vm.LoadHistoricalAsync();
        Assert.Equal("No entity+product configured.", _vm.StatusText);
    }

    [Fact]
    public async Task LogCommandsShowAndClearTheLog()
    {
        await _vm.LoadOwnedAsync();
        _vm.ShowLogCommand.Execute(null);
        Assert.Contains("Auth token empty", _vm.LogText);

        _vm.ClearLogCommand.Execute(null);
        Assert.False(File.Exists(_vm.LogPath));
        _vm.ShowLogCommand.Execute(null);
        Assert.Equal("", _vm.LogText);
    }
}
