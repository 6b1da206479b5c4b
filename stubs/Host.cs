// Stand-in for the host program, which is not to be had: one window that loads the plug-ins from the
// folder given on its command line and plays the host's part of IScanToPDFMain, and no more.
namespace ScanToPDF {
  using System;
  using System.Collections.Generic;
  using System.Diagnostics;
  using System.Drawing;
  using System.IO;
  using System.Reflection;
  using System.Windows.Forms;
  using Origami.Core;
  using ScanToPDF.Plugin;

  public class HostForm : Form, IScanToPDFMain {
    public readonly Dictionary<string, string> GlobalVars = new Dictionary<string, string>();

    private readonly List<IScanToPDFPlugIn> plugIns = new List<IScanToPDFPlugIn>();
    private readonly Language[] languages = { Language.CurrentLanguage, new Language("Deutsch", ".de") };
    private readonly string[] documentNames = { "Document", "Dokument" };
    private readonly Panel clientArea = new Panel();
    private readonly ComboBox languageBox = new ComboBox();
    private readonly Label stateLabel = new Label();
    private string documentType = string.Empty;

    public HostForm() {
      this.Text = "ScanToPDF stand-in host";
      this.ClientSize = new Size(480, 120);
      this.clientArea.Dock = DockStyle.Fill;
      this.languageBox.Dock = DockStyle.Bottom;
      this.languageBox.Name = "languageBox";
      this.languageBox.DropDownStyle = ComboBoxStyle.DropDownList;
      this.languageBox.Items.AddRange(this.languages);
      this.languageBox.SelectedIndex = 0;
      this.languageBox.SelectedIndexChanged += (sender, e) => this.RaiseLanguage();
      this.stateLabel.Dock = DockStyle.Bottom;
      this.Controls.Add(this.clientArea);
      this.Controls.Add(this.languageBox);
      this.Controls.Add(this.stateLabel);
      this.ShowState();
    }

    [STAThread]
    public static void Main(string[] args) {
      Trace.Listeners.Add(new ConsoleTraceListener());
      HostForm host = new HostForm();
      host.LoadPlugIns(args[0]);
      Application.Run(host);
    }

    #region Plug-ins

    public void LoadPlugIns(string folder) {
      foreach (string dllPath in Directory.GetFiles(folder, "*.dll")) {
        foreach (Type type in Assembly.LoadFrom(dllPath).GetExportedTypes()) {
          if (type.IsDefined(typeof(ScanToPDFPlugInAttribute), false) && typeof(IScanToPDFPlugIn).IsAssignableFrom(type)) {
            IScanToPDFPlugIn plugIn = (IScanToPDFPlugIn)Activator.CreateInstance(type);
            Console.WriteLine("Plug-in " + plugIn.Name + ", IsLicenced: " + (plugIn as IScanToPDFPlugInLicence)?.IsLicenced);
            plugIn.Load(this);
            this.plugIns.Add(plugIn);
          }
        }
      }
      this.RaiseLanguage();
    }

    protected override void OnFormClosed(FormClosedEventArgs e) {
      foreach (IScanToPDFPlugIn plugIn in this.plugIns) {
        plugIn.Unload();
      }
      base.OnFormClosed(e);
    }

    private void RaiseLanguage() {
      this.plugInLoadLanguageDependentStuff?.Invoke(this.languages[this.languageBox.SelectedIndex]);
    }

    private void ShowState() {
      this.GlobalVars.TryGetValue("documenttype", out string variable);
      this.stateLabel.Text = "DocumentType: " + this.documentType + "    documenttype: " + variable;
    }

    #endregion Plug-ins

    #region IScanToPDFMain

    public event Action<Language> plugInLoadLanguageDependentStuff;
    public event Action<string> plugInDocumentTypeChanged;

    public TraceLevel TraceLevel {
      get {
        return TraceLevel.Verbose;
      }
    }

    public Size AvailableClientSize {
      get {
        return this.clientArea.ClientSize;
      }
    }

    public string DocumentType {
      get {
        return this.documentType;
      }
      set {
        this.documentType = value;
        this.ShowState();
        this.plugInDocumentTypeChanged?.Invoke(value);
      }
    }

    /// <summary>The meaning of the flag is not known from the plug-in; the stand-in ignores it.</summary>
    public void AddClientControls(bool atBottom, params Control[] controls) {
      this.clientArea.Controls.AddRange(controls);
    }

    public string ResourceString(string key) {
      return key == "Standard.DocumentName" ? this.documentNames[this.languageBox.SelectedIndex] : null;
    }

    public void WriteGlobalVar(string name, string value) {
      this.GlobalVars[name] = value;
      this.ShowState();
    }

    #endregion IScanToPDFMain
  }
}
