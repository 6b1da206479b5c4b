/*
 * Adds a document-type picker to the ScanToPDF main window and remembers its choice in an XML file
 * beside the plug-in assembly. Load subscribes to the main form's language and document-type
 * events, reads DocumentTypeSelector.xml for the last type and the definitions folder, builds a
 * SettingsFrame over that folder and selects the remembered type in it. A selection in the frame
 * goes back through SelectSettings to the main form's DocumentType. Each DocumentTypeChanged
 * notification updates the remembered type and the documenttype global variable. Unload detaches
 * both handlers and writes the settings back, so it must follow a Load on the same instance.
 */
namespace ScanToPDF.Plugin.DocumentTypeSelector {
  using System;
  using System.Diagnostics;
  using System.Drawing;
  using System.IO;
  using System.Reflection;
  using System.Resources;
  using System.Windows.Forms;
  using System.Xml;
  using Origami.Core;
  using Origami.Core.Trace;
  using ScanToPDF.Plugin;

  [ScanToPDFPlugInAttribute()]
  public class PlugInMain : IScanToPDFPlugIn, IScanToPDFPlugInLicence {

    /// <summary>
    /// Set by Load and read by SettingsFrame for resource strings; Unload, SelectSettings and
    /// DocumentTypeChanged use it without a null check.
    /// </summary>
    internal IScanToPDFMain mainForm = null;
    /// <summary>
    /// Language used by GetResourceString, replaced on each language change from the main form.
    /// </summary>
    internal Language plugInLanguage = Language.CurrentLanguage;

    private string plugInXmlSettingsFilePath = String.Empty;
    private string absoluteXmlFilesFolder = String.Empty;
    /// <summary>
    /// Last known type name: read from the Document element's current attribute, otherwise taken
    /// from the main form, updated by DocumentTypeChanged and written back on Unload.
    /// </summary>
    private string documentType = String.Empty;

    /// <summary>
    /// Stays empty when the settings file names no folder, which makes LoadSettings fall back to
    /// ./DocumentTypeSelector and keeps ExportToXmlElement from writing a Definitions element.
    /// </summary>
    private string relativeXmlFilesFolder = String.Empty;
    private SettingsFrame settingsFrame = null;

    public PlugInMain() {
    }

    #region BaseClasses.IPlugIn

    #region #### IPlugIn.Name ####

    public string Name {
      get {
        return "DocumentTypeSelector";
      }
    }

    #endregion #### IPlugIn.Name ####

    #endregion BaseClasses.IPlugIn

    #region ScanToPDFPlugIn.IScanToPDFPlugIn Members

    #region #### IScanToPDFPlugIn.Load() ####
    public void Load(IScanToPDFMain mainForm) {
      Origami.Core.Trace.TraceHelper.TraceSwitch.Level = mainForm.TraceLevel;
      Origami.Core.Trace.TraceHelper.WriteLineIf(TraceLevel.Info, "[DocumentTypeSelector] Loading...");

      this.mainForm = mainForm;

      mainForm.plugInLoadLanguageDependentStuff += this.LoadLanguageDependentStuff;
      mainForm.plugInDocumentTypeChanged += this.DocumentTypeChanged;

      // LoadFrame uses only the width; the frame keeps its own height.
      Size size = mainForm.AvailableClientSize;
      size.Height = 0;

      // Load the XML settings
      this.LoadSettings();
      // A type stored in the settings file takes precedence; the main form's current type is used
      // only when the file gave none.
      if (this.documentType == String.Empty) {
        this.documentType = this.mainForm.DocumentType;
      }

      // load the settings frame
      this.LoadFrame(size);

      // select the requested document type
      if (this.documentType != String.Empty) {
        // The frame is null when its construction failed in LoadFrame. Selecting an item fires the
        // combo box's change handler, which passes the type to the main form through
        // SelectSettings; a name with no matching definition file leaves the selection unchanged.
        this.settingsFrame?.SelectName(this.documentType);
      }
    }
    #endregion #### IScanToPDFPlugIn.Load() ####

    #region #### IScanToPDFPlugIn.Unload() ####
    public void Unload() {
      Origami.Core.Trace.TraceHelper.WriteLineIf(TraceLevel.Info, "[DocumentTypeSelector] Unloading...");

      this.mainForm.plugInLoadLanguageDependentStuff -= this.LoadLanguageDependentStuff;
      this.mainForm.plugInDocumentTypeChanged -= this.DocumentTypeChanged;

      // save settings in the XML file
      this.SaveSettings();
    }
    #endregion #### IScanToPDFPlugIn.Unload() ####

    #endregion ScanToPDFPlugIn.IScanToPDFPlugIn Members

    #region Load/Save PlugIn settings

    private void LoadSettings() {
      // With the plug-in assembly in C:\dir this gives C:\dir\DocumentTypeSelector.xml.
      this.plugInXmlSettingsFilePath = (PlugInFolder + Path.DirectorySeparatorChar + Name + ".xml");
      // Read errors are already traced inside LoadPlugInSettings; if resolving the folder throws,
      // absoluteXmlFilesFolder stays empty, Directory.Exists fails in the frame and the list stays
      // empty.
      try {
        this.LoadPlugInSettings(this.plugInXmlSettingsFilePath);

        string approximateXmlFilesFolder = this.relativeXmlFilesFolder;
        if (this.relativeXmlFilesFolder == String.Empty) {
          approximateXmlFilesFolder = @"." + Path.DirectorySeparatorChar + Name;
        }
        this.absoluteXmlFilesFolder = GlobalHelper.GetPathRelativeTo(approximateXmlFilesFolder, PlugInFolder);
      } catch {
      }
    }

    /// <summary>
    /// Save failures are dropped without any trace output.
    /// </summary>
    private void SaveSettings() {
      try {
        this.SavePlugInSettings(this.plugInXmlSettingsFilePath);
      } catch {
      }
    }

    internal void LoadPlugInSettings(string xmlSettingsFilePath) {
      TraceHelper.WriteLineIf(TraceLevel.Verbose, "[DocumentTypeSelector] xmlSettingsFilePath:" + xmlSettingsFilePath);
      // A missing file is not an error: the fields keep their empty defaults.
      if (File.Exists(xmlSettingsFilePath)) {
        try {
          this.LoadFromXMLFile(xmlSettingsFilePath);
        } catch (Exception ex) {
          Origami.Core.Trace.TraceHelper.WriteLineIf(TraceLevel.Error, "[DocumentTypeSelector] An unhandled exception has been thrown by trying to load file " + xmlSettingsFilePath + "\n" + ex.Message);
        }
      }
    }

    internal void SavePlugInSettings(string xmlSettingsFilePath) {
      FileInfo file = new FileInfo(xmlSettingsFilePath);
      // A failure to create the folder is ignored here; any resulting error comes from the save
      // below.
      if (!file.Exists) {
        try {
          Directory.CreateDirectory(file.DirectoryName);
        } catch {
        }
      }
      this.SaveToXMLFile(xmlSettingsFilePath);
    }

    private void LoadFromXMLFile(string xmlFilePath) {
      XmlDocument xmlDoc = new XmlDocument();
      xmlDoc.XmlResolver = null;
      // A read or parse error reaches LoadPlugInSettings, which traces it.
      xmlDoc.Load(xmlFilePath);
      this.ImportFromXmlElement(xmlDoc.DocumentElement);
    }

    /// <summary>
    /// Replaces the whole file with the output of ExportToXmlElement, so any other content in an
    /// existing file is lost.
    /// </summary>
    public void SaveToXMLFile(string xmlFilePath) {
      XmlDocument xmlDoc = new XmlDocument();
      xmlDoc.AppendChild(this.ExportToXmlElement(xmlDoc));
      xmlDoc.Save(xmlFilePath);
    }

    /// <summary>
    /// The root element's name is not checked; only its direct children named Document and
    /// Definitions are read, and when one repeats, the last one wins. A missing attribute makes the
    /// indexer return null, and the resulting exception is swallowed, so the field keeps its
    /// previous value.
    /// </summary>
    public void ImportFromXmlElement(XmlElement element) {
      if (element != null) {
        foreach (XmlNode node in element.ChildNodes) {
          if (node.LocalName == cstDocument) {
            try {
              this.documentType = node.Attributes["current"].InnerText;
            } catch { }
          } else if (node.LocalName == cstDefinitions) {
            try {
              this.relativeXmlFilesFolder = node.Attributes["folder"].InnerText;
            } catch { }
          }
        }
      }
    }

    private const string cstDocument = "Document";
    private const string cstDefinitions = "Definitions";

    /// <summary>
    /// Builds a Plug-In root holding a Document element with the current type, even an empty one.
    /// Definitions is added only when a folder was configured, so a defaulted folder stays
    /// defaulted after a save and reload.
    /// </summary>
    public XmlElement ExportToXmlElement(XmlDocument doc) {
      XmlElement xmlElement = doc.CreateElement("Plug-In");

      XmlElement el = doc.CreateElement(PlugInMain.cstDocument);
      XmlAttribute attrCurrent = doc.CreateAttribute("current");
      attrCurrent.InnerText = this.documentType;
      el.Attributes.Append(attrCurrent);
      xmlElement.AppendChild(el);

      if (this.relativeXmlFilesFolder != string.Empty) {
        el = doc.CreateElement(PlugInMain.cstDefinitions);
        XmlAttribute attrFolder = doc.CreateAttribute("folder");
        attrFolder.InnerText = this.relativeXmlFilesFolder;
        el.Attributes.Append(attrFolder);
        xmlElement.AppendChild(el);
      }

      return xmlElement;
    }

    #endregion Load/Save PlugIn settings

    #region Load frame

    /// <summary>
    /// Any exception is traced; if the constructor threw, settingsFrame stays null, which is why
    /// later calls use the null-conditional operator.
    /// </summary>
    private void LoadFrame(Size size) {
      try {
        // create the settings frame
        this.settingsFrame = new SettingsFrame(this, this.absoluteXmlFilesFolder);
        this.settingsFrame.Name = "settingsFrame";
        if (size.Width > 0) {
          this.settingsFrame.Width = size.Width;
        }
        this.settingsFrame.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;

        // add controls
        this.mainForm.AddClientControls(false, this.settingsFrame);
      } catch (Exception ex) {
        Origami.Core.Trace.TraceHelper.WriteLineIf(TraceLevel.Error, ex.Message);
      }
    }

    #endregion Load frame

    #region Methods

    #region #### PlugInMain.LoadLanguageDependentStuff() ####
    /// <summary>
    /// Handler for the main form's language event; the stored language feeds GetResourceString.
    /// </summary>
    private void LoadLanguageDependentStuff(Language language) {
      Origami.Core.Trace.TraceHelper.WriteLineIf(TraceLevel.Verbose, "[DocumentTypeSelector] LoadLanguageDependentStuff (" + language + ")");
      this.plugInLanguage = language;
      this.settingsFrame?.LoadLanguageDependentStuff(language);
    }
    #endregion #### PlugInMain.LoadLanguageDependentStuff() ####

    #region ResourceString loader

    /// <summary>
    /// Looks up key under ScanToPDF.Plugin.DocumentTypeSelector.Strings for the plug-in's language
    /// and repeats the lookup with Language.CurrentLanguage only if the first attempt throws.
    /// </summary>
    internal string GetResourceString(string key) {
      string plugInStringNameSpace = string.Format("ScanToPDF.Plugin.{0}.Strings", this.Name);
      string value = String.Empty;
      try {
        value = PlugInMain.LoadString(this.GetType(), this.plugInLanguage, plugInStringNameSpace, key);
      } catch {
        value = PlugInMain.LoadString(this.GetType(), Language.CurrentLanguage, plugInStringNameSpace, key);
      }
      return value;
    }

    /// <summary>
    /// Loads a string from a string namespace according to the given language.
    /// </summary>
    /// <param name="stringNameSpace">String namespace ScanToPDF.MyString</param>
    /// <param name="key">A key MyString to load</param>
    /// <returns>The string if success, null in other cases.</returns>
    private static string LoadString(Type resourceAssemblyType, Language language, string stringNameSpace, string key) {
      string value = string.Empty;
      ResourceManager rm = null;

      Assembly assembly = Assembly.GetAssembly(resourceAssemblyType);
      try {
        // The language's ResourceSuffix is appended to the base name. ResourceManager.GetString
        // throws when that resource set is not embedded, and the catch leaves value empty so the
        // neutral lookup below runs.
        string resourceIdentifier = stringNameSpace + language.ResourceSuffix;
        rm = new ResourceManager(resourceIdentifier, assembly);
        value = rm.GetString(key);
      } catch {
      }
      if (string.IsNullOrEmpty(value)) {
        // if the language does not contain the asked string, we try with english language
        try {
          rm = new ResourceManager(stringNameSpace, assembly);
          value = rm.GetString(key);
        } catch {
        }
      }
      // When no text is found, the result is null if some lookup returned null and empty if both
      // threw; escaped \n sequences in found text become real line breaks.
      if (value != null)
        return value.Replace(@"\n", "\n");
      else
        return null;
    }

    #endregion ResourceString loader

    #region #### PlugInFolder ####
    private static string PlugInFolder {
      get {
        string path = Path.GetDirectoryName(Assembly.GetExecutingAssembly().CodeBase);
        if (path.StartsWith(@"file:\")) {
          path = path.Substring(6);
        } else if (path.StartsWith("file:/")) {
          // Under Mono the CodeBase file:///dir/x.dll gives file:/dir; the leading / is kept.
          path = path.Substring(5);
        }
        return path;
      }
    }
    #endregion #### PlugInFolder ####

    #region #### IScanToPDFPlugInLicence.IsLicenced ####
    public bool IsLicenced {
      get {
        return false;
      }
    }
    #endregion #### IScanToPDFPlugInLicence.IsLicenced ####

    public bool ShowPlugInSettingsDialog(System.Windows.Forms.IWin32Window owner) {
      return true;
    }

    /// <summary>
    /// nvCouple is null when the combo box has no selection; the type name is the definition file's
    /// name without its extension.
    /// </summary>
    internal void SelectSettings(NameValueCouple nvCouple) {
      if (nvCouple != null) {
        this.mainForm.DocumentType = nvCouple.Name;
      }
    }

    #endregion Methods

    #region Events

    /// <summary>
    /// Handler for the main form's document-type event; the stored value is what Unload saves as
    /// the current type.
    /// </summary>
    private void DocumentTypeChanged(string documentType) {
      this.documentType = documentType;
      this.mainForm.WriteGlobalVar("documenttype", documentType);
    }

    #endregion Events
  }
}
