namespace ScanToPDF.Plugin.DocumentTypeSelector.Tests {
  using System;
  using System.IO;
  using System.Linq;
  using System.Windows.Forms;
  using System.Xml;
  using Xunit;

  /// <summary>
  /// Each test runs the plug-in in the stand-in host from the test output folder, where the settings
  /// file and the definitions folder lie beside the plug-in's DLL, as the program does.
  /// </summary>
  public class PlugInTests : IDisposable {
    private static readonly string folder = AppDomain.CurrentDomain.BaseDirectory;
    private static readonly string settingsPath = Path.Combine(folder, "DocumentTypeSelector.xml");
    private static readonly string definitions = Path.Combine(folder, "DocumentTypeSelector");

    public PlugInTests() {
      // Clears files left by an earlier test or run, so each test starts with no settings file and
      // only Default.xml among the definitions.
      this.Dispose();
    }

    public void Dispose() {
      File.Delete(settingsPath);
      File.Delete(Path.Combine(definitions, "Invoice.xml"));
      File.Delete(Path.Combine(definitions, "Letter.xml"));
    }

    private static HostForm Start(string settings) {
      File.WriteAllText(settingsPath, settings);
      // File.Copy without overwrite throws if the target exists, so Start depends on the cleanup
      // in the constructor having run first.
      File.Copy(Path.Combine(definitions, "Default.xml"), Path.Combine(definitions, "Invoice.xml"));
      File.Copy(Path.Combine(definitions, "Default.xml"), Path.Combine(definitions, "Letter.xml"));
      HostForm host = new HostForm();
      host.LoadPlugIns(folder);
      host.Show();
      return host;
    }

    private static T Find<T>(HostForm host, string name) where T : Control {
      // Single throws on zero matches or several, so each lookup also asserts that the control
      // name is unique across all nested controls.
      return (T)host.Controls.Find(name, true).Single();
    }

    private static string Saved() {
      XmlDocument doc = new XmlDocument();
      doc.Load(settingsPath);
      return doc.DocumentElement.OuterXml;
    }

    [Fact]
    public void SettingsElementRoundTrips() {
      XmlDocument doc = new XmlDocument();
      // The two inputs cover a settings element with and without Definitions. Export must
      // reproduce each one exactly, including element order and the " />" form that OuterXml
      // writes.
      foreach (string xml in new[] { "<Plug-In><Document current=\"Letter\" /><Definitions folder=\"Types\" /></Plug-In>", "<Plug-In><Document current=\"Letter\" /></Plug-In>" }) {
        doc.LoadXml(xml);
        PlugInMain plugIn = new PlugInMain();
        plugIn.ImportFromXmlElement(doc.DocumentElement);
        Assert.Equal(xml, plugIn.ExportToXmlElement(doc).OuterXml);
      }
    }

    [Fact]
    public void LoadListsDefinitionsAndSelectsSavedType() {
      HostForm host = Start("<Plug-In><Document current=\"Letter\"/></Plug-In>");
      ComboBox list = Find<ComboBox>(host, "settingsComboBox");
      Assert.Equal(host.AvailableClientSize.Width, Find<Control>(host, "settingsFrame").Width);
      // The names are sorted before comparing, so the test does not depend on file listing order.
      // Default.xml stays in the folder but is not expected here.
      Assert.Equal(new[] { "Invoice", "Letter" }, list.Items.Cast<object>().Select(item => item.ToString()).OrderBy(name => name));
      Assert.Equal("Letter", list.Text);
      Assert.Equal("Letter", host.DocumentType);
      Assert.Equal("Letter", host.GlobalVars["documenttype"]);
      host.Close();
    }

    [Fact]
    public void PickPassesTypeToHost() {
      HostForm host = Start("<Plug-In><Document current=\"Letter\"/></Plug-In>");
      ComboBox list = Find<ComboBox>(host, "settingsComboBox");
      list.SelectedIndex = list.FindStringExact("Invoice");
      Assert.Equal("Invoice", host.DocumentType);
      Assert.Equal("Invoice", host.GlobalVars["documenttype"]);
      host.Close();
    }

    [Fact]
    public void LanguageEventSetsLabel() {
      HostForm host = Start("<Plug-In><Document current=\"Letter\"/></Plug-In>");
      Label label = Find<Label>(host, "labelsettings");
      Assert.Equal("Document:", label.Text);
      // Changing the index fires SelectedIndexChanged, and RaiseLanguage then passes the "Deutsch"
      // language. ResourceString now returns "Dokument", so the label is expected to read
      // "Dokument:".
      Find<ComboBox>(host, "languageBox").SelectedIndex = 1;
      Assert.Equal("Dokument:", label.Text);
      host.Close();
    }

    [Fact]
    public void UnloadSavesCurrentTypeAndFolder() {
      HostForm host = Start("<Plug-In><Document current=\"Letter\"/><Definitions folder=\"DocumentTypeSelector\"/></Plug-In>");
      ComboBox list = Find<ComboBox>(host, "settingsComboBox");
      list.SelectedIndex = list.FindStringExact("Invoice");
      // Closing runs OnFormClosed, which unloads each plug-in, and the plug-in is expected to
      // write the settings file then. Saved reads that file afterwards.
      host.Close();
      Assert.Equal("<Plug-In><Document current=\"Invoice\" /><Definitions folder=\"DocumentTypeSelector\" /></Plug-In>", Saved());
    }

    [Fact]
    public void WithoutSettingsHostTypeIsKeptAndDefaultListed() {
      HostForm host = new HostForm();
      // The type is set before loading, so the plug-in finds it on the host. With no settings
      // file, the test expects that type to be kept and saved as current, the list to hold only
      // Default, and nothing to be selected.
      host.DocumentType = "Letter";
      host.LoadPlugIns(folder);
      ComboBox list = Find<ComboBox>(host, "settingsComboBox");
      Assert.Equal("Default", Assert.Single(list.Items).ToString());
      Assert.Equal(-1, list.SelectedIndex);
      host.Show();
      host.Close();
      Assert.Equal("<Plug-In><Document current=\"Letter\" /></Plug-In>", Saved());
    }
  }
}
