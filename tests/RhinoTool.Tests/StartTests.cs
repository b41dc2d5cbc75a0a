/*
 * Covers start-up: plugin loading without a licence, the licence file check, signing and verifying
 * licence keys, and the panel buttons that launch commands. Each test instance points
 * XDG_CONFIG_HOME at its own new temporary folder in the constructor, so the licence file path
 * resolves there. Dispose puts the saved value back before the base cleanup runs. Keys are
 * generated with a fresh RSA pair, so they cannot match whatever public key the service checks
 * against.
 */
using System.Security.Cryptography;
using System.Windows.Input;
using Rhino;
using Rhino.Commands;
using RhinoTool.Core.Helpers;
using RhinoTool.Core.Licensing;
using RhinoTool.UI.Licensing;
using RhinoTool.UI.ViewModels;
using Xunit;

namespace RhinoTool.Tests;

public class StartTests : HostTest
{
    // The licence file is looked for under a temporary application-data folder.
    readonly string _config = Directory.CreateTempSubdirectory("rt-lic").FullName;
    /// <summary>
    /// The environment variable is process-wide, so the value before the test is kept in order to
    /// restore it.
    /// </summary>
    readonly string _savedConfig = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");

    public StartTests() => Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", _config);

    public override void Dispose()
    {
        Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", _savedConfig);
        base.Dispose();
    }

    [Fact]
    public void UnlicensedLoadFailsWithItsMessageAndOffersNoCommand()
    {
        // With the command registry emptied and the load refused, no command is registered, which
        // is why "ProHelp" comes back as unknown.
        Command.ClearRegistry();
        Assert.Null(RhinoHost.Program.LoadPlugIn(typeof(RHTool).Assembly));
        Assert.Contains("Plugin chưa được kích hoạt bản quyền.", Output);
        Assert.Equal(Result.UnknownCommand, Run("ProHelp"));
    }

    [Fact]
    public void LicenceCheckRefusesAMissingMalformedOrUnverifiedKey()
    {
        var service = new AppLicenseService();
        // The first check runs with no licence file present at all.
        Assert.False(service.CheckLicense(silent: true));
        Directory.CreateDirectory(Path.GetDirectoryName(AppLicenseService.LicenseFilePath));
        File.WriteAllText(AppLicenseService.LicenseFilePath, "not-a-key");
        Assert.False(service.CheckLicense(silent: true));
        // The key is well formed and signed, but with a pair made just now, so the service's
        // verification refuses it.
        File.WriteAllText(AppLicenseService.LicenseFilePath, SignedKey(RSA.Create(2048)));
        Assert.False(service.CheckLicense(silent: true));
    }

    static string SignedKey(RSA pair) => LicenseChecker.GenerateLicense(
        new LicenseInfo { HardwareID = Fingerprint.GetHardwareID(), ExpirationDate = DateTime.Now.AddDays(1) }, pair.ToXmlString(true));

    [Fact]
    public void LicenseCheckerAcceptsAKeySignedWithItsPairAndRejectsItTampered()
    {
        using var rsa = RSA.Create(2048);
        string key = SignedKey(rsa);
        Assert.Equal(Fingerprint.GetHardwareID(), LicenseChecker.ValidateLicense(key, rsa.ToXmlString(false))?.HardwareID);
        // Swapping the first character between 'A' and 'B' always alters the key, whatever it
        // begins with.
        string tampered = (key[0] == 'A' ? "B" : "A") + key[1..];
        Assert.Null(LicenseChecker.ValidateLicense(tampered, rsa.ToXmlString(false)));
    }

    [Fact]
    public void TestCommandRunsInOneUndoRecordAndRedraws()
    {
        Assert.Equal(Result.Success, Run("RT_TestCommand"));
        Assert.Contains("Plugin RhinoTool đang hoạt động tốt!", Output);
        // The command leaves exactly one undo record and closes it, and the views are redrawn
        // once.
        Assert.Equal(new[] { "RT_TestCommand" }, Doc.UndoRecords);
        Assert.False(Doc.UndoRecordActive);
        Assert.Equal(1, Doc.Views.RedrawCount);
    }

    [Fact]
    public void ProHelpPanelButtonPrintsItsTable()
    {
        new UtilityViewModel().RunProHelpCmd.Execute(null);
        Assert.Equal(Result.Success, RhinoApp.LastCommandResult);
        Assert.Contains("RHINO PRO TOOLS", Output);
    }

    [Theory]
    [InlineData(typeof(DrawFastViewModel))]
    [InlineData(typeof(ModifySmartViewModel))]
    [InlineData(typeof(ArrayPatternViewModel))]
    [InlineData(typeof(AnnotationViewModel))]
    [InlineData(typeof(SheetMetalViewModel))]
    [InlineData(typeof(LayerViewModel))]
    [InlineData(typeof(MarkViewModel))]
    [InlineData(typeof(BOMExportViewModel))]
    [InlineData(typeof(UtilityViewModel))]
    [InlineData(typeof(ModelingViewModel))]
    [InlineData(typeof(AdvancedViewModel))]
    public void EveryPanelButtonReachesARegisteredCommand(Type viewModel)
    {
        var vm = Activator.CreateInstance(viewModel);
        foreach (var p in viewModel.GetProperties().Where(p => p.PropertyType == typeof(ICommand)))
        {
            // Each button starts from a fresh document, so an earlier command's objects or
            // selection cannot change what the next command does.
            RhinoDoc.New();
            ((ICommand)p.GetValue(vm)).Execute(null);
            Assert.DoesNotContain("Unknown command", Output);
        }
    }
}
