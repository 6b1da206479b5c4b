// Stand-in for the host's plug-in contract (ScanToPDF.Plugin), which is not to be had: only the
// members that the plug-in and the stand-in host call.
namespace ScanToPDF.Plugin {
  using System;
  using System.Diagnostics;
  using System.Drawing;
  using System.Windows.Forms;
  using Origami.Core;

  /// <summary>Marks a plug-in class; the host creates the classes that carry it.</summary>
  [AttributeUsage(AttributeTargets.Class)]
  public class ScanToPDFPlugInAttribute : Attribute {
  }

  public interface IScanToPDFPlugIn {
    string Name { get; }
    void Load(IScanToPDFMain mainForm);
    void Unload();
  }

  public interface IScanToPDFPlugInLicence {
    bool IsLicenced { get; }
  }

  public interface IScanToPDFMain {
    TraceLevel TraceLevel { get; }
    event Action<Language> plugInLoadLanguageDependentStuff;
    event Action<string> plugInDocumentTypeChanged;
    Size AvailableClientSize { get; }
    string DocumentType { get; set; }
    void AddClientControls(bool atBottom, params Control[] controls);
    string ResourceString(string key);
    void WriteGlobalVar(string name, string value);
  }
}
